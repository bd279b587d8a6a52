/// <summary>
/// Three mover kinds valued 0 to 2, with mob as the default.
/// </summary>
public enum moverType
{
	mob,
	delivery,
	wagon
}
