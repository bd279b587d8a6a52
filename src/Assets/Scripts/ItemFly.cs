using Scaleform;

// a reward that flies from a spot of the map to its counter; the map calls DropReached when it lands
public class ItemFly {
	public string item;
	public int count;
	public Value from;
	public bool counted;

	public ItemFly(string item, int count, Value from, bool counted) {
		this.item = item;
		this.count = count;
		this.from = from;
		this.counted = counted;
	}

	public static int iconOf(string item) {
		if (item == "ruby")
			return -1;
		if (item == "coin")
			return -2;
		if (item == "exp")
			return -3;
		if (item == "tourist")
			return -5;
		ItemType type = Items.GetItemType(item);
		return type == null ? 0 : type.iconID;
	}

	public void goFly(int ID) {
		if (!counted)
			PlayerItems.AddItem(item, count, from, false);
		PlayerEntities.mapRoot.Invoke("flyItem", iconOf(item), count, from, ID);
	}
}
