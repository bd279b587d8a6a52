/*
 * Holds a quest and its requests for StoryList. A quest is done once every request's progress
 * reaches its count, so one with no requests is done at once. getIcon gives 0 when no prefab or
 * item matches.
 */
using System.Collections.Generic;

public class QuestRequest {
	public QuestType type;
	public string name;
	public string target = string.Empty;
	public int count;
	public int progress;

	public int getIcon() {
		if (type == QuestType.Entity || type == QuestType.TownState) {
			EntityBase prefab = Entities.GetEntityPrefab(name);
			return prefab == null ? 0 : prefab.iconID;
		}
		ItemType item = Items.GetItemType(name);
		return item == null ? 0 : item.iconID;
	}
}

public class StoryQuest {
	public string name;
	public QuestSource madeBy;
	public int reward;
	public int exp;
	public long timer;
	public List<QuestRequest> request = new List<QuestRequest>();

	public bool checkDone() {
		foreach (QuestRequest req in request)
			if (req.progress < req.count)
				return false;
		return true;
	}
}
