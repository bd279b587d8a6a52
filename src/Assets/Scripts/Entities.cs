using System.Collections.Generic;
using UnityEngine;

// the entity prefabs, as the scene's inspector holds them
public class Entities : MonoBehaviour {
	public static Entities instance;
	public static float cSize = 40f;
	public static long freeTime = 60;

	public EntityBase[] prefabs = new EntityBase[0];
	private bool iconsDone = false;

	void Awake() {
		instance = this;
	}

	public static EntityBase GetEntityPrefab(string name) {
		foreach (EntityBase prefab in instance.prefabs)
			if (prefab.name == name)
				return prefab;
		return null;
	}

	// the entities' icons follow the UI movie's category of buildings
	public static void initIcons() {
		if (instance.iconsDone)
			return;
		instance.iconsDone = true;
		int buildings = GUID.UIroot.Invoke("getCategoryID", "buildings").GetInt();
		foreach (EntityBase prefab in instance.prefabs)
			prefab.iconID += buildings;
	}

	// the goods the player can make now: what the owned farm gives at this level
	public static List<string> tradeFilter() {
		List<string> res = new List<string>();
		foreach (Entity ent in PlayerEntities.instance.farmEntities)
			foreach (EntityState state in ent.states)
				if (state.type == StateType.BUSY && state.PlayerLevel <= Player.instance.level)
					foreach (DropItem drop in state.stateDrop.dropItems)
						if (!res.Contains(drop.itemType))
							res.Add(drop.itemType);
		return res;
	}
}
