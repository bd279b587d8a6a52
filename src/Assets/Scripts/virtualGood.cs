/// <summary>
/// A plain record of public fields, with no methods or checks of its own.
/// </summary>
public class virtualGood {
	public string tag;
	public string item;
	public int count;
	public float price;
	public bankPromoIcons showBanner;
	public GoodBonus[] bonuses;
}
