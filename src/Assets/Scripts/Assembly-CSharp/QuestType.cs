/*
 * Six quest kinds valued 0 to 5, with Entity as the default, marked Serializable through the
 * System namespace.
 */
using System;

[Serializable]
public enum QuestType
{
	Entity,
	FarmState,
	TownState,
	GetItem,
	SpendItem,
	Special
}
