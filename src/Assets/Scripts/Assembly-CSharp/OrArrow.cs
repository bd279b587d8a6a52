/// <summary>
/// Four arrow directions valued 0 to 3; the fourth member is bottom, not down.
/// </summary>
public enum OrArrow
{
	left,
	right,
	up,
	bottom
}
