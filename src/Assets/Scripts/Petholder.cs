/*
 * Holds a group of pet entities, each placed on one of twelve fixed slots, and keeps their
 * placement, display objects, save data and click menus in step. myIDs maps each pet ID to its
 * slot index; addPet and goWalk pick a random free slot from it. Loading goes through the JSON
 * init, which rebuilds pets from the prefab named myPetName. serialize returns a cached JSON
 * object until this holder or any pet is flagged for resave.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Scaleform;

[Serializable]
public class Petholder : EntityBase 
{	
	public string myPetName;
	public List<Entity> petsInside;
	[NonSerialized]
	public Dictionary<int, int> myIDs;
	public int stackSlotBase, StackSlotMax;
	[NonSerialized]
	public int stackSlotAvail;
	public int dropspot=3;
	public static int lastNest=-1;

	/// <summary>
	/// Slot offsets in unscaled units. addPet multiplies them by dropspot, so slot 4, (30,70),
	/// becomes (90,210) with the default of 3.
	/// </summary>
	public static Vector2[] points=new Vector2[]{new Vector2(10,50),new Vector2(10,70),new Vector2(30,30),new Vector2(30,50),new Vector2(30,70),new Vector2(50,10),new Vector2(50,30),new Vector2(50,50),new Vector2(50,70),new Vector2(70,10),new Vector2(70,30),new Vector2(70,50)};

	public void addPet(Entity newPet){
		petsInside.Add (newPet);
		newPet.nestID = ID;
		// The -1 placeholder keeps this pet's own entry from occupying a slot in the free-slot
		// scan. At least one of the twelve slots must be free, or the empty list cannot be
		// indexed.
		myIDs[newPet.ID]=-1;
		List<int> avPoints=new List<int>();
		for (int i=0; i<points.Length; i++) {
			if (!myIDs.ContainsValue(i))avPoints.Add(i);
		}
		myIDs[newPet.ID]=avPoints[UnityEngine.Random.Range(0,avPoints.Count)];
		newPet.pos = new Vector2(points [myIDs[newPet.ID]].x * dropspot, points [myIDs[newPet.ID]].y * dropspot);
		if (Visuals!=null && !Visuals.IsNull() && newPet.Visuals!=null && !newPet.Visuals.IsNull() )
		{
			Visuals.Invoke ("addEntity", newPet.Visuals);
			newPet.Visuals.Invoke ("moveTo", (int)newPet.pos.x, (int)newPet.pos.y, 0);
			Visuals.Invoke("order");
		}
		needResave = true;
	}

	/// <summary>
	/// True only when no pet has changed since the last save, letting serialize reuse lastSave.
	/// </summary>
	private bool stillPet(){
		for (int i=0; i<petsInside.Count; i++) {
			if (petsInside[i].needResave)return false;
		}
		return true;
	}

	public Petholder GetClone () {
		// The memberwise copy would share the pet list and slot map with the source, so both are
		// replaced and the position is zeroed.
		Petholder newNest = (Petholder)base.MemberwiseClone();
		newNest.petsInside=new List<Entity>();
		newNest.myIDs=new Dictionary<int, int>();
		newNest.pos=new Vector2(0,0);
		return newNest;
	}
		
	public void init(int newID, Value val)
	{
		if (val != null) {
			Visuals = val;
			Visuals.SetMember("objectID", newID);
			// Snaps the existing display object to the grid. With a cell size of 20, an x of 47
			// rounds to 2 cells, giving 40.
			int tempX = Mathf.RoundToInt((float)Visuals.GetMember("x").GetNumber() / Entities.cSize);
			int tempY = Mathf.RoundToInt((float)Visuals.GetMember("y").GetNumber() / Entities.cSize);
			pos.x=tempX*Entities.cSize;
			pos.y=tempY*Entities.cSize;
			Visuals.Invoke("moveTo", (int)pos.x, (int)pos.y, 0);
		}
		init (newID, true);
	}

	public override int bubble {
		get {
			return actualBubble;
		}
		// The assigned value is used only to short-circuit. The shown bubble is recomputed as the
		// highest bubble among the pets, -1 when there are none, and is pushed to the display
		// object only when it changes.
		set {
			if (value==actualBubble)return;
			int newBubble=-1;
			for (int i=0; i<petsInside.Count; i++) {
				if (petsInside[i].bubble>newBubble)newBubble=petsInside[i].bubble;
			}
			if (newBubble==actualBubble)return;
			actualBubble=newBubble;

			Visuals.Invoke ("bubble", actualBubble,2);
		}
	}

	public void init(int newID, int x, int y, bool doneYet)
	{
		pos.x=x*Entities.cSize;
		pos.y=y*Entities.cSize;
		init (newID, doneYet);
	}

	private void init(int newID, bool doneYet=true)
	{
		ID=newID;
		// Garden beds never create their own display object here. A newly created object also
		// re-attaches every pet's visual at its stored position.
		if (Visuals == null && WhoAmI!=EntityTypes.GARDENBED) {
			Visuals = PlayerEntities.mapRoot.Invoke ("CreateEntity", name, ID);
			if (Visuals != null && !Visuals.IsNull ()) {
				Visuals.Invoke("moveTo", (int)pos.x, (int)pos.y, 0);
				for (int i=0; i<petsInside.Count; i++) {
					Visuals.Invoke ("addEntity", petsInside [i].Visuals);
					petsInside [i].Visuals.Invoke ("moveTo", (int)petsInside [i].pos.x, (int)petsInside [i].pos.y, 0);
				}
			}else Debug.LogError("Clip for "+name+" not found!");
		}
		// Stack slots never start below stackSlotBase.
		if (stackSlotAvail < stackSlotBase)
		{
			stackSlotAvail=stackSlotBase;
		}
		Visuals.SetMember ("orderType", "coords");
		if (doneYet)
			needResave = true;
	}

	public void init(int newID, JSONObject data)
	{
		int newX=0;
		int newY=0;
		if (data.HasField("posX"))
		{
			newX=int.Parse(data.GetField("posX").str);
		}
		if (data.HasField("posY"))
		{
			newY=int.Parse(data.GetField("posY").str);
		}
		if (data.HasField("slot"))
		{
			stackSlotAvail=int.Parse(data.GetField("slot").str);
		}
		// Position is loaded in grid cells and scaled in init. doneYet is false here, but the
		// method still ends with needResave set.
		init (newID, newX, newY, false);
		revert = data.HasField ("revert");

		if (data.HasField("pets"))
		{
			string tState;
			JSONObject tempAr=data.GetField("pets");

			foreach (JSONObject jsonPet in tempAr.list)
			{
				if (jsonPet.HasField("state"))
				{
					tState=jsonPet.GetField("state").str;
				}
				else
				{
					// Pets saved without a state start out hungry.
					tState="hungry";
				}
				Entity tPet=((Entity)Entities.GetEntityPrefab(myPetName)).GetClone();
				PlayerEntities.instance.farmEntities.Add(tPet);
				tPet.ID=PlayerEntities.assignID;
				// Slots are not saved, so each loaded pet gets a fresh random slot.
				addPet(tPet);
				tPet.init(tPet.ID, tState);
				if (jsonPet.HasField("time"))
				{
					tPet.currentTimer=long.Parse(jsonPet.GetField("time").str);
					// Restores the timer and backs startTime out from it using the state's
					// duration.
					tPet.startTime=tPet.currentTimer-tPet.currentState.time;
				}
			}
		}
		needResave=true;
	}

	public JSONObject serialize()
	{
		// The cached JSON is returned only when neither the holder nor any pet has changed.
		if (lastSave!=null && needResave==false && stillPet())
			return lastSave;

		JSONObject jsonNest = new JSONObject(JSONObject.Type.OBJECT);
		jsonNest.AddField("asset", name);
		// Positions are stored in whole grid cells, truncated by the int cast.
		jsonNest.AddField("posX", ((int)(pos.x/Entities.cSize)).ToString());
		jsonNest.AddField("posY", ((int)(pos.y/Entities.cSize)).ToString());

		if (revert)
			jsonNest.AddField ("revert", string.Empty);

		// The slot count is written only above the base, since init raises anything lower to
		// stackSlotBase anyway.
		if (stackSlotAvail>stackSlotBase)
			jsonNest.AddField ("slot", stackSlotAvail.ToString());

		if (petsInside.Count>0)
		{
			JSONObject petsArray=new JSONObject(JSONObject.Type.ARRAY);
			for (int i=0; i<petsInside.Count; i++)
			{
				JSONObject petsObject=new JSONObject(JSONObject.Type.OBJECT);
				petsObject.AddField("state", petsInside[i].currentState.name);
				if (petsInside[i].currentTimer>=0)
				{
					petsObject.AddField("time", petsInside[i].currentTimer.ToString());
				}
				petsArray.Add(petsObject);
			}
			jsonNest.AddField("pets", petsArray);
		}
		lastSave=jsonNest;
		needResave=false;
		for (int i=0; i<petsInside.Count; i++) {
			petsInside[i].needResave=false;
		}
		return jsonNest;
	}

	public override void OnClick()
	{
		// An empty holder opens shop page 1 instead of pet menus, closing other windows first if
		// the shop is not already open.
		if (petsInside.Count==0)
		{
			Shop.visuals.SetMember ("pageId", 1);
			if (!Shop.visuals.GetMember ("isOpen").GetBool ())
			{
				GUID.UIroot.Invoke ("closeAllWindows");
				Shop.visuals.Invoke ("open");
			}
			return;
		}
		SoundControl.PlaySound (myPetName, true);
		MainMC.lastTap = ID;
		if (!Traning.isActive)
			CameraMovie.centerOn (Visuals);
		
		// Index 0 marks hungry or harvesting pets, 1 fed pets whose timer is still running, and 2
		// any other named state.
		bool[] checks=new bool[3];
		for (int i=0; i<petsInside.Count; i++)
		{
			if (petsInside[i].currentState==null || petsInside[i].currentState.name==string.Empty)
				continue;
			if (petsInside[i].currentState.name==petStates.hungry.ToString() || petsInside[i].onHarvest)
				checks[0]=true;
			else if (petsInside[i].currentState.name==petStates.fed.ToString() && petsInside[i].currentTimer>Clocks.time)
				checks[1]=true;
			else checks[2]=true;
		}
		if (checks[1] && !Traning.isActive)
		{
			int tNest=-1;
			long tTime=long.MaxValue;
			for (int i=0; i<petsInside.Count; i++) {
				// Finds the busy, non-harvesting pet whose running timer ends soonest, for the
				// timer menu.
				if (petsInside[i].currentState!=null && petsInside[i].currentState.type==StateType.BUSY
					&& tTime>petsInside[i].currentTimer && petsInside[i].currentTimer>Clocks.time && !petsInside[i].onHarvest)
				{
					tNest=i;
					tTime=petsInside[i].currentTimer;
				}
			}
			if (tNest>=0)
				GUID.toTimerMenu (petsInside[tNest]);
			else GUID.timerMenu.Invoke ("close");
		}else GUID.timerMenu.Invoke ("close");
		if (checks[0] || checks[2])
		{
			List<EntityState> tempAvailableStates=new List<EntityState>();
			// petsInside[0] supplies the states. Pets in other states are offered hungry, and
			// hungry or harvesting pets are offered fed.
			if (checks[2])
				tempAvailableStates.Add(petsInside[0].GetStateByName(petStates.hungry.ToString()));
			if (checks[0])
				tempAvailableStates.Add(petsInside[0].GetStateByName(petStates.fed.ToString()));

			GUID.toSeedMenu (tempAvailableStates, petsInside[0]);
		}
		else GUID.seedMenu.Invoke ("close");
		lastNest=ID;
	}

	public void goWalk(Entity pet){
		// Ignores pets not held here or already moving. The pet's current slot stays in myIDs, so
		// a different free slot is chosen.
		if (!myIDs.ContainsKey (pet.ID) || MovementHandler.movers.Exists(m => m.mover==pet))return;
		List<int> avPoints=new List<int>();
		for (int i=0; i<points.Length; i++) {
			if (!myIDs.ContainsValue(i))avPoints.Add(i);
		}
		myIDs [pet.ID] = avPoints [UnityEngine.Random.Range (0, avPoints.Count)];
		MovementHandler.movers.Add(new SingleMover((EntityBase)pet, points[myIDs [pet.ID]], dropspot));
	}
}
