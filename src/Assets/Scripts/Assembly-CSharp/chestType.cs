/// <summary>
/// Four chest tiers valued 0 to 3 in the order IRON, BRONZE, SILVER, GOLD.
/// </summary>
public enum chestType
{
	IRON,
	BRONZE,
	SILVER,
	GOLD
}
