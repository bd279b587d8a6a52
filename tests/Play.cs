/*
 * Boots the game into a temporary save directory and drives its frame loop, so tests can send UI
 * commands and read the movies' windows. Tests share static game state, which is why parallel runs
 * are turned off for the whole assembly.
 */
using System;
using System.IO;
using Scaleform;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// the game as the host joins it: the scene, its loop, and the movies' callbacks
public static class Play {
	public static string Start(string dir = null) {
		dir = dir ?? Path.Combine(Path.GetTempPath(), "resort-" + Guid.NewGuid().ToString("N"));
		Scene.Build(dir);
		// A fixed seed makes random outcomes repeat from run to run.
		UnityEngine.Random.InitState(7);
		// Up to 600 frames are run while waiting for the game to report Ready, and the assert
		// fails the test if it never does.
		for (int i = 0; i < 600 && !Program.Ready; i++)
			Engine.Frame(Program.frame);
		Assert.True(Program.Ready);
		return dir;
	}

	// a started game with the tutorial already over
	public static string Free(string dir = null) {
		dir = Start(dir);
		Traning.currentState = TranStates.END_TRANING;
		return dir;
	}

	public static void Run(float seconds) {
		for (float t = 0; t < seconds; t += Program.frame)
			Engine.Frame(Program.frame);
		Assert.Empty(Engine.errors);
	}

	// runs the loop until the game's clock (the phone's, in whole seconds) has stepped
	public static void Tick() {
		long now = Clocks.time;
		// Gives up after 200 frames with 10 ms sleeps, about two seconds.
		for (int i = 0; i < 200 && Clocks.time == now; i++) {
			Engine.Frame(Program.frame);
			System.Threading.Thread.Sleep(10);
		}
	}

	public static void Send(string line) {
		// Each command is followed by one frame so its effects land before the caller asserts, and
		// any engine error fails the test.
		Program.Do(line, 0);
		Engine.Frame(Program.frame);
		Assert.Empty(Engine.errors);
	}

	public static Value Ui(string window) {
		return GUID.UIroot.GetMember(window);
	}

	public static string Text(Value window, string field) {
		return window.GetMember(field).GetMember("text").GetString();
	}

	/// <summary>
	/// Searches farm, building, trade and wild entities in that order and returns the first with
	/// both the name and the type, or null.
	/// </summary>
	public static T Find<T>(string name) where T : EntityBase {
		foreach (EntityBase e in PlayerEntities.instance.farmEntities)
			if (e.name == name && e is T) return (T)e;
		foreach (EntityBase e in PlayerEntities.instance.buildings)
			if (e.name == name && e is T) return (T)e;
		foreach (EntityBase e in PlayerEntities.instance.tradeEntities)
			if (e.name == name && e is T) return (T)e;
		foreach (EntityBase e in PlayerEntities.instance.wildEntities)
			if (e.name == name && e is T) return (T)e;
		return null;
	}
}
