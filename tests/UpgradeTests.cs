/*
 * Checks repairs that raise cars, the storage and a decor. Each is paid with goods or with rubies
 * through the NA window, and the tests check what each step leaves in the inventory.
 */
using Xunit;

public class UpgradeTests {
	[Fact]
	public void CarRaisedALevelUpToItsCap() {
		Play.Free();
		Car car = CarPark.instance.delivery;
		Play.Send("openUp " + car.ID);
		Assert.True(GUID.repairMenu.GetMember("isOpen").GetBool());
		// The menu's first row reads 0/1 before any goods are added; a hammer and two nails then
		// raise the car to level 1 and use up the nails.
		Assert.Equal("0/1", GUID.repairMenu.GetMember("dataProvider").GetElement(0).GetMember("txtCount").GetString());
		PlayerItems.AddItem("hammer", 1);
		PlayerItems.AddItem("nails", 2);
		Play.Send("TryRepair true");
		Assert.Equal(1, car.level);
		Assert.Equal(0, PlayerItems.itemCount("nails"));
		Assert.Equal("car_delivery2", car.Visuals.GetMember("className").GetString());

		// Level 2 is treated as the cap: the menu shows the capped text, and TryRepair keeps the
		// level at 2.
		car.level = 2;
		Play.Send("openUp " + car.ID);
		Assert.Equal("Машина улучшена до предела", Play.Text(GUID.repairMenu, "txtText"));
		Play.Send("TryRepair true");
		Assert.Equal(2, car.level);
	}

	[Fact]
	public void CarShortOfGoodsThroughNaBuyAndItsLevelNeeded() {
		Play.Free();
		Play.Send("openUp " + CarPark.instance.fruit.ID);
		Assert.True(GUID.alertMenu.GetMember("isOpen").GetBool());
		Assert.Equal("Доступно с уровня 3", Play.Text(GUID.alertMenu, "txtText"));

		Car car = CarPark.instance.delivery;
		Play.Send("openUp " + car.ID);
		Play.Send("TryRepair true");
		Assert.True(GUID.NAWind.GetMember("isOpen").GetBool());
		Assert.Equal("4", Play.Text(GUID.NAWind, "txtButton"));
		// After 17 rubies are removed, the 4 shown on the button can't be paid; one more ruby lets
		// NABuy raise the car and spend every ruby left.
		PlayerItems.RemoveItem("ruby", 17);
		Play.Send("NABuy true");
		Assert.Equal(0, car.level);
		PlayerItems.AddItem("ruby", 1);
		Play.Send("NABuy true");
		Assert.Equal(1, car.level);
		Assert.Equal(0, PlayerItems.itemCount("ruby"));
	}

	[Fact]
	public void StorageGradedAndEachGoodBoughtAlone() {
		Play.Free();
		Play.Send("storageGrade true");
		Assert.Equal(3u, GUID.repairMenu.GetMember("dataProvider").GetArraySize());
		int hammer = Items.GetItemType("hammer").iconID;
		// itemBoost on the hammer's icon ID is expected to leave 2 hammers and 16 rubies.
		Play.Send("itemBoost " + hammer);
		Assert.Equal(2, PlayerItems.itemCount("hammer"));
		Assert.Equal(16, PlayerItems.itemCount("ruby"));
		PlayerItems.AddItem("nails", 3);
		PlayerItems.AddItem("boards", 3);
		Play.Send("TryRepair true");
		Assert.Equal(1, PlayerItems.gradeLevel);
		Assert.Equal(4, PlayerItems.toGrade()[0].count);
	}

	[Fact]
	public void DecorFinishedBringsTourists() {
		Play.Free();
		Decor fountain = Play.Find<Decor>("dec_fountain");
		Play.Send("openUp " + fountain.ID);
		Assert.Equal("Фонтан", Play.Text(GUID.repairMenu, "txtName"));
		// With no goods given, TryRepair opens the NA window at 6 instead of finishing; buying
		// finishes the fountain and leaves 14 rubies and 4 walkers.
		Play.Send("TryRepair true");
		Assert.False(fountain.ready);
		Assert.Equal("6", Play.Text(GUID.NAWind, "txtButton"));
		Play.Send("NABuy true");
		Assert.True(fountain.ready);
		Assert.Equal(14, PlayerItems.itemCount("ruby"));
		Assert.Equal(4, Mobs.instance.walkers);
		Assert.Equal(2, PlayerItems.tourHid);
		Assert.DoesNotContain("unfinished", fountain.serialize().ToString());
	}
}
