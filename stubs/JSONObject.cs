// A small working replacement for the outside JSONObject library: parses and writes real JSON,
// with only the members that the game's scripts call.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject {
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public List<JSONObject> list = new List<JSONObject>();
	public List<string> keys = new List<string>();
	public string str = string.Empty;
	public double n;
	public bool b;

	public JSONObject(Type t) { type = t; }

	public JSONObject(string json) {
		if (string.IsNullOrWhiteSpace(json))
			return;
		using (JsonDocument doc = JsonDocument.Parse(json))
			Read(doc.RootElement);
	}

	JSONObject(JsonElement e) { Read(e); }

	void Read(JsonElement e) {
		switch (e.ValueKind) {
			case JsonValueKind.Object:
				type = Type.OBJECT;
				foreach (JsonProperty p in e.EnumerateObject())
					AddField(p.Name, new JSONObject(p.Value));
				break;
			case JsonValueKind.Array:
				type = Type.ARRAY;
				foreach (JsonElement x in e.EnumerateArray())
					Add(new JSONObject(x));
				break;
			case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
			case JsonValueKind.Number: type = Type.NUMBER; n = e.GetDouble(); str = e.GetRawText(); break;
			case JsonValueKind.True: case JsonValueKind.False: type = Type.BOOL; b = e.GetBoolean(); break;
		}
	}

	public void Add(JSONObject obj) {
		if (type == Type.NULL) type = Type.ARRAY;
		list.Add(obj);
	}

	public void AddField(string name, JSONObject obj) {
		if (type == Type.NULL) type = Type.OBJECT;
		keys.Add(name);
		list.Add(obj);
	}

	public void AddField(string name, string val) {
		JSONObject s = new JSONObject(Type.STRING);
		s.str = val;
		AddField(name, s);
	}

	public bool HasField(string name) { return keys.Contains(name); }

	public JSONObject GetField(string name) {
		int i = keys.IndexOf(name);
		return i < 0 ? null : list[i];
	}

	public JSONObject GetField(string name, JSONObject fallback) {
		return HasField(name) ? GetField(name) : fallback;
	}

	public override string ToString() {
		switch (type) {
			case Type.STRING: return JsonSerializer.Serialize(str);
			case Type.NUMBER: return str;
			case Type.BOOL: return b ? "true" : "false";
			case Type.ARRAY: return "[" + string.Join(",", list) + "]";
			case Type.OBJECT:
				List<string> parts = new List<string>();
				for (int i = 0; i < keys.Count; i++)
					parts.Add(JsonSerializer.Serialize(keys[i]) + ":" + list[i]);
				return "{" + string.Join(",", parts) + "}";
		}
		return "null";
	}
}
