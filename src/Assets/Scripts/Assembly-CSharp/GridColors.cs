/// <summary>
/// Three grid colors valued 0 to 2; an unset GridColors reads as green.
/// </summary>
public enum GridColors
{
	green,
	red,
	yellow
}
