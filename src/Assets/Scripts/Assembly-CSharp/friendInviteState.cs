/// <summary>
/// Invite states NONE, SENT and INVITED, valued 0 to 2.
/// </summary>
public enum friendInviteState
{
	NONE,
	SENT,
	INVITED
}
