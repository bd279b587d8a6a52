using System;
using System.Collections.Generic;

[Serializable]
public class DropItem {
	public string itemType;
	public int minCount;
}

[Serializable]
public class StateDrop {
	public List<DropItem> dropItems = new List<DropItem>();
	public int exp;
}

// one state of a farm entity: a seed planted, a craft, a feeding (BUSY, with its time), or the harvest that ends it (IDLE)
[Serializable]
public class EntityState {
	public string name;
	public StateType type;
	public int PlayerLevel;
	public int time;
	public int icon;
	public ItemStack[] requiredItems = new ItemStack[0];
	public StateDrop stateDrop = new StateDrop();

	public int getIcon() {
		if (stateDrop.dropItems.Count > 0 && Items.GetItemType(stateDrop.dropItems[0].itemType) != null)
			return Items.GetItemType(stateDrop.dropItems[0].itemType).iconID;
		return icon;
	}
}
