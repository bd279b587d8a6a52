/*
 * Reads the "bank" table once, on first use, into a cached array of virtualGood with one good per
 * row; getGood looks a pack up by its tag.
 */
using System.Collections.Generic;
using System.Globalization;

public class GoodBonus {
	public string name;
	public int count;
}

// the packs that the bank sells: bank.txt, rubies first, then coins
public class BankAssets {
	private static virtualGood[] goods;

	public static virtualGood[] virtualGoods {
		get {
			if (goods == null) {
				List<virtualGood> res = new List<virtualGood>();
				// Columns in order: tag, item, count, price, banner name, and a bonus list. Price
				// is parsed with the invariant culture, so "0.99" reads the same in every locale.
				// Bonus entries without ':' are skipped, so an empty column gives no bonuses.
				foreach (string[] row in Tables.GetTable("bank").rows) {
					virtualGood good = new virtualGood();
					good.tag = row[0];
					good.item = row[1];
					good.count = int.Parse(row[2]);
					good.price = float.Parse(row[3], CultureInfo.InvariantCulture);
					good.showBanner = (bankPromoIcons)System.Enum.Parse(typeof(bankPromoIcons), row[4]);
					List<GoodBonus> bonuses = new List<GoodBonus>();
					foreach (string pair in row[5].Split(','))
						if (pair.Contains(":"))
							bonuses.Add(new GoodBonus { name = pair.Split(':')[0], count = int.Parse(pair.Split(':')[1]) });
					good.bonuses = bonuses.ToArray();
					res.Add(good);
				}
				goods = res.ToArray();
			}
			return goods;
		}
	}

	/// <summary>
	/// Linear search; the first good with that tag wins, and null comes back when none matches.
	/// </summary>
	public static virtualGood getGood(string tag) {
		foreach (virtualGood good in virtualGoods)
			if (good.tag == tag)
				return good;
		return null;
	}
}
