/*
 * A tourist entity, placed at the hotel entrance and walking between crossroads of owned town
 * blocks. Each arrival comes back through Reached, which does one of five things: removes it once
 * goodNeeded is "death"; lets it ask or leave inside a shop; sends it into a shop at its
 * crossroad; lets it ask on the road; or calls backOnTrail for the next leg. The fields asked,
 * goodNeeded, nested and curPos carry its state between those calls.
 */
using System.Collections.Generic;
using UnityEngine;

// a tourist: comes out of the hotel, walks the town's roads, asks for a good, and goes back when fed
public class SingleMob : EntityBase {
	public int animTick;
	public Vector2 curPos;
	public long dropTime;
	/// <summary>
	/// Empty while it wants nothing, a good's name after ask, or "death" once backOnTrail sends it
	/// home; Reached checks for "death" before anything else.
	/// </summary>
	public string goodNeeded = string.Empty;
	public OrArrow lastShift = OrArrow.left;
	/// <summary>
	/// The ID of the shop it entered; while nested, Reached looks the shop up by it.
	/// </summary>
	public int myShop;
	public bool nested;
	public bool tradeReady;
	/// <summary>
	/// Set by ask and cleared only on the wandering branch of backOnTrail, so a tourist that has
	/// asked neither enters a shop nor asks again until its next leg.
	/// </summary>
	private bool asked;

	private static Vector2 hotelRoot {
		// The last block root: the tourist's positions are kept relative to it, and the loop in
		// backOnTrail never picks that block.
		get { return Landmark.instance.blockRoots[Landmark.instance.blockRoots.Length - 1]; }
	}

	public SingleMob(bool host, string face) {
		ID = PlayerEntities.assignID;
		WhoAmI = EntityTypes.MOB;
		name = host ? Mobs.instance.hostName : (face != string.Empty ? face : Mobs.getRandomFace(Mobs.names, false));
		myShop = 1 - Landmark.instance.blockRoots.Length;
		pos = Mobs.instance.hotelEnter - hotelRoot;
		Visuals = PlayerEntities.mapRoot.Invoke("CreateEntity", name, ID);
		Landmark.rootNests[Landmark.rootNests.Count - 1].Invoke("addIsoChild", Visuals);
		Visuals.Invoke("moveTo", (int)pos.x, (int)pos.y, 0);
		// curPos is (block, corner); a new tourist starts at corner 3 or corner 1 of block 0, each
		// about half the time.
		curPos = new Vector2(0, Random.value > 0.5f ? 3 : 1);
		List<Vector2> trail = new List<Vector2> { pos, new Vector2(-999, -999), Trailer.getCrossroad((int)curPos.x, (int)curPos.y, moverType.mob) };
		Visuals.Invoke("playAnim", "moveLeft", true);
		// one that a finished decor brings out walks the trail that Mobs.waitTillWave hands it
		if (!Mobs.decoSpawn)
			MovementHandler.movers.Add(new SingleMover(this, trail, true));
	}

	// on to a neighbouring crossroad of its block; once fed, back into the hotel
	public void backOnTrail() {
		if (nested) {
			leaveShop(0);
			return;
		}
		List<Vector2> trail = new List<Vector2>();
		// Having asked, and with its good cleared since, it heads to crossroad (0,1) and then the
		// hotel entrance; the "death" mark makes Reached remove it on arrival.
		if (asked && goodNeeded == string.Empty) {
			goodNeeded = "death";
			trail.Add(Trailer.getCrossroad(0, 1, moverType.mob));
			trail.Add(new Vector2(-999, -999));
			trail.Add(Mobs.instance.hotelEnter - hotelRoot);
		}
		else {
			asked = false;
			goodNeeded = string.Empty;
			Vector2 here = Trailer.getCrossroad((int)curPos.x, (int)curPos.y, moverType.mob);
			List<Vector2> next = new List<Vector2>();
			// The candidates are the other corners of owned blocks, minus the last block, whose
			// crossroad lies within 8 cells (8 × 40 = 320 units) of the current one.
			for (int block = 0; block < Landmark.instance.blockRoots.Length - 1; block++)
				for (int corner = 0; corner < 4; corner++)
					if (Landmark.townBlockOwned(block) && (block != (int)curPos.x || corner != (int)curPos.y)
						&& Vector2.Distance(here, Trailer.getCrossroad(block, corner, moverType.mob)) <= 8 * Entities.cSize)
						next.Add(new Vector2(block, corner));
			curPos = next[Random.Range(0, next.Count)];
			Vector2 there = Trailer.getCrossroad((int)curPos.x, (int)curPos.y, moverType.mob);
			// The facing follows the larger axis of the step: from (0,0) to (100,-300), |dy| wins
			// and y falls, so the facing is up.
			lastShift = Mathf.Abs(there.x - here.x) > Mathf.Abs(there.y - here.y) ? (there.x > here.x ? OrArrow.right : OrArrow.left)
				: (there.y > here.y ? OrArrow.bottom : OrArrow.up);
			trail.Add(there);
		}
		Visuals.Invoke("playAnim", "moveLeft", true);
		MovementHandler.movers.Add(new SingleMover(this, trail));
	}

	public void Reached() {
		// Removal destroys its clip and, if its face is listed in Mobs.names, lowers that face's
		// count.
		if (goodNeeded == "death") {
			PlayerEntities.mapRoot.Invoke("DestroyEntity", Visuals);
			Mobs.instance.mobList.Remove(this);
			if (Mobs.names.ContainsKey(name))
				Mobs.names[name]--;
			return;
		}
		if (nested) {
			// in the shop it may ask for one of its goods, else it goes out after its time there
			if (!ask((TownShop)PlayerEntities.GetByID(myShop, EntityTypes.SHOP)))
				leaveShop(Mobs.instance.shopTime);
			return;
		}
		// Entering needs a shop in the slot of its current crossroad, no request yet, and the
		// shop's canEnter; it then walks to a random table, whose cell coordinates are scaled by
		// cSize.
		TownShop shop = PlayerEntities.getByActualSlot(curPos);
		if (shop != null && !asked && shop.canEnter(name)) {
			myShop = shop.ID;
			Visuals.Invoke("playAnim", "moveLeft", true);
			MovementHandler.movers.Add(new SingleMover(this, new List<Vector2> { pos, new Vector2(-999, -999),
				shop.tables[Random.Range(0, shop.tables.Count)] * Entities.cSize }));
			return;
		}
		if (!ask(null))
			backOnTrail();
	}

	private void leaveShop(float wait) {
		SingleMover leave = new SingleMover(this, new List<Vector2> { pos, new Vector2(-999, -999),
			Trailer.getCrossroad((int)curPos.x, (int)curPos.y, moverType.mob) });
		// The walk out is mounted and stays paused for wait seconds before it moves; backOnTrail
		// passes 0, and Reached passes the shop time.
		leave.mounted = true;
		leave.pause(wait, true);
		MovementHandler.movers.Add(leave);
	}

	// a good of the shop it is in, or of the road's
	private bool ask(TownShop shop) {
		// It asks only with no open request, fewer than three entries in Mobs.askers, a random
		// draw below 0.5 and Traning inactive.
		if (asked || Mobs.askers.Count >= 3 || Random.value >= 0.5f || Traning.isActive)
			return false;
		asked = true;
		goodNeeded = Mobs.getRandomGood(shop);
		tradeReady = true;
		// The request lapses relative to Clocks.time plus the ask time, and animTick restarts from
		// zero.
		dropTime = Clocks.time + Mobs.instance.askTime;
		animTick = 0;
		Visuals.Invoke("bubble", Items.GetItemType(goodNeeded).iconID, 1);
		Visuals.Invoke("playAnim", "hungry", false);
		Mobs.askers.Add(this);
		return true;
	}
}
