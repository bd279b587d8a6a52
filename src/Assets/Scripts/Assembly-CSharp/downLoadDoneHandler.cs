/// <summary>
/// Delegate type that takes one string, pResult, and returns nothing.
/// </summary>
public delegate void downLoadDoneHandler(string pResult);
