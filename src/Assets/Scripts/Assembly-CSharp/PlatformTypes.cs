/// <summary>
/// Byte-backed platform ids: ANDROID is 0 and AMAZON is set to 2, so IOS, WEB and EDITOR follow as
/// 3, 4 and 5, and no member has the value 1.
/// </summary>
public enum PlatformTypes : byte
{
	ANDROID,
	AMAZON = 2,
	IOS,
	WEB,
	EDITOR
}
