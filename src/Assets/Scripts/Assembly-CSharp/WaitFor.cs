/// <summary>
/// Six wait conditions valued 0 to 5 in order; an unset WaitFor reads as self.
/// </summary>
public enum WaitFor
{
	self,
	point,
	hits,
	buy,
	levelup,
	cinematic
}
