/// <summary>
/// Four quest stages; NONE is 0 and the default, followed by LOGIN, LIKE and INVITE as 1 to 3.
/// </summary>
public enum FBQuestStage
{
	NONE,
	LOGIN,
	LIKE,
	INVITE
}
