/*
 * Covers buying town and farm land blocks and following quests, checking owned counts, coins,
 * where buildings may stand and what reaches Resort.json in the game's save directory. Play.Free
 * returns that directory, and tests that restart on it with Play.Start check what survives a
 * reload.
 */
using System.IO;
using Xunit;

public class LandQuestTests {
	[Fact]
	public void TownAndFarmBlocksBought() {
		string dir = Play.Free();
		// The town block needs level 3; with it, buying spends all 500 starting coins and adds
		// four bricks.
		Player.instance.level = 3;
		int bricks = Landmark.allBricks.Count;
		Play.Send("SaleTap true");
		Assert.Equal("Купить", Play.Text(GUID.terrMenu, "txtButton"));
		Play.Send("BuyGround true");
		Assert.Equal(2, Landmark.townOwned);
		Assert.Equal(0, PlayerItems.itemCount("coin"));
		Assert.Equal(bricks + 4, Landmark.allBricks.Count);

		// The farm block costs 300, which is given here on top of zero coins.
		PlayerItems.AddItem("coin", 300);
		Play.Send("SaleTap false");
		Play.Send("BuyGround false");
		Assert.Equal(1, Landmark.farmOwned);
		Play.Send("key Escape");
		Play.Run(0.1f);
		Play.Send("key Escape");
		// After the Escape presses, the save file holds both land counts.
		Assert.Contains("\"land\":{\"town\":\"2\",\"farm\":\"1\"}", File.ReadAllText(dir + "/Resort.json"));
	}

	[Fact]
	public void FarmBuildingStandsOnlyOnOwnedFarmLand() {
		string dir = Play.Free();
		int beds = PlayerEntities.getSingleCount("gb_bed");
		// Neither spot is owned farm land, so no bed is built and no coins are spent.
		foreach (string spot in new string[] { "480 960", "99999 -99999" }) {
			Play.Send("ShopDrag gb_bed");
			Play.Send("DragDrop " + spot);
		}
		Assert.Equal(beds, PlayerEntities.getSingleCount("gb_bed"));
		Assert.Equal(500, PlayerItems.itemCount("coin"));

		Player.instance.level = 2;
		Play.Send("SaleTap false");
		Play.Send("BuyGround false");
		Play.Send("ShopDrag gb_bed");
		Play.Send("DragDrop 480 960");
		Assert.Equal(beds + 1, PlayerEntities.getSingleCount("gb_bed"));
		// Grid cells are 40 units wide: 480/40 = 12 and 960/40 = 24.
		Assert.Contains("\"posX\":\"12\",\"posY\":\"24\"", File.ReadAllText(dir + "/Resort.json"));
	}

	[Fact]
	public void LandNeedsItsLevelAndCoins() {
		Play.Free();
		Play.Send("SaleTap true");
		Assert.Equal("Нужен уровень 3", Play.Text(GUID.terrMenu, "txtText"));
		Play.Send("BuyGround true");
		Assert.Equal(1, Landmark.townOwned);
		Player.instance.level = 3;
		// Level 3 is met but coins are one short of 500, so the purchase fails and the bank opens
		// instead.
		PlayerItems.RemoveItem("coin", 1);
		Play.Send("BuyGround true");
		Assert.Equal(1, Landmark.townOwned);
		Assert.True(GUID.bankMenu.GetMember("isOpen").GetBool());
	}

	[Fact]
	public void QuestAdvancedByPlayBoostedAndCollected() {
		Play.Free();
		Play.Send("OpenQuest q_baker");
		Assert.Equal("Испеките хлеб и отвезите его в пекарню", Play.Text(GUID.questMenu, "txtText"));
		Assert.Equal("0/2", GUID.questMenu.GetMember("dataProvider").GetElement(0).GetMember("txtCount").GetString());
		Assert.Equal("Приготовьте", GUID.questMenu.GetMember("dataProvider").GetElement(0).GetMember("txtText").GetString());
		// Bread in storage counts toward the quest at once, so 0/2 becomes 1/2.
		PlayerItems.AddItem("bread", 1);
		Assert.Equal("1/2", GUID.questMenu.GetMember("dataProvider").GetElement(0).GetMember("txtCount").GetString());

		TownShop shop = Play.Find<TownShop>("sh_bakery");
		foreach (var pair in shop.currentJobs[0].requiredItems)
			PlayerItems.AddItem(pair.Key, pair.Value);
		// Completing the shop's first trade advances the second request of the shown quest.
		shop.startTrade(shop.currentJobs[0]);
		Assert.Equal(1, StoryList.shown.request[1].progress);

		Play.Send("CloseQuest true");
		Assert.Contains(StoryList.quests, q => q.name == "q_baker");
		Play.Send("OpenQuest q_baker");
		// Boosting finishes the quest for one ruby (20 → 19); closing it then pays 150 coins and
		// replaces q_baker with q_builder.
		Play.Send("BoostQuest 0");
		Assert.True(StoryList.shown.checkDone());
		Assert.Equal(19, PlayerItems.itemCount("ruby"));
		int coins = PlayerItems.itemCount("coin");
		Play.Send("CloseQuest true");
		Assert.Equal(coins + 150, PlayerItems.itemCount("coin"));
		Assert.DoesNotContain(StoryList.quests, q => q.name == "q_baker");
		Assert.Contains(StoryList.quests, q => q.name == "q_builder");
	}

	[Fact]
	public void QuestProgressFromSpentItemsNeedsRubiesToBoost() {
		Play.Free();
		// Spending apples counts toward q_tourist.
		StoryList.onItemSpend("apple", 1);
		Play.Send("OpenQuest q_tourist");
		Assert.Equal("1/2", GUID.questMenu.GetMember("dataProvider").GetElement(0).GetMember("txtCount").GetString());
		// With no rubies left, the boost leaves the quest unfinished.
		PlayerItems.RemoveItem("ruby", 20);
		Play.Send("BoostQuest 0");
		Assert.False(StoryList.shown.checkDone());
		Play.Send("OpenQuest q_wheat");
		Entity bed = PlayerEntities.instance.farmEntities.Find(e => e.name == "gb_bed");
		bed.action("wheat");
		Assert.Equal("1/2", GUID.questMenu.GetMember("dataProvider").GetElement(0).GetMember("txtCount").GetString());

		string dir = UnityEngine.Application.persistentDataPath;
		Profile.instance.SaveNow(true, false);
		// Restarting from the same directory checks that the wheat progress is kept.
		Play.Start(dir);
		Assert.Equal(1, StoryList.quests.Find(q => q.name == "q_wheat").request[0].progress);
	}
}
