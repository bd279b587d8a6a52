/// <summary>
/// One row of the item table, where iconID starts as the row's icon and initIcons later shifts it
/// by a category offset.
/// </summary>
public class ItemType {
	public string name;
	public ItemCategory category;
	public int price;
	public int icon;
	public int iconID;
}
