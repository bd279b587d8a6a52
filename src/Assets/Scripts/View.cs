/*
 * A serializable pair of a view name and its loop type.
 */
using System;

[Serializable]
public class View {
	public string name = string.Empty;
	public loopType loop = loopType.NONE;
}
