/*
 * Keeps the level and the daily bonus as statics beside a per-load instance, reads and writes them
 * in the player save part, and hooks checkNewDay to the clock's step. checkLevel compares counted
 * exp, minus the exp still in flight, with the next level's threshold. It calls itself after each
 * raise, so a large exp gain can raise several levels. checkNewDay picks the gift for the current
 * day of the seven-day row and hands it to the bonus window as an ItemFly that is not yet counted.
 */
using System;
using System.Collections.Generic;

public class Player {
	public static Player instance = new Player();
	public static int BonusDayNum = 0;
	public static long lastDay = 0;
	/// <summary>
	/// Set by checkNewDay; if it is still set when the game starts, MainMC.tryInit shows the bonus.
	/// </summary>
	public static ItemFly bonusVisuals = null;
	public static bool needLike = true;
	public static bool tryLike = true;
	public static bool tryLikeSession = true;
	public static bool needResave = false;

	public int level = 1;
	/// <summary>
	/// One gift per day of the row, indexed by BonusDayNum.
	/// </summary>
	public ItemStack[] bunusDays = new ItemStack[] {
		new ItemStack("coin", 50), new ItemStack("coin", 100), new ItemStack("coin", 150), new ItemStack("ruby", 1),
		new ItemStack("coin", 250), new ItemStack("coin", 300), new ItemStack("ruby", 3) };

	public static void Unserialize() {
		instance = new Player();
		JSONObject save = Profile.instance.part("player");
		// Missing fields fall back to quoted JSON strings, so a fresh save starts at level 1 on
		// day 0.
		instance.level = int.Parse(save.GetField("level", new JSONObject("\"1\"")).str);
		BonusDayNum = int.Parse(save.GetField("bonusDay", new JSONObject("\"0\"")).str);
		lastDay = long.Parse(save.GetField("lastDay", new JSONObject("\"0\"")).str);
		// These flags are saved by presence only, with empty values.
		needLike = !save.HasField("rated");
		SoundControl.soundOn = !save.HasField("soundOff");
		SoundControl.musicOn = !save.HasField("musicOff");
		if (save.HasField("tutor"))
			Traning.currentState = (TranStates)Enum.Parse(typeof(TranStates), save.GetField("tutor").str);
		if (save.HasField("ship"))
			Harbor.nextShip = long.Parse(save.GetField("ship").str);
		// Removing before adding keeps a single subscription when Unserialize runs again.
		Clocks.stepUpdate -= checkNewDay;
		Clocks.stepUpdate += checkNewDay;
	}

	public static JSONObject serialize() {
		JSONObject res = new JSONObject(JSONObject.Type.OBJECT);
		res.AddField("level", instance.level.ToString());
		res.AddField("lang", Language.curLang);
		res.AddField("bonusDay", BonusDayNum.ToString());
		res.AddField("lastDay", lastDay.ToString());
		if (!needLike)
			res.AddField("rated", string.Empty);
		if (!SoundControl.soundOn)
			res.AddField("soundOff", string.Empty);
		if (!SoundControl.musicOn)
			res.AddField("musicOff", string.Empty);
		res.AddField("tutor", Traning.currentState.ToString());
		res.AddField("ship", Harbor.nextShip.ToString());
		res.AddField("hotel", Hotel.level.ToString());
		return res;
	}

	// raises the level while the counted exp reaches the next one; true when the exp bar is to be redrawn
	public static bool checkLevel() {
		PlayerLevel[] levels = PlayerLevels.instance.levels;
		// Exp that is still flying does not count yet.
		int exp = PlayerItems.itemCount("exp") - PlayerItems.expHid;
		// At the top level, or below the next threshold, nothing changes but true is still
		// returned. For example, at level 3 with 480 counted exp and levels[4].exp at 500, nothing
		// happens.
		if (instance.level + 1 >= levels.Length || exp < levels[instance.level + 1].exp)
			return true;

		instance.level++;
		needResave = true;
		// The coin reward is level × 10 and has no source, so it shows at once: reaching level 4
		// gives 40 coins.
		PlayerItems.AddItem("coin", instance.level * 10, null, true);
		foreach (ItemStack bonus in levels[instance.level].Bonus)
			PlayerItems.AddItem(bonus.typeName, bonus.count, null, true);

		Dictionary<string, int> newBuilds = new Dictionary<string, int>();
		// Collects only the builds that unlock at exactly the new level.
		foreach (string type in ShopTable.getNames()) {
			if (ShopTable.getMinLevel(type) == instance.level)
				newBuilds[type] = 0;
		}
		List<ItemType> newGoods = new List<ItemType>();
		// For factory states that unlock now, the first drop stands for the good they make.
		foreach (EntityBase prefab in Entities.instance.prefabs)
			if (prefab is Entity && prefab.WhoAmI == EntityTypes.FACTORY)
				foreach (EntityState state in ((Entity)prefab).states)
					if (state.PlayerLevel == instance.level && state.stateDrop.dropItems.Count > 0)
						newGoods.Add(Items.GetItemType(state.stateDrop.dropItems[0].itemType));

		GUID.toLevelUp(newBuilds, newGoods);
		Shop.resetShop(null);
		// Recursing covers exp enough for more levels; the nested result is not needed, since true
		// is returned anyway.
		checkLevel();
		return true;
	}

	// a new calendar day: the next day of the row, or the row again when a day was missed
	public static void checkNewDay() {
		// Whole days counted from DateTime ticks in local time.
		long today = DateTime.Now.Ticks / TimeSpan.TicksPerDay;
		if (today == lastDay)
			return;
		// A visit on the day after lastDay advances the row, wrapping after seven: day 6 then
		// becomes (6 + 1) % 7 = 0. Any other gap restarts at day 0, including a fresh save with
		// lastDay 0 or a clock set back.
		if (today == lastDay + 1)
			BonusDayNum = (BonusDayNum + 1) % instance.bunusDays.Length;
		else
			BonusDayNum = 0;
		lastDay = today;
		ItemStack gift = instance.bunusDays[BonusDayNum];
		// counted is false, so ItemFly.goFly adds the gift when it flies, not now.
		bonusVisuals = new ItemFly(gift.typeName, gift.count, PlayerEntities.premade[(int)premadeObject.House], false);
		needResave = true;
		GUID.toBonus();
	}

	public void doRate() {
		needLike = false;
		tryLike = false;
		needResave = true;
		NerdFlurry.log("Rating", NerdFlurry.str("Event", "Rated"), false);
	}
}
