// a special offer of the bank: its window (by type) and the packs it sells
public class Offer {
	public offerType type;
	public string[] packNames;
}
