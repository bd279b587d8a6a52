/// <summary>
/// Four diagonal directions, upLeft 0 through downRight 3.
/// </summary>
public enum direction
{
	upLeft,
	upRight,
	downLeft,
	downRight
}
