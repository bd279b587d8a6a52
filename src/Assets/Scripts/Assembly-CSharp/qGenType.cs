/// <summary>
/// Eight members, from story 0 to shopSell 7, in declaration order.
/// </summary>
public enum qGenType
{
	story,
	goNuts,
	plantTree,
	plantSeeds,
	craftFast,
	craftLong,
	massSell,
	shopSell
}
