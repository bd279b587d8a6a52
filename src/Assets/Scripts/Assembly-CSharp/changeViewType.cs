/// <summary>
/// Six view-change modes; NONE is 0, and MOVING and MOVINGBACK are 4 and 5.
/// </summary>
public enum changeViewType
{
	NONE,
	RANDOM,
	SERIESLY,
	TODEFAULT,
	MOVING,
	MOVINGBACK
}
