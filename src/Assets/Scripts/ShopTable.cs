/*
 * Answers shop questions from the rows of the shop table, which Load must read before any other
 * call. Lookups scan the rows by name and take the first match; an unknown name gives 0 for both
 * level and price. getTypes turns every row into a ShopType and marks why it can't be bought.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopTable {
	private static List<string[]> rows;

	// shop.txt: name, page, price (coins; negative for rubies), level, the building needed first (- for none), how many may stand
	public static void Load() {
		rows = Tables.GetTable("shop").rows;
	}

	private static string[] row(string name) {
		foreach (string[] r in rows)
			if (r[0] == name)
				return r;
		return null;
	}

	public static List<string> getNames() {
		List<string> res = new List<string>();
		foreach (string[] r in rows)
			res.Add(r[0]);
		return res;
	}

	public static int getMinLevel(string name) {
		string[] r = row(name);
		return r == null ? 0 : int.Parse(r[3]);
	}

	public static int getPrice(string name) {
		string[] r = row(name);
		if (r == null)
			return 0;
		int price = int.Parse(r[2]);
		int owned = PlayerEntities.getSingleCount(name);
		// Each copy already owned adds half the base price, so 100 with two owned gives 200.
		return Mathf.RoundToInt(price * (1 + 0.5f * owned));
	}

	public static Dictionary<string, ShopType> getTypes(Dictionary<string, int> counts) {
		Dictionary<string, ShopType> res = new Dictionary<string, ShopType>();
		foreach (string[] r in rows) {
			ShopType t = new ShopType();
			t.name = r[0];
			t.page = (pageIDs)System.Enum.Parse(typeof(pageIDs), r[1]);
			t.price = int.Parse(r[2]);
			t.levelNeeded = int.Parse(r[3]);
			t.blocker = r[4] == "-" ? string.Empty : r[4];
			int max = int.Parse(r[5]);
			t.mult = counts.ContainsKey(t.name) ? counts[t.name] : 0;
			// x keeps the needed level and y one less than the cap.
			t.myConditions[t.name] = new Vector2(t.levelNeeded, max - 1);
			// The checks run in order, so a type that is both below level and at its cap shows
			// NEEDLEVEL.
			if (Player.instance.level < t.levelNeeded)
				t.disabled = disableType.NEEDLEVEL;
			else if (t.blocker != string.Empty && !counts.ContainsKey(t.blocker))
				t.disabled = disableType.NEEDENTITY;
			else if (t.mult >= max)
				t.disabled = disableType.MAXCOUNT;
			res[t.name] = t;
		}
		return res;
	}
}
