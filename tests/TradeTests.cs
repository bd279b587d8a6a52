/*
 * Checks delivery cars and trade lots. A lot is stocked with Give and sent with goTrade, and the
 * trip is pushed on with DropReached and engine frames until the car pays and parks. Drive steps
 * at most 3000 frames while the car still heads out.
 */
using System.Collections.Generic;
using Xunit;

public class TradeTests {
	static void Give(TraderLot lot) {
		// Adds each required item of the lot in exactly its required count, so the lot has no
		// shortfall.
		foreach (KeyValuePair<string, int> pair in lot.requiredItems)
			PlayerItems.AddItem(pair.Key, pair.Value);
	}

	static void Drive(Car car) {
		for (int i = 0; i < 3000 && car.forward; i++)
			UnityEngine.Engine.Frame(Program.frame);
	}

	[Fact]
	public void LotSentCarThereAndBackShopPays() {
		Play.Free();
		TownShop shop = Play.Find<TownShop>("sh_bakery");
		Car car = CarPark.instance.delivery;
		Play.Send("openUp " + shop.ID);
		Assert.True(GUID.newShopBot.GetMember("isOpen").GetBool());
		Assert.Equal(2, GUID.newShopBot.GetMember("rightStand").GetMember("readyIcon").GetMember("numIcon").GetInt());
		TraderLot lot = shop.currentJobs[0];
		Give(lot);
		int coins = PlayerItems.itemCount("coin");
		Play.Run(0.2f);
		Play.Send("goTrade 0");
		Assert.True(car.onTheRun);
		Assert.InRange(shop.nextTime - Clocks.time, 299, 300);

		Play.Send("DropReached 0 0 1");
		Drive(car);
		Assert.Equal(coins + lot.rewardCoin, PlayerItems.itemCount("coin"));
		Assert.Equal(lot.rewardExp, PlayerItems.itemCount("exp"));
		Play.Send("DropReached 0 0 2");
		for (int i = 0; i < 3000 && car.onTheRun; i++)
			UnityEngine.Engine.Frame(Program.frame);
		Assert.False(car.onTheRun);
		Assert.Equal(car.parkPos, car.pos);

		// sent to a free slot, where no shop takes the goods, it comes back
		car.goThere(MainMC.freeSlot(), lot);
		for (int i = 0; i < 6000 && car.onTheRun; i++)
			UnityEngine.Engine.Frame(Program.frame);
		Assert.Empty(UnityEngine.Engine.errors);
		Assert.Equal(car.parkPos, car.pos);
	}

	[Fact]
	public void LotShortOfGoodsThroughNaBuyAndCarAlreadyOut() {
		Play.Free();
		TownShop shop = Play.Find<TownShop>("sh_bakery");
		TownShop market = Play.Find<TownShop>("sh_market");
		// Each good the bakery's first lot needs is removed down to zero, so goTrade opens the NA
		// window instead of sending the car; with 100 rubies, NABuy then sends it.
		foreach (KeyValuePair<string, int> pair in shop.currentJobs[0].requiredItems)
			PlayerItems.RemoveItem(pair.Key, PlayerItems.itemCount(pair.Key));
		Play.Send("openUp " + shop.ID);
		Play.Run(0.2f);
		Play.Send("goTrade 0");
		Assert.True(GUID.NAWind.GetMember("isOpen").GetBool());
		Assert.False(CarPark.instance.delivery.onTheRun);
		PlayerItems.AddItem("ruby", 100);
		Play.Send("NABuy true");
		Assert.True(CarPark.instance.delivery.onTheRun);

		Give(market.currentJobs[0]);
		Play.Send("openUp " + market.ID);
		Play.Run(0.2f);
		Play.Send("goTrade 0");
		// A lot sent while the delivery car is already out is still marked done, and the market's
		// nextTime is expected to be negative.
		Assert.True(market.currentJobs[0].isDone);
		Assert.True(market.nextTime < 0);
	}

	[Fact]
	public void RollDrawsNewLotsAndRests() {
		Play.Free();
		TownShop shop = Play.Find<TownShop>("sh_bakery");
		Play.Send("openUp " + shop.ID);
		TraderLot before = shop.currentJobs[0];
		Play.Run(0.2f);
		Play.Send("doQuestRoll true");
		Assert.NotSame(before, shop.currentJobs[0]);
		// Rolling replaces the first lot, leaves the second inactive and starts a rest of 299 to
		// 300 seconds; a lot sent afterwards is not expected to start the car.
		Assert.False(shop.currentJobs[1].active);
		Assert.InRange(shop.nextTime - Clocks.time, 299, 300);
		Give(shop.currentJobs[0]);
		Play.Run(0.2f);
		Play.Send("goTrade 0");
		Assert.False(CarPark.instance.delivery.onTheRun);
		Play.Tick();
		TraderLot rolled = shop.currentJobs[0];
		// Boost is expected to leave 18 rubies, end the rest at once and draw a new lot, which the
		// two later ticks leave in place.
		Play.Send("Boost " + shop.ID);
		Assert.Equal(18, PlayerItems.itemCount("ruby"));
		Assert.True(shop.nextTime <= Clocks.time);
		Assert.NotSame(rolled, shop.currentJobs[0]);
		rolled = shop.currentJobs[0];
		Play.Tick();
		Play.Tick();
		Assert.Same(rolled, shop.currentJobs[0]);
	}

	[Fact]
	public void WagonRepairedRoamsAndComesHome() {
		Play.Free();
		Car wagon = CarPark.instance.fruit;
		// Below level 3 the wagon opens an alert; once the player is raised to level 3 and given
		// two boards and a nail, it opens the repair menu instead.
		Play.Send("openUp " + wagon.ID);
		Assert.True(GUID.alertMenu.GetMember("isOpen").GetBool());
		Player.instance.level = 3;
		PlayerItems.AddItem("boards", 2);
		PlayerItems.AddItem("nails", 1);
		Play.Send("openUp " + wagon.ID);
		Assert.True(GUID.repairMenu.GetMember("isOpen").GetBool());
		Play.Send("TryRepair true");
		Assert.Equal(1, wagon.level);
		Assert.Equal(2, wagon.asShop.currentJobs.Count);
		Play.Tick();
		Assert.True(wagon.asShop.nextTime < 0);
		Assert.Equal(2, wagon.asShop.bubble);
		Play.Send("switchSides false");
		Assert.Equal(wagon.asShop.iconID, GUID.newShopSide.GetMember("dataProvider").GetElement(2).GetMember("imgIcon").GetInt());
		// The wagon's jobs are expected in the car park's saved JSON under fru, and not in the
		// entities' JSON.
		Assert.Contains("\"fru\":{\"lev\":\"1\",\"job\":{\"jobs\":", CarPark.serialize().ToString());
		Assert.DoesNotContain("{\"jobs\"", PlayerEntities.serialize().ToString());

		TraderLot lot = wagon.asShop.currentJobs[0];
		Give(lot);
		Play.Send("openUp " + wagon.ID);
		Play.Run(0.2f);
		Play.Send("goTrade 0");
		Assert.True(wagon.onTheRun);
		Play.Send("DropReached 0 0 1");
		Play.Run(20f);
		Assert.True(wagon.onTheRun);
		// After 20 seconds the wagon still roams; setting nextTime one second ahead ends the roam,
		// and the loop sleeps a millisecond per frame while it waits.
		wagon.asShop.nextTime = Clocks.time + 1;
		for (int i = 0; i < 5000 && wagon.onTheRun; i++) {
			UnityEngine.Engine.Frame(Program.frame);
			System.Threading.Thread.Sleep(1);
		}
		Assert.False(wagon.onTheRun);
		Assert.NotSame(lot, wagon.asShop.currentJobs[0]);
	}
}
