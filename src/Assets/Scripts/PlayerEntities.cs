/*
 * Keeps the player's entities in four lists: farm entities, buildings (nests and decor), town
 * shops, and wild entities such as trash. It rebuilds them from the save's entity list after
 * creating the map's containers and premade clips. IDs come from one counter restarted on each
 * load. Lookups walk the four lists in that order after checking cars, and fall back to mobs. Each
 * clock step updates what has a timer running, plus every animal, and serialize writes the lists
 * back with the same split. tryEntityBuy takes a building dropped from the shop: it checks
 * placement, nest room and price, clones the prefab into the matching list, and saves at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Scaleform;

// everything the player has on the map, built from the save
public class PlayerEntities {
	public static PlayerEntities instance = new PlayerEntities();
	public static Value mapRoot, cityRoot, hotelBlock, mapView;
	public static Value[] premade;
	/// <summary>
	/// Key -1 holds the fog container.
	/// </summary>
	public static Dictionary<int, Value> wildBlocks = new Dictionary<int, Value>();
	public static bool loadInProgress = false;
	public static bool needResave = false;
	/// <summary>
	/// Filled by recountProduced.
	/// </summary>
	public static List<string> notProduced = new List<string>();
	private static int lastID = 10;
	/// <summary>
	/// Entities whose timer was on at the last step, so that they get one more update after it
	/// stops.
	/// </summary>
	private static HashSet<EntityBase> ticking = new HashSet<EntityBase>();

	public List<Entity> farmEntities = new List<Entity>();
	public List<EntityBase> buildings = new List<EntityBase>();
	public List<TownShop> tradeEntities = new List<TownShop>();
	public List<EntityBase> wildEntities = new List<EntityBase>();

	public static int assignID {
		// Pre-increment, so after a load the first ID handed out is 11.
		get { return ++lastID; }
	}

	public static void Unserialize() {
		loadInProgress = true;
		instance = new PlayerEntities();
		// Restarting gives a save the same IDs on each load, since its entities load in the same
		// order.
		lastID = 10;
		mapRoot = MainMC.theMovie;
		mapView = mapRoot.GetMember("mapView");
		cityRoot = mapRoot.Invoke("CreateContainer", "city");
		hotelBlock = mapRoot.Invoke("CreateContainer", "hotel");
		wildBlocks[-1] = mapRoot.Invoke("CreateContainer", "fog");
		string[] names = Enum.GetNames(typeof(premadeObject));
		premade = new Value[names.Length];
		// One clip per premadeObject name, in the order of the enum's names.
		for (int i = 0; i < names.Length; i++)
			premade[i] = mapRoot.Invoke("CreateEntity", names[i], 0);
		Harbor.instance.ship.Visuals = premade[(int)premadeObject.Ship];

		// Land is built before the entities load, so the slot table and block containers exist by
		// then.
		Landmark.load(Profile.instance.part("land"));
		Landmark.build();
		foreach (JSONObject data in Profile.instance.part("entities").list)
			load(data);

		// The walker count starts from its default and rises by the tourBonus of each finished
		// decor.
		Mobs.instance.walkers = Mobs.instance.walkersDefault;
		foreach (EntityBase ent in instance.buildings)
			if (ent is Decor && ((Decor)ent).ready)
				Mobs.instance.walkers += ((Decor)ent).tourBonus;
		recountProduced();
		// Every farm entity starts in ticking, so each one gets an update on the first step even
		// without a timer.
		ticking = new HashSet<EntityBase>(instance.farmEntities);
		JSONObject player = Profile.instance.part("player");
		if (player.HasField("hotel"))
			Hotel.level = int.Parse(player.GetField("hotel").str);
		// Removing before adding keeps a single subscription across reloads.
		Clocks.stepUpdate -= step;
		Clocks.stepUpdate += step;
		loadInProgress = false;
	}

	private static void load(JSONObject data) {
		EntityBase prefab = Entities.GetEntityPrefab(data.GetField("asset").str);
		// An unknown asset is logged and skipped, and uses up no ID.
		if (prefab == null) {
			Debug.LogError("No prefab for " + data.GetField("asset").str);
			return;
		}
		int newID = assignID;
		// Nests, shops and decor are checked first; anything else is cast to Entity.
		if (prefab is Petholder) {
			Petholder nest = ((Petholder)prefab).GetClone();
			instance.buildings.Add(nest);
			nest.init(newID, data);
			return;
		}
		if (prefab is TownShop) {
			TownShop shop = ((TownShop)prefab).GetClone();
			instance.tradeEntities.Add(shop);
			shop.init(newID, data);
			return;
		}
		if (prefab is Decor) {
			Decor dec = ((Decor)prefab).GetClone();
			instance.buildings.Add(dec);
			dec.init(newID, data);
			return;
		}
		Entity ent = ((Entity)prefab).GetClone();
		// Drops saved for a plant override the prefab's count.
		if (ent is Plant && data.HasField("drops"))
			((Plant)ent).maxDrops = int.Parse(data.GetField("drops").str);
		// Trash goes to the wild list; other entities go to the farm list.
		if (ent.WhoAmI == EntityTypes.PLANT && ent.name == "tr_trash")
			instance.wildEntities.Add(ent);
		else
			instance.farmEntities.Add(ent);
		ent.init(newID, data);
		// Only wild entities are put under the city container here.
		if (instance.wildEntities.Contains(ent))
			cityRoot.Invoke("addIsoChild", ent.Visuals);
	}

	public static JSONObject serialize() {
		JSONObject res = new JSONObject(JSONObject.Type.ARRAY);
		// Animals are not written from this list.
		foreach (Entity ent in instance.farmEntities)
			if (ent.WhoAmI != EntityTypes.ANIMAL)
				res.Add(ent.serialize());
		foreach (EntityBase ent in instance.buildings)
			res.Add(ent is Petholder ? ((Petholder)ent).serialize() : ((Decor)ent).serialize());
		foreach (TownShop shop in instance.tradeEntities)
			if (!shop.isCar)
				res.Add(shop.serialize());
		foreach (EntityBase ent in instance.wildEntities)
			if (ent is Plant && ((Plant)ent).terrID != -1)
				res.Add(((Plant)ent).serialize());
		return res;
	}

	/// <summary>
	/// Lazy and in list order, so the lists must not change while a caller walks it.
	/// </summary>
	private static IEnumerable<EntityBase> all() {
		foreach (Entity ent in instance.farmEntities)
			yield return ent;
		foreach (EntityBase ent in instance.buildings)
			yield return ent;
		foreach (TownShop ent in instance.tradeEntities)
			yield return ent;
		foreach (EntityBase ent in instance.wildEntities)
			yield return ent;
	}

	// each second the running timers step, and once more the one that ends;
	// the animals step always, as they walk from time to time
	private static void step() {
		// Walking a copy lets an Update add or remove entities without breaking the loop.
		foreach (EntityBase ent in new List<EntityBase>(all())) {
			// An entity whose timer was on at the last step but is off now is still in ticking, so
			// it updates once more and then drops out below.
			if (ent.timerOn || ticking.Contains(ent) || ent.WhoAmI == EntityTypes.ANIMAL)
				ent.Update();
			if (ent.timerOn)
				ticking.Add(ent);
			else
				ticking.Remove(ent);
		}
	}

	public static EntityBase GetByID(int ID, EntityTypes type = EntityTypes.NONE) {
		// Cars are checked first. When a shop is asked for, a car that doubles as a shop returns
		// that shop.
		if (CarPark.carIDs.ContainsKey(ID)) {
			Car car = CarPark.carIDs[ID];
			return type == EntityTypes.SHOP && car.asShop != null ? (EntityBase)car.asShop : car;
		}
		foreach (EntityBase ent in all())
			if (ent.ID == ID)
				return ent;
		// Mobs are the last resort.
		return Mobs.getMob(ID);
	}

	public static void TapHandler(int ID) {
		EntityBase ent = GetByID(ID);
		if (ent != null)
			ent.OnClick();
	}

	public static TownShop getByActualSlot(Vector2 slot) {
		foreach (TownShop shop in instance.tradeEntities)
			if (!shop.isCar && shop.mySlot == slot)
				return shop;
		return null;
	}

	public static Dictionary<string, int> getEntityCount() {
		Dictionary<string, int> res = new Dictionary<string, int>();
		foreach (EntityBase ent in all())
			res[ent.name] = (res.ContainsKey(ent.name) ? res[ent.name] : 0) + 1;
		return res;
	}

	public static int getSingleCount(string name) {
		int res = 0;
		foreach (EntityBase ent in all())
			if (ent.name == name)
				res++;
		return res;
	}

	public static Value getSingleClip(string name, int notID) {
		foreach (EntityBase ent in all())
			if (ent.name == name && ent.ID != notID)
				return ent.Visuals;
		return null;
	}

	// the goods that the owned farm needs and does not make
	public static void recountProduced() {
		// Goods that the farm needs but none of its entities make, with no duplicates.
		List<string> made = Entities.tradeFilter();
		notProduced.Clear();
		foreach (Entity ent in instance.farmEntities)
			foreach (EntityState state in ent.states)
				foreach (ItemStack need in state.requiredItems)
					if (!made.Contains(need.typeName) && !notProduced.Contains(need.typeName))
						notProduced.Add(need.typeName);
	}

	public static void remove(EntityBase ent) {
		// Only the farm and wild lists are touched; List.Remove leaves a list unchanged when the
		// entity is not in it.
		mapRoot.Invoke("DestroyEntity", ent.Visuals);
		instance.farmEntities.Remove(ent as Entity);
		instance.wildEntities.Remove(ent);
		needResave = true;
	}

	// a drag on the map lets go of what it held
	public static void unGrab() {
		mapRoot.Invoke("stopDrag");
	}

	// a building from the shop, dropped on the map: paid for, placed and saved
	public static void tryEntityBuy(string name, Value clip) {
		EntityBase prefab = Entities.GetEntityPrefab(name);
		// Shop entries, with their enabled state worked out from what the player already owns.
		Dictionary<string, ShopType> types = ShopTable.getTypes(getEntityCount());
		Vector2 at = new Vector2((float)clip.GetMember("x").GetNumber(), (float)clip.GetMember("y").GetNumber());
		// bought through the NA window: at the spot where the drop had no coins
		if (GUID.lastNA == NAType.build && GUID.NAstate == name)
			at = GUID.NAplace;
		// Every refusal destroys the dragged clip, so nothing is left on the map.
		if (prefab == null || !types.ContainsKey(name) || types[name].disabled != disableType.ENABLED
			|| !MainMC.instance.TryPlace(at.x, at.y)) {
			mapRoot.Invoke("DestroyEntity", clip);
			return;
		}
		// An animal needs a nest of its kind with a free place.
		Petholder nest = prefab.WhoAmI == EntityTypes.ANIMAL ? MainMC.freeNest(name, false) : null;
		if (prefab.WhoAmI == EntityTypes.ANIMAL && nest == null) {
			mapRoot.Invoke("DestroyEntity", clip);
			// When only a nest that can still be expanded has room, the NA window offers that
			// nest.
			nest = MainMC.freeNest(name, true);
			if (nest != null)
				GUID.toNAWindow(nest, prefab.iconID);
			return;
		}
		int price = ShopTable.getPrice(name);
		// A negative price is a ruby price: -5 costs 5 rubies and is logged as an entity purchase.
		bool paid = price >= 0 ? PlayerItems.RemoveItem("coin", price, clip, "silent") : PlayerItems.RemoveItem("ruby", -price, clip, "Entity purchase");
		if (!paid) {
			mapRoot.Invoke("DestroyEntity", clip);
			// Short of coins, the NA window remembers the spot; short of rubies, the bank opens.
			if (price >= 0)
				GUID.toNAWindow(prefab, (int)at.x, (int)at.y);
			else
				GUID.toBank(false);
			return;
		}
		// The clip moves to the chosen spot, which differs from the drop point after an NA
		// purchase.
		clip.SetMember("x", (int)at.x);
		clip.SetMember("y", (int)at.y);
		clip.Invoke("moveTo", (int)at.x, (int)at.y, 0);
		EntityBase res;
		if (prefab is Petholder) {
			Petholder newNest = ((Petholder)prefab).GetClone();
			instance.buildings.Add(newNest);
			newNest.init(assignID, clip);
			res = newNest;
		}
		else if (prefab is TownShop) {
			TownShop shop = ((TownShop)prefab).GetClone();
			// Takes the first free slot; TryPlace has already made sure that one exists.
			shop.mySlot = MainMC.freeSlot();
			instance.tradeEntities.Add(shop);
			shop.init(assignID, clip);
			res = shop;
		}
		else if (prefab is Decor) {
			Decor dec = ((Decor)prefab).GetClone();
			dec.pos = at;
			instance.buildings.Add(dec);
			dec.init(assignID, clip);
			if (dec.tourBonus > 0)
				dec.bringTourists();
			res = dec;
		}
		else {
			Entity ent = ((Entity)prefab).GetClone();
			// A plain entity gets its ID before init, and the clip carries objectID so that taps
			// find it.
			ent.ID = assignID;
			ent.pos = at;
			ent.Visuals = clip;
			clip.SetMember("objectID", ent.ID);
			instance.farmEntities.Add(ent);
			if (nest != null)
				nest.addPet(ent);
			ent.init(ent.ID, string.Empty);
			// A new plant starts its first busy job at once.
			if (ent is Plant)
				ent.setJob(((Plant)ent).firstBusy);
			res = ent;
		}
		res.needResave = true;
		needResave = true;
		SoundControl.PlaySound("build", true);
		Fireworks.instance.onEntity(at);
		StoryList.onEntity(name);
		recountProduced();
		Shop.resetShop(null);
		Traning.call(false, name);
		// Saved at once, so the purchase and the payment are stored together.
		Profile.instance.SaveNow(false, false);
	}
}
