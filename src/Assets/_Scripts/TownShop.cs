/*
 * A shop entity, placed on a town slot or run as a food car, that offers two trade lots, runs a
 * 300-second trade timer and saves itself to JSON. storeRecount builds the lots from myGoods, and
 * the second lot is gated by the level of the linked car. startTrade checks the player's items,
 * sends the delivery car or the shop's own car and starts the timer. Update then clears an expired
 * timer, rebuilds the lots and keeps the open shop menu current. The JSON init restores slot, lots
 * and time before the visual init runs, and serialize caches its result in lastSave until
 * needResave is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TownShop : EntityBase
{
	public List<string> myGoods;

	public bool isCar;

	public List<Vector2> tables;

	[NonSerialized]
	public List<int> freeTables;

	public View looks;

	public int carLevel;

	public Vector2 moveBubble;

	private bool bubbleInit;

	public List<TraderLot> currentJobs = new List<TraderLot>();

	[NonSerialized]
	public Vector2 mySlot = new Vector2(-1f, 0f);

	public long nextTime = -1L;

	public static bool sideUs;

	public override bool timerOn
	{
		get
		{
			return nextTime > 0L;
		}
	}

	public TownShop()
	{
	}

	/// <summary>
	/// The playground admits only mobs whose name is a value in Mobs.bounds, and then with a 70%
	/// chance; every other shop admits any mob with a 30% chance.
	/// </summary>
	public bool canEnter(string mobName)
	{
		if (name == "sh_playground")
		{
			return Mobs.bounds.ContainsValue(mobName) && UnityEngine.Random.value > 0.3f;
		}
		return UnityEngine.Random.value > 0.7f;
	}

	public override void Update()
	{
		// An expired timer is reset to -1 so this branch runs once, and fresh lots are built for
		// the next trade.
		if (nextTime > 0L && nextTime <= Clocks.time)
		{
			nextTime = -1L;
			bubble = 2;
			storeRecount();
		}
		sideUs = true;
		// The menu refresh only applies while the shop menu is open for this shop's ID.
		if (GUID.newShopTop.GetMember("isOpen").GetBool() && GUID.newShopTop.GetMember("objectID").GetInt() == ID)
		{
			if (nextTime > 0L)
			{
				string text = Clocks.secToStr(nextTime - Clocks.time);
				GUID.newShopTop.GetMember("txtText").SetMember("text", Language.GetValue("fc_shop_tm", text));
				GUID.newShopBot.GetMember("leftStand").GetMember("txtCoin").SetMember("text", text);
				GUID.newShopBot.GetMember("rightStand").GetMember("txtCoin").SetMember("text", text);
			}
			else
			{
				GUID.toShopMenu(this);
			}
		}
	}

	/// <summary>
	/// Rebuilds the lots at most once per 60 seconds. Setting nextTime makes timerOn true, so
	/// Update will rebuild them again when those 60 seconds run out.
	/// </summary>
	public void tryRecount()
	{
		if (nextTime > Clocks.time)
		{
			return;
		}
		storeRecount();
		nextTime = Clocks.time + 60L;
	}

	/// <summary>
	/// Always leaves exactly two lots. If the car is level 3 and carLevel is 5, lot 0 is built for
	/// level 3 and lot 1 for level 5 and marked inactive.
	/// </summary>
	public void storeRecount()
	{
		if (currentJobs == null)
		{
			currentJobs = new List<TraderLot>();
		}
		else
		{
			currentJobs.Clear();
		}
		currentJobs.Add(new TraderLot(myGoods));
		currentJobs.Add(new TraderLot(myGoods));
		currentJobs[0].genLot(myCar.level, false);
		if (myCar.level >= carLevel)
		{
			currentJobs[1].genLot(myCar.level, true);
		}
		else
		{
			currentJobs[1].genLot(carLevel, true);
			currentJobs[1].active = false;
		}
		needResave = true;
	}

	/// <summary>
	/// Car shops pick their car by name substring, tested in the order fruit, hotdog, ice. All
	/// other shops, and car shops with no match, use the delivery car.
	/// </summary>
	private Car myCar
	{
		get
		{
			if (isCar)
			{
				if (name.Contains("_fruit"))
				{
					return CarPark.instance.fruit;
				}
				if (name.Contains("_hotdog"))
				{
					return CarPark.instance.hotdog;
				}
				if (name.Contains("_ice"))
				{
					return CarPark.instance.icecream;
				}
			}
			return CarPark.instance.delivery;
		}
	}

	public void checkActive()
	{
		// Indexes 0 and 1 assume storeRecount or a loaded save has filled at least two lots.
		currentJobs[0].active = true;
		currentJobs[1].active = myCar.level >= carLevel;
	}

	public void startTrade(TraderLot currentJob)
	{
		// Does nothing while a trade timer is pending, or when the lot is null or requires no
		// items.
		if (nextTime > Clocks.time || currentJob == null || currentJob.requiredItems.Count < 1)
		{
			return;
		}
		if (!currentJob.active)
		{
			GUID.toRepairMenu(myCar);
			return;
		}
		if (!PlayerItems.Enought(currentJob.requiredItems))
		{
			GUID.toNAWindow(this, currentJob);
			return;
		}
		// All non-car shops share the one delivery car; while it is out, the camera is centred on
		// it instead.
		if (!isCar && CarPark.instance.delivery.onTheRun)
		{
			CameraMovie.centerOn(CarPark.instance.delivery.Visuals);
			return;
		}
		nextTime = Clocks.time + 300L;
		if (isCar)
		{
			CarPark.carIDs[ID].goTrade(currentJob, true);
		}
		else
		{
			CarPark.instance.delivery.goThere(mySlot, currentJob);
		}
		// Items are taken only after every check has passed and the vehicle has been sent.
		foreach (KeyValuePair<string, int> requiredItem in currentJob.requiredItems)
		{
			PlayerItems.RemoveItem(requiredItem.Key, requiredItem.Value, null, string.Empty);
		}
		StoryList.onTownState(name);
		NerdFlurry.log("Start trade", NerdFlurry.str("Entity", name), false);
		bubble = -1;
		needResave = true;
		GUID.newShopTop.Invoke("close");
		GUID.newShopBot.Invoke("close");
		Traning.call(false, string.Empty);
	}

	/// <summary>
	/// MemberwiseClone is shallow, so the clone shares myGoods and tables. It gets its own
	/// currentJobs so that clearing its lots leaves the original's untouched.
	/// </summary>
	public TownShop GetClone()
	{
		TownShop townShop = (TownShop)base.MemberwiseClone();
		townShop.currentJobs = new List<TraderLot>();
		return townShop;
	}

	public void init(int newID, Scaleform.Value val = null)
	{
		ID = newID;
		if (val != null)
		{
			Visuals = val;
			Visuals.SetMember("objectID", ID);
		}
		else
		{
			Visuals = PlayerEntities.mapRoot.Invoke("CreateEntity", name, ID);
		}
		Landmark.slotBind(Visuals, mySlot);
		bubbleCalibrate();
		// The playground deletes the map brick on its slot; other shops take it over as their own
		// clickable part.
		if (Landmark.allBricks.ContainsKey(mySlot))
		{
			if (name == "sh_playground")
			{
				PlayerEntities.mapRoot.Invoke("DestroyEntity", Landmark.allBricks[mySlot]);
				Landmark.allBricks.Remove(mySlot);
			}
			else
			{
				Landmark.allBricks[mySlot].SetMember("objectID", ID);
				Landmark.allBricks[mySlot].SetMember("enabled", true);
			}
		}
		pos = new Vector2((float)Visuals.GetMember("x").GetNumber(), (float)Visuals.GetMember("y").GetNumber());
		revert = (bool)Visuals.GetMember("reverse");
		freeTables = new List<int>();
		if (currentJobs == null || currentJobs.Count == 0)
		{
			storeRecount();
		}
		// freeTables holds table indexes. With 5 tables the playground frees 2, 3 and 4, and other
		// shops free 0 to 4.
		int i = 0;
		if (name == "sh_playground")
		{
			i = 2;
		}
		for (int count = tables.Count; i < count; i++)
		{
			freeTables.Add(i);
		}
		playAnimation(looks);
		// A timer of -1 or one already past shows bubble 2; a running timer hides it.
		if (nextTime < Clocks.time)
		{
			bubble = 2;
		}
		else
		{
			bubble = -1;
		}
		needResave = true;
		Visuals.SetMember("orderType", "coords");
		Visuals.SetMember("autoOrder", true);
	}

	/// <summary>
	/// Saved lots are added to the existing list without clearing it first. Non-car shops then
	/// continue into the visual init, which rebuilds the lots only if none were restored.
	/// </summary>
	public void init(int newID, JSONObject data)
	{
		if (data == null)
		{
			return;
		}
		lastSave = data;
		if (!isCar && lastSave.HasField("slot"))
		{
			string[] slot = lastSave.GetField("slot").str.Split('_');
			// The slot is stored as "block_corner" by serialize, so "3_1" becomes (3, 1).
			mySlot = new Vector2(int.Parse(slot[0]), int.Parse(slot[1]));
		}
		if (lastSave.HasField("jobs"))
		{
			foreach (JSONObject item in lastSave.GetField("jobs").list)
			{
				currentJobs.Add(new TraderLot(item, myGoods));
			}
		}
		else if (currentJobs != null && currentJobs.Count > 0)
		{
			currentJobs.Clear();
		}
		if (lastSave.HasField("time"))
		{
			nextTime = long.Parse(lastSave.GetField("time").str);
		}
		if (!isCar)
		{
			init(newID, (Scaleform.Value)null);
		}
		else if (currentJobs == null || currentJobs.Count == 0)
		{
			storeRecount();
		}
	}

	public JSONObject serialize()
	{
		if (needResave || lastSave == null)
		{
			lastSave = new JSONObject(JSONObject.Type.OBJECT);
			if (!isCar)
			{
				lastSave.AddField("asset", name);
				lastSave.AddField("slot", mySlot.x + "_" + mySlot.y);
			}
			// Lots are saved only while no timer is set, and the time only while it is still in
			// the future.
			if (currentJobs.Count > 0 && nextTime < 0)
			{
				JSONObject jobs = new JSONObject(JSONObject.Type.ARRAY);
				for (int i = 0; i < currentJobs.Count; i++)
				{
					jobs.Add(currentJobs[i].serialize());
				}
				lastSave.AddField("jobs", jobs);
			}
			if (nextTime > Clocks.time)
			{
				lastSave.AddField("time", nextTime.ToString());
			}
			needResave = false;
		}
		return lastSave;
	}

	public override void OnClick()
	{
		// A click opens the shop menu unless that menu is already open for this shop and a mob is
		// found; in that case the menu is closed and the mob list opens.
		SingleMob mob = Mobs.getMob(this);
		if (!GUID.newShopTop.GetMember("isOpen").GetBool() || GUID.newShopTop.GetMember("objectID").GetInt() != ID || mob == null)
		{
			GUID.toShopMenu(this);
			return;
		}
		GUID.newShopTop.Invoke("close");
		GUID.newShopBot.Invoke("close");
		Mobs.openWithFilter();
	}

	/// <summary>
	/// With 120 seconds left this gives 100 * (1 - 120 / 300) = 60. A timer of -1 or one already
	/// past gives 100.
	/// </summary>
	public float percent()
	{
		float left = nextTime - Clocks.time;
		if (left < 0f)
		{
			return 100f;
		}
		return 100f * (1f - left / 300f);
	}

	public override void boost()
	{
		if (nextTime >= Clocks.time)
		{
			int price = 2;
			// Costs 2 rubies. Setting nextTime to 1 leaves a positive time that is already past,
			// so the Update call right after treats the trade as finished.
			if (PlayerItems.RemoveItem("ruby", price, Visuals, "Time boost"))
			{
				NerdFlurry.log("Speed-up", NerdFlurry.str("Entity", name) + NerdFlurry.str("Task", "trade") + NerdFlurry.num("Cost", price) + NerdFlurry.gTime("Timeskip", nextTime - Clocks.time), false);
				nextTime = 1L;
				needResave = true;
				Update();
			}
		}
	}

	public void bubbleCalibrate()
	{
		// Runs once per instance. A reversed sprite mirrors the x offset, and the y offset is
		// added to the sprite's current contact point.
		if (Visuals != null && !Visuals.IsNull() && !bubbleInit)
		{
			bubbleInit = true;
			if (revert)
			{
				Visuals.GetMember("displaySprite").GetMember("contactPoint").SetMember("x", -(int)moveBubble.x);
			}
			else
			{
				Visuals.GetMember("displaySprite").GetMember("contactPoint").SetMember("x", (int)moveBubble.x);
			}
			float y = (float)Visuals.GetMember("displaySprite").GetMember("contactPoint").GetMember("y").GetNumber();
			Visuals.GetMember("displaySprite").GetMember("contactPoint").SetMember("y", (int)(y + moveBubble.y));
		}
	}

	public void collect(TraderLot currentJob)
	{
		List<ItemStack> reward = new List<ItemStack>();
		reward.Add(new ItemStack("coin", currentJob.rewardCoin));
		reward.Add(new ItemStack("exp", currentJob.rewardExp));
		PlayerItems.instance.AddSmoothStack(reward, Visuals);
		// A tool is dropped with probability iDrop, so an iDrop of 0.25 gives it on about one roll
		// in four.
		if (UnityEngine.Random.value <= currentJob.iDrop)
		{
			PlayerItems.AddItem(PlayerItems.getToolDrop(), 1, Visuals, true);
		}
		needResave = true;
	}
}
