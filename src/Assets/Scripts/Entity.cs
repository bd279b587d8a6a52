/*
 * A farm entity that moves through its states. In an IDLE state, setJob pays the needs of a BUSY
 * state and starts its timer. Once Clocks.time reaches currentTimer, status reads READY, and
 * harvest pays out the drops and exp, then returns to the idle state. A factory can queue jobs in
 * jobStack, and harvest starts the next one. A worker friend shortens running timers by
 * buffFromLevel, and serialize and the JSON init keep the same fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Scaleform;

// a farm entity: gardenbed, factory or animal, driven by its states
[Serializable]
public class Entity : EntityBase {
	/// <summary>
	/// The states list is shared with the prefab by GetClone, so it must not be changed per entity.
	/// </summary>
	public List<EntityState> states = new List<EntityState>();
	public int stackSlotBase = 1;
	public int StackSlotMax = 1;

	[NonSerialized]
	public EntityState currentState;
	/// <summary>
	/// -1 means no timer; serialize writes "time" only when it is 0 or more.
	/// </summary>
	[NonSerialized]
	public long currentTimer = -1;
	[NonSerialized]
	public long startTime;
	[NonSerialized]
	public List<string> jobStack = new List<string>();
	/// <summary>
	/// How many jobs a factory may queue. init raises it to at least stackSlotBase, and it is saved
	/// only when it is above the base.
	/// </summary>
	[NonSerialized]
	public int stackSlotAvail;
	[NonSerialized]
	public string worker = string.Empty;
	/// <summary>
	/// 0 means the entity has no nest; the bubble setter checks this.
	/// </summary>
	[NonSerialized]
	public int nestID;
	[NonSerialized]
	public bool onHarvest;

	/// <summary>
	/// Shallow copy, but with its own jobStack so that clones never share a queue.
	/// </summary>
	public Entity GetClone() {
		Entity res = (Entity)MemberwiseClone();
		res.jobStack = new List<string>();
		return res;
	}

	public EntityState GetStateByName(string stateName) {
		foreach (EntityState state in states)
			if (state.name == stateName)
				return state;
		return null;
	}

	/// <summary>
	/// The first IDLE state; with none, states[0], which throws on an empty list.
	/// </summary>
	private EntityState idleState {
		get {
			foreach (EntityState state in states)
				if (state.type == StateType.IDLE)
					return state;
			return states[0];
		}
	}

	// a BUSY state whose time is up is READY
	public StateType status {
		// READY is worked out, not stored. A BUSY state with currentTimer 1060 reads READY once
		// Clocks.time reaches 1060.
		get {
			if (currentState == null)
				return StateType.NONE;
			if (currentState.type == StateType.BUSY && currentTimer <= Clocks.time)
				return StateType.READY;
			return currentState.type;
		}
	}

	public override bool timerOn {
		get { return currentState != null && currentState.type == StateType.BUSY && currentTimer > Clocks.time; }
	}

	/// <summary>
	/// Start 1000, timer 1120, now 1030 gives 100 × 30 / 120 = 25. It gives 100 when no timer runs
	/// or the span is not positive.
	/// </summary>
	public float percent {
		get {
			if (!timerOn || currentTimer <= startTime)
				return 100f;
			return 100f * (Clocks.time - startTime) / (currentTimer - startTime);
		}
	}

	public string timeToReady() {
		return Clocks.secToStr(Mathf.Max(0, currentTimer - Clocks.time));
	}

	/// <summary>
	/// Free when at most Entities.freeTime (60) is left; otherwise one ruby per started 300. For
	/// example, 61 left costs 1 and 301 left costs 2.
	/// </summary>
	private int boostPrice {
		get {
			long left = currentTimer - Clocks.time;
			if (left <= Entities.freeTime)
				return 0;
			return Mathf.CeilToInt(left / 300f);
		}
	}

	public string boostText() {
		return boostPrice.ToString();
	}

	/// <summary>
	/// 2% per level, capped at 50%: level 10 gives 0.2, and level 25 or more gives 0.5.
	/// </summary>
	public static float buffFromLevel(int level) {
		return Mathf.Min(0.5f, 0.02f * level);
	}

	/// <summary>
	/// An unknown or empty name falls back to the idle state. Visuals are created only once, and an
	/// animal's view is added to its nest's view.
	/// </summary>
	public void init(int newID, string stateName) {
		ID = newID;
		currentState = GetStateByName(stateName) ?? idleState;
		if (stackSlotAvail < stackSlotBase)
			stackSlotAvail = stackSlotBase;
		if (Visuals == null) {
			Visuals = PlayerEntities.mapRoot.Invoke("CreateEntity", name, ID);
			EntityBase nest = PlayerEntities.GetByID(nestID, EntityTypes.NEST);
			if (nest != null)
				nest.Visuals.Invoke("addEntity", Visuals);
			Visuals.Invoke("moveTo", (int)pos.x, (int)pos.y, 0);
		}
		Visuals.Invoke("playAnim", currentState.name, true);
	}

	/// <summary>
	/// Worker and jobs are read before init; "time" is read after it, because startTime needs the
	/// state init chose. Keeping data as lastSave lets an unchanged entity save the loaded JSON
	/// again.
	/// </summary>
	public void init(int newID, JSONObject data) {
		loadCell(data);
		if (data.HasField("slot"))
			stackSlotAvail = int.Parse(data.GetField("slot").str);
		// A saved worker is kept only if that friend still exists, and the friend is marked busy
		// again, since busy is not saved.
		if (data.HasField("worker") && Friends.instance.friends.ContainsKey(data.GetField("worker").str)) {
			worker = data.GetField("worker").str;
			Friends.instance.friends[worker].busy = true;
		}
		if (data.HasField("jobs"))
			jobStack.AddRange(data.GetField("jobs").str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
		init(newID, data.HasField("state") ? data.GetField("state").str : string.Empty);
		if (data.HasField("time")) {
			currentTimer = long.Parse(data.GetField("time").str);
			startTime = currentTimer - currentState.time;
		}
		revert = data.HasField("revert");
		lastSave = data;
	}

	public virtual JSONObject serialize() {
		if (lastSave != null && !needResave)
			return lastSave;
		JSONObject res = new JSONObject(JSONObject.Type.OBJECT);
		saveCell(res);
		res.AddField("state", currentState.name);
		if (currentTimer >= 0)
			res.AddField("time", currentTimer.ToString());
		if (stackSlotAvail > stackSlotBase)
			res.AddField("slot", stackSlotAvail.ToString());
		if (jobStack.Count > 0)
			res.AddField("jobs", string.Join(",", jobStack));
		if (worker != string.Empty)
			res.AddField("worker", worker);
		if (revert)
			res.AddField("revert", string.Empty);
		lastSave = res;
		needResave = false;
		return res;
	}

	/// <summary>
	/// An animal in a nest shows its bubble on the nest instead of on its own view.
	/// </summary>
	public override int bubble {
		get { return actualBubble; }
		set {
			if (nestID == 0) {
				base.bubble = value;
				return;
			}
			actualBubble = value;
			EntityBase nest = PlayerEntities.GetByID(nestID, EntityTypes.NEST);
			if (nest != null)
				nest.bubble = value;
		}
	}

	protected List<EntityState> busyStates() {
		List<EntityState> res = new List<EntityState>();
		foreach (EntityState state in states)
			if (state.type == StateType.BUSY)
				res.Add(state);
		return res;
	}

	/// <summary>
	/// Animals pass the tap to their nest. A ready factory harvests first and then opens its menus.
	/// Other entities pick the seed menu or the timer menu by status.
	/// </summary>
	public override void OnClick() {
		if (WhoAmI == EntityTypes.ANIMAL) {
			PlayerEntities.TapHandler(nestID);
			return;
		}
		MainMC.lastTap = ID;
		if (!Traning.isActive)
			CameraMovie.centerOn(Visuals);
		if (WhoAmI == EntityTypes.FACTORY) {
			if (status == StateType.READY)
				harvest();
			openUp();
		}
		else if (status == StateType.IDLE)
			GUID.toSeedMenu(busyStates(), this);
		else if (status == StateType.READY)
			GUID.toSeedMenu(new List<EntityState> { idleState }, this);
		else if (timerOn)
			GUID.toTimerMenu(this);
	}

	public void openUp() {
		if (WhoAmI == EntityTypes.ANIMAL) {
			OnClick();
			return;
		}
		GUID.toSeedMenu(busyStates(), this);
		GUID.toTaskMenu(this);
	}

	// an item of the seed menu dropped on this entity: a BUSY state starts, the IDLE one harvests
	public virtual bool action(string stateName) {
		// Returns false for an unknown name, or when the IDLE state is chosen but nothing is
		// ready.
		EntityState state = GetStateByName(stateName);
		if (state == null)
			return false;
		if (state.type == StateType.BUSY)
			return setJob(stateName);
		if (state.type != StateType.IDLE || status != StateType.READY)
			return false;
		harvest();
		return true;
	}

	/// <summary>
	/// Drops pay their minCount amounts. A queued job starts at once without paying again, because
	/// setJob paid when it was queued.
	/// </summary>
	protected void harvest() {
		foreach (DropItem drop in currentState.stateDrop.dropItems)
			PlayerItems.AddItem(drop.itemType, drop.minCount, Visuals, true);
		PlayerItems.AddItem("exp", currentState.stateDrop.exp, Visuals, true);
		SoundControl.PlaySound("harvest", true);
		currentState = idleState;
		currentTimer = -1;
		bubble = -1;
		needResave = true;
		if (jobStack.Count > 0) {
			string next = jobStack[0];
			jobStack.RemoveAt(0);
			start(GetStateByName(next));
		}
		else
			Visuals.Invoke("playAnim", currentState.name, true);
	}

	/// <summary>
	/// With a worker at level 5, buff is 0.1, so a state with time 120 ends at now + 108.
	/// </summary>
	private void start(EntityState state) {
		float buff = 0f;
		if (worker != string.Empty && Friends.instance.friends.ContainsKey(worker))
			buff = buffFromLevel(Friends.instance.friends[worker].level);
		currentState = state;
		startTime = Clocks.time;
		currentTimer = Clocks.time + (long)(state.time * (1f - buff));
		bubble = -1;
		needResave = true;
		Visuals.Invoke("playAnim", state.name, true);
	}

	/// <summary>
	/// A busy factory queues the job while jobStack has room; any other case needs the current
	/// state to be IDLE, so a READY non-factory refuses. For example, with wheat:3 needed and 1
	/// owned, the window asks for 2 wheat. A factory job that would use up the last of a SEED item
	/// asks first while GUID.seedLock is set, and every accepted job sets it.
	/// </summary>
	public bool setJob(string stateName) {
		EntityState state = GetStateByName(stateName);
		if (state == null || state.type != StateType.BUSY || Player.instance.level < state.PlayerLevel)
			return false;
		bool queue = WhoAmI == EntityTypes.FACTORY && currentState.type == StateType.BUSY;
		if ((queue && jobStack.Count >= stackSlotAvail) || (!queue && currentState.type != StateType.IDLE))
			return false;
		List<ItemStack> missing = new List<ItemStack>();
		List<string> lastSeeds = new List<string>();
		foreach (ItemStack need in state.requiredItems) {
			int has = PlayerItems.itemCount(need.typeName);
			if (has < need.count)
				missing.Add(new ItemStack(need.typeName, need.count - has));
			else if (has == need.count && Items.GetItemType(need.typeName).category == ItemCategory.SEED)
				lastSeeds.Add(need.typeName);
		}
		if (missing.Count > 0) {
			GUID.toNAWindow(this, stateName, missing.ToArray());
			return false;
		}
		if (WhoAmI == EntityTypes.FACTORY && lastSeeds.Count > 0 && GUID.seedLock) {
			GUID.toLastSeed(lastSeeds, this, stateName);
			return false;
		}
		GUID.seedLock = true;
		PlayerItems.pay(state.requiredItems, Visuals);
		if (queue)
			jobStack.Add(stateName);
		else
			start(state);
		StoryList.onFarmState(name, stateName);
		Traning.call(false, stateName);
		return true;
	}

	// the menu moves to the next entity of this kind in that state, or closes
	public void tryFindGardenBed(StateType type) {
		if (status == type) {
			OnClick();
			return;
		}
		foreach (Entity ent in PlayerEntities.instance.farmEntities)
			if (ent.WhoAmI == WhoAmI && ent.status == type) {
				ent.OnClick();
				return;
			}
		GUID.seedMenu.Invoke("close");
	}

	/// <summary>
	/// Rubies are taken only when the price is above 0. Setting the timer to now makes status
	/// READY, so Update shows the bubble.
	/// </summary>
	public override void boost() {
		if (!timerOn)
			return;
		int price = boostPrice;
		if (price > 0 && !PlayerItems.RemoveItem("ruby", price, Visuals, "Time boost"))
			return;
		NerdFlurry.log("Speed-up", NerdFlurry.str("Entity", name) + NerdFlurry.num("Cost", price), false);
		currentTimer = Clocks.time;
		needResave = true;
		Update();
		GUID.timerMenu.Invoke("close");
		if (WhoAmI == EntityTypes.FACTORY && GUID.taskMenu.GetMember("isOpen").GetBool())
			GUID.toTaskMenu(this);
	}

	public override void Update() {
		base.Update();
		// The bubble is set once per READY; harvest and start put it back to -1.
		if (status == StateType.READY && actualBubble < 0) {
			bubble = currentState.getIcon();
			needResave = true;
		}
		if (timerOn && GUID.timerMenu.GetMember("isOpen").GetBool() && GUID.timerMenu.GetMember("objectID").GetInt() == ID) {
			GUID.timerMenu.GetMember("txtTimer").SetMember("text", timeToReady());
			GUID.timerMenu.SetMember("fltTimer", (double)percent);
		}
		// Animals have a 5% chance per step to walk within their nest.
		if (WhoAmI == EntityTypes.ANIMAL && UnityEngine.Random.value < 0.05f) {
			Petholder nest = PlayerEntities.GetByID(nestID, EntityTypes.NEST) as Petholder;
			if (nest != null)
				nest.goWalk(this);
		}
	}

	// an animal that walked to its spot shows its state again
	public void dropViewState() {
		Visuals.Invoke("playAnim", currentState.name, true);
	}

	/// <summary>
	/// A friend works at one entity at a time: earlier bindings are removed first, which also gives
	/// back their time. Then the remaining time shrinks, so 100 left at level 5 becomes 90. A
	/// friendID that isn't in the dictionary throws KeyNotFoundException.
	/// </summary>
	public void setWorker(string friendID) {
		foreach (Entity ent in PlayerEntities.instance.farmEntities)
			if (ent.worker == friendID)
				ent.removeWorker();
		removeWorker();
		worker = friendID;
		Friend friend = Friends.instance.friends[friendID];
		friend.busy = true;
		if (timerOn)
			currentTimer = Clocks.time + (long)((currentTimer - Clocks.time) * (1f - buffFromLevel(friend.level)));
		needResave = true;
		Friends.instance.needResave = true;
	}

	// the running job gets back the time that the worker's bonus cut
	public void removeWorker() {
		if (worker != string.Empty && Friends.instance.friends.ContainsKey(worker)) {
			Friends.instance.friends[worker].busy = false;
			if (timerOn)
				currentTimer = Clocks.time + (long)Math.Round((currentTimer - Clocks.time) / (1f - buffFromLevel(Friends.instance.friends[worker].level)));
		}
		worker = string.Empty;
		needResave = true;
	}
}
