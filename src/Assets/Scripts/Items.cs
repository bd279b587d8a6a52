/*
 * Loads the item table into a static dictionary keyed by name, on the first call to any of its
 * three readers. initIcons then adds a base offset to the icon of each seed, product and tool,
 * chosen by its category. Until initIcons runs, every iconID equals the raw icon number from the
 * table.
 */
using System.Collections.Generic;

public class Items {
	private static Dictionary<string, ItemType> types;

	// items.txt: name, category, price in coins, icon number within its category
	private static void load() {
		types = new Dictionary<string, ItemType>();
		foreach (string[] row in Tables.GetTable("items").rows) {
			ItemType t = new ItemType();
			t.name = row[0];
			// Enum.Parse and int.Parse throw on a category or number the table cannot supply.
			t.category = (ItemCategory)System.Enum.Parse(typeof(ItemCategory), row[1]);
			t.price = int.Parse(row[2]);
			t.icon = int.Parse(row[3]);
			t.iconID = t.icon;
			// A name that appears twice keeps its last row.
			types[t.name] = t;
		}
	}

	public static void initIcons(int resources, int goods, int instruments) {
		if (types == null)
			load();
		foreach (ItemType t in types.Values) {
			// iconID is always computed from icon, so repeated calls give the same result; for
			// example, a product with icon 3 and goods 200 gets 203, and other categories keep
			// icon as is.
			if (t.category == ItemCategory.SEED)
				t.iconID = resources + t.icon;
			else if (t.category == ItemCategory.PRODUCT)
				t.iconID = goods + t.icon;
			else if (t.category == ItemCategory.TOOL)
				t.iconID = instruments + t.icon;
		}
	}

	public static ItemType GetItemType(string name) {
		if (types == null)
			load();
		if (name == null || !types.ContainsKey(name))
			return null;
		return types[name];
	}

	public static List<ItemType> GetAll() {
		if (types == null)
			load();
		// A fresh list, so callers may reorder or trim it without touching the table.
		return new List<ItemType>(types.Values);
	}
}
