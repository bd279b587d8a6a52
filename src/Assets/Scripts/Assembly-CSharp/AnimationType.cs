/// <summary>
/// Four animation kinds; NONE is declared last, so its value is 3 and the default value 0 is FRAME.
/// </summary>
public enum AnimationType
{
	FRAME,
	PERCENT,
	SITUATION,
	NONE
}
