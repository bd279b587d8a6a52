/// <summary>
/// Entity kinds valued 0 to 11 in order; NONE is 0, so an unset EntityTypes reads as NONE.
/// </summary>
public enum EntityTypes
{
	NONE,
	DECOR,
	GARDENBED,
	PLANT,
	MINE,
	FACTORY,
	ANIMAL,
	NEST,
	SHOP,
	MOB,
	CAR,
	SHIP
}
