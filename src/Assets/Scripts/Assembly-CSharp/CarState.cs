/// <summary>
/// Six car states, valued 0 to 5 in declaration order, so an unset CarState reads as idle.
/// </summary>
public enum CarState
{
	idle,
	wait,
	collect,
	empty,
	box,
	safe
}
