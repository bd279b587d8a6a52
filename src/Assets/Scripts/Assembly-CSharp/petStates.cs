/// <summary>
/// Pet states hungry, fed and ready, valued 0 to 2; an unset petStates reads as hungry.
/// </summary>
public enum petStates
{
	hungry,
	fed,
	ready
}
