/// <summary>
/// Three offer kinds: Off50 is 0, RewardX2 is 1 and Two4One is 2.
/// </summary>
public enum offerType
{
	Off50,
	RewardX2,
	Two4One
}
