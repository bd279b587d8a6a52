/// <summary>
/// Four item categories; SEED is 0, so an unset ItemCategory reads as SEED, not HIDDEN.
/// </summary>
public enum ItemCategory
{
	SEED,
	PRODUCT,
	TOOL,
	HIDDEN
}
