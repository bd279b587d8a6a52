/*
 * A serializable amount of one item, given as its type name and a count.
 */
using System;

[Serializable]
public class ItemStack {
	public string typeName;
	public int count;

	public ItemStack(string typeName, int count) {
		this.typeName = typeName;
		this.count = count;
	}
}
