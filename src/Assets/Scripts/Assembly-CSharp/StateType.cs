/// <summary>
/// Five int-backed states, IDLE 0 through NONE 4; because NONE is last, an unset StateType reads as
/// IDLE.
/// </summary>
public enum StateType : int
{
	IDLE,
	BUSY,
	READY,
	BROKEN,
	NONE
}
