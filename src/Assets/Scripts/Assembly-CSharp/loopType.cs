/// <summary>
/// Loop modes; NONE is 0, and PERMANENT, DELAYED and TILLHIT follow as 1 to 3.
/// </summary>
public enum loopType
{
	NONE,
	PERMANENT,
	DELAYED,
	TILLHIT
}
