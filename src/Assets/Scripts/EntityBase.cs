using System;
using UnityEngine;
using Scaleform;

[Serializable]
public class EntityBase {
	public int ID;
	public string name = string.Empty;
	public EntityTypes WhoAmI = EntityTypes.NONE;
	public int iconID;
	public Vector2 pos;
	[NonSerialized]
	public Value Visuals;
	[NonSerialized]
	public string lastAnim = string.Empty;
	[NonSerialized]
	public JSONObject lastSave;
	[NonSerialized]
	public bool needResave;
	protected int actualBubble = -1;
	private bool reverted;

	public bool revert {
		get { return reverted; }
		set {
			reverted = value;
			if (Visuals != null)
				Visuals.SetMember("reverse", value);
		}
	}

	public virtual int bubble {
		get { return actualBubble; }
		set {
			if (value == actualBubble)
				return;
			actualBubble = value;
			if (Visuals != null)
				Visuals.Invoke("bubble", actualBubble, 1);
		}
	}

	public virtual bool timerOn {
		get { return false; }
	}

	// a tap on what has no menu of its own only brings it into view
	public virtual void OnClick() {
		if (Visuals != null)
			CameraMovie.centerOn(Visuals);
	}

	// the game's per-second step
	public virtual void Update() {
		if (needResave)
			PlayerEntities.needResave = true;
	}

	public virtual void boost() {
		Debug.Log(name + " has no timer to boost");
	}

	public void playAnimation(View look) {
		if (look == null || Visuals == null)
			return;
		lastAnim = look.name;
		// a delayed one waits in the clock's queue, and plays if nothing else was played meanwhile
		if (look.loop == loopType.DELAYED)
			Clocks.animQueue.Add(new ForAnim(this, look.name, 1f));
		else
			Visuals.Invoke("playAnim", look.name, look.loop == loopType.PERMANENT);
	}

	// a save keeps the entity's name and its map cell
	protected void saveCell(JSONObject save) {
		save.AddField("asset", name);
		save.AddField("posX", ((int)(pos.x / Entities.cSize)).ToString());
		save.AddField("posY", ((int)(pos.y / Entities.cSize)).ToString());
	}

	protected void loadCell(JSONObject save) {
		pos = new Vector2(int.Parse(save.GetField("posX").str) * Entities.cSize, int.Parse(save.GetField("posY").str) * Entities.cSize);
	}

	// faces the point it walks to
	public void revCalibrate(Vector2 target) {
		revert = target.x - pos.x > target.y - pos.y;
	}
}
