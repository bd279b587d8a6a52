/*
 * One buyable type as ShopTable.getTypes fills it; disabled tells why it can't be bought.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopType {
	public string name;
	public pageIDs page;
	public int price;
	public int levelNeeded;
	public int mult;
	public string blocker = string.Empty;
	public int phantomMax;
	public disableType disabled = disableType.ENABLED;
	public Dictionary<string, Vector2> myConditions = new Dictionary<string, Vector2>();
}
