/// <summary>
/// Four view kinds valued 0 to 3, with OFFERWALL as the default.
/// </summary>
public enum TapjoyViewType
{
	OFFERWALL,
	FULL_SCREEN_AD,
	DAILY_REWARD_AD,
	VIDEO_AD
}
