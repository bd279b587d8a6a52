/*
 * A plant's maxDrops falls by one each time base.action accepts an IDLE state, until it reaches
 * zero. A spent plant offers only the cut state named after its tool. Cutting spends one tool,
 * grants the cut state's drops and exp, and removes the plant from the map. The remaining drops
 * are written to the save when the plant counts as changed, and PlayerEntities.load restores them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// a tree (or the trash): grows its fruit maxDrops times, then only its tool cuts it down
[Serializable]
public class Plant : Entity {
	public string fruitName = string.Empty;
	public string myTool = "axe";
	public int maxDrops = 3;
	/// <summary>
	/// Not saved; PlayerEntities.serialize leaves out a wild plant whose terrID is -1.
	/// </summary>
	[NonSerialized]
	public int terrID = 0;

	public new Plant GetClone() {
		return (Plant)base.GetClone();
	}

	public void init(int newID, float x, float y) {
		// x and y come in cells, and pos is kept in map units.
		pos = new Vector2(x * Entities.cSize, y * Entities.cSize);
		init(newID, string.Empty);
	}

	public override JSONObject serialize() {
		// Read before base.serialize runs, so the drops field is written just when the plant
		// counted as changed or had never been saved.
		bool changed = needResave || lastSave == null;
		JSONObject res = base.serialize();
		if (changed)
			res.AddField("drops", maxDrops.ToString());
		return res;
	}

	private EntityState cutState {
		get { return GetStateByName("cut_" + myTool); }
	}

	public override void OnClick() {
		MainMC.lastTap = ID;
		if (!Traning.isActive)
			CameraMovie.centerOn(Visuals);
		// A spent plant offers only cutting, and a running timer opens the timer menu instead of
		// the usual one.
		if (maxDrops == 0)
			GUID.toSeedMenu(new List<EntityState> { cutState }, this);
		else if (timerOn)
			GUID.toTimerMenu(this);
		else
			base.OnClick();
	}

	public override bool action(string stateName) {
		if (stateName.StartsWith("cut_")) {
			// A cut succeeds only on a spent plant, and only through the state for the current
			// tool.
			if (maxDrops != 0 || stateName != cutState.name)
				return false;
			// Without the tool, the not-available window opens and the plant stays as it was.
			if (!PlayerItems.RemoveItem(myTool, 1, Visuals)) {
				GUID.toNAWindow(this);
				return false;
			}
			// -1 keeps maxDrops != 0, so a second cut request is refused.
			maxDrops = -1;
			foreach (DropItem drop in cutState.stateDrop.dropItems)
				PlayerItems.AddItem(drop.itemType, drop.minCount, Visuals, true);
			PlayerItems.AddItem("exp", cutState.stateDrop.exp, Visuals, true);
			PlayerEntities.remove(this);
			GUID.seedMenu.Invoke("close");
			Traning.call(false, stateName);
			return true;
		}
		if (!base.action(stateName))
			return false;
		// Only an accepted IDLE state counts as a harvest. For example, with 3 drops the third
		// harvest leaves 0, and no new busy job starts.
		if (GetStateByName(stateName).type == StateType.IDLE && maxDrops > 0) {
			maxDrops--;
			if (maxDrops > 0)
				setJob(firstBusy);
		}
		return true;
	}

	public string firstBusy {
		get {
			List<EntityState> busy = busyStates();
			// Empty when the plant has no busy state.
			return busy.Count > 0 ? busy[0].name : string.Empty;
		}
	}

	public void tryFindPlant(StateType type) {
		tryFindGardenBed(type);
	}
}
