/*
 * Tracks how much of the town and the farm the player owns, saved as two numbers. From those
 * numbers it builds the map's land: one container per block root, then a brick clip in each free
 * shop slot of the owned town blocks. Slots are keyed by (block, slot index) in allBricks, and
 * MainMC.freeSlot reads that table. farmLand and spawnGarbage test points and blocks against the
 * owned amounts. build needs instance set by Awake, and needs PlayerEntities.mapRoot to exist
 * already.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Scaleform;

[Serializable]
public class FarmBlock {
	/// <summary>
	/// The top-left cell of a farm block; farmLand treats it as the corner of a 10 by 10 cell
	/// square.
	/// </summary>
	public Vector2 root;
}

// the map's land: the town's blocks with their shop slots, the farm's blocks, and what the player owns of them
public class Landmark : MonoBehaviour {
	public static Landmark instance;
	/// <summary>
	/// By default one paid town block and only the first farm block are owned.
	/// </summary>
	public static int townOwned = 1;
	public static int farmOwned = 0;
	public static Dictionary<Vector2, Value> allBricks = new Dictionary<Vector2, Value>();
	public static List<Value> rootNests = new List<Value>();

	public Vector2[] blockRoots;
	public int beachRoot = 2;
	public Vector2[] townLevels;
	public Vector2[] farmLevels;
	public FarmBlock[] farmBlocks;
	public int slotsPerBlock = 4;

	void Awake() {
		instance = this;
	}

	public static void load(JSONObject save) {
		// A missing field falls back to the defaults; both values are stored as strings.
		townOwned = save.HasField("town") ? int.Parse(save.GetField("town").str) : 1;
		farmOwned = save.HasField("farm") ? int.Parse(save.GetField("farm").str) : 0;
	}

	public static JSONObject serialize() {
		JSONObject res = new JSONObject(JSONObject.Type.OBJECT);
		res.AddField("town", townOwned.ToString());
		res.AddField("farm", farmOwned.ToString());
		return res;
	}

	/// <summary>
	/// Block 0, the beach and the last block are always owned. Block 1 needs townOwned of at least
	/// 1, and any later block b needs b − 1 ≤ townOwned. For example, with townOwned 2, block 3 is
	/// owned and block 4 is not.
	/// </summary>
	public static bool townBlockOwned(int block) {
		if (block == 0 || block == instance.beachRoot || block == instance.blockRoots.Length - 1)
			return true;
		return block == 1 ? townOwned >= 1 : block - 1 <= townOwned;
	}

	// a container for each block, and the empty shop slots of the owned town
	public static void build() {
		// Clearing both tables lets build run again for a new map root, so the containers line up
		// with the new indices.
		rootNests.Clear();
		allBricks.Clear();
		// Container i serves block i, which slotBind reads from slot.x.
		for (int i = 0; i < instance.blockRoots.Length; i++) {
			Value block = PlayerEntities.mapRoot.Invoke("CreateContainer", "block", i);
			block.Invoke("moveTo", (int)instance.blockRoots[i].x, (int)instance.blockRoots[i].y, 0);
			rootNests.Add(block);
		}
		openSlots();
	}

	public static void openSlots() {
		// Bricks are skipped for the first block, the last block, the beach and unowned blocks.
		// Slots already opened are kept, so a second call after buying a block adds only that
		// block's slots.
		for (int i = 1; i < instance.blockRoots.Length - 1; i++) {
			if (i == instance.beachRoot || !townBlockOwned(i))
				continue;
			for (int n = 0; n < instance.slotsPerBlock; n++) {
				Vector2 slot = new Vector2(i, n);
				if (allBricks.ContainsKey(slot))
					continue;
				allBricks[slot] = PlayerEntities.mapRoot.Invoke("CreateEntity", "brick", -1);
				slotBind(allBricks[slot], slot);
			}
		}
	}

	public static void slotBind(Value clip, Vector2 slot) {
		// An index outside the containers is ignored, which covers freeSlot's (-1, 0) answer.
		if (slot.x < 0 || slot.x >= rootNests.Count)
			return;
		rootNests[(int)slot.x].Invoke("addIsoChild", clip);
		// Slots form two columns four cells apart, and the row index truncates. For example, slot
		// 3 gives column 3 % 2 = 1 and row (int)1.5 = 1, so x = y = 4·cSize.
		clip.SetMember("x", (int)(slot.y % 2) * 4 * (int)Entities.cSize);
		clip.SetMember("y", (int)(slot.y / 2) * 4 * (int)Entities.cSize);
	}

	// a map point on the owned farm: the cells of farmBlocks 0 to farmOwned, each a square of 10 cells from its root
	public static bool farmLand(double x, double y) {
		// Flooring keeps points left of or above the origin in negative cells instead of cell 0.
		int cellX = Mathf.FloorToInt((float)(x / Entities.cSize));
		int cellY = Mathf.FloorToInt((float)(y / Entities.cSize));
		// farmOwned counts blocks beyond the first, so 0 means only farmBlocks[0] is tested.
		for (int i = 0; i <= farmOwned && i < instance.farmBlocks.Length; i++) {
			Vector2 root = instance.farmBlocks[i].root;
			if (cellX >= root.x && cellX < root.x + 10 && cellY >= root.y && cellY < root.y + 10)
				return true;
		}
		return false;
	}

	/// <summary>
	/// The limit grows by one per paid town block: with townOwned 1 it is 3.
	/// </summary>
	public static int getThashLimit() {
		return 2 + townOwned;
	}

	// trash left by the tourists, on a road of the owned town
	public static void spawnGarbage(int count) {
		Plant prefab = (Plant)Entities.GetEntityPrefab("tr_trash");
		for (int i = 0; i < count; i++) {
			int block;
			// The upper bound of Range(int, int) is exclusive, so the last block is never picked.
			// The loop retries until it draws an owned block, and block 0 is always owned.
			do
				block = UnityEngine.Random.Range(0, instance.blockRoots.Length - 1);
			while (!townBlockOwned(block));
			// The crossroad point is divided into cells, because Plant.init multiplies by cSize
			// again.
			Vector2 spot = Trailer.getCrossroad(block, UnityEngine.Random.Range(0, 4)) / Entities.cSize;
			Plant trash = prefab.GetClone();
			trash.init(PlayerEntities.assignID, spot.x, spot.y);
			PlayerEntities.cityRoot.Invoke("addIsoChild", trash.Visuals);
			PlayerEntities.instance.wildEntities.Add(trash);
		}
		// Marks the new entities for saving.
		PlayerEntities.needResave = true;
		GUID.playTourist(true);
	}
}
