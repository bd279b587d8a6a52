/*
 * Drives tourists, the harbor and the hotel frame by frame through the engine and checks what the
 * player sees and earns. Until steps frames until a condition holds or a time limit runs out, then
 * fails on any logged engine error or if the condition is still false. Seed fixes the next random
 * draw so that one branch of tourist behavior is taken. FinishFountain completes the fountain
 * repair that several tests need first.
 */
using Xunit;

public class TouristTests {
	/// <summary>
	/// Each pass adds Program.frame to t, so with the default 120 seconds the loop runs at most
	/// 120/frame frames, and it stops as soon as done returns true.
	/// </summary>
	static void Until(System.Func<bool> done, float seconds = 120f) {
		for (float t = 0; t < seconds && !done(); t += Program.frame)
			UnityEngine.Engine.Frame(Program.frame);
		Assert.Empty(UnityEngine.Engine.errors);
		Assert.True(done());
	}

	static void FinishFountain() {
		Decor fountain = Play.Find<Decor>("dec_fountain");
		PlayerItems.AddItem("hammer", 1);
		PlayerItems.AddItem("boards", 2);
		Play.Send("openUp " + fountain.ID);
		Play.Send("TryRepair true");
		Play.Send("DropReached -5 2 0");
	}

	[Fact]
	public void TouristSpawnedAsksAndIsFed() {
		Play.Free();
		Assert.Equal("2(-1)", Play.Text(GUID.expBar, "txtMagic"));
		Assert.Equal(2, Mobs.maxCount());
		FinishFountain();
		Assert.Equal(0, Mobs.maxCount());
		Until(() => Mobs.askers.Count > 0, 300f);
		SingleMob mob = Mobs.askers[0];
		string good = mob.goodNeeded;
		string other = good == "apple" ? "egg" : "apple";
		int coins = PlayerItems.itemCount("coin");
		int held = PlayerItems.itemCount(good);

		// Dropping the other good, apple or egg, on the tourist must pay nothing and leave it
		// among the askers.
		Play.Send("DragItem storage " + other);
		Play.Send("ItemDrop " + mob.ID);
		Assert.Equal(coins, PlayerItems.itemCount("coin"));
		Assert.Contains(mob, Mobs.askers);

		Play.Send("DragItem storage " + good);
		Play.Send("ItemDrop " + mob.ID);
		// The right good pays its item price and uses up one of it; the tourist then stops asking
		// and later leaves mobList.
		Assert.Equal(coins + Items.GetItemType(good).price, PlayerItems.itemCount("coin"));
		Assert.Equal(held - 1, PlayerItems.itemCount(good));
		Assert.DoesNotContain(mob, Mobs.askers);
		Until(() => !Mobs.instance.mobList.Contains(mob), 300f);
	}

	// the game's next draw of chance is one that passes the check
	static void Seed(System.Func<float, bool> check) {
		int seed = 0;
		// Seeds are tried from 1 upward, with one draw after each InitState; the first seed whose
		// draw passes is set again, so the game's next draw repeats that value.
		do UnityEngine.Random.InitState(++seed); while (!check(UnityEngine.Random.value));
		UnityEngine.Random.InitState(seed);
	}

	[Fact]
	public void TouristInAShopAsksForItsGoodAndTheWantedListStays() {
		Play.Free();
		TownShop market = Play.Find<TownShop>("sh_market");
		SingleMob mob = new SingleMob(false, string.Empty);
		Mobs.instance.mobList.Add(mob);
		// The new tourist is waited on until myShop reads -100, then stopped and placed by hand on
		// the market slot and its crossroad.
		Until(() => mob.myShop == -100);
		MovementHandler.stopMover(mob.ID);
		mob.curPos = market.mySlot;
		mob.pos = Trailer.getCrossroad((int)mob.curPos.x, (int)mob.curPos.y);
		// The test expects a draw above 0.7 to make Reached nest the tourist, and a later draw
		// below 0.5 to make it ask for one of the market's goods.
		Seed(v => v > 0.7f);
		mob.Reached();
		Until(() => mob.nested);
		MovementHandler.stopMover(mob.ID);
		Seed(v => v < 0.5f);
		mob.Reached();
		Assert.Contains(mob, Mobs.askers);
		Assert.Contains(mob.goodNeeded, market.myGoods);

		Play.Send("openUp " + market.ID);
		Play.Send("openUp " + market.ID);
		Assert.True(PlayerItems.visuals.GetMember("isOpen").GetBool());
		Assert.Equal(mob.goodNeeded, PlayerItems.visuals.GetMember("dataProvider").GetElement(0).GetMember("itemName").GetString());
		Play.Send("DragItem storage " + mob.goodNeeded);
		Play.Send("ItemDrop " + mob.ID);
		Assert.DoesNotContain(mob, Mobs.askers);
		Assert.Equal("Туристы просят", Play.Text(PlayerItems.visuals, "txtName"));
		Assert.NotEqual("wheat", PlayerItems.visuals.GetMember("dataProvider").GetElement(0).GetMember("itemName").GetString());
		Until(() => !Mobs.instance.mobList.Contains(mob), 300f);
	}

	[Fact]
	public void ShipArrivesPaysItsTouristsAndComesAgain() {
		Play.Free();
		Until(() => Harbor.phase == 0);
		Assert.Equal(510, PlayerItems.itemCount("coin"));
		Assert.InRange(Harbor.nextShip - Clocks.time, 598, 600);
		Play.Send("PortTap");
		Assert.Equal("Корабль приходит каждые 10 мин. и привозит 2 туристов", Play.Text(GUID.portMenu, "txtText"));

		// Moving nextShip to now makes the next tick start phase 1. At phase 3 nextShip is -1, and
		// a tap moves the harbor to phase 4, after which 10 more coins arrive.
		Harbor.nextShip = Clocks.time;
		Play.Tick();
		Assert.Equal(1, Harbor.phase);
		Until(() => Harbor.phase == 3);
		Assert.Equal(-1, Harbor.nextShip);
		Play.Send("PortTap");
		Assert.Equal(4, Harbor.phase);
		Until(() => Harbor.phase == 0);
		Assert.Equal(520, PlayerItems.itemCount("coin"));
	}

	[Fact]
	public void HotelGradesWithItsTourists() {
		Play.Free();
		Play.Send("openHotel true");
		Assert.Equal("10", Play.Text(GUID.hotelMenu, "txtCoin"));
		FinishFountain();
		// Five seconds after the fountain is done, the hotel is expected at level 1 with six plmnc
		// entities, and both survive a save and reload.
		Play.Run(5f);
		Assert.Equal(1, Hotel.level);
		Assert.Equal(6, PlayerEntities.instance.wildEntities.FindAll(e => e.name == "plmnc").Count);
		Play.Send("openHotel true");
		Assert.Equal("32", Play.Text(GUID.hotelMenu, "txtCoin"));
		Profile.instance.SaveNow(true, false);
		Play.Start(UnityEngine.Application.persistentDataPath);
		Assert.Equal(1, Hotel.level);
		Assert.Equal(6, PlayerEntities.instance.wildEntities.FindAll(e => e.name == "plmnc").Count);
	}

	[Fact]
	public void HotelProfitAndStars() {
		Play.Free();
		// Profit is 5 for both -1 and 3, then rises to 8 at 4 and 25 at 30.
		Assert.Equal(5, Hotel.profit(-1));
		Assert.Equal(5, Hotel.profit(3));
		Assert.Equal(8, Hotel.profit(4));
		Assert.Equal(25, Hotel.profit(30));
		Assert.Equal(1, Hotel.stars(4));
		Assert.Equal(0, Hotel.stars(5));
		Assert.Equal(0, Hotel.starsFromScrap(3));
		Assert.Equal(2, Hotel.starsFromScrap(9));
		Assert.Equal(5, Hotel.starsFromScrap(40));
	}
}
