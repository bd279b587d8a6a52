/*
 * A town decoration placed on the map movie and saved as JSON with its cell, an "unfinished" flag
 * and a "revert" flag. Loading reads the cell and flags, then draws it. Saving reuses lastSave
 * until needResave is set. A tap on an unfinished one opens the repair menu, and finish() shows it
 * ready and brings its tourists.
 */
using System;
using UnityEngine;
using Scaleform;

// a decoration of the town; an unfinished one is built with goods, and then brings its tourists
[Serializable]
public class Decor : EntityBase {
	public ItemStack[] toBuild = new ItemStack[0];
	public int tourBonus;
	[NonSerialized]
	public bool ready = true;

	/// <summary>
	/// MemberwiseClone is shallow, so the clone shares the prefab's toBuild array.
	/// </summary>
	public Decor GetClone() {
		return (Decor)MemberwiseClone();
	}

	public void init(int newID, Value val) {
		ID = newID;
		// With no existing view, the map root creates one for this name and ID.
		Visuals = val ?? PlayerEntities.mapRoot.Invoke("CreateEntity", name, ID);
		Visuals.SetMember("objectID", ID);
		Visuals.Invoke("moveTo", (int)pos.x, (int)pos.y, 0);
		Visuals.Invoke("playAnim", ready ? "ready" : "build", false);
		needResave = true;
	}

	public void init(int newID, JSONObject data) {
		loadCell(data);
		// ready is simply the absence of "unfinished", matching serialize.
		ready = !data.HasField("unfinished");
		init(newID, (Value)null);
		// revert is set after init, so Visuals exists and the setter passes the flag on to the
		// movie.
		revert = data.HasField("revert");
	}

	public JSONObject serialize() {
		// The cached save is reused until something sets needResave.
		if (lastSave != null && !needResave)
			return lastSave;
		lastSave = new JSONObject(JSONObject.Type.OBJECT);
		saveCell(lastSave);
		if (!ready)
			lastSave.AddField("unfinished", string.Empty);
		if (revert)
			lastSave.AddField("revert", string.Empty);
		needResave = false;
		return lastSave;
	}

	public override void OnClick() {
		if (!ready)
			GUID.toRepairMenu(this);
		else
			base.OnClick();
	}

	public void finish() {
		ready = true;
		needResave = true;
		Visuals.Invoke("playAnim", "ready", false);
		GUID.repairMenu.Invoke("close");
		if (tourBonus > 0)
			bringTourists();
	}

	// more walkers in town: they arrive when their flight lands (DropReached -5)
	public void bringTourists() {
		Mobs.instance.walkers += tourBonus;
		PlayerItems.tourHid += tourBonus;
		new ItemFly("tourist", tourBonus, Visuals, true).goFly(0);
	}
}
