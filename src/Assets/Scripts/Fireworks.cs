/*
 * Plays a short fireworks show. Each public trigger builds a list of map positions (absolute for
 * the hotel, offset by a given position for terrain and entities), then starts a spawning
 * coroutine and a delayed sound coroutine side by side. The spawner places one firework entity per
 * position in random order, waits, then removes them all. The static instance and overlay must be
 * set before any trigger fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Scaleform;

public class Fireworks : MonoBehaviour {
	public static Fireworks instance;
	public static Value overlay = null;

	public string[] faceNames;
	public Vector2[] hotelSpots, blockSpots, entitySpots;

	private void Start() {
		instance = this;
	}
	
	public void onHotelGrade() {
		StartCoroutine(shoot(hotelSpots));
		StartCoroutine(playSound());
	}
	public void onGetTerrain(Vector2 pos) {
		List<Vector2> newPos = new List<Vector2>();
		for (int n = 0; n < blockSpots.Length; n++)
			newPos.Add(blockSpots[n] + pos);
		StartCoroutine(shoot(newPos.ToArray()));
		StartCoroutine(playSound());
	}
	public void onEntity(Vector2 pos) {
		List<Vector2> newPos = new List<Vector2>();
		for (int n = 0; n < entitySpots.Length; n++)
			newPos.Add(entitySpots[n] + pos);
		StartCoroutine(shoot(newPos.ToArray()));
		StartCoroutine(playSound());
	}
	
	IEnumerator shoot(Vector2[] spots) {
		List<Value> fires = new List<Value>();
		List<Vector2> spotPicks = new List<Vector2>();
		Dictionary<string, int> faces = new Dictionary<string, int>();
		for (int n = 0; n < faceNames.Length; n++)
			faces[faceNames[n]] = 0;
		for (int n = 0; n < spots.Length; n++)
			spotPicks.Add(spots[n]);
		while (spotPicks.Count > 0) {
			// Picking a random index and removing it afterwards uses every spot exactly once, in
			// shuffled order; four spots take two seconds to appear.
			int index = UnityEngine.Random.Range(0, spotPicks.Count);
			Value newFire = PlayerEntities.mapRoot.Invoke("CreateEntity", Mobs.getRandomFace(faces, false), 0);
			overlay.Invoke("addIsoChild", newFire);
			newFire.Invoke("moveTo", (int)spotPicks[index].x, (int)spotPicks[index].y, 0);
			if (UnityEngine.Random.value > 0.5f)
				newFire.SetMember("reverse", true);
			fires.Add(newFire);
			spotPicks.RemoveAt(index);
			yield return new WaitForSeconds(0.5f);
		}
		if (Traning.isActive && Traning.currentState == TranStates.DECORATE_6)
			Traning.call(true, string.Empty);

		yield return new WaitForSeconds(5f);
		// Always removing index 0 takes the fireworks down in the order they appeared, one every
		// half second.
		while (fires.Count > 0) {
			PlayerEntities.mapRoot.Invoke("DestroyEntity", fires[0]);
			fires.RemoveAt(0);
			yield return new WaitForSeconds(0.5f);
		}
	}
	IEnumerator playSound() {
		yield return new WaitForSeconds(0.35f);
		SoundControl.PlaySound("firework", true);
	}
}
