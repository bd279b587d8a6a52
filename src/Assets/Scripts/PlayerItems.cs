/*
 * Keeps the player's item counts in a static map from name to count, and shows them in the money
 * counters and the storage list. Coins, rubies and exp added from a map source are counted at
 * once, but the Hid counters hold them back on screen, which shows count minus hidden. Every add
 * or remove marks entities for resaving and refreshes the display. Nothing is drawn until
 * storageInit supplies the clips.
 */
using System;
using System.Collections.Generic;
using Scaleform;

public class PlayerItems {
	public static PlayerItems instance = new PlayerItems();
	public static Dictionary<string, int> items = new Dictionary<string, int>();
	public static int coinHid, rubyHid, expHid, tourHid;
	public static int gradeLevel = 0;
	public static Value visuals;
	public static Value money;
	public static bool tabsOn = false;
	private static List<string> wanted;
	private static int lastFly = 0;

	public static int storageIco {
		// Grade 2 gives icon 42.
		get { return 40 + gradeLevel; }
	}

	public static void Unserialize() {
		items.Clear();
		// Nothing is in flight after a load, so every hidden counter starts at zero.
		coinHid = rubyHid = expHid = tourHid = 0;
		JSONObject save = Profile.instance.part("items");
		for (int i = 0; i < save.keys.Count; i++) {
			// The grade is saved among the items but kept out of the item map.
			if (save.keys[i] == "grade")
				gradeLevel = int.Parse(save.list[i].str);
			else
				items[save.keys[i]] = int.Parse(save.list[i].str);
		}
	}

	public static JSONObject serialize() {
		JSONObject res = new JSONObject(JSONObject.Type.OBJECT);
		foreach (KeyValuePair<string, int> pair in items)
			if (pair.Value > 0)
				res.AddField(pair.Key, pair.Value.ToString());
		res.AddField("grade", gradeLevel.ToString());
		return res;
	}

	public static int itemCount(string name) {
		return items.ContainsKey(name) ? items[name] : 0;
	}

	// counted at once; with a source it is shown held back until its flight lands (DropReached)
	public static void AddItem(string name, int count, Value source = null, bool fly = true) {
		// A zero count returns without saving or redrawing.
		if (count == 0)
			return;
		items[name] = itemCount(name) + count;
		if (source != null) {
			// Amounts are held back only when they have a source to fly from.
			if (name == "coin")
				coinHid += count;
			else if (name == "ruby")
				rubyHid += count;
			else if (name == "exp")
				expHid += count;
			// With fly false, the amount is counted and held back, but no flight starts here;
			// ItemFly.goFly uses that to start its own flight.
			if (fly)
				new ItemFly(name, count, source, true).goFly(0);
		}
		if (name != "coin" && name != "ruby" && name != "exp")
			StoryList.onItemGet(name, count);
		PlayerEntities.needResave = true;
		// Only exp without a source checks the level here.
		if (name == "exp" && source == null && Player.checkLevel())
			GUID.recountExpBar();
		OnItemsUpdate(name);
	}

	public static bool RemoveItem(string name, int count, Value source = null, string reason = "") {
		// A shortfall returns false and changes nothing.
		if (itemCount(name) < count)
			return false;
		items[name] -= count;
		// Ruby spending is logged unless the reason is empty or "silent".
		if (name == "ruby" && reason != string.Empty && reason != "silent")
			NerdFlurry.log("Spent ruby", NerdFlurry.str("Spend type", reason) + NerdFlurry.gNum("count", count), false);
		PlayerEntities.needResave = true;
		OnItemsUpdate(name);
		return true;
	}

	public static bool Enought(ItemStack[] stacks) {
		// Repeated names are checked one by one, not summed: two stacks of 3 nails pass when the
		// player holds 3. An empty list passes.
		foreach (ItemStack stack in stacks)
			if (itemCount(stack.typeName) < stack.count)
				return false;
		return true;
	}

	public static bool Enought(Dictionary<string, int> stacks) {
		foreach (KeyValuePair<string, int> pair in stacks)
			if (itemCount(pair.Key) < pair.Value)
				return false;
		return true;
	}

	public static void pay(ItemStack[] stacks, Value source) {
		// The results of RemoveItem are not checked, so an item the player lacks is simply not
		// taken.
		foreach (ItemStack stack in stacks)
			RemoveItem(stack.typeName, stack.count, source);
	}

	// what the next storage grade costs
	public static List<ItemStack> toGrade() {
		List<ItemStack> res = new List<ItemStack>();
		// Grade 1 costs 4 hammers, 6 nails and 6 boards.
		res.Add(new ItemStack("hammer", 2 + 2 * gradeLevel));
		res.Add(new ItemStack("nails", 3 + 3 * gradeLevel));
		res.Add(new ItemStack("boards", 3 + 3 * gradeLevel));
		return res;
	}

	public static string getToolDrop() {
		List<string> tools = new List<string>();
		foreach (ItemType type in Items.GetAll())
			if (type.category == ItemCategory.TOOL)
				tools.Add(type.name);
		// Every tool has the same chance, since the upper bound of Range(int, int) is exclusive.
		return tools[UnityEngine.Random.Range(0, tools.Count)];
	}

	public static void storageInit(Value storage, Value moneyRuby) {
		visuals = storage;
		money = moneyRuby;
		OnItemsUpdate();
	}

	// the counters and the storage show what is counted less what is still flying
	public static void OnItemsUpdate(string name = "") {
		if (money == null)
			return;
		// The counters show the total less what is still flying.
		money.GetMember("txtCoin").SetMember("text", (itemCount("coin") - coinHid).ToString());
		money.GetMember("txtRuby").SetMember("text", (itemCount("ruby") - rubyHid).ToString());
		money.Invoke("update");
		// A change to coins, rubies or exp leaves the storage list alone.
		if (name == "coin" || name == "ruby" || name == "exp")
			return;
		// an open storage keeps the filter that is on
		filterStorage(visuals.GetMember("isOpen").GetBool() ? wanted : null);
		if (tabsOn)
			visuals.Invoke("update");
	}

	public static void filterStorage(List<string> filter) {
		if (visuals == null)
			return;
		// tabsOn marks the unfiltered view.
		tabsOn = filter == null;
		wanted = filter;
		List<ItemType> shown = new List<ItemType>();
		foreach (ItemType type in Items.GetAll())
			if (type.category != ItemCategory.HIDDEN && itemCount(type.name) > 0 && (filter == null || filter.Contains(type.name)))
				shown.Add(type);
		Value drop = visuals.GetMember("dataProvider");
		// Entries are reused and created only where the array has none yet.
		drop.SetArraySize((uint)shown.Count);
		for (int i = 0; i < shown.Count; i++) {
			if (drop.GetElement((uint)i).IsUndefined())
				drop.SetElement((uint)i, InterfaceMC.instance.CreateObject("Object"));
			Value elem = drop.GetElement((uint)i);
			elem.SetMember("itemName", shown[i].name);
			elem.SetMember("imgIcon", shown[i].iconID);
			elem.SetMember("txtCount", itemCount(shown[i].name).ToString());
		}
		if (filter != null) {
			visuals.GetMember("txtName").SetMember("text", Language.GetValue("fc_wanted"));
			// A filtered view opens the storage if it is closed.
			visuals.Invoke(visuals.GetMember("isOpen").GetBool() ? "update" : "open");
		}
	}

	public int AddSmoothStack(List<ItemStack> stacks, Value from, Value to = null) {
		Dictionary<string, int> dict = new Dictionary<string, int>();
		// A repeated name keeps its last count: coin 5 then coin 10 gives 10.
		foreach (ItemStack stack in stacks)
			dict[stack.typeName] = stack.count;
		return AddSmoothStack(dict, from, to);
	}

	// without a target the goods are added and fly to their counters; with one, they only fly there,
	// and the answer is the flight's ID that the map hands back in DropReached
	public int AddSmoothStack(Dictionary<string, int> stacks, Value from, Value to = null) {
		if (to == null) {
			foreach (KeyValuePair<string, int> pair in stacks)
				AddItem(pair.Key, pair.Value, from, true);
			return 0;
		}
		// Flight IDs start at 1 and grow per call, so 0 means no flight to follow. Every item of
		// one call shares the same ID.
		lastFly++;
		foreach (KeyValuePair<string, int> pair in stacks)
			PlayerEntities.mapRoot.Invoke("flyItem", ItemFly.iconOf(pair.Key), pair.Value, from, lastFly, to);
		return lastFly;
	}
}
