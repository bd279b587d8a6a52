/// <summary>
/// Who made a quest: System quests pay rubies, Story quests coins.
/// </summary>
public enum QuestSource {
	Story,
	System
}
