/// <summary>
/// Delegate type with no parameters and no return value; any such method can be assigned to it.
/// </summary>
public delegate void PlayerHandler();
