using System.Collections.Generic;
using UnityEngine;

// a tourist: comes out of the hotel, walks the town's roads, asks for a good, and goes back when fed
public class SingleMob : EntityBase
{
	public int animTick;
	public Vector2 curPos;
	public long dropTime;
	public string goodNeeded = string.Empty;
	public OrArrow lastShift = OrArrow.left;
	public int myShop;
	public bool nested = true;
	public bool tradeReady;
	private bool asked;

	private static Vector2 hotelRoot
	{
		get { return Landmark.instance.blockRoots[Landmark.instance.blockRoots.Length - 1]; }
	}

	public SingleMob(bool host, string face)
	{
		ID = PlayerEntities.assignID;
		WhoAmI = EntityTypes.MOB;
		name = host ? Mobs.instance.hostName : (face != string.Empty ? face : Mobs.getRandomFace(Mobs.names, false));
		myShop = 1 - Landmark.instance.blockRoots.Length;
		pos = Mobs.instance.hotelEnter - hotelRoot;
		Visuals = PlayerEntities.mapRoot.Invoke("CreateEntity", name, ID);
		Landmark.rootNests[Landmark.rootNests.Count - 1].Invoke("addIsoChild", Visuals);
		Visuals.Invoke("moveTo", (int)pos.x, (int)pos.y, 0);
		curPos = new Vector2(0, Random.value > 0.5f ? 3 : 1);
		List<Vector2> trail = new List<Vector2> { pos, new Vector2(-999, -999), Trailer.getCrossroad((int)curPos.x, (int)curPos.y, moverType.mob) };
		Visuals.Invoke("playAnim", "moveLeft", true);
		MovementHandler.movers.Add(new SingleMover(this, trail, true));
	}

	// on to a neighbouring crossroad of its block; once fed, back into the hotel
	public void backOnTrail()
	{
		List<Vector2> trail = new List<Vector2>();
		if (asked && goodNeeded == string.Empty)
		{
			goodNeeded = "death";
			trail.Add(Trailer.getCrossroad(0, 1, moverType.mob));
			trail.Add(new Vector2(-999, -999));
			trail.Add(Mobs.instance.hotelEnter - hotelRoot);
		}
		else
		{
			asked = false;
			goodNeeded = string.Empty;
			int num = (int)curPos.y ^ (Random.value > 0.5f ? 1 : 2);
			lastShift = (num ^ (int)curPos.y) == 1 ? OrArrow.right : OrArrow.bottom;
			curPos = new Vector2(curPos.x, num);
			trail.Add(Trailer.getCrossroad((int)curPos.x, num, moverType.mob));
		}
		Visuals.Invoke("playAnim", "moveLeft", true);
		MovementHandler.movers.Add(new SingleMover(this, trail));
	}

	public void Reached()
	{
		if (goodNeeded == "death")
		{
			PlayerEntities.mapRoot.Invoke("DestroyEntity", Visuals);
			Mobs.instance.mobList.Remove(this);
			if (Mobs.names.ContainsKey(name))
				Mobs.names[name]--;
			return;
		}
		if (!asked && Mobs.askers.Count < 3 && Random.value < 0.5f && !Traning.isActive)
		{
			asked = true;
			goodNeeded = Mobs.getRandomGood(null);
			tradeReady = true;
			dropTime = Clocks.time + Mobs.instance.askTime;
			animTick = 0;
			Visuals.Invoke("bubble", Items.GetItemType(goodNeeded).iconID, 1);
			Visuals.Invoke("playAnim", "hungry", false);
			Mobs.askers.Add(this);
			return;
		}
		backOnTrail();
	}
}
