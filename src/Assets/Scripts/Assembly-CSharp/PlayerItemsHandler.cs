/// <summary>
/// Delegate type with no parameters and no return value, with the same shape as PlayerHandler.
/// </summary>
public delegate void PlayerItemsHandler();
