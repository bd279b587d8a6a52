using System;
using UnityEngine;
using Scaleform;

// the map movie (Buildings.swf): its view, and the events that it sends back
public class MainMC : Movie {
	public static MainMC instance = null;
	public static Value theMovie = null;
	public static bool ready = false;
	public static int lastTap = -1;
	public static string activeClass = string.Empty;
	public static string activeItem = string.Empty;

	private CameraMovie parent;
	private Vector2 offset = Vector2.zero;
	public Vector2 bottomRightBound = new Vector2(-2400f, -1600f);

	public MainMC(CameraMovie parent, SFManager sfmgr, SFMovieCreationParams cp)
		: base(sfmgr, cp) {
		this.parent = parent;
		this.SFMgr = sfmgr;
		instance = this;
	}

	public void OnRegisterSWFCallback(Value movieRef) {
		theMovie = movieRef;
		tryInit();
	}

	// once both movies are up, the game starts
	public static void tryInit() {
		if (ready || theMovie == null || InterfaceMC.theMovie == null)
			return;
		JSONObject cars = Profile.instance.part("cars");
		GUID.initPartial(InterfaceMC.theMovie);
		Game.instance.StartGame();
		GUID.initFinal();
		StoryList.redraw();
		Harbor.init();
		CarPark.instance.init();
		CarPark.load(cars);
		Trailer.init();
		Fireworks.overlay = PlayerEntities.mapRoot.Invoke("CreateContainer", "overlay");
		if (Player.bonusVisuals != null)
			GUID.toBonus();
		ready = true;
		Traning.start();
		Game.instance.killLoader();
	}

	public static bool checkObject(Value clip) {
		return clip != null && !clip.IsNull() && !clip.IsUndefined();
	}

	public Vector2 GetViewPortOffset() {
		return offset;
	}

	public void MoveViewPort(int x, int y) {
		offset = new Vector2(-x, -y);
		theMovie.Invoke("MoveViewPort", x, y);
	}

	public void PanViewPort(int dx, int dy) {
		MoveViewPort((int)-offset.x + dx, (int)-offset.y + dy);
	}

	public void SetZoom(float zoom) {
		theMovie.Invoke("SetZoom", Math.Round(zoom, 3));
	}

	// the map's drop of an item dragged from a menu onto the entity under it
	public void ItemDrop(int objectID) {
		EntityBase target = PlayerEntities.GetByID(objectID);
		PlayerEntities.mapRoot.Invoke("stopItemDrag");
		if (target == null)
			return;
		if (activeClass == "storage" && target.WhoAmI == EntityTypes.ANIMAL) {
			// food from the storage feeds a hungry animal of its kind, as the seed menu does
			foreach (EntityState state in ((Entity)target).states)
				if (state.type == StateType.BUSY && state.requiredItems.Length > 0 && state.requiredItems[0].typeName == activeItem)
					((Entity)target).action(state.name);
		}
		else if (activeClass == "storage")
			Mobs.itemDrag(target as SingleMob, activeItem);
		else if (target is Entity)
			((Entity)target).action(activeItem);
	}

	private string placing = string.Empty;

	// where the dragged building may stand: an animal in a nest of its kind with room, a shop in a free slot
	public void getNests(string entName, double length, double width) {
		placing = entName;
		Petholder nest = freeNest(entName, false);
		if (nest != null)
			nest.Visuals.Invoke("highlight", true);
	}

	public static Petholder freeNest(string petName, bool expandable) {
		foreach (EntityBase ent in PlayerEntities.instance.buildings) {
			Petholder nest = ent as Petholder;
			if (nest != null && nest.myPetName == petName &&
				nest.petsInside.Count < (expandable ? nest.StackSlotMax : nest.stackSlotAvail))
				return nest;
		}
		return null;
	}

	public static Vector2 freeSlot() {
		foreach (Vector2 slot in Landmark.allBricks.Keys)
			if (PlayerEntities.getByActualSlot(slot) == null)
				return slot;
		return new Vector2(-1, 0);
	}

	// marks the spot under the dragged building free or taken
	public bool TryPlace(double x, double y) {
		bool free;
		if (placing.StartsWith("an_"))
			free = true;
		else if (placing.StartsWith("sh_"))
			free = freeSlot().x >= 0;
		else {
			// the farm's buildings stand only on its owned land; decor anywhere
			EntityBase prefab = Entities.GetEntityPrefab(placing);
			free = prefab == null || prefab.WhoAmI == EntityTypes.DECOR || Landmark.farmLand(x, y);
			foreach (Entity ent in PlayerEntities.instance.farmEntities)
				if (ent.WhoAmI != EntityTypes.ANIMAL && Vector2.Distance(ent.pos, new Vector2((float)x, (float)y)) < 2 * Entities.cSize)
					free = false;
			foreach (EntityBase ent in PlayerEntities.instance.buildings)
				if (Vector2.Distance(ent.pos, new Vector2((float)x, (float)y)) < 2 * Entities.cSize)
					free = false;
		}
		if (Shop.goodGrab != null)
			Shop.goodGrab.SetMember("gridColor", (int)(free ? GridColors.green : GridColors.red));
		return free;
	}

	// the map's drop of a building dragged from the shop, at a spot of the map
	public void DragDrop(int x, int y) {
		if (Shop.goodGrab == null)
			return;
		Value clip = Shop.goodGrab;
		Shop.goodGrab = null;
		clip.SetMember("x", x);
		clip.SetMember("y", y);
		GUID.NAstate = string.Empty;
		PlayerEntities.tryEntityBuy(placing, clip);
	}

	// a tap on the port: its bubble calls in the waiting ship, else its window opens
	public void PortTap() {
		if (Harbor.phase == 3 && !Traning.isActive)
			Harbor.instance.sendShip();
		else
			GUID.toPort();
	}

	// a tap on a sale sign: the town's or the farm's
	public void SaleTap(bool town) {
		GUID.toTerr(town);
	}
}
