/*
 * One trade lot: a map of goods to counts, with coin and experience rewards, either read from a
 * save or rolled by genLot from the goods it was given. serialize writes the counts as
 * "good:count" pairs joined by commas, the JSON constructor splits them back, and a "locked" field
 * marks an inactive lot.
 */
using System.Collections.Generic;
using UnityEngine;

// one lot of a trade shop: the goods it wants and what it pays
public class TraderLot {
	public Dictionary<string, int> requiredItems = new Dictionary<string, int>();
	public int rewardCoin;
	public int rewardExp;
	public float iDrop = 0.1f;
	public bool active = true;
	private List<string> goods;

	public TraderLot(List<string> goods) {
		this.goods = goods;
	}

	public TraderLot(JSONObject data, List<string> goods) : this(goods) {
		foreach (string pair in data.GetField("items").str.Split(',')) {
			string[] parts = pair.Split(':');
			// Pairs without exactly one colon are skipped, so the empty items string of a lot with
			// no goods loads as an empty map.
			if (parts.Length == 2)
				requiredItems[parts[0]] = int.Parse(parts[1]);
		}
		rewardCoin = int.Parse(data.GetField("coin").str);
		rewardExp = int.Parse(data.GetField("exp").str);
		active = !data.HasField("locked");
	}

	public bool isDone {
		get { return PlayerItems.Enought(requiredItems); }
	}

	// the goods of this shop that the player can make, more of them for a better car and for the second lot
	public void genLot(int carLevel, bool second) {
		requiredItems.Clear();
		List<string> known = Entities.tradeFilter();
		List<string> pool = goods.FindAll(g => known.Contains(g));
		// If none of the shop's goods can be made now, every one of its goods is eligible.
		if (pool.Count == 0)
			pool = new List<string>(goods);
		// Example: carLevel 1 on the second lot gives a total of 5 over up to two kinds; the first
		// kind draws 1 to 4, say 3, and the last takes the remaining 2.
		int total = 2 + carLevel + (second ? 2 : 0);
		int kinds = Mathf.Min(pool.Count, second ? 2 : 1);
		rewardCoin = 0;
		for (int i = 0; i < kinds; i++) {
			string good = pool[Random.Range(0, pool.Count)];
			pool.Remove(good);
			int count = i == kinds - 1 ? total : Random.Range(1, total);
			total -= count;
			requiredItems[good] = count;
			rewardCoin += Items.GetItemType(good).price * count;
		}
		// Coin is the summed price of the goods times 1.2, or 1.5 for the second lot, rounded up;
		// experience is a tenth of it, but at least 1.
		rewardCoin = Mathf.CeilToInt(rewardCoin * (second ? 1.5f : 1.2f));
		rewardExp = Mathf.Max(1, rewardCoin / 10);
		iDrop = second ? 0.2f : 0.1f;
	}

	public JSONObject serialize() {
		JSONObject res = new JSONObject(JSONObject.Type.OBJECT);
		List<string> items = new List<string>();
		foreach (KeyValuePair<string, int> pair in requiredItems)
			items.Add(pair.Key + ":" + pair.Value);
		res.AddField("items", string.Join(",", items));
		res.AddField("coin", rewardCoin.ToString());
		res.AddField("exp", rewardExp.ToString());
		if (!active)
			res.AddField("locked", string.Empty);
		return res;
	}
}
