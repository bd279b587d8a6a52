/*
 * Builds the level ladder from the levels table on first use of instance and answers the player's
 * exp label and progress bar from it. The shown exp is the exp item count minus
 * PlayerItems.expHid, and a level is reached at its exp value.
 */
using System;

[Serializable]
public class PlayerLevel {
	public int exp;
	public ItemStack[] Bonus;
}

public class PlayerLevels {
	private static PlayerLevels loaded;
	public PlayerLevel[] levels;

	public static PlayerLevels instance {
		get {
			if (loaded == null)
				loaded = new PlayerLevels();
			return loaded;
		}
	}

	// levels.txt: level, exp that reaches it, rubies it pays
	public PlayerLevels() {
		var rows = Tables.GetTable("levels").rows;
		// There is one more slot than there are rows because slot 0 is set by hand; a row whose
		// level number is above the row count throws.
		levels = new PlayerLevel[rows.Count + 1];
		levels[0] = new PlayerLevel { exp = 0, Bonus = new ItemStack[] { new ItemStack("ruby", 0) } };
		foreach (string[] row in rows)
			levels[int.Parse(row[0])] = new PlayerLevel { exp = int.Parse(row[1]),
				Bonus = new ItemStack[] { new ItemStack("ruby", int.Parse(row[2])) } };
	}

	private static int shownExp {
		get { return PlayerItems.itemCount("exp") - PlayerItems.expHid; }
	}

	public static string getLabel() {
		int lvl = Player.instance.level;
		if (lvl + 1 >= instance.levels.Length)
			return shownExp.ToString();
		return shownExp.ToString() + "/" + instance.levels[lvl + 1].exp.ToString();
	}

	public static float getProgress() {
		int lvl = Player.instance.level;
		if (lvl + 1 >= instance.levels.Length)
			return 100f;
		float from = instance.levels[lvl].exp;
		float to = instance.levels[lvl + 1].exp;
		// With level exp 100, next 300 and 150 shown, this gives 100 * 50 / 200 = 25; the result
		// is kept within 0..100.
		return UnityEngine.Mathf.Max(0f, UnityEngine.Mathf.Min(100f, 100f * (shownExp - from) / (to - from)));
	}
}
