/*
 * Drives the game's Scaleform interface. Static Value handles to the movie's window instances are
 * looked up once, and each to… method fills a window's text fields and dataProvider arrays from
 * game state, then opens or refreshes that window. initPartial must run first to store the root.
 * initFinal then binds the windows, pre-sizes some lists and sets ready, and most methods here
 * return early until ready is true. The not-enough-items flow records what it offered in the
 * shared fields (lastNA, NAprice, NAtarget, NAitems, NAstate, NAplace, NAtrade, needed and repID),
 * and buyAndRetry later reads them to charge rubies, grant items and retry the action.
 */
using System.Collections.Generic;

using Scaleform;

public class GUID {
	/// <summary>
	/// Root of the UI movie, stored by initPartial. Every window handle below is read from it in
	/// initFinal, so nothing in this class can draw before initPartial has run.
	/// </summary>
	static public Value UIroot;
	// Вспомогательные меню
	static public Value seedMenu;
	static public Value taskMenu;
	static public Value shopMenu;
	static public Value friendMenu;
	static public Value timerMenu;
	static public Value repairMenu;
	static public Value questMenu;
	static public Value questButs;
	static public Value levelUp;
	static public Value expBar;
	static public Value NAWind;
	static public Value hintMenu;
	static public Value hotelMenu;
	static public Value bankMenu;
	static public Value terrMenu;
	static public Value portMenu;
	static public Value settingsMenu;
	static public Value storBar;
	static public Value exitMenu;
	static public Value starMenu;
	static public Value lastSeedMenu;
	static public Value inviteMenu;
	static public Value bonusMenu;
	static public Value alertMenu;
	static public Value specialMenu1;
	static public Value specialMenu2;
	static public Value specialMenu3;
	static public Value newShopTop;
	static public Value newShopBot;
	static public Value newShopSide;
	static public Value offerBadge;

	/// <summary>
	/// Raised near the end of initFinal. While it is false, most methods here return at once
	/// because the window handles they touch are not yet assigned.
	/// </summary>
	public static bool ready = false;

	// Состояния вспомогательных меню
	static public bool taskMenuOn = false;
	// taskMenu - создание таска
	// seedMenu в [конструктор, магазин] тоже случит таском
	static public bool timerMenuOn = false;
	// timerMenu в случае таймера репа - дает возможность бустнуть
	static public bool storageOn = false;

	// Кеширование типов иконок
	public static int carKey;
	public static int gbKey;

	// Entities subsystem
	public static Dictionary<int,ItemStack> needed = new Dictionary<int,ItemStack>();
	/// <summary>
	/// Kind of purchase offer shown last. buyAndRetry branches on it, and the toNAWindow overloads,
	/// the toRepairMenu overloads and toLastSeed overwrite it.
	/// </summary>
	public static NAType lastNA;
	/// <summary>
	/// Trader lot that buyAndRetry starts through TownShop.startTrade after a trade purchase.
	/// </summary>
	public static TraderLot NAtrade;
	/// <summary>
	/// Entity the pending purchase applies to. buyAndRetry casts it to Entity, TownShop, Petholder
	/// or Plant depending on lastNA, so the two must always be set together.
	/// </summary>
	public static EntityBase NAtarget;
	/// <summary>
	/// Item stacks that buyAndRetry grants after a craft or trade purchase; set by the matching
	/// toNAWindow overloads.
	/// </summary>
	public static ItemStack[] NAitems;
	/// <summary>
	/// Holds a job name for craft and lastseed, an entity prefab name for build, and an item type
	/// name for food.
	/// </summary>
	public static string NAstate;
	/// <summary>
	/// Map cell where buyAndRetry places an entity bought through toNAWindow(EntityBase, int, int).
	/// </summary>
	public static UnityEngine.Vector2 NAplace;
	/// <summary>
	/// Set by toSeedMenu to the tapped gardenbed, factory or animal, and reset to null for any
	/// other sender.
	/// </summary>
	public static Entity lastSeeder;
	/// <summary>
	/// Ruby cost shown on the NA window button. buyAndRetry charges this value, and recomputes it
	/// first in the grade and food branches.
	/// </summary>
	public static int NAprice;
	/// <summary>
	/// toNAWindow() and buyAndRetry also treat -2 as the hotel. Any other value is first looked up
	/// in CarPark.carIDs and then as a decor ID.
	/// </summary>
	public static int repID = 0; // 0 - no window, -1 - Storage, >=3 - decor
	/// <summary>
	/// smallStorage is set by playStorage so the storage bar is opened only once while it stays
	/// true. smallTourist is set by playTourist and playShip together with Clocks.touristHide.
	/// </summary>
	public static bool smallStorage = false;
	public static bool smallTourist = false;
	/// <summary>
	/// Mode passed to the last toTerr call: true for town, false for farm.
	/// </summary>
	public static bool lastTerrMode = false;
	/// <summary>
	/// Mode passed to the last toFriendMenu call.
	/// </summary>
	public static bool lastFriendCall = false;
	/// <summary>
	/// Starts true; in this class only the lastseed branch of buyAndRetry clears it.
	/// </summary>
	public static bool seedLock = true;

	/// <summary>
	/// First half of setup. It stores the root and closes any open window. It then passes the
	/// category IDs for resources, goods and instruments to Items.initIcons, caches the car and
	/// gardenbed keys, and runs Entities.initIcons. It must be called before initFinal, which reads
	/// everything else from UIroot.
	/// </summary>
	public static void initPartial(Value root){
		UIroot = root;
		UIroot.Invoke("closeAllWindows");
		Items.initIcons(
			UIroot.Invoke("getCategoryID", "resources").GetInt(),
			UIroot.Invoke("getCategoryID", "goods").GetInt(),
			UIroot.Invoke("getCategoryID", "instruments").GetInt());
		carKey = UIroot.Invoke("getCategoryID", "autoSmall").GetInt();
		gbKey = UIroot.Invoke("getCategoryID", "fieldsReady").GetInt();
		Entities.initIcons();
	}

	/// <summary>
	/// Second half of setup. It binds every window handle by its member name in the movie and
	/// pre-fills fixed-size dataProvider arrays with empty objects. It also wires the tutorial,
	/// shop and storage handles, then sets ready and runs the first refreshes.
	/// </summary>
	public static void initFinal(){
		expBar = UIroot.GetMember("ExpBarInstance");
		seedMenu = UIroot.GetMember("SeedMenuInstance");
		timerMenu = UIroot.GetMember("TimerInstance");
		repairMenu = UIroot.GetMember("RepairInstance");
		levelUp = UIroot.GetMember("LevelUpInstance");
		NAWind = UIroot.GetMember("RebuyInstance");
		hintMenu = UIroot.GetMember("HintInstance");
		hotelMenu = UIroot.GetMember("HotelInstance");
		bankMenu = UIroot.GetMember("BankInstance");
		terrMenu = UIroot.GetMember("TerrainInstance");
		portMenu = UIroot.GetMember("PortInstance");
		settingsMenu = UIroot.GetMember("SettingsInstance");
		friendMenu = UIroot.GetMember("FriendsInstance");
		storBar = UIroot.GetMember("StoreBarInstance");
		exitMenu = UIroot.GetMember("ExitInstance");
		starMenu = UIroot.GetMember("StarsInstance");
		lastSeedMenu = UIroot.GetMember("LastSeedInstance");
		inviteMenu = UIroot.GetMember("InviteInstance");
		alertMenu = UIroot.GetMember("NoticeInstance");
		specialMenu1 = UIroot.GetMember("SpecialInstance1");
		specialMenu2 = UIroot.GetMember("SpecialInstance2");
		specialMenu3 = UIroot.GetMember("SpecialInstance3");
		newShopTop = UIroot.GetMember("UpperShopInstance");
		newShopBot = UIroot.GetMember("LowerShopInstance");
		newShopSide = UIroot.GetMember("ShopListInstance");
		offerBadge = UIroot.GetMember("BadgeInstance");

		bonusMenu = UIroot.GetMember("BonusInstance");
		// One empty object per bonus day. toBonus never resizes this array, so the day count here
		// must match Player.instance.bunusDays.
		Value bonDays = bonusMenu.GetMember("dataProvider");
		bonDays.SetArraySize((uint)Player.instance.bunusDays.Length);
		for(uint i = 0;i < Player.instance.bunusDays.Length;i++){
			bonDays.SetElement(i, InterfaceMC.instance.CreateObject("Object"));
		}

		questButs = UIroot.GetMember("QuestMenuInstance");
		StoryList.Visuals = questButs.GetMember("dataProvider");
		questMenu = UIroot.GetMember("QuestInstance");
		questMenu.GetMember("icoTimer").SetMember("numIcon", 4);
		taskMenu = UIroot.GetMember("TaskMenuInstance");
		// Starting objectID at -10 makes the first toTaskMenu call take its open branch rather
		// than update, unless an entity with that ID is shown.
		taskMenu.SetMember("objectID", -10);
		Value drop = taskMenu.GetMember("dataProvider");
		// Seven slots: index 0 holds the running job and 1 to 6 hold queued jobs. toTaskMenu reads
		// these with GetElement and never creates missing elements, so this pre-fill is required.
		drop.SetArraySize(7);
		for(uint i = 0;i < 7;i++){
			drop.SetElement(i, InterfaceMC.instance.CreateObject("Object"));
		}

		shopMenu = UIroot.GetMember("CityShopInstance");
		Value shopBase = shopMenu.GetMember("dataProvider");
		// Five empty entries for the city shop list.
		shopBase.SetArraySize(5);
		for(uint i = 0;i < 5;i++){
			shopBase.SetElement(i, InterfaceMC.instance.CreateObject("Object"));
		}

		Traning.window = UIroot.GetMember("TutorialInstance");
		Traning.arrowFace = UIroot.GetMember("ArrowInstance");
		Traning.arrowMap = MainMC.theMovie.Invoke("GetArrow");

		// ready is raised before the calls below because playTourist, toFriendMenu, toSettings and
		// recountExpBar all return early while it is false.
		ready = true;
		Shop.init(UIroot.GetMember("ShopInstance"));
		PlayerItems.storageInit(UIroot.GetMember("StorageInstance"), UIroot.GetMember("MoneyRubyInstance"));
		// With no tr_trash entities, the exp bar's magic slot is blanked. Otherwise playTourist
		// draws the visitor count with its hidden suffix.
		if(PlayerEntities.getSingleCount("tr_trash") == 0){
			expBar.GetMember("imgMagic").SetMember("numIcon", 0);
			expBar.GetMember("txtMagic").SetMember("text", string.Empty);
		}else{
			playTourist(true);
		}
		UIroot.GetMember("FPSCounter").SetMember("text", string.Empty);
		toFriendMenu();
		toSettings();
		recountExpBar();
	}

	/// <summary>
	/// Re-reads isOpen from the movie into the three flags, so they reflect the movie's current
	/// state and not only the last open call made here.
	/// </summary>
	public static void checkWindows(){
		taskMenuOn = taskMenu.GetMember("isOpen").GetBool();
		timerMenuOn = timerMenu.GetMember("isOpen").GetBool();
		storageOn = PlayerItems.visuals.GetMember("isOpen").GetBool();
	}

	/// <summary>
	/// Shows the small storage bar for about one second of Time.time. The bar is opened only while
	/// smallStorage is false, so later calls just push Clocks.storageHide one second ahead. Nothing
	/// happens while the full storage window is open.
	/// </summary>
	public static void playStorage(){
		if(!ready || storageOn){
			return;
		}
		if(!smallStorage){
			storBar.Invoke("open");
		}
		Clocks.storageHide = UnityEngine.Time.time + 1f;
		smallStorage = true;
	}

	public static void playTourist(bool animate = true){
		if(!ready){
			return;
		}
		// Visible visitors are max(0, walkers - tourHid), clamped so the count never goes
		// negative.
		expBar.GetMember("imgMagic").SetMember("numIcon", 5);
		int hidden = PlayerEntities.getSingleCount("tr_trash");
		// With hidden tr_trash entities, the count gets a "(-n)" suffix in 0xFF5555. For example,
		// 10 walkers, tourHid 3 and 2 hidden entities give "7(-2)". With none hidden, the plain
		// count is drawn in white.
		if(hidden > 0){
			expBar.GetMember("txtMagic").SetMember("text",
				System.Math.Max(0, Mobs.instance.walkers - PlayerItems.tourHid).ToString() + "(-" + hidden + ")");
			expBar.GetMember("txtMagic").SetMember("color", 0xFF5555);
		}else{
			expBar.GetMember("txtMagic").SetMember("text",
				System.Math.Max(0, Mobs.instance.walkers - PlayerItems.tourHid).ToString());
			expBar.GetMember("txtMagic").SetMember("color", 0xFFFFFF);
		}
		// With animate false only the text is refreshed. The hide time is still pushed two seconds
		// ahead and smallTourist is set either way.
		if(animate){
			expBar.Invoke("animMagic");
		}
		Clocks.touristHide = UnityEngine.Time.time + 2f;
		smallTourist = true;
	}

	/// <summary>
	/// Shares the exp bar's magic slot and hide timer with playTourist, but uses another icon and
	/// no text. Nothing is shown while the shop window is open.
	/// </summary>
	public static void playShip(){
		if(!ready || Shop.visuals.GetMember("isOpen").GetBool()){
			return;
		}
		expBar.GetMember("imgMagic").SetMember("numIcon", 6);
		expBar.GetMember("txtMagic").SetMember("text", string.Empty);
		expBar.Invoke("animMagic");
		Clocks.touristHide = UnityEngine.Time.time + 2f;
		smallTourist = true;
	}

	/// <summary>
	/// Copies level, label and progress from Player and PlayerLevels into the exp bar, then plays
	/// its star animation.
	/// </summary>
	public static void recountExpBar(){
		if(!ready){
			return;
		}
		expBar.GetMember("txtLevel").SetMember("text", Player.instance.level.ToString());
		expBar.GetMember("txtExp").SetMember("text", PlayerLevels.getLabel());
		expBar.SetMember("fltExp", (double)PlayerLevels.getProgress());
		expBar.Invoke("animStar");
	}

	/// <summary>
	/// Fills the timer window for an entity and opens it, or updates it if it is already open. The
	/// task menu is closed first because the two are not shown together here.
	/// </summary>
	public static void toTimerMenu(Entity ent){
		if(!ready){
			return;
		}
		taskMenu.Invoke("close");
		// The header names what is being produced: the first drop item for a busy non-animal, the
		// entity's own name for a broken entity or any animal, and nothing otherwise.
		if(ent.currentState.type == StateType.BUSY && ent.WhoAmI != EntityTypes.ANIMAL){
			timerMenu.GetMember("txtName").SetMember("text",
				Language.GetValue(ent.currentState.stateDrop.dropItems[0].itemType));
		}else if(ent.currentState.type == StateType.BROKEN || ent.WhoAmI == EntityTypes.ANIMAL){
			timerMenu.GetMember("txtName").SetMember("text", Language.GetValue(ent.name));
		}else{
			timerMenu.GetMember("txtName").SetMember("text", string.Empty);
		}
		// Animals keep the seed menu open beside the timer. This matches toSeedMenu, which leaves
		// the timer open only when the sender is an animal.
		if(ent.WhoAmI != EntityTypes.ANIMAL){
			seedMenu.Invoke("close");
		}
		// True when the remaining time is within Entities.freeTime. For example, currentTimer
		// 1000, Clocks.time 970 and freeTime 60 give 30 ≤ 60, so blMode is true.
		timerMenu.SetMember("blMode", ent.currentTimer - Clocks.time <= Entities.freeTime);
		timerMenu.GetMember("txtRuby").SetMember("text", ent.boostText());
		timerMenu.GetMember("txtTimer").SetMember("text", ent.timeToReady());
		timerMenu.SetMember("fltTimer", (double)ent.percent);
		timerMenu.SetMember("objectID", ent.ID);
		timerMenuOn = true;
		// An already open window is refreshed in place rather than reopened.
		if(timerMenu.GetMember("isOpen").GetBool()){
			timerMenu.Invoke("update");
		}else{
			timerMenu.Invoke("open");
		}
	}

	/// <summary>
	/// Plant variant. It always closes the seed menu, names the window after the plant's fruit, and
	/// leaves the task menu as it is.
	/// </summary>
	public static void toTimerMenu(Plant ent){
		if(!ready){
			return;
		}
		seedMenu.Invoke("close");
		timerMenu.SetMember("blMode", ent.currentTimer - Clocks.time <= Entities.freeTime);
		timerMenu.GetMember("txtName").SetMember("text", Language.GetValue(ent.fruitName));
		timerMenu.GetMember("txtRuby").SetMember("text", ent.boostText());
		timerMenu.GetMember("txtTimer").SetMember("text", ent.timeToReady());
		timerMenu.SetMember("fltTimer", (double)ent.percent);
		timerMenu.SetMember("objectID", ent.ID);
		timerMenuOn = true;
		if(timerMenu.GetMember("isOpen").GetBool()){
			timerMenu.Invoke("update");
		}else{
			timerMenu.Invoke("open");
		}
	}

	public static void toTimerMenu(TownShop ent){
		if(!ready){
			return;
		}
	}

	/// <summary>
	/// Builds the choice list for the tapped entity, one row per state with icon, count text, lock
	/// flag and mark. It then opens or refreshes the seed menu, and closes the task and timer menus
	/// unless the sender keeps them.
	/// </summary>
	public static void toSeedMenu(List<EntityState> statesToSeed, EntityBase sender){
		if(!ready){
			return;
		}
		Value drop = seedMenu.GetMember("dataProvider");
		// A null or empty list clears the rows and closes the menu. No other menu is touched and
		// lastSeeder is left unchanged.
		if(statesToSeed == null || statesToSeed.Count == 0){
			drop.SetArraySize(0);
			seedMenu.Invoke("close");
			return;
		}
		drop.SetArraySize((uint)statesToSeed.Count);
		// dropClass tells the movie which family of rows this is: a fixed prefix for gardenbeds
		// and plants, the animal's own name for animals, and "_none_" for anything else.
		if(sender.WhoAmI == EntityTypes.GARDENBED){
			seedMenu.SetMember("dropClass", "gb_");
		}else if(sender.WhoAmI == EntityTypes.PLANT){
			seedMenu.SetMember("dropClass", "tr_");
		}else if(sender.WhoAmI == EntityTypes.ANIMAL){
			seedMenu.SetMember("dropClass", sender.name);
		}else{
			seedMenu.SetMember("dropClass", "_none_");
		}

		// Only gardenbeds, factories and animals are remembered as the seeder, and they are cast
		// to Entity for that.
		if(sender.WhoAmI == EntityTypes.GARDENBED || sender.WhoAmI == EntityTypes.FACTORY || sender.WhoAmI == EntityTypes.ANIMAL){
			lastSeeder = (Entity)sender;
		}else{
			lastSeeder = null;
		}

		for(int i = 0;i < statesToSeed.Count;i++){
			// Existing row objects are reused. Only slots still undefined after resizing get a
			// fresh object.
			if(drop.GetElement((uint)i).IsUndefined()){
				drop.SetElement((uint)i, InterfaceMC.instance.CreateObject("Object"));
			}
			Value elem = drop.GetElement((uint)i);
			elem.SetMember("imgIcon", statesToSeed[i].getIcon());
				elem.SetMember("stateName", statesToSeed[i].name);
				// The level requirement is written only when the state is two or more levels
				// ahead. For example, at player level 4 a level-6 state shows "fc_seedlvl" text
				// plus 6. A level-5 state falls through to the other cases but is still locked
				// below.
				if(Player.instance.level + 1 < statesToSeed[i].PlayerLevel){
					elem.SetMember("txtCount", Language.GetValue("fc_seedlvl") + statesToSeed[i].PlayerLevel);
				}else if(sender.WhoAmI == EntityTypes.FACTORY &&
					statesToSeed[i].stateDrop.dropItems.Count > 0 &&
					statesToSeed[i].stateDrop.dropItems[0].minCount > 1){
					// Factory recipes whose first output has minCount above 1 show it as "xN".
					elem.SetMember("txtCount", "x" + statesToSeed[i].stateDrop.dropItems[0].minCount);
				}else if((sender.WhoAmI == EntityTypes.ANIMAL || sender.WhoAmI == EntityTypes.GARDENBED) &&
					statesToSeed[i].type == StateType.BUSY &&
					statesToSeed[i].requiredItems.Length > 0 &&
					Player.instance.level >= statesToSeed[i].PlayerLevel){
					// For animals and gardenbeds, busy states the player has the level for show
					// how many of the first required item the player owns.
					elem.SetMember("txtCount",
						PlayerItems.itemCount(statesToSeed[i].requiredItems[0].typeName).ToString());
				}else if(sender.WhoAmI == EntityTypes.PLANT && statesToSeed[i].name.StartsWith("cut_")){
					// Plant actions named "cut_" plus a tool show the owned count of that tool;
					// for example, "cut_rake" shows itemCount("rake").
					elem.SetMember("txtCount", PlayerItems.itemCount(statesToSeed[i].name.Substring(4)).ToString());
				}else{
					elem.SetMember("txtCount", string.Empty);
				}
				// Any state above the player's level is locked, including one exactly one level
				// ahead.
				elem.SetMember("lock", Player.instance.level < statesToSeed[i].PlayerLevel);
				// Mark 1 means the item is in PlayerEntities.notProduced. For busy animal states
				// this is checked on the first required item, and for other busy states on the
				// state name. Mark 5 flags states exactly one level ahead. The first matching case
				// wins.
				if(statesToSeed[i].type == StateType.BUSY &&
					sender.WhoAmI == EntityTypes.ANIMAL &&
					PlayerEntities.notProduced.Contains(statesToSeed[i].requiredItems[0].typeName)){
					elem.SetMember("imgMark", 1);
				}else if(statesToSeed[i].type == StateType.BUSY && PlayerEntities.notProduced.Contains(statesToSeed[i].name)){
					elem.SetMember("imgMark", 1);
				}else if(statesToSeed[i].PlayerLevel == Player.instance.level + 1){
					elem.SetMember("imgMark", 5);
				}else{
					elem.SetMember("imgMark", 0);
				}
		}
		if(seedMenu.GetMember("isOpen").GetBool()){
			seedMenu.Invoke("update");
		}else{
			seedMenu.Invoke("open");
		}
		// Non-factory senders always close the task menu. For a factory the task menu is left open
		// if it is open, since toTaskMenu shows the two menus together.
		if(sender.WhoAmI != EntityTypes.FACTORY){
			taskMenu.Invoke("close");
			taskMenuOn = false;
		}else if(!(bool)taskMenu.GetMember("isOpen")){
			taskMenu.Invoke("close");
			taskMenuOn = false;
		}
		// Only animals keep the timer menu, matching toTimerMenu(Entity), which leaves the seed
		// menu open for animals.
		if(sender.WhoAmI != EntityTypes.ANIMAL){
			timerMenu.Invoke("close");
			timerMenuOn = false;
		}
	}

	/// <summary>
	/// Shows a factory-style entity's work queue: the helper friend panel, boost and slot-purchase
	/// info, the running job in slot 0 and up to six queued jobs. It then opens the task menu with
	/// the seed menu and closes the timer menu.
	/// </summary>
	public static void toTaskMenu(Entity ent){
		if(!ready) {
			return;
		}
		// repID is shared with the repair and NA flows, so opening this menu changes what
		// toNAWindow() and the grade branch of buyAndRetry would act on.
		repID = ent.ID;
		Value worker = taskMenu.GetMember("friendItem");
		// A known helper shows a speed bonus of buffFromLevel times 100 as a negative percent; for
		// example, a buff of 0.15 shows "-15%". Without a helper the invite text is shown instead.
		if(ent.worker != string.Empty && Friends.instance.friends.ContainsKey(ent.worker)){
			worker.Invoke("init", true, ent.worker);
			worker.GetMember("txtBonus").SetMember("text",
				"-" + ((int)(Entity.buffFromLevel(Friends.instance.friends[ent.worker].level) * 100)).ToString() + "%");
			worker.GetMember("txtLevel").SetMember("text", Friends.instance.friends[ent.worker].level.ToString());
			worker.GetMember("txtName").SetMember("text", Friends.instance.friends[ent.worker].Name);
			worker.GetMember("imgIcon").SetMember("numIcon", 3);
		}else{
			worker.Invoke("init", false, string.Empty);
			worker.GetMember("txtInvite").SetMember("text", Language.GetValue("fc_fbinvite"));
		}
		worker.GetMember("txtHeader").SetMember("text", Language.GetValue("fc_assist"));
		Value drop = taskMenu.GetMember("dataProvider");
		taskMenu.SetMember("blMode", ent.currentTimer - Clocks.time <= Entities.freeTime);
		taskMenu.GetMember("txtName").SetMember("text", Language.GetValue(ent.name));
		taskMenu.GetMember("txtRuby").SetMember("text", ent.boostText());
		taskMenu.SetMember("intSlotCount", ent.stackSlotAvail);
		taskMenu.SetMember("boolSlot", ent.stackSlotAvail < ent.StackSlotMax);
		taskMenu.SetMember("numSlots", ent.stackSlotAvail);
		// The price of the next extra slot grows by 10 per slot bought. For example,
		// stackSlotAvail 3 and stackSlotBase 2 give (3-2+1)*10 = 20. At the maximum the price is
		// blanked.
		if(ent.stackSlotAvail < ent.StackSlotMax){
			taskMenu.SetMember("txtSlotPrice", ((ent.stackSlotAvail - ent.stackSlotBase + 1) * 10).ToString());
		}else{
			taskMenu.SetMember("txtSlotPrice", string.Empty);
		}

		Value elem = drop.GetElement(0);
		// Slot 0 shows the running job only while the entity's timer is on; otherwise it is drawn
		// empty.
		if(ent.timerOn){
			taskMenu.GetMember("txtTimer").SetMember("text", ent.timeToReady());
			drawTaskItem(elem, ent.currentState);
		}else{
			taskMenu.GetMember("txtTimer").SetMember("text", string.Empty);
			elem.SetMember("imgIcon", 0);
			elem.SetMember("txtCount", string.Empty);
		}
		// Every slot in this list is locked.
		elem.SetMember("lock", true);

		// Slots 1 to 6 mirror jobStack in order. Queue entries past the sixth are not drawn, and
		// each job name is resolved through GetStateByName.
		for(int i = 1;i < 7;i++){
			elem = drop.GetElement((uint)i);
			elem.SetMember("lock", true);
			if(i <= ent.jobStack.Count){
				drawTaskItem(elem, ent.GetStateByName(ent.jobStack[i - 1]));
			}else{
				elem.SetMember("imgIcon", 0);
				elem.SetMember("txtCount", string.Empty);
			}
		}
		// Refreshes in place only when the open menu already shows this entity. Otherwise it
		// records the new objectID and opens the menu again.
		if(taskMenu.GetMember("isOpen").GetBool() &&
			taskMenu.GetMember("objectID").GetInt() == ent.ID){
			taskMenu.Invoke("update");
		}else{
			taskMenuOn = true;
			taskMenu.SetMember("objectID", ent.ID);
			taskMenu.Invoke("open");
		}
		// The seed menu is opened without being refilled, so it shows whatever the last toSeedMenu
		// call put into it.
		if(!seedMenu.GetMember("isOpen").GetBool()){
			seedMenu.Invoke("open");
		}
		if(timerMenu.GetMember("isOpen").GetBool()){
			timerMenu.Invoke("close");
		}
	}

	/// <summary>
	/// Draws one queue slot from a state's icon and first drop item. It adds "xN" when minCount is
	/// above 1, so the state must have at least one drop item.
	/// </summary>
	private static void drawTaskItem(Value elem, EntityState state){
		if(!ready) {
			return;
		}
		elem.SetMember("imgIcon", state.getIcon());
		if(state.stateDrop.dropItems[0].minCount > 1){
			elem.SetMember("txtCount", "x" + state.stateDrop.dropItems[0].minCount);
		}else{
			elem.SetMember("txtCount", string.Empty);
		}
	}

	/// <summary>
	/// Opens the shop view for a trade building. It centres the camera, refreshes the two contract
	/// stands and the side list, and fills the top panel with either a countdown or the roll
	/// prompt.
	/// </summary>
	public static void toShopMenu(TownShop ent){
		if(!ready) {
			return;
		}
		Car car;
		// Car shops use their own car from CarPark.carIDs; every other shop draws with the shared
		// delivery car.
		if(ent.isCar){
			car = CarPark.carIDs[ent.ID];
		}else{
			car = CarPark.instance.delivery;
		}
		CameraMovie.centerOn(ent.Visuals);
		ent.checkActive();
		Traning.call();
		// When the shop's cooldown has passed, both stands show their contracts. Otherwise they
		// are cleared and show the time left. The left stand draws car level 0 and the right stand
		// draws ent.carLevel.
		if(ent.nextTime <= Clocks.time){
			drawStand(newShopBot.GetMember("leftStand"), ent.currentJobs[0], 0, car, 0);
			drawStand(newShopBot.GetMember("rightStand"), ent.currentJobs[1], 1, car, ent.carLevel);
		}else{
			clearStand(newShopBot.GetMember("leftStand"), ent.currentJobs[0], car, 0,
				Clocks.secToStr(ent.nextTime - Clocks.time));
			clearStand(newShopBot.GetMember("rightStand"), ent.currentJobs[1], car, ent.carLevel,
				Clocks.secToStr(ent.nextTime - Clocks.time));
		}
		newShopBot.Invoke("open");
		repID = ent.ID;
		// During the tutorial only the bottom stands are shown; the side list and top panel are
		// skipped, although repID is already set.
		if(Traning.isActive){
			return;
		}
		toShopSide();
		newShopTop.SetMember("objectID", ent.ID);
		newShopTop.GetMember("txtName").SetMember("text", Language.GetValue(ent.name));
		// While cooling down, roll mode is off, the text carries the remaining time, the left
		// stand is disabled, and the right stand stays usable only if its contract is not yet
		// active.
		if(ent.nextTime > Clocks.time){
			newShopTop.SetMember("rollMode", false);
			newShopTop.GetMember("txtText").SetMember("text", Language.GetValue("fc_shop_tm",
				Clocks.secToStr(ent.nextTime - Clocks.time)));
			newShopTop.GetMember("txtBoost").SetMember("text", "2");
			newShopBot.GetMember("leftStand").SetMember("enabled", false);
			newShopBot.GetMember("rightStand").SetMember("enabled", !ent.currentJobs[1].active);
		}else{
			// Once ready, both stands are enabled. The text depends on whether the second contract
			// is already active.
			newShopTop.SetMember("rollMode", true);
			if(ent.currentJobs[1].active){
				newShopTop.GetMember("txtText").SetMember("text", Language.GetValue("fc_shop_reg"));
			}else{
				newShopTop.GetMember("txtText").SetMember("text", Language.GetValue("fc_shop_car"));
			}
			newShopTop.GetMember("txtRoll").SetMember("text", Language.GetValue("fc_rollit"));
			newShopBot.GetMember("leftStand").SetMember("enabled", true);
			newShopBot.GetMember("rightStand").SetMember("enabled", true);
		}
		newShopTop.Invoke("open");
	}

	/// <summary>
	/// Lists every trade building with its icon and ID. Ready shops get marks from their contracts'
	/// state, and cooling-down shops show a countdown. Unlike most methods here it has no ready
	/// check, so it relies on callers such as toShopMenu.
	/// </summary>
	public static void toShopSide(){
		newShopSide.GetMember("txtName").SetMember("text", Language.GetValue("fc_allshop"));
		Value drop = newShopSide.GetMember("dataProvider");
		drop.SetArraySize((uint)PlayerEntities.instance.tradeEntities.Count);
		for(int i = 0;i < PlayerEntities.instance.tradeEntities.Count;i++){
			if(drop.GetElement((uint)i).IsUndefined()){
				drop.SetElement((uint)i, InterfaceMC.instance.CreateObject("Object"));
			}
			Value elem = drop.GetElement((uint)i);
			elem.SetMember("imgIcon", PlayerEntities.instance.tradeEntities[i].iconID);
			elem.SetMember("objectID", PlayerEntities.instance.tradeEntities[i].ID);
			// For a ready shop, leftMark is 10 when contract 0 is done. rightMark is 9 when
			// contract 1 is inactive and 10 when it is done; the inactive case is checked first.
			if(PlayerEntities.instance.tradeEntities[i].nextTime <= Clocks.time){
				elem.SetMember("txtLock", string.Empty);
				if(PlayerEntities.instance.tradeEntities[i].currentJobs != null &&
					PlayerEntities.instance.tradeEntities[i].currentJobs.Count > 0 &&
					PlayerEntities.instance.tradeEntities[i].currentJobs[0].isDone){
					elem.SetMember("leftMark", 10);
				}else{
					elem.SetMember("leftMark", 0);
				}
				if(PlayerEntities.instance.tradeEntities[i].currentJobs != null &&
					PlayerEntities.instance.tradeEntities[i].currentJobs.Count > 1 &&
					!PlayerEntities.instance.tradeEntities[i].currentJobs[1].active){
					elem.SetMember("rightMark", 9);
				}else if(PlayerEntities.instance.tradeEntities[i].currentJobs != null &&
					PlayerEntities.instance.tradeEntities[i].currentJobs.Count > 1 &&
					PlayerEntities.instance.tradeEntities[i].currentJobs[1].isDone){
					elem.SetMember("rightMark", 10);
				}else{
					elem.SetMember("rightMark", 0);
				}
			}else{
				// A shop still cooling down shows its time left and leftMark 11, with no right
				// mark.
				elem.SetMember("txtLock", Clocks.secToStr(PlayerEntities.instance.tradeEntities[i].nextTime -
					Clocks.time));
				elem.SetMember("leftMark", 11);
				elem.SetMember("rightMark", 0);
			}
		}
		// Refreshes the list in place if it is open, and opens it otherwise.
		if(newShopSide.GetMember("isOpen").GetBool()){
			newShopSide.Invoke("update");
		}else{
			newShopSide.Invoke("open");
		}
	}

	/// <summary>
	/// Draws one contract stand. ID becomes the stand's contractID, and minCar indexes car.levels
	/// for the car shown on a contract that is not yet active.
	/// </summary>
	private static void drawStand(Value stand, TraderLot toDraw, int ID, Car car, int minCar){
		stand.GetMember("txtCoin").SetMember("text", toDraw.rewardCoin.ToString());
		stand.GetMember("txtExp").SetMember("text", toDraw.rewardExp.ToString());
		stand.GetMember("coinIcon").SetMember("numIcon", 2);
		stand.GetMember("expIcon").SetMember("numIcon", 3);
		stand.SetMember("contractID", ID);
		// An active contract shows the current car face, with readyIcon 1 once done and 0
		// otherwise. An inactive one shows the car icon for level minCar with readyIcon 2.
		if(toDraw.active){
			stand.GetMember("autoIcon").SetMember("numIcon", car.faceIcon + 1);
			if(toDraw.isDone){
				stand.GetMember("readyIcon").SetMember("numIcon", 1);
			}else{
				stand.GetMember("readyIcon").SetMember("numIcon", 0);
			}
		}else{
			stand.GetMember("autoIcon").SetMember("numIcon", car.levels[minCar].carIcon + 1);
			stand.GetMember("readyIcon").SetMember("numIcon", 2);
		}

		Value drop = stand.GetMember("dataProvider");
		// requiredItems is enumerated with foreach, so itemID counts the rows by hand. Each row
		// reads "have/need", for example "3/5", and turns 0xFF5555 while the player has fewer than
		// needed.
		drop.SetArraySize((uint)toDraw.requiredItems.Count);
		uint itemID = 0;
		foreach (var item in toDraw.requiredItems){
			if(drop.GetElement(itemID).IsUndefined()){
				drop.SetElement(itemID, InterfaceMC.instance.CreateObject("Object"));
			}
			Value elem = drop.GetElement(itemID);
			elem.SetMember("imgIcon", Items.GetItemType(item.Key).iconID);
			elem.SetMember("txtCount", PlayerItems.itemCount(item.Key).ToString() + '/' + item.Value.ToString());
			if(PlayerItems.itemCount(item.Key) >= item.Value){
				elem.SetMember("color", 0xFFFFFF);
			}else{
				elem.SetMember("color", 0xFF5555);
			}
			itemID++;
		}
		stand.Invoke("update");
	}

	/// <summary>
	/// Draws a stand during cooldown. The coin field carries the countdown text, the experience
	/// field is blanked and the item list is emptied.
	/// </summary>
	private static void clearStand(Value stand, TraderLot toDraw, Car car, int minCar, string text){
		stand.GetMember("txtCoin").SetMember("text", text);
		stand.GetMember("txtExp").SetMember("text", string.Empty);
		stand.GetMember("coinIcon").SetMember("numIcon", 4);
		stand.GetMember("expIcon").SetMember("numIcon", 0);
		if(toDraw.active){
			stand.GetMember("autoIcon").SetMember("numIcon", car.faceIcon + 1);
			stand.GetMember("readyIcon").SetMember("numIcon", 0);
		}else{
			stand.GetMember("autoIcon").SetMember("numIcon", car.levels[minCar].carIcon + 1);
			stand.GetMember("readyIcon").SetMember("numIcon", 2);
		}

		Value drop = stand.GetMember("dataProvider");
		drop.SetArraySize(0);
		stand.Invoke("update");
	}

	/// <summary>
	/// Opens the upgrade window for a car. Each cost row shows owned/needed and a price, and needed
	/// collects the shortfalls that the NA purchase flow later sells.
	/// </summary>
	public static void toRepairMenu(Car car){
		if(!ready) {
			return;
		}
		UIroot.Invoke("closeAllWindows");
		needed.Clear();
		lastNA = NAType.grade;
		repairMenu.GetMember("txtName").SetMember("text", Language.GetValue("pre_car"));
		// When a next level exists, the window offers the upgrade. Otherwise it shows the capacity
		// text with a close button and repID 0, so no car is targeted.
		if(car.level+1 < car.levels.Length){
			// A car with no cargo yet gets the rebuild text with the next level's full cargo.
			// Otherwise the text shows the gain; for example, next cargo 20 and current 12 show
			// "8".
			if(car.maxCargo > 0){
				repairMenu.GetMember("txtText").SetMember("text",
					Language.GetValue("fc_upgrade_car", (car.levels[car.level + 1].maxCargo - car.maxCargo).ToString()));
			}else{
				repairMenu.GetMember("txtText").SetMember("text",
					Language.GetValue("fc_rebuild_car", car.levels[car.level + 1].maxCargo.ToString()));
			}
			repairMenu.SetMember("intIcon", car.levels[car.level + 1].carIcon + 50);
			repairMenu.GetMember("txtButton").SetMember("text", Language.GetValue("fc_upgrade"));
			// Storing the car ID lets toNAWindow() and buyAndRetry find this car through
			// CarPark.carIDs.
			repID = car.ID;
		}else{
			repairMenu.GetMember("txtText").SetMember("text", Language.GetValue("fc_up_car_cap"));
			repairMenu.SetMember("intIcon", car.levels[car.level].carIcon + 50);
			repairMenu.GetMember("txtButton").SetMember("text", Language.GetValue("fc_close"));
			repID = 0;
		}
		repairMenu.GetMember("txtComment").SetMember("text", Language.GetValue("fc_uptools"));

		// The cost list always comes from the current level's priceToNext, even when the car is at
		// its last level.
		Value drop = repairMenu.GetMember("dataProvider");
		drop.SetArraySize((uint)car.levels[car.level].priceToNext.Length);
		int i = 0;
		for(i = 0;i < car.levels[car.level].priceToNext.Length;i++){
			if(drop.GetElement((uint)i).IsUndefined()){
				drop.SetElement((uint)i, InterfaceMC.instance.CreateObject("Object"));
			}
			Value elem = drop.GetElement((uint)i);
			ItemType type = Items.GetItemType(car.levels[car.level].priceToNext[i].typeName);
			elem.SetMember("imgIcon", type.iconID);
			elem.SetMember("imgMark", 0);
			elem.SetMember("txtCount", PlayerItems.itemCount(car.levels[car.level].priceToNext[i].typeName).ToString()
				+ "/" + car.levels[car.level].priceToNext[i].count.ToString());
			// The price covers only the missing part. For example, needing 5 with 2 owned at price
			// 3 shows 9, and 0 once enough is owned.
			elem.SetMember("txtPrice", (UnityEngine.Mathf.Max(0, car.levels[car.level].priceToNext[i].count -
				PlayerItems.itemCount(car.levels[car.level].priceToNext[i].typeName))*type.price).ToString());
			// Shortfalls are keyed by icon ID. That key is the id buyAndRetry expects when a
			// single row is bought in the grade branch.
			if(PlayerItems.itemCount(car.levels[car.level].priceToNext[i].typeName) <
				car.levels[car.level].priceToNext[i].count){
				needed.Add(type.iconID, new ItemStack(car.levels[car.level].priceToNext[i].typeName,
					car.levels[car.level].priceToNext[i].count - PlayerItems.itemCount(
					car.levels[car.level].priceToNext[i].typeName)));
			}
		}
		repairMenu.Invoke("open");
	}

	/// <summary>
	/// Opens the build window for an unfinished decor; nothing happens once the decor is ready.
	/// Cost rows and the needed shortfalls are built the same way as for cars.
	/// </summary>
	public static void toRepairMenu(Decor ent){
		if(!ready || ent.ready){
			return;
		}
		CameraMovie.centerOn(ent.Visuals);
		UIroot.Invoke("closeAllWindows");
		needed.Clear();
		lastNA = NAType.grade;
		repairMenu.GetMember("txtName").SetMember("text", Language.GetValue(ent.name));
		// A tourist bonus of 1 uses its own text; any other value is passed into the text as a
		// number.
		if(ent.tourBonus == 1){
			repairMenu.GetMember("txtText").SetMember("text", Language.GetValue("fc_upgrade_dec1"));
		}else{
			repairMenu.GetMember("txtText").SetMember("text", Language.GetValue("fc_upgrade_dec2",
				ent.tourBonus.ToString()));
		}
		repairMenu.SetMember("intIcon", ent.iconID-27);
		repairMenu.GetMember("txtComment").SetMember("text", Language.GetValue("fc_uptools"));
		Value drop = repairMenu.GetMember("dataProvider");
		drop.SetArraySize((uint)ent.toBuild.Length);
		int i = 0;
		for(i = 0;i < ent.toBuild.Length;i++){
			if(drop.GetElement((uint)i).IsUndefined()){
				drop.SetElement((uint)i, InterfaceMC.instance.CreateObject("Object"));
			}
			Value elem = drop.GetElement((uint)i);
			ItemType type = Items.GetItemType(ent.toBuild[i].typeName);
			elem.SetMember("imgIcon", type.iconID);
			elem.SetMember("imgMark", 0);
			elem.SetMember("txtCount", PlayerItems.itemCount(ent.toBuild[i].typeName).ToString()
				+ "/" + ent.toBuild[i].count.ToString());
			elem.SetMember("txtPrice", (UnityEngine.Mathf.Max(0, ent.toBuild[i].count -
				PlayerItems.itemCount(ent.toBuild[i].typeName))*type.price).ToString());
			if(PlayerItems.itemCount(ent.toBuild[i].typeName) < ent.toBuild[i].count){
				needed.Add(type.iconID, new ItemStack(ent.toBuild[i].typeName,
					ent.toBuild[i].count-PlayerItems.itemCount(ent.toBuild[i].typeName)));
			}
		}
		repairMenu.GetMember("txtButton").SetMember("text", Language.GetValue("fc_build"));
		// The decor ID is stored so later purchases can look the decor up through
		// PlayerEntities.GetByID.
		repID = ent.ID;
		repairMenu.Invoke("open");
	}

	/// <summary>
	/// Opens the storage upgrade window centred on premade[1], and stops any map drag first. Cost
	/// rows come from PlayerItems.toGrade and shortfalls go into needed as for cars and decor.
	/// </summary>
	public static void toRepairMenu(){
		if(!ready) {
			return;
		}
		CameraMovie.centerOn(PlayerEntities.premade[1]);
		UIroot.Invoke("closeAllWindows");
		// Resetting lastTap and stopping the drag keeps a tap or drag in progress from carrying
		// over into the window.
		MainMC.lastTap = -1;
		UIroot.Invoke("notDrag");
		PlayerEntities.mapRoot.Invoke("stopItemDrag");
		needed.Clear();
		lastNA = NAType.grade;
		repairMenu.GetMember("txtName").SetMember("text", Language.GetValue("pre_storage"));
		repairMenu.GetMember("txtText").SetMember("text", Language.GetValue("fc_upgrade_stor"));
		repairMenu.SetMember("intIcon", PlayerItems.storageIco);
		repairMenu.GetMember("txtComment").SetMember("text", Language.GetValue("fc_uptools"));

		Value drop = repairMenu.GetMember("dataProvider");
		List<ItemStack> storToGrade = PlayerItems.toGrade();
		drop.SetArraySize((uint)storToGrade.Count);
		int i = 0;
		for(i = 0;i < storToGrade.Count;i++){
			if(drop.GetElement((uint)i).IsUndefined()){
				drop.SetElement((uint)i, InterfaceMC.instance.CreateObject("Object"));
			}
			Value elem = drop.GetElement((uint)i);
			ItemType type = Items.GetItemType(storToGrade[i].typeName);
			elem.SetMember("imgIcon", type.iconID);
			elem.SetMember("imgMark", 0);
			elem.SetMember("txtCount", PlayerItems.itemCount(storToGrade[i].typeName).ToString()
				+ "/" + storToGrade[i].count.ToString());
			elem.SetMember("txtPrice", (UnityEngine.Mathf.Max(0, storToGrade[i].count -
				PlayerItems.itemCount(storToGrade[i].typeName))*type.price).ToString());
			if(PlayerItems.itemCount(storToGrade[i].typeName) < storToGrade[i].count){
				needed.Add(type.iconID, new ItemStack(storToGrade[i].typeName,
					storToGrade[i].count-PlayerItems.itemCount(storToGrade[i].typeName)));
			}
		}
		repairMenu.GetMember("txtButton").SetMember("text", Language.GetValue("fc_upgrade"));
		// -1 marks storage for toNAWindow() and buyAndRetry.
		repID = -1;
		repairMenu.Invoke("open");
	}

	/// <summary>
	/// Opens the hotel window centred on premade[2]. It shows four rows for the current visitor
	/// count and the next three.
	/// </summary>
	public static void toHotel(){
		if(!ready) {
			return;
		}
		CameraMovie.centerOn(PlayerEntities.premade[2]);
		UIroot.Invoke("closeAllWindows");
		Value drop = hotelMenu.GetMember("dataProvider");
		drop.SetArraySize(4);
		// For example, 7 walkers with tourHid 2 give 5 visitors. The rows then cover 5, 6, 7 and 8
		// hearts, each earning n * Hotel.profit(n) coins, and only the first row is marked active.
		int visitors = System.Math.Max(0, Mobs.instance.walkers - PlayerItems.tourHid);
		for(int i = 0;i < 4;i++){
			if(drop.GetElement((uint)i).IsUndefined()){
				drop.SetElement((uint)i, InterfaceMC.instance.CreateObject("Object"));
			}
			Value elem = drop.GetElement((uint)i);
			elem.SetMember("txtCoin", ((i + visitors) * Hotel.profit(i + visitors)).ToString());
			elem.SetMember("txtHearts", (i + visitors).ToString());
			elem.SetMember("blActive", i == 0);
			elem.SetMember("intStars", Hotel.stars(i + visitors));
		}
		hotelMenu.GetMember("txtName").SetMember("text", Language.GetValue("pre_hotel"));
		hotelMenu.GetMember("txtText").SetMember("text", Language.GetValue("fc_hotel"));
		hotelMenu.GetMember("txtLabelCoin").SetMember("text", Language.GetValue("fc_roomrate") + ":");
		hotelMenu.GetMember("txtCoin").SetMember("text", (visitors * Hotel.profit(visitors)).ToString());
		hotelMenu.GetMember("txtHeart").SetMember("text", Language.GetValue("fc_hearts"));
		hotelMenu.GetMember("txtReward").SetMember("text", Language.GetValue("fc_profstar"));
		// The level image index is one above Hotel.level.
		hotelMenu.GetMember("imgLevel").SetMember("numIcon", Hotel.level + 1);
		hotelMenu.Invoke("open");
	}

	/// <summary>
	/// Opens the level-up window after a firework sound. It shows the coin and ruby rewards, the
	/// connect/share options, the newly unlocked buildings in the first list and new craftable
	/// goods in the second, or goods in the first list when there are no new buildings.
	/// </summary>
	public static void toLevelUp(Dictionary<string, int> newBuilds, List<ItemType> newGoods){
		if(!ready) {
			return;
		}
		SoundControl.PlaySound("firework",true);
		MainMC.lastTap = int.MaxValue;
		UIroot.Invoke("closeAllWindows");
		levelUp.GetMember("txtName").SetMember("text", Language.GetValue("fc_congr"));
		levelUp.GetMember("txtText").SetMember("text", Language.GetValue("fc_lreach",Player.instance.level.ToString()));
		levelUp.GetMember("txtReward").SetMember("text", Language.GetValue("fc_rew"));
		// The coin reward shown is level * 10; the ruby reward is the first bonus count of the new
		// level's entry.
		levelUp.GetMember("txtCoin").SetMember("text", (Player.instance.level*10).ToString());
		levelUp.GetMember("txtRuby").SetMember("text",
			PlayerLevels.instance.levels[Player.instance.level].Bonus[0].count.ToString());
		levelUp.GetMember("txtButton").SetMember("text", Language.GetValue("fc_close"));
		levelUp.GetMember("txtShare").SetMember("text", Language.GetValue("fc_fbshare"));
		// Sharing is pre-checked only when an account is linked and the player is level 5 or
		// above.
		levelUp.GetMember("cbFb").SetMember("checked", FBProc.instance.myAcc != null && Player.instance.level >= 5);
		levelUp.GetMember("txtFb").SetMember("text", Language.GetValue("fc_fbcon"));
		levelUp.SetMember("blFb", FBProc.instance.myAcc == null);
		// The new building names are also appended to Shop.newNames.
		Shop.newNames.AddRange(newBuilds.Keys);
		Value drop = levelUp.GetMember("dataProvider1");
		if(newBuilds.Count > 0){
			levelUp.GetMember("txtBuild").SetMember("text", Language.GetValue("fc_nbuild"));
			drop.SetArraySize((uint)newBuilds.Count);
			uint i = 0;
			foreach (var item in newBuilds) {
				EntityBase link = Entities.GetEntityPrefab(item.Key);
				// Buildings with no prefab are skipped. A nest is shown by its pet's prefab, and
				// it is skipped too if that prefab is missing. Because i counts only drawn rows,
				// the array is trimmed to i afterwards.
				if(link == null){
					continue;
				}
				if(link.WhoAmI == EntityTypes.NEST){
					link = Entities.GetEntityPrefab(((Petholder)link).myPetName);
					if(link == null){
						continue;
					}
				}
				if(drop.GetElement(i).IsUndefined()){
					drop.SetElement(i, InterfaceMC.instance.CreateObject("Object"));
				}
				Value elem = drop.GetElement(i);
				i++;
				elem.SetMember("imgIcon", link.iconID);
				// A value of 0 shows mark 1 and no count. Otherwise the count is "+N", and animals
				// show five times the value, so 2 becomes "+10".
				if(item.Value == 0){
					elem.SetMember("imgMark", 1);
					elem.SetMember("txtCount", string.Empty);
				}else{
					elem.SetMember("imgMark", 0);
					if(link.WhoAmI == EntityTypes.ANIMAL){
						elem.SetMember("txtCount", "+" + (item.Value * 5).ToString());
					}else{
						elem.SetMember("txtCount", "+" + item.Value.ToString());
					}
				}
			}
			drop.SetArraySize(i);
		}else{
			levelUp.GetMember("txtCraft").SetMember("text", string.Empty);
		}
		// When buildings were listed, goods go into dataProvider2 under the craft header.
		// Otherwise they reuse dataProvider1 under the build header, and dataProvider2 is emptied
		// afterwards.
		if(newGoods.Count > 0){
			if(newBuilds.Count > 0){
				levelUp.GetMember("txtCraft").SetMember("text", Language.GetValue("fc_ncraft"));
				drop = levelUp.GetMember("dataProvider2");
			}else{
				levelUp.GetMember("txtBuild").SetMember("text", Language.GetValue("fc_ncraft"));
			}
			drop.SetArraySize((uint)newGoods.Count);
			for(int i = 0;i < newGoods.Count;i++){
				if(drop.GetElement((uint)i).IsUndefined()){
					drop.SetElement((uint)i, InterfaceMC.instance.CreateObject("Object"));
				}
				Value elem = drop.GetElement((uint)i);
				elem.SetMember("imgIcon", newGoods[i].iconID);
				elem.SetMember("imgMark", 0);
				elem.SetMember("txtCount", string.Empty);
			}
			if(newBuilds.Count == 0){
				drop = levelUp.GetMember("dataProvider2");
				drop.SetArraySize(0);
			}
		}else{
			// With no goods, the unused headers are blanked, the first list is emptied if it has
			// no buildings either, and the second list is always emptied.
			if(newBuilds.Count == 0){
				levelUp.GetMember("txtBuild").SetMember("text", string.Empty);
				drop.SetArraySize(0);
			}else{
				levelUp.GetMember("txtCraft").SetMember("text", string.Empty);
			}
			drop = levelUp.GetMember("dataProvider2");
			drop.SetArraySize(0);
		}
		// The window opens before dragging is stopped on the root and map.
		levelUp.Invoke("open");
		UIroot.Invoke("notDrag");
		PlayerEntities.mapRoot.Invoke("stopItemDrag");
	}

	/// <summary>
	/// Fills the quest details: text, rewards, optional timer, button label, and one row per
	/// request with progress, a reason text and a price for the part still missing.
	/// </summary>
	public static void toQuestWindow(StoryQuest quest){
		if(!ready) {
			return;
		}
		// Other windows are closed only when the quest window is not already open, so refreshing
		// it leaves the rest alone.
		if(!questMenu.GetMember("isOpen").GetBool()){
			UIroot.Invoke("closeAllWindows");
		}
		questMenu.GetMember("txtText").SetMember("text", Language.GetValue("ql_" + quest.name));
		questMenu.GetMember("txtRevard").SetMember("text", Language.GetValue("fc_rew"));
		questMenu.GetMember("txtExp").SetMember("text", quest.exp.ToString());
		questMenu.GetMember("txtCurrency").SetMember("text", quest.reward.ToString());
		if(quest.madeBy == QuestSource.System){
			questMenu.GetMember("icoCurrency").SetMember("numIcon", 1);
		}else{
			questMenu.GetMember("icoCurrency").SetMember("numIcon", 2);
		}
		// The timer is hidden for system quests and for any quest already done. Otherwise it shows
		// timer - Clocks.time.
		if(quest.madeBy == QuestSource.System || quest.checkDone()){
			questMenu.GetMember("icoTimer").SetMember("alpha", 0);
			questMenu.GetMember("txtTimecom").SetMember("text", string.Empty);
			questMenu.GetMember("txtTimer").SetMember("text", string.Empty);
		}else{
			questMenu.GetMember("icoTimer").SetMember("alpha", 1);
			questMenu.GetMember("txtTimecom").SetMember("text", Language.GetValue("fc_timeleft"));
			questMenu.GetMember("txtTimer").SetMember("text", Clocks.secToStr(quest.timer - Clocks.time));
		}
		if(quest.checkDone()){
			questMenu.GetMember("txtButton").SetMember("text", Language.GetValue("fc_col"));
		}else{
			questMenu.GetMember("txtButton").SetMember("text", Language.GetValue("fc_close"));
		}
		Value drop = questMenu.GetMember("dataProvider");
		drop.SetArraySize((uint)quest.request.Count);
		for(int i = 0;i < quest.request.Count;i++){
			if(drop.GetElement((uint)i).IsUndefined()){
				drop.SetElement((uint)i, InterfaceMC.instance.CreateObject("Object"));
			}
			Value elem = drop.GetElement((uint)i);
			elem.SetMember("imgIcon", quest.request[i].getIcon());
			// Progress is clamped to the target, so progress 7 of 5 reads "5/5".
			elem.SetMember("txtCount", System.Math.Min(quest.request[i].progress, quest.request[i].count)
				.ToString() + "/" + quest.request[i].count.ToString());
			elem.SetMember("blDone", quest.request[i].count <= quest.request[i].progress);
			elem.SetMember("intLink", i.ToString());
			// The reason key is "qt_" plus the request type's enum name plus a suffix. For
			// example, an Entity request for a "tr_" name gives "qt_Entity_plant", "gb_" or "an_"
			// names add "_buy", and others add "_build". GetItem requests add "_cook" for products
			// other than coconut and "_harv" otherwise.
			string reason = "qt_" + quest.request[i].type.ToString();
			if(quest.request[i].type == QuestType.Entity){
				if(quest.request[i].name.StartsWith("tr_")){
					reason += "_plant";
				}else if(quest.request[i].name.StartsWith("gb_") || quest.request[i].name.StartsWith("an_")){
					reason += "_buy";
				}else{
					reason += "_build";
				}
			}else if(quest.request[i].type == QuestType.FarmState){
				if(quest.request[i].target.StartsWith("gb_")){
					reason += "_plant";
				}else if(quest.request[i].target.StartsWith("an_")){
					reason += "_feed";
				}else{
					reason += "_prod";
				}
			}else if(quest.request[i].type == QuestType.GetItem){
				ItemType type = Items.GetItemType(quest.request[i].name);
				if(type.category == ItemCategory.PRODUCT && quest.request[i].name != "coconut"){
					reason += "_cook";
				}else{
					reason += "_harv";
				}
			}
			elem.SetMember("txtText", Language.GetValue(reason));
			// Entity requests other than "gb_" and "tr_" cost five per missing unit; the rest cost
			// one. For example, 3 wanted with 1 done shows "10" or "2".
			if(quest.request[i].count > quest.request[i].progress){
				if(quest.request[i].type == QuestType.Entity && !quest.request[i].name.StartsWith("gb_") && !quest.request[i].name.StartsWith("tr_")){
					elem.SetMember("txtPrice", ((quest.request[i].count - quest.request[i].progress)*5).ToString());
				}else{
					elem.SetMember("txtPrice", (quest.request[i].count - quest.request[i].progress).ToString());
				}
			}
		}
	}

	/// <summary>
	/// Shows the ingredients of a state's first drop item as owned/needed rows, tinted when short.
	/// It returns silently for a null state or one with no drops or no requirements. An unknown
	/// item type gets icon 0.
	/// </summary>
	public static void toHint(EntityState state){
		if(!ready) {
			return;
		}
		if(state == null || state.stateDrop.dropItems.Count == 0 || state.requiredItems.Length == 0){
			return;
		}
		hintMenu.GetMember("txtName").SetMember("text", Language.GetValue(state.stateDrop.dropItems[0].itemType));
		Value drop = hintMenu.GetMember("dataProvider");
		drop.SetArraySize((uint)state.requiredItems.Length);
		for(int i = 0;i < state.requiredItems.Length;i++){
			if(drop.GetElement((uint)i).IsUndefined()){
				drop.SetElement((uint)i, InterfaceMC.instance.CreateObject("Object"));
			}
			Value elem = drop.GetElement((uint)i);
			elem.SetMember("imgMark", 0);
			ItemType type = Items.GetItemType(state.requiredItems[i].typeName);
			if(type != null){
				elem.SetMember("imgIcon", type.iconID);
			}else{
				elem.SetMember("imgIcon", 0);
			}
			elem.SetMember("txtCount", PlayerItems.itemCount(state.requiredItems[i].typeName).ToString()
				+"/"+state.requiredItems[i].count.ToString());
			if(PlayerItems.itemCount(state.requiredItems[i].typeName) < state.requiredItems[i].count){
				elem.SetMember("color", 0xFF5555);
			}else{
				elem.SetMember("color", 0xFFFFFF);
			}
		}
		hintMenu.Invoke("open");
	}

	/// <summary>
	/// Fills the bank's panels from one half of BankAssets.virtualGoods. The first half is shown by
	/// default, and the second half when Coin is true. For example, 8 goods fill BankObject1 to
	/// BankObject4 from index 0 or from index 4.
	/// </summary>
	public static void toBank(bool Coin=false){
		if(!ready) {
			return;
		}
		int start = 0;
		if(Coin){
			start = BankAssets.virtualGoods.Length/2;
		}
		bankMenu.GetMember("txtName").SetMember("text", Language.GetValue("fc_bank"));
		for(int i = 0;i < BankAssets.virtualGoods.Length/2;i++){
			drawBankElem(bankMenu.GetMember("BankObject" + (i + 1).ToString()), BankAssets.virtualGoods[i + start]);
		}
		// Other windows are closed only when the bank is opened fresh; switching tabs on an open
		// bank just updates it.
		bankMenu.SetMember("Tab", Coin);
		if(bankMenu.GetMember("isOpen").GetBool()){
			bankMenu.Invoke("update");
		}else{
			UIroot.Invoke("closeAllWindows");
			bankMenu.Invoke("open");
		}
	}

	/// <summary>
	/// Draws one bank pack. Ruby packs get icon 1 and all others icon 2. The banner enum is passed
	/// as its integer value. Bonus rows are rebuilt with new objects on every call.
	/// </summary>
	private static void drawBankElem(Value visuals, virtualGood good){
		if(!ready) {
			return;
		}
		if(good.item == "ruby"){
			visuals.SetMember("intIcon", 1);
		}else{
			visuals.SetMember("intIcon", 2);
		}
		visuals.SetMember("intMark", (int)good.showBanner);
		visuals.SetMember("txtTag", good.tag);
		visuals.GetMember("txtReward").SetMember("text", good.count.ToString());
		visuals.GetMember("txtPrice").SetMember("text", good.price.ToString()+"$");
		visuals.GetMember("txtBonus").SetMember("text", "Free BONUS");
		Value drop = visuals.GetMember("dataProvider");
		drop.SetArraySize((uint)good.bonuses.Length);
		for(int i = 0;i < good.bonuses.Length;i++){
			drop.SetElement((uint)i, InterfaceMC.instance.CreateObject("Object"));
			Value slot = drop.GetElement((uint)i);
			ItemType link = Items.GetItemType(good.bonuses[i].name);
			slot.SetMember("imgIcon", link.iconID);
			slot.SetMember("txtCount", good.bonuses[i].count.ToString());
		}
	}

	/// <summary>
	/// Opens the harbour window centred on premade[4]. It shows either the wait until the next ship
	/// with a progress bar, or the ship-arriving text, plus a hearts row for the current visitors.
	/// </summary>
	public static void toPort(){
		if(!ready) {
			return;
		}
		CameraMovie.centerOn(PlayerEntities.premade[4]);
		UIroot.Invoke("closeAllWindows");
		portMenu.GetMember("txtName").SetMember("text", Language.GetValue("pre_harbor"));
		portMenu.GetMember("txtButton").SetMember("text", Language.GetValue("fc_close"));
		if(Harbor.nextShip > Clocks.time){
			// The text depends on the walker count: one text for exactly 1, another for fewer than
			// 5, and a third for 5 or more.
			if(Mobs.instance.walkers == 1){
				portMenu.GetMember("txtText").SetMember("text", Language.GetValue("fc_harbor_1",
					Harbor.instance.wait.ToString()));
			}else if(Mobs.instance.walkers < 5){
				portMenu.GetMember("txtText").SetMember("text", Language.GetValue("fc_harbor_2",
					Harbor.instance.wait.ToString(), Mobs.instance.walkers.ToString()));
			}else{
				portMenu.GetMember("txtText").SetMember("text", Language.GetValue("fc_harbor_5",
					Harbor.instance.wait.ToString(), Mobs.instance.walkers.ToString()));
			}
			float toLeft = Harbor.nextShip - Clocks.time;
			portMenu.GetMember("txtComment").SetMember("text", Clocks.secToStr(toLeft));
			// Progress is the share of the wait already passed, treating wait * 60 as the full
			// span. For example, wait 10 gives 600. With 150 left, that is (1 - 150/600) * 100 =
			// 75.
			portMenu.SetMember("fltTimer", (double)((1f - toLeft/(Harbor.instance.wait * 60f))*100f));
		}else{
			portMenu.GetMember("txtText").SetMember("text", Language.GetValue("fc_harbmove"));
			portMenu.GetMember("txtComment").SetMember("text", string.Empty);
			portMenu.SetMember("fltTimer", 100d);
		}
		// The hearts row is a new object handed to heartItem.setData, with stars from
		// Hotel.starsFromScrap plus one.
		int visitors = System.Math.Max(0, Mobs.instance.walkers - PlayerItems.tourHid);
		Value elem = InterfaceMC.instance.CreateObject("Object");
		elem.SetMember("txtCoin", (visitors * Hotel.profit(visitors)).ToString());
		elem.SetMember("txtHearts", visitors.ToString());
		elem.SetMember("blActive", true);
		elem.SetMember("intStars", Hotel.starsFromScrap(visitors) + 1);
		portMenu.GetMember("heartItem").Invoke("setData", elem);
		portMenu.GetMember("txtCoin").SetMember("text", Language.GetValue("fc_roomrate"));
		portMenu.GetMember("txtHeart").SetMember("text", Language.GetValue("fc_hearts"));
		portMenu.Invoke("open");
	}

	/// <summary>
	/// Opens the land purchase window for the next town (mode true) or farm (mode false) expansion.
	/// </summary>
	public static void toTerr(bool mode){
		if(!ready) {
			return;
		}
		UIroot.Invoke("closeAllWindows");
		lastTerrMode = mode;

		UnityEngine.Vector2 count;
		if(mode){//Town
			terrMenu.GetMember("txtName").SetMember("text", Language.GetValue("fc_addtownname"));
			terrMenu.SetMember("intIcon",17);
			// The level table is indexed by the number of plots already owned. x is the required
			// player level and y the price.
			count = Landmark.instance.townLevels[Landmark.townOwned];
		}else{//Farm
			terrMenu.GetMember("txtName").SetMember("text", Language.GetValue("fc_addfarmname"));
			terrMenu.SetMember("intIcon",12);
			count = Landmark.instance.farmLevels[Landmark.farmOwned];
		}

		// If the required level is above the player's, the text names that level and the button
		// only closes. For example, x = 15 at level 12 shows "15" with the close label.
		if(count.x > Player.instance.level){
			terrMenu.GetMember("txtText").SetMember("text", Language.GetValue("fc_addlvl",count.x.ToString()));
			terrMenu.GetMember("txtButton").SetMember("text", Language.GetValue("fc_close"));
		}else{
			terrMenu.GetMember("txtButton").SetMember("text", Language.GetValue("fc_buy"));
			if(mode){
				terrMenu.GetMember("txtText").SetMember("text", Language.GetValue("fc_addtowntext"));
			}else{
				terrMenu.GetMember("txtText").SetMember("text", Language.GetValue("fc_addfarmtext"));
			}
		}

		terrMenu.GetMember("txtLabelCoin").SetMember("text", Language.GetValue("fc_price"));
		terrMenu.GetMember("txtCoin").SetMember("text", count.y.ToString());
		terrMenu.Invoke("open");
	}

	/// <summary>
	/// Offers to buy missing ingredients for a job with rubies. It lists the items, prices them,
	/// and records target, items, job and NAType.craft so buyAndRetry can finish the job.
	/// </summary>
	public static void toNAWindow(Entity sender, string action, ItemStack[] items){
		if(!ready) {
			return;
		}
		UIroot.Invoke("closeAllWindows");
		NAWind.GetMember("txtName").SetMember("text", Language.GetValue("fc_naname"));
		// The text names the seed for gardenbeds and the animal for animals. For anything else it
		// names the first drop item of the state called action.
		if(sender.WhoAmI == EntityTypes.GARDENBED){
			NAWind.GetMember("txtText").SetMember("text",
				Language.GetValue("fc_naseed", Language.GetValue(action).ToLower()));
		}else if(sender.WhoAmI == EntityTypes.ANIMAL){
			NAWind.GetMember("txtText").SetMember("text",
				Language.GetValue("fc_nafeed", Language.GetValue(sender.name).ToLower()));
		}else{
			NAWind.GetMember("txtText").SetMember("text",
				Language.GetValue("fc_nacraft", Language.GetValue(
				sender.GetStateByName(action).stateDrop.dropItems[0].itemType).ToLower()));
		}
		// Tools count eight times their price, and the sum is then scaled by 1/8 and rounded up.
		// For example, 2 tools at price 3 (48) plus 5 goods at price 4 (20) give ceil(68 * 0.125)
		// = 9 rubies.
		NAprice = 0;
		Value drop = NAWind.GetMember("dataProvider");
		drop.SetArraySize((uint)items.Length);
		for(int i = 0;i < items.Length;i++){
			if(drop.GetElement((uint)i).IsUndefined()){
				drop.SetElement((uint)i, InterfaceMC.instance.CreateObject("Object"));
			}
			Value elem = drop.GetElement((uint)i);
			ItemType type = Items.GetItemType(items[i].typeName);
			elem.SetMember("imgIcon", type.iconID);
			elem.SetMember("imgMark", 0);
			elem.SetMember("txtCount", items[i].count.ToString());
			if(type.category == ItemCategory.TOOL){
				NAprice += items[i].count * type.price * 8;
			}else{
				NAprice += items[i].count * type.price;
			}
		}
		NAprice = UnityEngine.Mathf.CeilToInt(0.125f * NAprice);
		NAWind.GetMember("txtButton").SetMember("text", NAprice.ToString());
		lastNA = NAType.craft;
		NAtarget = sender;
		NAitems = items;
		NAstate = action;
		NAWind.Invoke("open");
		// Like the storage window, it resets lastTap and stops any drag so the tap that opened it
		// does not carry over.
		MainMC.lastTap = -1;
		UIroot.Invoke("notDrag");
		PlayerEntities.mapRoot.Invoke("stopItemDrag");
	}

	/// <summary>
	/// Offers the single tool a plant needs at the tool's full price in rubies. buyAndRetry then
	/// adds one tool and performs "cut_" plus its name.
	/// </summary>
	public static void toNAWindow(Plant sender){
		if(!ready) {
			return;
		}
		UIroot.Invoke("closeAllWindows");
		NAWind.GetMember("txtName").SetMember("text", Language.GetValue("fc_naname"));
		string toolName = sender.myTool;
		// rake has its own text key; every other tool uses the generic one. Both take the tool's
		// entity name and item name.
		if(toolName == "rake"){
		NAWind.GetMember("txtText").SetMember("text", Language.GetValue("fc_narake",
			Language.GetValue(toolName + "_ent"), Language.GetValue(toolName)));
		}else{
		NAWind.GetMember("txtText").SetMember("text", Language.GetValue("fc_natool",
			Language.GetValue(toolName + "_ent"), Language.GetValue(toolName)));
		}
		Value drop = NAWind.GetMember("dataProvider");
		drop.SetArraySize(1);
		if(drop.GetElement(0).IsUndefined()){
			drop.SetElement(0, InterfaceMC.instance.CreateObject("Object"));
		}
		Value elem = drop.GetElement(0);
		ItemType type = Items.GetItemType(sender.myTool);
		elem.SetMember("imgIcon", type.iconID);
		elem.SetMember("imgMark", 0);
		elem.SetMember("txtCount", string.Empty);
		NAWind.GetMember("txtButton").SetMember("text", type.price.ToString());
		NAprice = type.price;
		lastNA = NAType.cut;
		NAtarget = sender;
		NAWind.Invoke("open");
	}

	/// <summary>
	/// Offers one more slot for a nest, using the caller's animico as the row icon.
	/// </summary>
	public static void toNAWindow(Petholder nest, int animico){
		if(!ready) {
			return;
		}
		NAWind.GetMember("txtName").SetMember("text", Language.GetValue("fc_nacoopname"));
		NAWind.GetMember("txtText").SetMember("text", Language.GetValue("fc_nacoop",
			Language.GetValue(nest.name).ToLower()));
		// The price grows by 5 per slot already bought. For example, stackSlotAvail 3 and
		// stackSlotBase 2 give (1+3-2) * 5 = 10.
		NAprice = (1+nest.stackSlotAvail-nest.stackSlotBase)*5;
		Value drop = NAWind.GetMember("dataProvider");
		drop.SetArraySize(1);
		if(drop.GetElement(0).IsUndefined()){
			drop.SetElement(0, InterfaceMC.instance.CreateObject("Object"));
		}
		Value elem = drop.GetElement(0);
		elem.SetMember("imgIcon", animico);
		// For example, 3 slots and a maximum of 6 read "Up to 4 (max 6)".
		elem.SetMember("txtCount", "Up to " + (1 + nest.stackSlotAvail) + " (max " + nest.StackSlotMax + ")");
		NAWind.GetMember("txtButton").SetMember("text", NAprice.ToString());
		lastNA = NAType.nest;
		NAtarget = nest;
		NAWind.Invoke("open");
	}

	/// <summary>
	/// Offers the items still missing for a trade contract. It records them with the lot so
	/// buyAndRetry can grant them and start the trade.
	/// </summary>
	public static void toNAWindow(TownShop ent, TraderLot job){
		if(!ready) {
			return;
		}
		NAWind.GetMember("txtName").SetMember("text", Language.GetValue("fc_naname"));
		NAWind.GetMember("txtText").SetMember("text", Language.GetValue("fc_natrade",
			Language.GetValue(ent.name).ToLower()));
		NAprice = 0;
		List<ItemStack> toComplete = new List<ItemStack>();
		// Only shortfalls are listed. For example, needing 5 with 2 owned adds 3, and fully
		// covered items are left out.
		foreach(var item in job.requiredItems){
			int has = PlayerItems.itemCount(item.Key);
			if(item.Value > has){
				toComplete.Add(new ItemStack(item.Key, item.Value - has));
			}
		}
		Value drop = NAWind.GetMember("dataProvider");
		drop.SetArraySize((uint)toComplete.Count);
		for(int i = 0;i < toComplete.Count;i++){
			if(drop.GetElement((uint)i).IsUndefined()){
				drop.SetElement((uint)i, InterfaceMC.instance.CreateObject("Object"));
			}
			Value elem = drop.GetElement((uint)i);
			ItemType type = Items.GetItemType(toComplete[i].typeName);
			elem.SetMember("imgIcon", type.iconID);
			elem.SetMember("imgMark", 0);
			elem.SetMember("txtCount", toComplete[i].count.ToString());
			if(type.category == ItemCategory.TOOL){
				NAprice += toComplete[i].count * type.price * 8;
			}else{
				NAprice += toComplete[i].count * type.price;
			}
		}
		// Priced like the craft window: tools at eight times their price, then the total times
		// 1/8, rounded up.
		NAprice = UnityEngine.Mathf.CeilToInt(0.125f * NAprice);
		NAWind.GetMember("txtButton").SetMember("text", NAprice.ToString());
		lastNA = NAType.trade;
		NAtarget = ent;
		NAitems = toComplete.ToArray();
		NAtrade = job;
		MainMC.lastTap = -1;
		NAWind.Invoke("open");
	}

	/// <summary>
	/// Offers to cover a building's missing coins with rubies. The build spot and prefab name are
	/// recorded for buyAndRetry.
	/// </summary>
	public static void toNAWindow(EntityBase ent, int x, int y){
		if(!ready) {
			return;
		}
		NAWind.GetMember("txtName").SetMember("text", Language.GetValue("fc_naname"));
		NAWind.GetMember("txtText").SetMember("text", Language.GetValue("fc_nabuy",
			Language.GetValue(ent.name).ToLower()));
		// One ruby per 8 missing coins, rounded up. For example, price 500 with 420 coins owned
		// gives ceil(80 * 0.125) = 10.
		NAprice = UnityEngine.Mathf.CeilToInt(0.125f *
			(ShopTable.getPrice(ent.name) - PlayerItems.itemCount("coin")));
		Value drop = NAWind.GetMember("dataProvider");
		drop.SetArraySize(1);
		if(drop.GetElement(0).IsUndefined()){
			drop.SetElement(0, InterfaceMC.instance.CreateObject("Object"));
		}
		Value elem = drop.GetElement(0);
		elem.SetMember("imgIcon", ent.iconID);
		elem.SetMember("txtCount", string.Empty);
		NAWind.GetMember("txtButton").SetMember("text", NAprice.ToString());
		NAplace = new UnityEngine.Vector2(x, y);
		lastNA = NAType.build;
		NAstate = ent.name;
		NAWind.Invoke("open");
	}

	/// <summary>
	/// Offers every shortfall in needed at once for the hotel, storage, car or decor chosen by
	/// repID. buyAndRetry's fullgrade branch then grants them all and retries the repair.
	/// </summary>
	public static void toNAWindow(){
		if(!ready) {
			return;
		}
		// When repID is neither a special value nor a car and no decor has that ID, the method
		// returns before closing any window.
		if(repID == -2){
			NAWind.GetMember("txtText").SetMember("text", Language.GetValue("fc_nagrade",
				Language.GetValue("pre_hotel").ToLower()));
		}else if(repID == -1){
			NAWind.GetMember("txtText").SetMember("text", Language.GetValue("fc_nagrade",
				Language.GetValue("pre_storage").ToLower()));
		}else if(CarPark.carIDs.ContainsKey(repID)){
			NAWind.GetMember("txtText").SetMember("text", Language.GetValue("fc_nagrade",
				Language.GetValue("pre_car").ToLower()));
		}else{
			EntityBase ent = PlayerEntities.GetByID(repID, EntityTypes.DECOR);
			if(ent == null || ent.WhoAmI != EntityTypes.DECOR){
				return;
			}
			NAWind.GetMember("txtText").SetMember("text", Language.GetValue("fc_nabuild",
				Language.GetValue(ent.name).ToLower()));
		}
		UIroot.Invoke("closeAllWindows");
		NAWind.GetMember("txtName").SetMember("text", Language.GetValue("fc_naname"));
		Value drop = NAWind.GetMember("dataProvider");
		drop.SetArraySize((uint)needed.Count);
		NAprice = 0;
		uint i = 0;
		// Each item is priced on its own: tools at full price, others at 1/8 rounded up per row.
		// For example, 2 tools at 3 plus 3 goods at 5 give 6 + ceil(1.875) = 8.
		foreach(var item in needed.Values){
			if(drop.GetElement(i).IsUndefined()){
				drop.SetElement(i, InterfaceMC.instance.CreateObject("Object"));
			}
			Value elem = drop.GetElement(i);
			ItemType type = Items.GetItemType(item.typeName);
			if(type.category == ItemCategory.TOOL){
				NAprice += type.price * item.count;
			}else{
				NAprice += UnityEngine.Mathf.CeilToInt(0.125f * type.price * item.count);
			}
			elem.SetMember("imgIcon", type.iconID);
			elem.SetMember("txtCount", item.count.ToString());
			i++;
		}
		NAWind.GetMember("txtButton").SetMember("text", NAprice.ToString());
		lastNA = NAType.fullgrade;
		NAWind.Invoke("open");
	}

	/// <summary>
	/// Offers a ruby pack of one non-tool item; unknown items and tools are ignored.
	/// </summary>
	public static void toNAWindow(string itemName){
		if(!ready) {
			return;
		}
		ItemType item = Items.GetItemType(itemName);
		if(item == null || item.category == ItemCategory.TOOL) {
			return;
		}
		NAWind.GetMember("txtName").SetMember("text", Language.GetValue("fc_naname"));
		NAWind.GetMember("txtText").SetMember("text", Language.GetValue("fc_natrade"));
		NAprice = 1;
		int count = 1;
		// Cheap items are sold by the ruby. For example, price 3 gives 8/3 = 2 items for 1 ruby,
		// and price 8 gives 1 item for 1 ruby. Items above 8 cost ceil(price/8) rubies for one, so
		// price 20 costs 3.
		if(item.price < 8){
			count = 8 / item.price;
		}else if(item.price > 8){
			NAprice = UnityEngine.Mathf.CeilToInt(0.125f * item.price);
		}
		Value drop = NAWind.GetMember("dataProvider");
		drop.SetArraySize(1);
		if(drop.GetElement(0).IsUndefined()){
			drop.SetElement(0, InterfaceMC.instance.CreateObject("Object"));
		}
		Value elem = drop.GetElement(0);
		elem.SetMember("imgIcon", item.iconID);
		elem.SetMember("txtCount", "+" + count.ToString());
		NAWind.GetMember("txtButton").SetMember("text", NAprice.ToString());
		lastNA = NAType.food;
		NAstate = itemName;
		NAWind.Invoke("open");
	}

	/// <summary>
	/// Completes the offer recorded by lastNA. Each paid branch removes NAprice rubies first and
	/// stops when RemoveItem returns false, so nothing is granted without payment. After that it
	/// grants the items and retries the original action or refreshes the window. In the grade
	/// branch, id is the icon-ID key of the single row being bought.
	/// </summary>
	public static void buyAndRetry(int id = 0){
		if(lastNA == NAType.craft){//craft component crafting
			if(!PlayerItems.RemoveItem("ruby", NAprice, null, "Craft components")){
				return;
			}
			for(int i = 0;i < NAitems.Length;i++){
				PlayerItems.AddItem(NAitems[i].typeName, NAitems[i].count, null, true);
			}
			// A gardenbed retries by looking for an idle bed, whatever setJob returned. Other
			// entities open up only when the job was set.
			bool wasSetted = ((Entity)NAtarget).setJob(NAstate);
			if(NAtarget.WhoAmI == EntityTypes.GARDENBED){
				((Entity)NAtarget).tryFindGardenBed(StateType.IDLE);
			}else if(wasSetted){
				((Entity)NAtarget).openUp();
			}
		}else if(lastNA == NAType.trade){//trade components
			if(!PlayerItems.RemoveItem("ruby", NAprice, null, "Trade components")){
				return;
			}
			for(int i = 0;i < NAitems.Length;i++){
				PlayerItems.AddItem(NAitems[i].typeName, NAitems[i].count, null, true);
			}
			((TownShop)NAtarget).startTrade(NAtrade);
		}else if(lastNA == NAType.nest){//add nest
			if(!PlayerItems.RemoveItem("ruby", NAprice, null, "Nest slot")){
				return;
			}
			((Petholder)NAtarget).stackSlotAvail++;
			// The extra slot is flagged for saving. A new pet entity is then created on the map at
			// the nest's position and registered through tryEntityBuy.
			NAtarget.needResave = true;
			Value newNest = PlayerEntities.mapRoot.Invoke("CreateEntity", ((Petholder)NAtarget).myPetName, 0);
			newNest.Invoke("moveTo", (int)NAtarget.pos.x, (int)NAtarget.pos.y, 0);
			PlayerEntities.tryEntityBuy(((Petholder)NAtarget).myPetName, newNest);
		}else if(lastNA == NAType.build){//buy new build
			if(!PlayerItems.RemoveItem("ruby", NAprice, null, "Entity purchase")){
				return;
			}
			// Adds exactly the coins that were missing, so the price check inside tryEntityBuy can
			// pass. For example, price 500 with 420 owned adds 80.
			PlayerItems.AddItem("coin", ShopTable.getPrice(NAstate) - PlayerItems.itemCount("coin"), null, true);
			Value newEnt = PlayerEntities.mapRoot.Invoke("CreateEntity", NAstate, 0);
			newEnt.Invoke("moveTo", (int)NAplace.x, (int)NAplace.y, 0);
			PlayerEntities.tryEntityBuy(NAstate, newEnt);
		}else if(lastNA == NAType.cut){//tool buy
			if(!PlayerItems.RemoveItem("ruby", NAprice, null, "Tool")){
				return;
			}
			// One tool is added and then used at once by the plant's cut action.
			Plant plant = (Plant)NAtarget;
			PlayerItems.AddItem(plant.myTool, 1, null, true);
			plant.action("cut_"+plant.myTool);
		}else if(lastNA == NAType.grade){//element grade complete
			// Only shortfalls recorded by the last repair window can be bought. An unknown id does
			// nothing.
			if(!needed.ContainsKey(id)){
				return;
			}
			ItemType buyElem = Items.GetItemType(needed[id].typeName);
			// The price is recomputed for this single row: tools at full price, others at 1/8
			// rounded up.
			NAprice = buyElem.price * needed[id].count;
			if(buyElem.category != ItemCategory.TOOL){
				NAprice = UnityEngine.Mathf.CeilToInt(0.125f * NAprice);
			}
			// The "silent" reason is passed to RemoveItem, and the spend category is then logged
			// by each branch below.
			if(!PlayerItems.RemoveItem("ruby", NAprice, null, "silent")){
				return;
			}
			PlayerItems.AddItem(needed[id].typeName, needed[id].count, null, true);
			// After the purchase, the same window is rebuilt so its counts and needed reflect the
			// new stock. Decor is reopened only if it is still found as decor, but the spend is
			// logged either way.
			if(repID == -2){
				NerdFlurry.log("Spent ruby", NerdFlurry.str("Spend type", "Upgrade hotel") + NerdFlurry.gNum("count", NAprice), false);
				toHotel();
			}else if(repID == -1){
				NerdFlurry.log("Spent ruby", NerdFlurry.str("Spend type", "Upgrade storage") + NerdFlurry.gNum("count", NAprice), false);
				toRepairMenu();
			}else if(CarPark.carIDs.ContainsKey(repID)){
				NerdFlurry.log("Spent ruby", NerdFlurry.str("Spend type", "Upgrade " + CarPark.carIDs[repID].name + " car") + NerdFlurry.gNum("count", NAprice), false);
				toRepairMenu(CarPark.carIDs[repID]);
			}else{
				EntityBase ent = PlayerEntities.GetByID(repID, EntityTypes.DECOR);
				if(ent != null && ent.WhoAmI == EntityTypes.DECOR){
					toRepairMenu((Decor)ent);
				}
				NerdFlurry.log("Spent ruby", NerdFlurry.str("Spend type", "Build decor") + NerdFlurry.gNum("count", NAprice), false);
			}
		}else if(lastNA == NAType.food){//tourist food
			// The food price and count are recomputed from NAstate with the same rule as
			// toNAWindow(string).
			ItemType o = Items.GetItemType(NAstate);
			if(o == null || o.category == ItemCategory.TOOL){
				return;
			}
			NAprice = 1;
			int count = 1;
			if(o.price < 8){
				count = 8 / o.price;
			}else if(o.price > 8){
				NAprice = UnityEngine.Mathf.CeilToInt(0.125f * o.price);
			}
			if(!PlayerItems.RemoveItem("ruby", NAprice, null, "Tourist food")){
				return;
			}
			PlayerItems.AddItem(NAstate, count, null, true);
		}else if(lastNA == NAType.fullgrade){
			// The total priced by toNAWindow() is charged, and every shortfall in needed is then
			// granted before InterfaceMC retries the repair.
			if(!PlayerItems.RemoveItem("ruby", NAprice, null, "silent")){
				return;
			}
			foreach(var item in needed.Values){
				PlayerItems.AddItem(item.typeName, item.count, null, true);
			}
			if(repID == -2){
				NerdFlurry.log("Spent ruby", NerdFlurry.str("Spend type", "Upgrade hotel") + NerdFlurry.gNum("count", NAprice), false);
			}else if(repID == -1){
				NerdFlurry.log("Spent ruby", NerdFlurry.str("Spend type", "Upgrade storage") + NerdFlurry.gNum("count", NAprice), false);
			}else if(CarPark.carIDs.ContainsKey(repID)){
				NerdFlurry.log("Spent ruby", NerdFlurry.str("Spend type", "Upgrade " + CarPark.carIDs[repID].name + " car") + NerdFlurry.gNum("count", NAprice), false);
			}else{
				NerdFlurry.log("Spent ruby", NerdFlurry.str("Spend type", "Build decor") + NerdFlurry.gNum("count", NAprice), false);
			}
			InterfaceMC.instance.TryRepair(true);
		}else if(lastNA == NAType.lastseed){
			// seedLock is cleared before setJob, and the entity opens up only if the job was set.
			seedLock = false;
			if(((Entity)NAtarget).setJob(NAstate)){
				((Entity)NAtarget).openUp();
			}
		}
	}

	/// <summary>
	/// Fills the friends list plus one final action row. With mode true, the list is sorted by work
	/// state and marks who is busy elsewhere or assigned to the task menu's factory. Otherwise it
	/// is sorted by level and shows levels.
	/// </summary>
	public static void toFriendMenu(bool mode = false){
		if(!ready) {
			return;
		}
		Value drop = friendMenu.GetMember("dataProvider");
		List<Friend> friends = Friends.instance.realFriends();
		// One more slot than friends, for the connect/invite row at the end.
		drop.SetArraySize((uint)(friends.Count+1));
		string busy = string.Empty;
		if(mode){
			friends.Sort(Friends.compByWorks);
			Value taskCurr = taskMenu.GetMember("objectID");
			// busy holds the FBid of the worker assigned to the factory currently shown in the
			// task menu, if that entity is a factory.
			EntityBase currEnt = PlayerEntities.GetByID(taskCurr.GetInt(), EntityTypes.NONE);
			if(currEnt != null && currEnt.WhoAmI == EntityTypes.FACTORY)
				busy = ((Entity)currEnt).worker;
		}else{
			friends.Sort(Friends.compByLvl);
		}
		Value elem;
		for(int i = 0;i < friends.Count;i++){
			if(drop.GetElement((uint)i).IsUndefined()){
				drop.SetElement((uint)i, InterfaceMC.instance.CreateObject("Object"));
			}
			elem = drop.GetElement((uint)i);
			elem.SetMember("txtName", friends[i].Name);
			elem.SetMember("blMode", true);
			elem.SetMember("txtID", friends[i].FBid);
			if(mode){
				// Friends busy elsewhere show half their buff as a number; for example, a buff of
				// 0.2 shows "10". The assigned worker shows the dismiss text, and the rest show
				// "Free!".
				if(friends[i].busy && friends[i].FBid != busy){
					elem.SetMember("imgIcon", 1);
					elem.SetMember("txtLevel", ((int)(Entity.buffFromLevel(friends[i].level) * 50)).ToString());
				}else{
					elem.SetMember("imgIcon", 0);
					if(friends[i].FBid == busy){
						elem.SetMember("txtLevel", Language.GetValue("fc_firehim"));
					}else{
						elem.SetMember("txtLevel", "Free!");
					}
				}
			}else{
				elem.SetMember("imgIcon", 3);
				elem.SetMember("txtLevel", friends[i].level.ToString());
			}
			if(friends[i].face != string.Empty){
				elem.SetMember("txtFace", friends[i].face);
			}
		}
		// The last row is rebuilt every call. Its label reads connect when no account is linked,
		// invite when online, and connected otherwise.
		drop.SetElement((uint)friends.Count, InterfaceMC.instance.CreateObject("Object"));
		elem = drop.GetElement((uint)friends.Count);
		if(FBProc.instance.myAcc == null){
			elem.SetMember("txtName", Language.GetValue("fc_fbcon"));
		}else if(Onliner.isOnline){
			elem.SetMember("txtName", Language.GetValue("fc_fbinvite"));
		}else{
			elem.SetMember("txtName", Language.GetValue("fc_fbiscon"));
		}
		elem.SetMember("blMode", false);
		elem.SetMember("txtID", string.Empty);
		lastFriendCall = mode;
	}

	/// <summary>
	/// Refreshes the settings labels, then sets the sound and music checkboxes and the language
	/// buttons from SoundControl and Language.curLang ("ru" or "en").
	/// </summary>
	public static void toSettings(){
		if(!ready) {
			return;
		}
		settingsMenu.GetMember("txtName").SetMember("text", Language.GetValue("fc_setname"));
		if(FBProc.instance.myAcc == null){
			settingsMenu.GetMember("txtFb").SetMember("text", Language.GetValue("fc_fbcon"));
		}else{
			settingsMenu.GetMember("txtFb").SetMember("text", Language.GetValue("fc_fbiscon"));
		}
        settingsMenu.GetMember("txtSound").SetMember("text", Language.GetValue("fc_sound"));
        settingsMenu.GetMember("txtMusic").SetMember("text", Language.GetValue("fc_music"));
        settingsMenu.GetMember("txtLang").SetMember("text", Language.GetValue("fc_lang"));
        settingsMenu.GetMember("txtLang1").SetMember("text", Language.GetValue("fc_rus"));
        settingsMenu.GetMember("txtLang2").SetMember("text", Language.GetValue("fc_eng"));
		settingsMenu.GetMember("cbSound").SetMember("checked", SoundControl.soundOn);
		settingsMenu.GetMember("cbMusic").SetMember("checked", SoundControl.musicOn);
        settingsMenu.GetMember("btnLang1").SetMember("checked", Language.curLang == "ru");
        settingsMenu.GetMember("btnLang2").SetMember("checked", Language.curLang == "en");
	}

	/// <summary>
	/// Fills the exit prompt's texts and opens it.
	/// </summary>
	public static void toExit(){
		if(!ready) {
			return;
		}
		exitMenu.GetMember("txtText").SetMember("text", Language.GetValue("fc_exit"));
		exitMenu.GetMember("txtButton").SetMember("text", Language.GetValue("fc_yes"));
		exitMenu.GetMember("txtCancel").SetMember("text", Language.GetValue("fc_nope"));
		exitMenu.Invoke("open");
	}

	/// <summary>
	/// Logs the open event, clears both tryLike flags on Player, and opens the rating prompt. The
	/// store label is chosen by comparing Game.gameName with Game.AMAZON_RESORT_NAME.
	/// </summary>
	public static void toRate(){
		if(!ready) {
			return;
		}
		NerdFlurry.log("Rating", NerdFlurry.str("Event", "Open"), false);
		Player.tryLike = false;
		Player.tryLikeSession = false;
		starMenu.GetMember("txtName").SetMember("text", Language.GetValue("fc_starname"));
		string correctStore;
		if(Game.gameName == Game.AMAZON_RESORT_NAME){
			correctStore = Language.GetValue("fc_amamark");
		}else{
			correctStore = Language.GetValue("fc_goomark");
		}
		starMenu.GetMember("txtText").SetMember("text", Language.GetValue("fc_startext", correctStore));
		starMenu.GetMember("txtButton").SetMember("text", Language.GetValue("fc_gostar"));
		starMenu.GetMember("txtCancel").SetMember("text", Language.GetValue("fc_nostar"));
		starMenu.Invoke("open");
	}

	/// <summary>
	/// Warns before a craft uses up the last of some seeds. It shows their icons and records the
	/// factory and craft as NAType.lastseed, so confirming through buyAndRetry sets the job.
	/// </summary>
	public static void toLastSeed(List<string> seeds, Entity factory, string craft){
		if(!ready) {
			return;
		}
		lastSeedMenu.GetMember("txtName").SetMember("text", Language.GetValue("fc_lasname"));
		lastSeedMenu.GetMember("txtText").SetMember("text", Language.GetValue("fc_lastext",
			Language.GetValue(factory.GetStateByName(craft).stateDrop.dropItems[0].itemType).ToLower()));
		lastSeedMenu.GetMember("txtButton").SetMember("text", Language.GetValue("fc_proceed"));
		lastSeedMenu.GetMember("txtCancel").SetMember("text", Language.GetValue("fc_close"));
		Value drop = lastSeedMenu.GetMember("dataProvider");
		drop.SetArraySize((uint)seeds.Count);
		for(int i = 0;i < seeds.Count;i++){
			if(drop.GetElement((uint)i).IsUndefined()){
				drop.SetElement((uint)i, InterfaceMC.instance.CreateObject("Object"));
			}
			Value elem = drop.GetElement((uint)i);
			ItemType type = Items.GetItemType(seeds[i]);
			elem.SetMember("imgIcon", type.iconID);
			elem.SetMember("imgMark", 0);
			elem.SetMember("txtCount", string.Empty);
			elem.SetMember("hideBG", true);
		}
		NAstate = craft;
		NAtarget = factory;
		lastNA = NAType.lastseed;
		lastSeedMenu.Invoke("open");
	}

	/// <summary>
	/// Lists invitable friends by name and ID; nothing opens while offline. A null result from
	/// notRealFriends gives an empty list.
	/// </summary>
	public static void toInviteMenu(){
		if(!ready || !Onliner.isOnline) {
			return;
		}
		inviteMenu.GetMember("txtName").SetMember("text", Language.GetValue("fc_inname"));
		inviteMenu.GetMember("txtText").SetMember("text", Language.GetValue("fc_intext"));
		inviteMenu.GetMember("txtButton").SetMember("text", Language.GetValue("fc_inact"));
		inviteMenu.GetMember("txtCheck").SetMember("text", Language.GetValue("fc_checkall"));
		Value drop = inviteMenu.GetMember("dataProvider");
		Friend[] guys = Friends.instance.notRealFriends(true);
		int guysCount = (guys == null ? 0 : guys.Length);
		drop.SetArraySize((uint)guysCount);
		for(int i = 0;i < guysCount;i++){
			if(drop.GetElement((uint)i).IsUndefined()){
				drop.SetElement((uint)i, InterfaceMC.instance.CreateObject("Object"));
			}
			Value elem = drop.GetElement((uint)i);
			elem.SetMember("txtName", guys[i].Name);
			elem.SetMember("txtID", guys[i].FBid);
		}
		inviteMenu.Invoke("open");
	}

	/// <summary>
	/// Shows the daily bonus ladder and today's reward. Rubies get icon 1 and any other reward icon
	/// 2. It reuses the array sized in initFinal and never resizes it.
	/// </summary>
	public static void toBonus(){
		if(!ready) {
			return;
		}
		bonusMenu.GetMember("txtName").SetMember("text", Language.GetValue("fc_congr"));
		bonusMenu.GetMember("txtText").SetMember("text", Language.GetValue("fc_dbtext"));
		bonusMenu.GetMember("txtLabel").SetMember("text",Language.GetValue("fc_dbdays"));
		bonusMenu.GetMember("txtButton").SetMember("text", Language.GetValue("fc_col"));
		bonusMenu.GetMember("txtCoin").SetMember("text", Player.instance.bunusDays[Player.BonusDayNum].count);
		if(Player.instance.bunusDays[Player.BonusDayNum].typeName == "ruby"){
			bonusMenu.GetMember("imgCoin").SetMember("numIcon",1);
		}else{
			bonusMenu.GetMember("imgCoin").SetMember("numIcon",2);
		}
		Value days = bonusMenu.GetMember("dataProvider");
		for(int i = 0;i < Player.instance.bunusDays.Length;i++){
			if(days.GetElement((uint)i).IsUndefined()){
				days.SetElement((uint)i, InterfaceMC.instance.CreateObject("Object"));
			}
			Value elem = days.GetElement((uint)i);
			elem.SetMember("txtDay",Language.GetValue("fc_day",(i+1).ToString()));
			elem.SetMember("txtReward", Player.instance.bunusDays[i].count);
			if(Player.instance.bunusDays[i].typeName == "ruby"){
				elem.SetMember("imgIcon",1);
			}else{
				elem.SetMember("imgIcon",2);
			}
			// Days before BonusDayNum get mode 2, that day gets 1 and later days 0. For example,
			// with 5 days and BonusDayNum 2 the modes are 2, 2, 1, 0, 0.
			if(i < Player.BonusDayNum){
				elem.SetMember("intMode",2);
			}else if(i == Player.BonusDayNum){
				elem.SetMember("intMode",1);
			}else{
				elem.SetMember("intMode",0);
			}
		}
		bonusMenu.Invoke("open");
	}

	/// <summary>
	/// Chooses the alert text by issue: 1 and 2 have fixed keys, -1 uses the training-end key, and
	/// any other value is passed as a level number, so toAlert(7) fills "fc_getlev" with "7".
	/// </summary>
	public static void toAlert(int issue = 1){
		if(!ready) {
			return;
		}
		if(issue == 1){
			alertMenu.GetMember("txtText").SetMember("text", Language.GetValue("fc_inet"));
		}else if(issue == 2){
			alertMenu.GetMember("txtText").SetMember("text", Language.GetValue("fc_upsoon"));
		}else if(issue == -1){
			alertMenu.GetMember("txtText").SetMember("text", Language.GetValue("ttr_END_TRANING"));
		}else{
			alertMenu.GetMember("txtText").SetMember("text", Language.GetValue("fc_getlev", issue.ToString()));
		}
		alertMenu.GetMember("txtButton").SetMember("text", Language.GetValue("fc_close"));
		alertMenu.Invoke("open");
	}

	/// <summary>
	/// Opens one of three special-offer panels by offer type, then fills one pack panel per entry
	/// in offer.packNames, using specItem1, specItem2 and so on.
	/// </summary>
	public static void toOffer(Offer offer){
		if(!ready) {
			return;
		}
		Value specMenu;
		if(offer.type == offerType.Off50){
			specMenu = specialMenu1;
		}else if(offer.type == offerType.RewardX2){
			specMenu = specialMenu2;
		}else{//Two4One
			specMenu = specialMenu3;
		}
		// The panel is opened before its fields are filled, and each pack is refreshed at the end
		// of its loop.
		specMenu.Invoke("open");
		specMenu.GetMember("txtText").SetMember("text", Language.GetValue("fc_ofname_" + offer.type.ToString()));
		specMenu.GetMember("txtTimer").SetMember("text", Clocks.secToStr(3599));
		specMenu.GetMember("txtBonus").SetMember("text", "Bonus");
		for(int i = 0;i < offer.packNames.Length;i++){
			Value pack = specMenu.GetMember("specItem" + (i + 1).ToString());
			virtualGood good;
			// When gameName matches AMAZON_RESORT_NAME, packs are looked up with the "_eden"
			// suffix.
			if(Game.gameName == Game.AMAZON_RESORT_NAME){
				good = BankAssets.getGood(offer.packNames[i] + "_eden");
			}else{
				good = BankAssets.getGood(offer.packNames[i]);
			}
			pack.GetMember("txtBonus").SetMember("text", "Free BONUS");
			pack.SetMember("txtTag", good.tag);
			pack.GetMember("txtReward").SetMember("text", good.count.ToString());
			// The second reward field is count/2 for RewardX2 and count*10 for Two4One, and it is
			// left unset for Off50.
			if(offer.type == offerType.RewardX2){
				pack.GetMember("txtReward2").SetMember("text", (good.count/2).ToString());
			}else if(offer.type == offerType.Two4One){
				pack.GetMember("txtReward2").SetMember("text", (good.count*10).ToString());
			}
			// Coin packs get icon 2 and every other item icon 1. "combined" packs also get a
			// second icon, 2.
			if(good.item == "coin"){
				pack.GetMember("imgIcon").SetMember("numIcon", 2);
			}else{
				pack.GetMember("imgIcon").SetMember("numIcon", 1);
			}
			if(good.item == "combined"){
				pack.GetMember("imgIcon2").SetMember("numIcon", 2);
			}
			pack.GetMember("txtPrice").SetMember("text", good.price.ToString() + "$");
			// Off50 shows a second price of twice the price plus 0.01; for example, 4.99 shows
			// about 9.99.
			if(offer.type == offerType.Off50){
				pack.GetMember("txtPrice2").SetMember("text", (good.price * 2f + 0.01f).ToString() + "$");
			}
			Value drop = pack.GetMember("dataProvider");
			drop.SetArraySize((uint)good.bonuses.Length);
			for(int j = 0;j < good.bonuses.Length;j++){
				if(drop.GetElement((uint)j).IsUndefined()){
					drop.SetElement((uint)j, InterfaceMC.instance.CreateObject("Object"));
				}
				Value link = drop.GetElement((uint)j);
				ItemType item = Items.GetItemType(good.bonuses[j].name);
				link.SetMember("imgIcon", item.iconID);
				link.SetMember("txtCount", good.bonuses[j].count.ToString());
			}
			pack.Invoke("update");
		}
	}
}
