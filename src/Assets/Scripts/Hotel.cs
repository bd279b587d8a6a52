/*
 * Tracks the hotel level, using levelStats indexed by level, where each entry holds a coin profit
 * and a hearts threshold. FixedUpdate compares the net walker count against the next threshold.
 * When it is reached, it centres the camera, fires fireworks and raises the level. The level
 * setter only ever increases the level, and it updates animations, the Harbor reward flyers and
 * mid-tour rewards. It adds plantings on the first upgrade and bushes when the level first reaches
 * 2 or more.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Scaleform;

[Serializable]
public class HotelLevel {
	public int profit, hearts;	
}

public class Hotel : MonoBehaviour {
	public static Hotel instance;
	public static string lastSave = string.Empty;

	public HotelLevel[] levelStats;
	public int hotelLevel;

	public static List<Value> decBushes = new List<Value>();
	public Vector2[] bushCoords;
	
	void FixedUpdate() {
		// Checks pause while loading, during decoration spawning, or once the last level is
		// reached.
		if (!Game.waitLoad && !Mobs.decoSpawn && hotelLevel < levelStats.Length - 1) {
			if (Mobs.instance.walkers - PlayerItems.tourHid >= levelStats[hotelLevel + 1].hearts) {
				CameraMovie.centerOn(PlayerEntities.premade[2]);
				Fireworks.instance.onHotelGrade();
				level = starsFromScrap(Mobs.instance.walkers - PlayerItems.tourHid);
			}
		}
	}
	
	public static int profit(int hearts = -1) { // return the right amount of coins
		if (hearts < 0) {
			return instance.levelStats[instance.hotelLevel].profit;
		} else {
			// Returns the profit of the highest level whose threshold the hearts meet, but never
			// less than the current level's profit. With thresholds 0,5,10, profits 1,2,4 and
			// current level 1, hearts 3 gives max(1,2)=2 and hearts 12 gives 4.
			for (int i = 1; i < instance.levelStats.Length; i++)
				if (hearts < instance.levelStats[i].hearts)
					return Mathf.Max(instance.levelStats[i-1].profit, instance.levelStats[instance.hotelLevel].profit);
			return instance.levelStats[instance.levelStats.Length - 1].profit;
		}
	}
	
	public static int stars(int hearts) {
		// Only levels above the current one are searched, and only an exact threshold match
		// counts; anything else returns 0.
		for (int i = instance.hotelLevel + 1; i < instance.levelStats.Length; i++)
			if (hearts == instance.levelStats[i].hearts)
				return i;
		return 0;
	}
	
	public static int starsFromScrap(int hearts) {
		// With thresholds 0,5,10, hearts 7 gives 1. Hearts at or above every threshold returns the
		// fixed value 5, not the last index.
		for (int i = 1; i < instance.levelStats.Length; i++)
			if (hearts < instance.levelStats[i].hearts)
				return i-1;
		return 5;
	}

	public static int level {
		get {
			return instance.hotelLevel;
		}
		set {
			if (value <= instance.hotelLevel) return;

			// These values are captured before hotelLevel changes, because the reward difference
			// and bush test need the old level.
			bool isFirst = (instance.hotelLevel == 0);
			bool growBushes = (instance.hotelLevel <= 1) && (value >= 2);
			int lastProfit = instance.levelStats[instance.hotelLevel].profit;

			instance.hotelLevel = value;
			PlayerEntities.premade[2].Invoke("playAnim", "stage" + instance.hotelLevel);
			PlayerEntities.premade[3].Invoke("playAnim", "stage" + instance.hotelLevel);

			if (Harbor.rewardExp != null)
				Harbor.rewardExp.count = instance.hotelLevel;
			if (Harbor.rewardCoin != null)
				Harbor.rewardCoin.count = profit(-1);

			if (Harbor.phase == 5) {
				// Visitors still on tour receive the profit difference each, plus one exp each.
				PlayerItems.AddItem("coin", (profit(-1) - lastProfit) * Harbor.tourMove, PlayerEntities.premade[2], false);
				PlayerItems.AddItem("exp", Harbor.tourMove, PlayerEntities.premade[2], false);
			}

			if (isFirst) {
				Plant planter = (Plant)Entities.GetEntityPrefab("plmnc");
				for (int i = 0; i < 6; i++) {
					Plant planting = planter.GetClone();
					// Six plantings in two columns of three: column i/3, row i mod 3. For example,
					// i=4 gives column 1, row 1 at (6.35, 1.2).
					planting.init(PlayerEntities.assignID, 0.65f + 5.7f * Mathf.FloorToInt((float)(i / 3)), 0.3f + 0.9f * (i - 3 * Mathf.FloorToInt((float)(i / 3))));
					PlayerEntities.hotelBlock.Invoke("addIsoChild", planting.Visuals);
					planting.Visuals.SetMember("enabled", false);
					planting.Visuals.SetMember("width", 32);
					planting.Visuals.SetMember("length", 32);
					planting.terrID = -1;
					PlayerEntities.instance.wildEntities.Add(planting);
				}
			}
			if (growBushes) {
				for (int i = 0; i < instance.bushCoords.Length; i++) {
					Value newBush = PlayerEntities.mapRoot.Invoke("CreateEntity", "tr_decbush", -2);
					PlayerEntities.hotelBlock.Invoke("addIsoChild", newBush);
					newBush.Invoke("moveTo", (int)instance.bushCoords[i].x, (int)instance.bushCoords[i].y, 0);
					// Bushes with negative y are mirrored.
					newBush.SetMember("reverse", (int)instance.bushCoords[i].y < 0);
					newBush.SetMember("enabled", false);
					newBush.SetMember("width", 0);
					newBush.SetMember("length", 0);
				}
			}
			PlayerEntities.hotelBlock.Invoke("order");
		}
	}
	
	void Awake() {
		instance = this;
	}
}
