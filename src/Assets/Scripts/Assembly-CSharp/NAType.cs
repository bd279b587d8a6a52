/// <summary>
/// Nine members valued 0 to 8 in declaration order, from craft to lastseed.
/// </summary>
public enum NAType
{
	craft,
	trade,
	build,
	nest,
	cut,
	grade,
	food,
	fullgrade,
	lastseed
}
