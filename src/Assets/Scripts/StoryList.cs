/*
 * Keeps the open quests built from the quests table, up to openMax at once, plus the names of
 * quests already done. Unserialize rebuilds both from the save's quests section and tops up the
 * list; serialize writes them back. The on… hooks feed game events into matching requests.
 * tryOpenQuest sets shown, and tryCollect and tryBoost act on that quest. Every change redraws
 * Visuals, the UI array of quest buttons, but only when it has been set.
 */
using System;
using System.Collections.Generic;
using Scaleform;

// the open quests, from quests.txt (name, source, reward, exp, seconds to do it, requests TYPE:NAME:TARGET:COUNT;…)
public class StoryList {
	public static Value Visuals;
	public static List<StoryQuest> quests = new List<StoryQuest>();
	public static List<string> done = new List<string>();
	public static StoryQuest shown;
	public static int openMax = 3;

	private static string[] row(string name) {
		foreach (string[] r in Tables.GetTable("quests").rows)
			if (r[0] == name)
				return r;
		return null;
	}

	private static StoryQuest make(string[] r) {
		StoryQuest q = new StoryQuest();
		q.name = r[0];
		q.madeBy = (QuestSource)Enum.Parse(typeof(QuestSource), r[1]);
		q.reward = int.Parse(r[2]);
		q.exp = int.Parse(r[3]);
		// A fresh quest's deadline is Clocks.time plus the row's duration; a quest restored from
		// the save replaces it with its saved timer.
		q.timer = Clocks.time + long.Parse(r[4]);
		// A request with fewer than four parts, or with an unknown type name, throws here.
		foreach (string part in r[5].Split(';')) {
			string[] f = part.Split(':');
			q.request.Add(new QuestRequest { type = (QuestType)Enum.Parse(typeof(QuestType), f[0]), name = f[1],
				target = f[2], count = int.Parse(f[3]) });
		}
		return q;
	}

	public static void Unserialize() {
		quests.Clear();
		done.Clear();
		shown = null;
		JSONObject save = Profile.instance.part("quests");
		if (save.HasField("done"))
			done.AddRange(save.GetField("done").str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
		if (save.HasField("open"))
			foreach (JSONObject data in save.GetField("open").list) {
				string[] r = row(data.GetField("name").str);
				// A saved quest whose name is no longer in the table is dropped.
				if (r == null)
					continue;
				StoryQuest q = make(r);
				q.timer = long.Parse(data.GetField("timer").str);
				string[] progress = data.GetField("progress").str.Split(',');
				// Progress numbers match requests by position; extra numbers are ignored, and
				// requests without a number stay at 0.
				for (int i = 0; i < q.request.Count && i < progress.Length; i++)
					q.request[i].progress = int.Parse(progress[i]);
				quests.Add(q);
			}
		// Refilling after the restore gives new quests to a save with fewer than openMax open.
		refill();
	}

	public static JSONObject serialize() {
		JSONObject res = new JSONObject(JSONObject.Type.OBJECT);
		res.AddField("done", string.Join(",", done));
		JSONObject open = new JSONObject(JSONObject.Type.ARRAY);
		foreach (StoryQuest q in quests) {
			JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
			data.AddField("name", q.name);
			data.AddField("timer", q.timer.ToString());
			data.AddField("progress", string.Join(",", q.request.ConvertAll(r => r.progress.ToString())));
			open.Add(data);
		}
		res.AddField("open", open);
		return res;
	}

	private static void refill() {
		foreach (string[] r in Tables.GetTable("quests").rows) {
			// Quests are added in table order, skipping names that are done or already open.
			if (quests.Count >= openMax)
				break;
			if (!done.Contains(r[0]) && quests.Find(q => q.name == r[0]) == null)
				quests.Add(make(r));
		}
		redraw();
	}

	public static void redraw() {
		if (Visuals == null)
			return;
		Visuals.SetArraySize((uint)quests.Count);
		for (int i = 0; i < quests.Count; i++) {
			Value elem = InterfaceMC.instance.CreateObject("Object");
			elem.SetMember("questName", quests[i].name);
			// The first request's icon stands for the whole quest.
			elem.SetMember("imgIcon", quests[i].request[0].getIcon());
			elem.SetMember("blDone", quests[i].checkDone());
			Visuals.SetElement((uint)i, elem);
		}
		GUID.questButs.Invoke("update");
	}

	private static void progress(QuestType type, string name, string target, int count) {
		bool changed = false;
		// A request matches when its type and name agree and its target is empty, "-" or the given
		// target; a request that is already full is skipped.
		foreach (StoryQuest q in quests)
			foreach (QuestRequest req in q.request)
				if (req.type == type && req.name == name && (req.target == string.Empty || req.target == "-" || req.target == target)
					&& req.progress < req.count) {
					// Progress is capped at count, so 3 of 5 plus 4 gives 5.
					req.progress = Math.Min(req.count, req.progress + count);
					changed = true;
				}
		if (!changed)
			return;
		Player.needResave = true;
		redraw();
		// An open quest window is refreshed with the shown quest's new progress.
		if (shown != null && GUID.questMenu.GetMember("isOpen").GetBool())
			GUID.toQuestWindow(shown);
	}

	public static void onItemSpend(string item, int count) {
		progress(QuestType.SpendItem, item, string.Empty, count);
	}

	public static void onItemGet(string item, int count) {
		progress(QuestType.GetItem, item, string.Empty, count);
	}

	public static void onTownState(string shopName) {
		progress(QuestType.TownState, shopName, string.Empty, 1);
	}

	public static void onFarmState(string entityName, string stateName) {
		// For farm states, the state is matched as the name and the entity as the target.
		progress(QuestType.FarmState, stateName, entityName, 1);
	}

	public static void onEntity(string entityName) {
		progress(QuestType.Entity, entityName, string.Empty, 1);
	}

	public static void tryOpenQuest(string questName) {
		shown = quests.Find(q => q.name == questName);
		if (shown == null)
			return;
		GUID.toQuestWindow(shown);
		GUID.questMenu.Invoke("open");
	}

	// a done quest pays its reward and makes room for the next; any other only closes
	public static void tryCollect() {
		GUID.questMenu.Invoke("close");
		// The window closes even when nothing is paid.
		if (shown == null || !shown.checkDone())
			return;
		// Both the reward and the exp are credited with the House premade entity.
		PlayerItems.AddItem(shown.madeBy == QuestSource.System ? "ruby" : "coin", shown.reward, PlayerEntities.premade[(int)premadeObject.House], true);
		PlayerItems.AddItem("exp", shown.exp, PlayerEntities.premade[(int)premadeObject.House], true);
		done.Add(shown.name);
		quests.Remove(shown);
		shown = null;
		Player.needResave = true;
		refill();
	}

	// a request done at once for rubies, at the price that the quest's window shows
	public static void tryBoost(int index) {
		if (shown == null || index < 0 || index >= shown.request.Count)
			return;
		QuestRequest req = shown.request[index];
		int left = req.count - req.progress;
		if (left <= 0)
			return;
		// Entity requests cost 5 rubies per missing unit unless the name starts with gb_ or tr_,
		// and every other request costs 1 per unit, so 3 missing of such an entity cost 15.
		int price = req.type == QuestType.Entity && !req.name.StartsWith("gb_") && !req.name.StartsWith("tr_") ? left * 5 : left;
		// Nothing changes if the rubies can't be removed.
		if (!PlayerItems.RemoveItem("ruby", price, null, "Quest boost"))
			return;
		req.progress = req.count;
		Player.needResave = true;
		redraw();
		GUID.toQuestWindow(shown);
	}
}
