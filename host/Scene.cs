/*
 * Builds the host's scene: it clears and re-initialises the game's static state, sets the save
 * folder and the map movie's places, then creates one GameObject per game component and fills in
 * the values that the inspector would hold. Small builders turn compact text into the game's data.
 * "name:count" lists become ItemStack arrays, and states, shops, cars and car levels are made from
 * one call each. Program.Main calls Build once, before its loop, so every component exists before
 * the first frame and the first input line.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;

// The game's scene: a GameObject per component, with the values that Unity's inspector holds.
public static class Scene {
	/// <summary>
	/// Makes one EntityState: needs become requiredItems, and each listed drop becomes a DropItem
	/// whose minCount is the listed count. For example, State("wheat", StateType.BUSY, 1, 60,
	/// "wheat:1", "wheat:2", 1) needs level 1 and one wheat, runs for time 60, and gives 2 wheat
	/// and 1 exp.
	/// </summary>
	static EntityState State(string name, StateType type, int level = 0, int time = 0, string needs = "", string drops = "", int exp = 0) {
		EntityState s = new EntityState { name = name, type = type, PlayerLevel = level, time = time, requiredItems = Stacks(needs) };
		// Drops go through Stacks too, so they use the same "name:count" format as the needs.
		foreach (ItemStack drop in Stacks(drops))
			s.stateDrop.dropItems.Add(new DropItem { itemType = drop.typeName, minCount = drop.count });
		s.stateDrop.exp = exp;
		return s;
	}

	/// <summary>
	/// Parses "a:1,b:2" into [a×1, b×2]. Empty entries are dropped, so "" gives an empty array, as
	/// the idle states and each car's top level use. A pair with no ':' throws
	/// IndexOutOfRangeException, and a count that isn't a number throws FormatException.
	/// </summary>
	static ItemStack[] Stacks(string list) {
		List<ItemStack> res = new List<ItemStack>();
		foreach (string pair in list.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			res.Add(new ItemStack(pair.Split(':')[0], int.Parse(pair.Split(':')[1])));
		return res.ToArray();
	}

	static Vector2 V(float x, float y) { return new Vector2(x, y); }

	/// <summary>
	/// The prefab list that Entities.GetEntityPrefab searches by name; the first match wins. iconID
	/// values here are offsets: Entities.initIcons adds the UI movie's "buildings" category id to
	/// each one, once.
	/// </summary>
	static EntityBase[] Prefabs() {
		return new EntityBase[] {
			new Entity { name = "gb_bed", WhoAmI = EntityTypes.GARDENBED, iconID = 1, states = new List<EntityState> {
				State("empty", StateType.IDLE),
				State("wheat", StateType.BUSY, 1, 60, "wheat:1", "wheat:2", 1),
				State("corn", StateType.BUSY, 2, 120, "corn:1", "corn:2", 2),
				State("tomato", StateType.BUSY, 3, 240, "tomato:1", "tomato:2", 3) } },
			new Plant { name = "tr_apple", WhoAmI = EntityTypes.PLANT, iconID = 2, fruitName = "apple", myTool = "axe", maxDrops = 3,
				states = new List<EntityState> { State("pick", StateType.IDLE), State("grow", StateType.BUSY, 1, 90, "", "apple:3", 2),
					State("cut_axe", StateType.BROKEN, 1, 0, "", "boards:1", 5) } },
			new Plant { name = "tr_trash", WhoAmI = EntityTypes.PLANT, iconID = 3, myTool = "rake", maxDrops = 0,
				states = new List<EntityState> { State("trash", StateType.IDLE), State("cut_rake", StateType.BROKEN, 1, 0, "", "", 3) } },
			new Plant { name = "plmnc", WhoAmI = EntityTypes.PLANT, iconID = 4, maxDrops = -1,
				states = new List<EntityState> { State("stay", StateType.IDLE) } },
			new Entity { name = "fc_bakery", WhoAmI = EntityTypes.FACTORY, iconID = 5, stackSlotBase = 2, StackSlotMax = 4, states = new List<EntityState> {
				State("idle", StateType.IDLE),
				State("bread", StateType.BUSY, 1, 120, "wheat:3", "bread:1", 3),
				State("popcorn", StateType.BUSY, 2, 180, "corn:2", "popcorn:1", 4) } },
			new Entity { name = "fc_feedmill", WhoAmI = EntityTypes.FACTORY, iconID = 6, stackSlotBase = 1, StackSlotMax = 3, states = new List<EntityState> {
				State("idle", StateType.IDLE),
				State("chicken_food", StateType.BUSY, 1, 30, "wheat:1", "chicken_food:2", 1) } },
			new Entity { name = "an_chicken", WhoAmI = EntityTypes.ANIMAL, iconID = 7, states = new List<EntityState> {
				State("hungry", StateType.IDLE),
				State("fed", StateType.BUSY, 1, 60, "chicken_food:1", "egg:1", 1) } },
			new Petholder { name = "nest_chicken", WhoAmI = EntityTypes.NEST, iconID = 8, myPetName = "an_chicken", stackSlotBase = 3, StackSlotMax = 6 },
			new Decor { name = "dec_fountain", WhoAmI = EntityTypes.DECOR, iconID = 40, tourBonus = 2, toBuild = Stacks("hammer:1,boards:2") },
			new Decor { name = "dec_bench", WhoAmI = EntityTypes.DECOR, iconID = 41, tourBonus = 1, toBuild = Stacks("nails:2") },
			Shop("sh_bakery", 20, false, 1, "bread,wheat,popcorn"),
			Shop("sh_market", 21, false, 2, "egg,apple,corn", loopType.DELAYED),
			Shop("sh_fruit", 22, true, 1, "apple,coconut"),
			Shop("sh_hotdog", 23, true, 1, "bread,egg"),
			Shop("sh_icecream", 24, true, 1, "egg,apple"),
		};
	}

	/// <summary>
	/// Every shop gets three tables at the same offsets and an "idle" view. The view is PERMANENT
	/// unless a loop is given, and sh_market passes DELAYED, which EntityBase.playAnimation queues
	/// in Clocks.animQueue instead of playing at once. Goods are split without dropping empty
	/// entries, so "" would give one empty good.
	/// </summary>
	static TownShop Shop(string name, int icon, bool isCar, int carLevel, string goods, loopType loop = loopType.PERMANENT) {
		return new TownShop { name = name, WhoAmI = EntityTypes.SHOP, iconID = icon, isCar = isCar, carLevel = carLevel,
			myGoods = new List<string>(goods.Split(',')), tables = new List<Vector2> { V(0, 0), V(1, 0), V(0, 1) },
			looks = new View { name = "idle", loop = loop }, moveBubble = V(0, -20) };
	}

	/// <summary>
	/// selfPos always starts at the origin; the levels keep the order given, so index 0 is the
	/// first level.
	/// </summary>
	static Car Car(string name, int levelNeeded, Vector2 park, params CarLevel[] levels) {
		return new Car { name = name, WhoAmI = EntityTypes.CAR, levelNeeded = levelNeeded, parkPos = park, selfPos = V(0, 0), levels = levels };
	}

	/// <summary>
	/// priceToNext goes through Stacks, so a top level with price "" has nothing to pay.
	/// </summary>
	static CarLevel Level(int cargo, string face, int icon, string price) {
		return new CarLevel { maxCargo = cargo, carFace = face, carIcon = icon, priceToNext = Stacks(price) };
	}

	// Unity loads the scripts anew with each scene: their static fields start over
	public static void ResetStatics() {
		// Only the assembly that holds Game is scanned. Every static field that is neither const
		// nor readonly goes back to its default: zero or false for value types through
		// Activator.CreateInstance, and null for references.
		foreach (Assembly asm in new Assembly[] { typeof(Game).Assembly })
			foreach (Type t in asm.GetTypes()) {
				// Open generic definitions, enums and interfaces are skipped and keep their static
				// values.
				if (t.IsGenericTypeDefinition || t.IsEnum || t.IsInterface)
					continue;
				// DeclaredOnly visits each field only with the type that declares it, not again
				// through each subclass.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly)
						f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
				// The runtime runs a static constructor once, so it is called again through a
				// dynamic method. The method is owned by t and skips visibility checks, which lets
				// it call the private initializer. This puts back field initializers such as
				// Friends.instance and Entities.cSize after the clearing above.
				if (t.TypeInitializer != null) {
					DynamicMethod init = new DynamicMethod("init_" + t.Name, null, Type.EmptyTypes, t, true);
					ILGenerator il = init.GetILGenerator();
					il.Emit(OpCodes.Call, t.TypeInitializer);
					il.Emit(OpCodes.Ret);
					init.Invoke(null, null);
				}
			}
		// Then the host's own state: the engine is reset and input starts empty. The network
		// starts unreachable until an "online yes" line reaches Program.Do.
		Engine.Reset();
		Input.keysDown.Clear();
		Input.mouseHeld = Input.mouseUp = false;
		Input.touches = new Touch[0];
		Application.internetReachability = NetworkReachability.NotReachable;
	}

	/// <summary>
	/// Order matters: ResetStatics runs first, so nothing set below is cleared afterward.
	/// </summary>
	public static void Build(string saveDir) {
		ResetStatics();
		// Program.Main passes the first command-line argument here, or "save" when there is none.
		Application.persistentDataPath = saveDir;
		// where the map movie's art draws the hotel's container and the premade clips that the camera centres on
		Scaleform.Movie.places = new Dictionary<string, Vector2> { { "hotel", V(800, 400) }, { "Hotel", V(800, 400) },
			{ "Port", V(1200, 0) }, { "Storage", V(480, 720) } };
		// Entities takes the prefab list built above.
		new GameObject("Entities").AddComponent<Entities>(e => e.prefabs = Prefabs());
		// Game starts with an empty plugin array, not null.
		new GameObject("Game").AddComponent<Game>(g => g.pluginsOnGameStart = new GameObject[0]);
		new GameObject("Language").AddComponent<Language>();
		new GameObject("Clocks").AddComponent<Clocks>();
		// Six block roots, and four farm blocks whose roots step by 10 along x at y = 20.
		new GameObject("Landmark").AddComponent<Landmark>(l => {
			l.blockRoots = new Vector2[] { V(0, 0), V(400, 0), V(0, 400), V(400, 400), V(800, 0), V(800, 400) };
			l.beachRoot = 2;
			l.townLevels = new Vector2[] { V(1, 0), V(3, 500), V(5, 1000), V(8, 2000), V(99, 99999) };
			l.farmLevels = new Vector2[] { V(2, 300), V(4, 800), V(6, 1500), V(99, 99999) };
			l.farmBlocks = new FarmBlock[] { new FarmBlock { root = V(0, 20) }, new FarmBlock { root = V(10, 20) },
				new FarmBlock { root = V(20, 20) }, new FarmBlock { root = V(30, 20) } };
		});
		// Parents, Kids and hostName all use names from mobNames. hotelEnter (820, 440) is also
		// the last point of the harbor's arrivalTrail.
		new GameObject("Mobs").AddComponent<Mobs>(m => {
			m.mobNames = new string[] { "man", "woman", "girl", "granny", "mayor" };
			m.Parents = new string[] { "woman" };
			m.Kids = new string[] { "girl" };
			m.hostName = "mayor";
			m.nonShopGoods = new List<string> { "apple", "egg" };
			m.waitViews = new string[] { "hungry", "wait", "look" };
			m.hotelEnter = V(820, 440);
			m.friendLevels = new int[] { 1, 3, 5 };
		});
		// Six hotel levels, with profit rising from 5 to 25 and hearts from 0 to 20 in steps of 4.
		new GameObject("Hotel").AddComponent<Hotel>(h => {
			h.levelStats = new HotelLevel[] { new HotelLevel { profit = 5, hearts = 0 }, new HotelLevel { profit = 8, hearts = 4 },
				new HotelLevel { profit = 12, hearts = 8 }, new HotelLevel { profit = 16, hearts = 12 },
				new HotelLevel { profit = 20, hearts = 16 }, new HotelLevel { profit = 25, hearts = 20 } };
			h.bushCoords = new Vector2[] { V(10, 10), V(30, -10) };
		});
		// The arrival trail starts at (1200, 0), the "Port" place, and ends at Mobs.hotelEnter.
		// The ship is a plain EntityBase, so a tap only centres the camera and boost only logs.
		new GameObject("Harbor").AddComponent<Harbor>(h => {
			h.wait = 10;
			h.shipStart = V(30, -10);
			h.shipStay = V(30, 0);
			h.shipTurn = V(35, -5);
			h.shipEnd = V(40, -10);
			h.arrivalTrail = new List<Vector2> { V(1200, 0), V(1000, 200), V(900, 400), V(850, 450), V(820, 440) };
			h.ship = new EntityBase { name = "ship", WhoAmI = EntityTypes.SHIP };
		});
		// Two firework faces and sets of spots around the hotel, the blocks and an entity.
		new GameObject("Fireworks").AddComponent<Fireworks>(f => {
			f.faceNames = new string[] { "fw_red", "fw_blue" };
			f.hotelSpots = new Vector2[] { V(800, 380), V(860, 420), V(900, 380) };
			f.blockSpots = new Vector2[] { V(60, 60), V(160, 120), V(260, 60) };
			f.entitySpots = new Vector2[] { V(-20, -40), V(20, -40) };
		});
		// Each car has three levels, and the last one has an empty price. Delivery needs level 1
		// and starts with cargo 4. The fruit, hotdog and icecream cars need levels 3, 4 and 5 and
		// start at cargo 0; they match the shops built with isCar set.
		new GameObject("CarPark").AddComponent<CarPark>(c => {
			c.delivery = Car("delivery", 1, V(40, 40), Level(4, "car_delivery1", 0, "hammer:1,nails:2"),
				Level(8, "car_delivery2", 1, "hammer:2,nails:3,boards:2"), Level(12, "car_delivery3", 2, ""));
			c.fruit = Car("fruit", 3, V(-200, 100), Level(0, "car_fruit0", 3, "boards:2,nails:1"), Level(4, "car_fruit1", 4, "boards:3,hammer:1"), Level(6, "car_fruit2", 5, ""));
			c.hotdog = Car("hotdog", 4, V(-200, 200), Level(0, "car_hotdog0", 6, "boards:2,nails:2"), Level(4, "car_hotdog1", 7, "boards:3,hammer:2"), Level(6, "car_hotdog2", 8, ""));
			c.icecream = Car("icecream", 5, V(-200, 300), Level(0, "car_ice0", 9, "boards:3,nails:2"), Level(4, "car_ice1", 10, "boards:4,hammer:2"), Level(6, "car_ice2", 11, ""));
		});
		new GameObject("PushNotifications").AddComponent<PushNotifications>();
		// Program.Do sends every command it doesn't know to CameraMovie.instance.manager.
		new GameObject("Camera").AddComponent<CameraMovie>();
	}
}
