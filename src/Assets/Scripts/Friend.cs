/// <summary>
/// One friend as Friends saves it, plus a busy flag that isn't saved.
/// </summary>
public class Friend {
	public string FBid;
	public string Name;
	public string face = string.Empty;
	public int level;
	public bool plays;
	public bool busy;
	public friendInviteState inviteState = friendInviteState.NONE;
}
