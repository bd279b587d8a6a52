/*
 * Spawns walking mobs on a timer and tracks the ones waiting to buy a good as "askers".
 * stepUpdate, hooked to Clocks.stepUpdate in Awake, adds a mob when the spawn time is due and the
 * count is below maxCount, times out askers and plays their idle animations. itemDrag feeds a
 * waiting mob: it pays coins, rolls for drops and sends the mob off through the thankWave
 * coroutine. getRandomGood and getRandomFace balance choices by picking among the least-used
 * entries. prettySpawn and waitTillWave stage an extra tourist arriving from the harbor and update
 * the hotel stars, with decoSpawn blocking normal spawns until it ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class Mobs : MonoBehaviour {
    /// <summary>
    /// Maps each parent face name to its kid's name. getRandomFace treats the values as kid faces.
    /// </summary>
    public static Dictionary<string, string> bounds = new Dictionary<string, string>();
    /// <summary>
    /// Mobs waiting for a good, each with a dropTime deadline.
    /// </summary>
    public static List<SingleMob> askers = new List<SingleMob>();
    public static List<string> takenParks = new List<string>();

    public static Mobs instance;
    public List<SingleMob> mobList = new List<SingleMob>();

    /// <summary>
    /// walkers is the mob limit before tourists hidden in PlayerItems.tourHid are subtracted.
    /// </summary>
    public int walkersDefault = 2;
    public int walkers = 2;

    public string[] mobNames;
	public string[] Parents;
	public string[] Kids;
    public string hostName;
    public int shopTime = 45;
    public int askTime = 25;
    public int spawnTime = 30;

    public List<string> nonShopGoods;
    /// <summary>
    /// Number of mobs currently using each face name; all start at 0.
    /// </summary>
    public static Dictionary<string, int> names = new Dictionary<string, int>();
    private static long nextTime;
    public string[]	waitViews;
    public Vector2	hotelEnter;
    public static int smileID = 1;
    public int[] friendLevels;
    public string isFriendship = "dec_girl";

    /// <summary>
    /// True while waitTillWave runs; maxCount then returns 0, so stepUpdate spawns nothing.
    /// </summary>
    public static bool decoSpawn = false;

    void Awake () {
        instance = this;
		// Pairs stop at the shorter array. Dictionary.Add throws on a repeated parent name or mob
		// name.
		for (var i=0; i < Mathf.Min (Parents.Length, Kids.Length); i++) {
			bounds.Add(Parents[i], Kids[i]);
		}
        for (var i = 0; i < mobNames.Length; i++)
        {
            names.Add(mobNames[i], 0);
        }
        nextTime = Clocks.time + spawnTime;
        Clocks.stepUpdate += stepUpdate;
    }

    /// <summary>
    /// Shows a bubble with the wanted good above each asker whose visual still exists, and limits
    /// storage to those goods.
    /// </summary>
    public static void openWithFilter(){
        List<string> filter = new List<string>();
        for (var i=0; i < askers.Count; i++){
            if (!MainMC.checkObject(askers[i].Visuals))
                continue;
            filter.Add(askers[i].goodNeeded);
            askers[i].Visuals.Invoke("bubble", new object[] { Items.GetItemType(askers[i].goodNeeded).iconID, 1 });
        }
        PlayerItems.filterStorage(filter);
    }

    public static int maxCount() {
        if (decoSpawn)
            return 0;

        // For example, 4 walkers with 1 hidden tourist allow 3 mobs.
        return instance.walkers - PlayerItems.tourHid;
    }

    public void stepUpdate()
    {
        if (!MainMC.ready || Traning.mobLock)
            return;
        // At most one mob is added per step. nextTime is reset only when a mob is actually
        // spawned.
        if (Clocks.time >= nextTime && mobList.Count < maxCount() && !Traning.isActive)
        {
            mobList.Add(new SingleMob(false, string.Empty));
            nextTime = Clocks.time + spawnTime;
        }

        for (var i=0; i<askers.Count; i++) {
            // While storage or the tutorial is open, each step moves the deadline forward by one,
            // so the wait doesn't run out.
            if (GUID.storageOn || Traning.isActive)
                askers[i].dropTime++;
            else if (askers[i].dropTime <= Clocks.time) {
                askers[i].tradeReady = false;
                askers[i].Visuals.Invoke("bubble", new object[] {-1, 1});
                askers[i].backOnTrail();
                askers.RemoveAt(i);
                // Removing at i shifts the list, so i is stepped back to avoid skipping the next
                // asker.
                --i;
                continue;
            }
            askers[i].animTick --;
            // When the countdown ends, a random wait animation plays. "hungry" also shows the
            // wanted good's icon unless storage is open. The next countdown is 2 to 5 steps, since
            // the int upper bound is exclusive.
            if (askers[i].animTick <= 0) {
                string action = waitViews[Random.Range(0, waitViews.Length)];
                if (!GUID.storageOn) {
                    if (action == "hungry")
                        askers[i].Visuals.Invoke("bubble", new object[] {Items.GetItemType(askers[i].goodNeeded).iconID, 1});
                    else
                        askers[i].Visuals.Invoke("bubble", new object[] {-1, 1});
                }
                askers[i].Visuals.Invoke("playAnim", new object[] {action, false});
                askers[i].animTick = Random.Range(2, 6);
            }
        }
    }

    public static SingleMob getMob(int mobID)
    {
        for (var i = 0; i < instance.mobList.Count; i++)
            if (instance.mobList[i].ID == mobID)
                return instance.mobList[i];

        return null;
    }

    /// <summary>
    /// Finds the asker tied to the shop with the same ID, or null.
    /// </summary>
    public static SingleMob getMob(TownShop shop)
    {
        for (var i = 0; i < askers.Count; i++)
            if (askers[i].myShop == shop.ID)
                return askers[i];

        return null;
    }

    /// <summary>
    /// Uses the shop's goods, or nonShopGoods when shop is null, limited to goods in
    /// Entities.tradeFilter. If none of them are known, the first good is returned.
    /// </summary>
    public static string getRandomGood(TownShop shop)
    {
        List<string> goods = (shop != null ? shop.myGoods : instance.nonShopGoods);
        List<string> known = Entities.tradeFilter();
        Dictionary<string, int> counter = new Dictionary<string, int>();
        
        for (var i = 0; i < goods.Count; i++)
            if (known.Contains(goods[i]))
                counter[goods[i]] = 0;

        if (counter.Count == 0)
            return goods[0];

        // Counts how many mobs already want each good, then picks at random among the
        // least-wanted. For example, counts of apple 1, pear 0 and plum 0 give pear or plum.
        for (var i = 0; i < instance.mobList.Count; i++)
            if (instance.mobList[i].goodNeeded != string.Empty && counter.ContainsKey(instance.mobList[i].goodNeeded))
                counter[instance.mobList[i].goodNeeded]++;

        int min = int.MaxValue;
        List<string> allowed = new List<string>();

        foreach (KeyValuePair<string, int> keyval in counter) {
            if (keyval.Value > min)
                continue;
            if (keyval.Value < min)
            {
                min = keyval.Value;
                allowed.Clear();
            }
            allowed.Add(keyval.Key);
        }

        return allowed[Random.Range(0, allowed.Count)];
    }

    public static void itemDrag(SingleMob dropOn, string item)
    {
        // Ignored unless the mob is waiting for exactly this item and the shop menu is closed.
        if (dropOn == null || !dropOn.tradeReady || dropOn.goodNeeded != item || GUID.shopMenu.GetMember("isOpen").GetBool())
            return;

        // The mob leaves the asker list before any reward, so the same mob can't be fed twice.
        dropOn.tradeReady = false;
        Traning.call(false);
        askers.Remove(dropOn);
        GUID.UIroot.Invoke("notDrag");
        PlayerEntities.mapRoot.Invoke("stopItemDrag");
		ItemType placed = Items.GetItemType( item );

        // Pays the item's price in coins and removes one unit of the item.
        PlayerItems.AddItem("coin", placed.price, dropOn.Visuals);
        PlayerItems.RemoveItem(item, 1, dropOn.Visuals);

		// A 2% roll grants a tool. Otherwise trash may spawn with chance sqrt(limit - existing) *
		// 0.075 while below the limit; for example, limit 5 with 1 existing gives sqrt(4) * 0.075
		// = 0.15.
		if (Random.value <= 0.02f) {
			//	дроп с мобов
			PlayerItems.AddItem( PlayerItems.getToolDrop(), 1, dropOn.Visuals );
		} else
		{
			//	дропы с треша
			int singles = PlayerEntities.getSingleCount("tr_trash");
            var digEvery = Landmark.getThashLimit();

			if (singles < digEvery && Random.value <= Mathf.Sqrt( (digEvery - singles) ) * 0.075f)
				Landmark.spawnGarbage( 1 );
		}
		
        StoryList.onItemSpend(item, 1);

        dropOn.Visuals.Invoke("bubble", new object[] { smileID, 1 });
        dropOn.Visuals.Invoke("playAnim", new object[] { "hungry", false });
		// Refreshes the storage filter so the good this mob wanted is no longer listed.
		if (GUID.storageOn && !GUID.shopMenu.GetMember("isOpen").GetBool() && !PlayerItems.tabsOn)
            openWithFilter();
        dropOn.goodNeeded = string.Empty;
		NerdFlurry.log("Mob fed", NerdFlurry.str("Item", placed.name) + NerdFlurry.str("In shop", dropOn.nested.ToString()));
        instance.prettyLeave(dropOn);
    }

    /// <summary>
    /// Picks a face among those used least, increments its count and returns it. Kid faces are
    /// skipped when noKids is set, and hostName is skipped once it is in use.
    /// </summary>
    public static string getRandomFace(Dictionary<string, int> names, bool noKids = false)
    {
        int min = int.MaxValue;
        List<string> allowed = new List<string>();

        foreach (KeyValuePair<string, int> keyval in names) {
            if (keyval.Value > min || (noKids && Mobs.bounds.ContainsValue(keyval.Key)) || keyval.Value > 0 &&
                keyval.Key == instance.hostName)
                continue;

            if (keyval.Value < min)
            {
                min = keyval.Value;
                allowed.Clear();
            }

            allowed.Add(keyval.Key);
        }

        string got = allowed[Random.Range(0, allowed.Count)];
        names[got] ++;

        return got;
    }

    /// <summary>
    /// When the tutorial is active or the mob limit is reached, the tourists are only released from
    /// tourHid, with no arrival scene. Either way tourHid drops by count.
    /// </summary>
    public void prettySpawn(int count)
    {
		if (Traning.isActive || mobList.Count >= maxCount()){
			PlayerItems.tourHid -= count;
			GUID.playTourist(true);
			return;
		}
        decoSpawn = true;
        PlayerItems.tourHid -= count;
        CameraMovie.centerOn( PlayerEntities.premade[2] );

        StartCoroutine(waitTillWave());
    }

    public void prettyLeave(SingleMob mob)
    {
        StartCoroutine(thankWave(mob));
    }

    public System.Collections.IEnumerator waitTillWave()
    {
        // Path points are taken relative to the last block root. The (-999, -999) point separates
        // the harbor-to-hotel part from the crossroad the mob walks to next.
        List<Vector2> trail = new List<Vector2>();
		trail.Add( Harbor.instance.arrivalTrail[Harbor.instance.arrivalTrail.Count - 2] - Landmark.instance.blockRoots[Landmark.instance.blockRoots.Length - 1]);
        trail.Add( instance.hotelEnter - Landmark.instance.blockRoots[Landmark.instance.blockRoots.Length - 1]);
        trail.Add(new Vector2(-999, -999));
        yield return new WaitForSeconds(1.0f);

        SingleMob newPal = new SingleMob(false, string.Empty);
        mobList.Add(newPal);
		// The new mob starts at crossroad 3 or 1 of block 0 with equal chance, and lastShift is
		// set to match.
		if (Random.value > 0.5f){
			newPal.lastShift = OrArrow.bottom;
			newPal.curPos = new Vector2(0, 3);
		} else {
			newPal.lastShift = OrArrow.up;
			newPal.curPos = new Vector2(0, 1);
		}
		trail.Add( Trailer.getCrossroad((int)newPal.curPos.x, (int)newPal.curPos.y, moverType.mob) );
		
		//	пересчет звездочек
		if (Hotel.level < Hotel.starsFromScrap(walkers - PlayerItems.tourHid))
		{
			// Both branches wait 1.8 seconds in total, so the mob leaves at the same time whether
			// or not fireworks play. Stars are recomputed from the new mob count.
			yield return new WaitForSeconds(1.0f);
			Fireworks.instance.onHotelGrade();
			Hotel.level = Hotel.starsFromScrap(walkers - PlayerItems.tourHid);
			yield return new WaitForSeconds(0.8f);
		} else
		{
			yield return new WaitForSeconds(1.8f);
		}

		newPal.Visuals.Invoke("playAnim", new object[] { "moveLeft", true });
        MovementHandler.movers.Add(new SingleMover(newPal, trail, true));
		
		// Restarts the normal spawn timer and lifts the spawn block set in prettySpawn.
		nextTime = Clocks.time + spawnTime;
		decoSpawn = false;
    }

    /// <summary>
    /// Leaves the fed mob's smile visible for 1.8 seconds before it walks on.
    /// </summary>
    public System.Collections.IEnumerator thankWave(SingleMob mob)
    {
        yield return new WaitForSeconds(1.8f);
        mob.Visuals.Invoke("bubble", new object[] { -1, 1 });
        mob.backOnTrail();
    }
}
