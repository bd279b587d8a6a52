/// <summary>
/// Promo icon kinds; NONE is 0 and the default, and NEW, HOT, HIT and BEST follow as 1 to 4.
/// </summary>
public enum bankPromoIcons
{
	NONE,
	NEW,
	HOT,
	HIT,
	BEST
}
