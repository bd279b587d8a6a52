/// <summary>
/// Five page ids, from PLANT 0 to DECOR 4, in declaration order.
/// </summary>
public enum pageIDs
{
	PLANT,
	PET,
	CRAFT,
	SHOP,
	DECOR
}
