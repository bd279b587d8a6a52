/// <summary>
/// Five place kinds valued 0 to 4; an unset PlaceType reads as shop.
/// </summary>
public enum PlaceType
{
	shop,
	beach,
	lamp,
	decor,
	unique
}
