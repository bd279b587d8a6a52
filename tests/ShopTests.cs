/*
 * Covers buying buildings from the shop with coins or, when short, through the NA window, and how
 * the shop list is locked and ordered.
 */
using System.Collections.Generic;
using Scaleform;
using Xunit;

public class ShopTests {
	[Fact]
	public void BuildingBoughtWithCoinsAndPlaced() {
		string dir = Play.Free();
		int beds = PlayerEntities.getSingleCount("gb_bed");
		Play.Send("ShopDrag gb_bed");
		// 280/40 = 7 and 1120/40 = 28 give the saved cell, and a bed costs 100 coins (500 → 400).
		Play.Send("DragDrop 280 1120");
		Assert.Equal(beds + 1, PlayerEntities.getSingleCount("gb_bed"));
		Assert.Equal(400, PlayerItems.itemCount("coin"));
		Assert.Contains("\"posX\":\"7\",\"posY\":\"28\"", System.IO.File.ReadAllText(dir + "/Resort.json"));

		// The cell is now taken, so the second drop builds nothing and costs nothing.
		Play.Send("ShopDrag gb_bed");
		Play.Send("DragDrop 280 1120");
		Assert.Equal(beds + 1, PlayerEntities.getSingleCount("gb_bed"));
		Assert.Equal(400, PlayerItems.itemCount("coin"));
	}

	[Fact]
	public void BuildingShortOfCoinsBoughtThroughNaBuy() {
		Play.Free();
		// Only 40 coins remain, so the nest's gap costs 33 rubies; 20 are too few, and NABuy does
		// nothing.
		PlayerItems.RemoveItem("coin", 460);
		Play.Send("ShopDrag nest_chicken");
		Play.Send("DragDrop 200 1160");
		Assert.True(GUID.NAWind.GetMember("isOpen").GetBool());
		Assert.Equal("33", Play.Text(GUID.NAWind, "txtButton"));
		Play.Send("NABuy true");
		Assert.Equal(1, PlayerEntities.getSingleCount("nest_chicken"));
		// With 33 rubies the purchase goes through, and both coins and rubies reach zero.
		PlayerItems.AddItem("ruby", 13);
		Play.Send("NABuy true");
		Assert.Equal(2, PlayerEntities.getSingleCount("nest_chicken"));
		Assert.Equal(0, PlayerItems.itemCount("coin"));
		Assert.Equal(0, PlayerItems.itemCount("ruby"));
	}

	[Fact]
	public void ShopLocksAndOrder() {
		Play.Free();
		// Owning one bakery hits its maximum count, the apple tree needs a higher level and the
		// nest needs another building.
		Dictionary<string, ShopType> types = ShopTable.getTypes(new Dictionary<string, int> { { "fc_bakery", 1 } });
		Assert.Equal(disableType.NEEDLEVEL, types["tr_apple"].disabled);
		Assert.Equal(disableType.NEEDENTITY, types["nest_chicken"].disabled);
		Assert.Equal(disableType.MAXCOUNT, types["fc_bakery"].disabled);
		Assert.Equal(disableType.ENABLED, types["gb_bed"].disabled);

		Value list = Shop.visuals.GetMember("dataProvider");
		List<string> names = new List<string>();
		for (uint i = 0; i < list.GetArraySize(); i++)
			names.Add(list.GetElement(i).GetMember("entityName").GetString());
		// Buildings at their maximum are left out of the list.
		Assert.DoesNotContain("fc_bakery", names);
		Assert.True(names.IndexOf("gb_bed") < names.IndexOf("tr_apple"));
		Assert.True(names.IndexOf("tr_apple") < names.IndexOf("sh_market"));
		Assert.Equal("Нужен уровень 2", list.GetElement((uint)names.IndexOf("tr_apple")).GetMember("txtText").GetString());

		// at level 2 without a feed mill: the mill is on sale again; the nest and the hen, locked, follow all that is on sale
		Player.instance.level = 2;
		// Rebuilding the list at level 2 gives the exact order asserted below.
		Shop.resetShop(ShopTable.getTypes(new Dictionary<string, int> { { "fc_bakery", 1 } }));
		names.Clear();
		for (uint i = 0; i < list.GetArraySize(); i++)
			names.Add(list.GetElement(i).GetMember("entityName").GetString());
		Assert.Equal(new List<string> { "dec_bench", "fc_feedmill", "gb_bed", "dec_fountain", "tr_apple", "nest_chicken", "an_chicken", "sh_market" }, names);

		// During the tutorial, dragging from the shop grabs nothing.
		Traning.currentState = TranStates.HELLO_2;
		Play.Send("ShopDrag gb_bed");
		Assert.Null(Shop.goodGrab);
	}
}
