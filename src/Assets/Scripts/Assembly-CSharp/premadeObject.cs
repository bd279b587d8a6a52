/// <summary>
/// Ten premade object kinds, from House 0 to Mailbox 9.
/// </summary>
public enum premadeObject
{
	House,
	Storage,
	Hotel,
	Hoteldec,
	Port,
	Ship,
	RoadSign,
	SaleTab,
	Casino,
	Mailbox
}
