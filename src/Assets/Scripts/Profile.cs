/*
 * Holds the player's save as one JSON object. Load picks the named save or the new-game template,
 * then reads its version and language, and other classes read their sections through part. SaveNow
 * rebuilds the object from each system's serialize, writes it and clears the resave flags. While
 * loaded is false it does nothing.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public class Profile {
	public static Profile instance;
	public static bool loaded = false;
	public static float gameVersion;
	public static event PlayerItemsHandler saveDoneHandler;

	public JSONObject data;
	private string path;

	// reads the save of this name from the save folder; a new player starts from data/newgame.json
	public static void Load(string name) {
		instance = new Profile();
		instance.path = Path.Combine(Application.persistentDataPath, name + ".json");
		string file = File.Exists(instance.path) ? instance.path : Path.Combine(Tables.folder, "newgame.json");
		instance.data = new JSONObject(File.ReadAllText(file));
		// A save without a version counts as written by the current Game.version; the value is
		// parsed with the invariant culture, the same culture SaveNow writes it with.
		gameVersion = instance.data.HasField("version") ?
			float.Parse(instance.data.GetField("version").str, CultureInfo.InvariantCulture) : Game.version;
		JSONObject player = instance.part("player");
		Language.doLoad(player.HasField("lang") ? player.GetField("lang").str : Language.curLang);
	}

	public JSONObject part(string name) {
		// A missing section gives a new empty object, so callers need no null check.
		return data.GetField(name, new JSONObject(JSONObject.Type.OBJECT));
	}

	public void SaveNow(bool force, bool full) {
		// Without force, this only writes once Player or PlayerEntities has flagged a change.
		if (!loaded || (!force && !Player.needResave && !PlayerEntities.needResave))
			return;
		JSONObject save = new JSONObject(JSONObject.Type.OBJECT);
		save.AddField("version", Game.version.ToString(CultureInfo.InvariantCulture));
		save.AddField("player", Player.serialize());
		save.AddField("items", PlayerItems.serialize());
		save.AddField("entities", PlayerEntities.serialize());
		save.AddField("cars", CarPark.serialize());
		save.AddField("land", Landmark.serialize());
		save.AddField("quests", StoryList.serialize());
		save.AddField("friends", Friends.instance.serialize());
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
		File.WriteAllText(path, save.ToString());
		data = save;
		gameVersion = Game.version;
		Player.needResave = false;
		PlayerEntities.needResave = false;
		Debug.Log("saved " + path);
		if (saveDoneHandler != null)
			saveDoneHandler();
	}
}
