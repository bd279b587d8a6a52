// Stand-in for the Unity engine (UnityEngine): only the members the game's scripts call, plus the loop
// that the host needs to run a scene (Awake, Start, FixedUpdate, Update, coroutines, pause, quit).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
		/// <summary>
		/// Exact equality here; Unity's operator counts vectors within a tiny distance as equal.
		/// </summary>
		public static bool operator ==(Vector2 a, Vector2 b) { return a.x == b.x && a.y == b.y; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Vector2 && this == (Vector2)o; }
		public override int GetHashCode() { return x.GetHashCode() * 31 + y.GetHashCode(); }
		public override string ToString() { return "(" + x + ", " + y + ")"; }
		public static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
		public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDelta) {
			Vector2 d = target - current;
			float m = d.magnitude;
			if (m <= maxDelta || m == 0f) return target;
			return current + d / m * maxDelta;
		}
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	}

	public static class Mathf {
		public static int Abs(int v) { return Math.Abs(v); }
		public static float Abs(float v) { return Math.Abs(v); }
		public static int CeilToInt(float v) { return (int)Math.Ceiling(v); }
		public static int FloorToInt(float v) { return (int)Math.Floor(v); }
		public static int RoundToInt(float v) { return (int)Math.Round(v, MidpointRounding.ToEven); }
		public static float Clamp01(float v) { return v < 0 ? 0 : (v > 1 ? 1 : v); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static int Max(int a, int b) { return Math.Max(a, b); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static int Min(int a, int b) { return Math.Min(a, b); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static float Sqrt(float v) { return (float)Math.Sqrt(v); }
	}

	public static class Random {
		static System.Random rnd = new System.Random();
		public static void InitState(int seed) { rnd = new System.Random(seed); }
		public static int Range(int min, int max) { return max <= min ? min : rnd.Next(min, max); }
		public static float Range(float min, float max) { return min + value * (max - min); }
		public static float value { get { return rnd.Next(0, (1 << 24) + 1) / (float)(1 << 24); } }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("error: " + message); }
	}

	public static class Time {
		/// <summary>
		/// A writable field that Engine.Frame advances; in Unity, Time.time is read-only.
		/// </summary>
		public static float time;
		public static float deltaTime;
		public static int frameCount;
	}

	public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application {
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static string dataPath = "/data/app/eden_google";
		public static string persistentDataPath = "save";
		public static int targetFrameRate;
		public static NetworkReachability internetReachability = NetworkReachability.NotReachable;
		public static bool isQuitting;
		/// <summary>
		/// Only sets a flag that the host's loop checks; Unity's Quit closes the application.
		/// </summary>
		public static void Quit() { isQuitting = true; }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; }

	public static class Screen {
		public static int width = 1280;
		public static int height = 720;
		public static int sleepTimeout;
	}

	public enum KeyCode { None, Escape }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input {
		public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static bool mouseHeld, mouseUp;
		public static Vector3 mousePosition;
		public static Touch[] touches = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		/// <summary>
		/// Ignores the button number, whereas Unity tells the mouse buttons apart.
		/// </summary>
		public static bool GetMouseButton(int button) { return mouseHeld; }
		public static bool GetMouseButtonUp(int button) { return mouseUp; }
	}

	public class UnityException : Exception {
		public UnityException(string message) : base(message) { }
	}

	public class Object {
		public string name = string.Empty;
	}

	public class GameObject : Object {
		public List<MonoBehaviour> components = new List<MonoBehaviour>();
		bool active = true;
		public GameObject(string name) { this.name = name; }
		public bool activeSelf { get { return active; } }
		public void SetActive(bool value) { active = value; }

		public T AddComponent<T>(Action<T> inspector = null) where T : MonoBehaviour, new() {
			T c = new T();
			c.gameObject = this;
			c.name = name;
			// The callback fills fields before Engine.Add runs Awake; Unity's AddComponent takes
			// no callback and runs Awake at once.
			inspector?.Invoke(c);
			components.Add(c);
			Engine.Add(c);
			return c;
		}
	}

	public class Behaviour : Object { }

	public class Coroutine {
		internal IEnumerator routine;
		internal float waitUntil;
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction {
		public float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class MonoBehaviour : Behaviour {
		public GameObject gameObject;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine c = new Coroutine { routine = routine };
			Engine.Advance(c);
			if (c.routine != null) Engine.coroutines.Add(c);
			return c;
		}
	}

	// The loop that Unity runs: the host (and the tests) drive it a frame at a time.
	public static class Engine {
		public const float fixedStep = 0.02f;
		public static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static float fixedTime;
		const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static void Reset() {
			behaviours.Clear();
			coroutines.Clear();
			errors.Clear();
			Time.time = 0;
			Time.frameCount = 0;
			fixedTime = 0;
			Application.isQuitting = false;
		}

		internal static void Add(MonoBehaviour c) {
			behaviours.Add(c);
			Call(c, "Awake");
		}

		static MethodInfo Find(Type t, string name) {
			for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(all))
					if (m.Name == name && m.GetParameters().Length == 0)
						return m;
			return null;
		}

		static object Call(MonoBehaviour c, string name) {
			MethodInfo m = Find(c.GetType(), name);
			if (m == null) return null;
			try { return m.Invoke(c, null); }
			catch (TargetInvocationException e) { Failed(e.InnerException); return null; }
		}

		public static void Send(string name, object arg) {
			foreach (MonoBehaviour c in behaviours.ToArray())
				for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
					MethodInfo m = t.GetMethod(name, all);
					if (m == null) continue;
					try { m.Invoke(c, new object[] { arg }); }
					catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
					break;
				}
		}

		public static void Frame(float dt) {
			foreach (MonoBehaviour c in behaviours.ToArray()) {
				if (c.started || !c.gameObject.activeSelf) continue;
				c.started = true;
				IEnumerator r = Call(c, "Start") as IEnumerator;
				if (r != null) c.StartCoroutine(r);
			}
			Time.deltaTime = dt;
			Time.time += dt;
			Time.frameCount++;
			bool fixedRan = false;
			while (fixedTime + fixedStep <= Time.time) {
				fixedRan = true;
				fixedTime += fixedStep;
				foreach (MonoBehaviour c in behaviours.ToArray())
					if (c.gameObject.activeSelf) Call(c, "FixedUpdate");
			}
			foreach (MonoBehaviour c in behaviours.ToArray())
				if (c.gameObject.activeSelf) Call(c, "Update");
			foreach (Coroutine c in coroutines.ToArray())
				if (c.waitUntil <= Time.time) Advance(c);
			coroutines.RemoveAll(c => c.routine == null);
			// Keys clear only after a frame that ran a fixed step: from 0 s, the 0.0167 s frame
			// runs none, so a key is seen by two frames' Update, unlike Unity's GetKeyDown, which
			// is true for one frame.
			if (fixedRan)
				Input.keysDown.Clear();
			Input.mouseUp = false;
		}

		public static List<Exception> errors = new List<Exception>();

		// as Unity does, an exception in a script is logged and the game goes on
		static void Failed(Exception e) {
			errors.Add(e);
			Debug.LogError(e.GetType().Name + ": " + e.Message);
		}

		internal static void Advance(Coroutine c) {
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Failed(e); more = false; }
			if (!more) {
				c.routine = null;
				return;
			}
			WaitForSeconds w = c.routine.Current as WaitForSeconds;
			// Any other yield, a yielded Coroutine included, resumes on the next frame; Unity
			// waits for a yielded coroutine to finish.
			c.waitUntil = w != null ? Time.time + w.seconds : Time.time + 0.0001f;
		}
	}

	public class AndroidJavaObject : IDisposable {
		protected string className;
		public AndroidJavaObject() { }
		public AndroidJavaObject(string className) { this.className = className; }

		/// <summary>
		/// Prints the call and answers the type's default, or a blank object for AndroidJavaObject,
		/// where Unity calls into Java.
		/// </summary>
		protected static T Answer<T>(string name, object[] args) {
			Console.WriteLine("android: " + name + "(" + string.Join(", ", args) + ")");
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject();
			return default(T);
		}

		public void Call(string name, params object[] args) { Answer<object>(name, args); }
		public T Call<T>(string name, params object[] args) { return Answer<T>(name, args); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) { }
		public T CallStatic<T>(string name, params object[] args) { return Answer<T>(name, args); }
	}
}

namespace UnityEngine {
	public class AudioClip : Object { }

	// The game's sounds are missing art: a load answers a blank asset of that name.
	public static class Resources {
		/// <summary>
		/// Unity's Load gives null when no asset lies at the path.
		/// </summary>
		public static T Load<T>(string path) where T : Object, new() { return new T { name = path }; }
	}

	// The phone's speaker, a component of a game object: what is played is printed.
	public class AudioSource : MonoBehaviour {
		public void PlayOneShot(AudioClip clip) { Console.WriteLine("sound: " + clip.name); }
	}
}
