using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

// The start: plays Unity's part (the scene and its loop, in real time) and the movies' part (the player's
// actions, read a line at a time from standard input, sent as the movies' callbacks).
public static class Program {
	public const float frame = 1f / 60f;

	public static int Main(string[] args) {
		Scene.Build(args.Length > 0 ? args[0] : "save");
		BlockingCollection<string> lines = new BlockingCollection<string>();
		new Thread(() => {
			string line;
			while ((line = Console.In.ReadLine()) != null)
				lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		Stopwatch clock = Stopwatch.StartNew();
		float waitUntil = 0f;
		while (!Application.isQuitting) {
			string line;
			if (Ready && Time.time >= waitUntil) {
				if (lines.TryTake(out line))
					waitUntil = Do(line, waitUntil);
				else if (lines.IsCompleted) {
					Engine.Send("OnApplicationPause", true);
					Application.Quit();
					break;
				}
			}
			Engine.Frame(frame);
			int ahead = (int)(Time.time * 1000 - clock.ElapsedMilliseconds);
			if (ahead > 0)
				Thread.Sleep(ahead);
		}
		return 0;
	}

	public static bool Ready {
		get { return MainMC.ready && !Game.waitLoad; }
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	// one line of input; answers the time until which the next line waits
	public static float Do(string line, float waitUntil) {
		string[] w = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#"))
			return waitUntil;
		string[] rest = new string[w.Length - 1];
		Array.Copy(w, 1, rest, 0, rest.Length);
		switch (w[0]) {
			case "wait":
				return Time.time + F(w[1]);
			case "key":
				Input.keysDown.Add((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
				break;
			case "online":
				Application.internetReachability = w[1] == "yes" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
				break;
			case "mouse":
				Input.mousePosition = new Vector3(F(w[2]), F(w[3]), 0);
				Input.mouseHeld = w[1] != "up";
				Input.mouseUp = w[1] == "up";
				break;
			case "pinch":
				Pinch(F(w[1]));
				break;
			default:
				try {
					if (!CameraMovie.instance.manager.Callback(w[0], rest))
						Console.WriteLine("host: no callback " + w[0]);
				}
				catch (Exception e) {
					Engine.errors.Add(e);
					Console.WriteLine("host: " + w[0] + " failed: " + e.Message);
				}
				break;
		}
		return waitUntil;
	}

	// two fingers moving apart by D pixels (closer for a negative D), then lifted
	static void Pinch(float d) {
		Vector2 centre = new Vector2(Screen.width / 2, Screen.height / 2);
		Vector2 half = new Vector2(100 + Math.Max(0, d) / 2, 0);
		Vector2 move = new Vector2(d / 2, 0);
		Input.touches = new Touch[] {
			new Touch { position = centre - half, deltaPosition = move * -1, phase = TouchPhase.Moved },
			new Touch { position = centre + half, deltaPosition = move, phase = TouchPhase.Moved } };
		for (int i = 0; i < 3; i++)
			Engine.Frame(frame);
		Input.touches[0].phase = TouchPhase.Ended;
		Input.touches[1].phase = TouchPhase.Ended;
		Engine.Frame(frame);
		Input.touches = new Touch[0];
	}
}
