/// <summary>
/// Callback pair for a TapjoyEvent send: the success method reports whether content is available,
/// and the failure method passes an error string.
/// </summary>
public interface ITapjoyEvent
{
	void SendEventSucceeded(TapjoyEvent tapjoyEvent, bool contentIsAvailable);

	void SendEventFailed(TapjoyEvent tapjoyEvent, string error);
}
