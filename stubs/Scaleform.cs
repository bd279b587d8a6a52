// Stand-in for the Scaleform UI renderer and the game's Flash movies (their art and ActionScript are missing).
// A Value is an ActionScript value; Invoke records the call and prints it as DESIGN.md says.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace Scaleform {
	public enum ScaleModeType { SM_NoScale, SM_ShowAll, SM_ExactFit, SM_NoBorder }
	public enum HitTestType { HitTest_Bounds, HitTest_Shapes, HitTest_ButtonEvents, HitTest_ShapesNoInvisible }

	public class SFMovieCreationParams {
		public string MovieName;
		public int Depth;
		public ScaleModeType TheScaleModeType;
		public bool IsInitFirstFrame;
		public bool IsAutoManageViewport;
	}

	public class Value {
		enum Kind { Undefined, Null, Bool, Number, String, Object, Array }
		Kind kind;
		object prim;
		List<string> keys = new List<string>();
		Dictionary<string, Value> members = new Dictionary<string, Value>();
		List<Value> elements = new List<Value>();
		internal Movie movie;
		Value parent, isoParent;
		string key;
		public string label;
		public List<string> calls = new List<string>();

		Value(Kind k, object p, Movie m) { kind = k; prim = p; movie = m; }
		public Value() : this(Kind.Object, null, null) { }
		internal static Value NewObject(Movie m) { return new Value(Kind.Object, null, m); }
		static Value Undefined(Movie m) { return new Value(Kind.Undefined, null, m); }

		Value Wrap(object o) {
			if (o is Value) return (Value)o;
			if (o == null) return new Value(Kind.Null, null, movie);
			if (o is bool) return new Value(Kind.Bool, o, movie);
			if (o is string) return new Value(Kind.String, o, movie);
			return new Value(Kind.Number, Convert.ToDouble(o, CultureInfo.InvariantCulture), movie);
		}

		Value Own(Value v, string k) {
			if (v.parent == null && v != this) {
				v.parent = this;
				v.key = k;
				if (v.movie == null) v.movie = movie;
			}
			return v;
		}

		public void SetMember(string name, object value) {
			if (kind != Kind.Array) kind = Kind.Object;
			if (!members.ContainsKey(name)) keys.Add(name);
			members[name] = Own(Wrap(value), name);
		}

		public Value GetMember(string name) {
			// a map clip's point, as the renderer answers it: where it stands, with the containers it was added to
			if (name == "screenPt" && movie != null && movie.isMap) {
				double x = 0, y = 0;
				for (Value v = this; v != null; v = v.isoParent) {
					x += v.members.ContainsKey("x") ? v.members["x"].GetNumber() : 0;
					y += v.members.ContainsKey("y") ? v.members["y"].GetNumber() : 0;
				}
				return Point(x, y);
			}
			if (!members.ContainsKey(name)) {
				SetMember(name, NewObject(movie));
				// a window of the UI movie starts closed
				if (movie != null && movie.isUI && this == movie.root) members[name].SetMember("isOpen", false);
			}
			return members[name];
		}

		Value Point(object x, object y) {
			Value res = NewObject(movie);
			res.SetMember("x", x);
			res.SetMember("y", y);
			return res;
		}

		public uint GetArraySize() { return (uint)elements.Count; }

		public void SetArraySize(uint size) {
			kind = Kind.Array;
			while (elements.Count > size) elements.RemoveAt(elements.Count - 1);
			while (elements.Count < size) elements.Add(Undefined(movie));
		}

		public Value GetElement(uint index) { return index < elements.Count ? elements[(int)index] : Undefined(movie); }

		public void SetElement(uint index, object value) {
			if (index >= elements.Count) SetArraySize(index + 1);
			elements[(int)index] = Own(Wrap(value), index.ToString());
		}

		public bool IsNull() { return kind == Kind.Null; }
		public bool IsUndefined() { return kind == Kind.Undefined; }

		public bool GetBool() {
			switch (kind) {
				case Kind.Bool: return (bool)prim;
				case Kind.Number: return (double)prim != 0 && !double.IsNaN((double)prim);
				case Kind.String: return ((string)prim).Length > 0;
				case Kind.Object: case Kind.Array: return true;
			}
			return false;
		}

		public double GetNumber() {
			switch (kind) {
				case Kind.Bool: return (bool)prim ? 1 : 0;
				case Kind.Number: return (double)prim;
				case Kind.String:
					double d;
					return double.TryParse((string)prim, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
			}
			return 0;
		}

		public int GetInt() { return (int)GetNumber(); }
		public string GetString() { return kind == Kind.Undefined || kind == Kind.Null ? string.Empty : ToString(); }
		public static explicit operator bool(Value v) { return v != null && v.GetBool(); }

		public override string ToString() {
			switch (kind) {
				case Kind.Undefined: return "undefined";
				case Kind.Null: return "null";
				case Kind.Bool: return (bool)prim ? "true" : "false";
				case Kind.Number: return ((double)prim).ToString(CultureInfo.InvariantCulture);
				case Kind.String: return (string)prim;
			}
			return label ?? (key != null ? path : "[object]");
		}

		string path { get { return parent == null || parent == movie?.root ? key : parent.path + "." + key; } }

		Value window {
			get {
				for (Value v = this; v != null; v = v.parent)
					if (v.parent != null && v.parent == movie.root) return v;
				return null;
			}
		}

		void Flatten(string prefix, List<string> into) {
			foreach (string k in keys)
				members[k].FlattenAs(prefix + k, into, this);
			for (int i = 0; i < elements.Count; i++)
				elements[i].FlattenAs(prefix + i, into, this);
		}

		void FlattenAs(string name, List<string> into, Value owner) {
			if (kind == Kind.Object || kind == Kind.Array) {
				if (parent == owner) Flatten(name + ".", into);
			}
			else if (kind != Kind.Undefined) into.Add(name + "=" + this);
		}

		/// <summary>
		/// Here Invoke only records the name, imitates a few named calls and returns a new object,
		/// or a point or bool for some names. Scaleform instead runs the ActionScript function and
		/// returns its result.
		/// </summary>
		public Value Invoke(string name, params object[] args) {
			if (args == null) args = new object[] { null };
			calls.Add(name);
			Value answer = NewObject(movie);
			if (name == "open" || name == "close") SetMember("isOpen", name == "open");
			if (name == "closeAllWindows") {
				List<string> closed = new List<string>();
				foreach (string k in keys)
					if (members[k].members.ContainsKey("isOpen") && members[k].members["isOpen"].GetBool()) {
						members[k].SetMember("isOpen", false);
						closed.Add(k);
					}
				if (closed.Count > 0) Console.WriteLine("ui: closeAllWindows: " + string.Join(", ", closed));
			}
			if (name == "checkAllWindows") {
				bool open = false;
				foreach (Value w in members.Values)
					if (w.members.ContainsKey("isOpen") && w.members["isOpen"].GetBool()) open = true;
				answer = Wrap(open);
			}
			if (name == "CreateEntity" || name == "CreateContainer") {
				answer.label = string.Join("#", Array.ConvertAll(args, a => Convert.ToString(a, CultureInfo.InvariantCulture)));
				Vector2 at;
				if (args[0] is string && Movie.places.TryGetValue((string)args[0], out at)) {
					answer.SetMember("x", at.x);
					answer.SetMember("y", at.y);
				}
			}
			// the map's placing: a clip moves, joins a container, and a map point is answered as it stands
			if (name == "moveTo") {
				SetMember("x", args[0]);
				SetMember("y", args[1]);
			}
			if (name == "addIsoChild" && args[0] is Value)
				((Value)args[0]).isoParent = this;
			if (name == "isoToScreen")
				answer = Point(args[0], args[1]);
			if (movie != null) movie.Print(this, name, args);
			return answer;
		}

		internal void PrintWindow(string name) {
			Value w = window;
			if (w == null) return;
			List<string> values = new List<string>();
			w.Flatten(string.Empty, values);
			Console.WriteLine("ui: " + path + " " + name + ": " + string.Join(", ", values));
		}
	}

	public class Movie {
		public SFManager SFMgr;
		internal Value root;
		internal int createdFrame;
		internal bool registered;
		public bool isUI, isMap;
		// where the map movie's art draws its named clips and containers (the host's scene gives them)
		public static Dictionary<string, Vector2> places = new Dictionary<string, Vector2>();
		static readonly string[] mapPrints = { "CreateEntity", "DestroyEntity", "bubble", "flyItem", "MoveViewPort", "SetZoom" };

		public Movie(SFManager sfmgr, SFMovieCreationParams cp) {
			SFMgr = sfmgr;
			root = Value.NewObject(this);
			isUI = cp.MovieName == "MainInterface.swf";
			isMap = cp.MovieName == "Buildings.swf";
			createdFrame = Time.frameCount;
			sfmgr.movies.Add(this);
		}

		internal void Print(Value target, string name, object[] args) {
			if (isUI)
				target.PrintWindow(name);
			else if (isMap && Array.IndexOf(mapPrints, name) >= 0) {
				List<object> shown = new List<object>(args);
				if (target != root) shown.Insert(0, target);
				Console.WriteLine("map: " + name + " " + string.Join(" ", shown.ConvertAll(a =>
					Convert.ToString(a, CultureInfo.InvariantCulture))));
			}
		}

		/// <summary>
		/// Does nothing here; Scaleform gives the movie input focus.
		/// </summary>
		public void SetFocus(bool focus) { }

		/// <summary>
		/// The class name is ignored and a plain object comes back, whereas Scaleform creates an
		/// instance of that ActionScript class.
		/// </summary>
		public Value CreateObject(string className) { return Value.NewObject(this); }

		/// <summary>
		/// The point and the hit-test type are ignored. This answers true while any member of the
		/// root has isOpen set, where Scaleform tests the point against the movie's content.
		/// </summary>
		public bool DoHitTest(float x, float y, HitTestType type) {
			return root.Invoke("checkAllWindows").GetBool();
		}

		/// <summary>
		/// Only UI presses are printed and consumed is left unchanged; Scaleform passes the event
		/// to the movie.
		/// </summary>
		public void HandleMouseEvent(float x, float y, int state, int button, float scroll, ref bool consumed) {
			if (isUI && state == 1) Console.WriteLine("ui: press " + x + " " + y);
		}

		public void Destroy() { SFMgr.movies.Remove(this); }
	}

	public class SFManager {
		public List<Movie> movies = new List<Movie>();

		internal void Advance() {
			foreach (Movie m in movies.ToArray()) {
				if (m.registered || m.createdFrame >= Time.frameCount) continue;
				m.registered = true;
				m.GetType().GetMethod("OnRegisterSWFCallback")?.Invoke(m, new object[] { m.root });
			}
		}

		// A call that a movie's ActionScript makes through ExternalInterface: the UI's first, then the map's.
		public bool Callback(string name, string[] words) {
			List<Movie> order = movies.FindAll(m => m.isUI);
			order.AddRange(movies.FindAll(m => !m.isUI));
			foreach (Movie m in order) {
				MethodInfo method = m.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance);
				if (method == null) continue;
				ParameterInfo[] ps = method.GetParameters();
				object[] args = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++) {
					Type t = ps[i].ParameterType;
					if (t == typeof(Value)) {
						Value list = m.CreateObject("Array");
						list.SetArraySize(0);
						for (int j = i; j < words.Length; j++) list.SetElement((uint)(j - i), words[j]);
						args[i] = list;
					}
					else if (i >= words.Length)
						args[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue : (t.IsValueType ? Activator.CreateInstance(t) : null);
					else if (t == typeof(bool))
						args[i] = words[i] == "true" || words[i] == "1";
					else
						args[i] = Convert.ChangeType(words[i], t, CultureInfo.InvariantCulture);
				}
				try { method.Invoke(m, args); }
				catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
				return true;
			}
			return false;
		}
	}

	public class SFCamera : MonoBehaviour {
		protected SFManager SFMgr;
		public string licenseKey;

		public IEnumerator Start() {
			SFMgr = new SFManager();
			yield break;
		}

		public void Update() {
			SFMgr.Advance();
		}

		public virtual void OnGUI() { }

		protected SFMovieCreationParams CreateMovieCreationParams(string swfName, int depth) {
			return new SFMovieCreationParams { MovieName = swfName, Depth = depth };
		}

		protected void SF_SetKey(string key) { licenseKey = key; }
		protected void SF_SetTextureCount(int count) { }
		public SFManager manager { get { return SFMgr; } }
	}
}
