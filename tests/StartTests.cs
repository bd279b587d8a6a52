/*
 * Runs the game through Play and checks it by its live state, on-screen captions and saved files.
 * Play.Start opens a fresh profile and returns the folder it saves into. Passing that folder back
 * to Play.Start reloads the profile, so the second test changes state, saves with SaveNow and
 * compares what comes back after the reload.
 */
using System.IO;
using Xunit;

public class StartTests {
	[Fact]
	public void NewProfileReachesReadyGameWithHud() {
		string dir = Play.Start();
		Assert.Equal(1, Player.instance.level);
		Assert.Equal(500, PlayerItems.itemCount("coin"));
		Assert.Equal("1", Play.Text(GUID.expBar, "txtLevel"));
		Assert.Equal("0/20", Play.Text(GUID.expBar, "txtExp"));
		Assert.True(Traning.isActive);
		Assert.Equal(3u, GUID.questButs.GetMember("dataProvider").GetArraySize());
		Assert.Equal("q_wheat", GUID.questButs.GetMember("dataProvider").GetElement(0).GetMember("questName").GetString());
		Assert.NotNull(Play.Find<Petholder>("nest_chicken"));
		Assert.True(File.Exists(Path.Combine(dir, "Resort.json")));
	}

	[Fact]
	public void SaveAndLoadGiveBackTheSameGame() {
		string dir = Play.Free();
		Petholder nest = Play.Find<Petholder>("nest_chicken");
		nest.petsInside[0].action("fed");
		TownShop shop = Play.Find<TownShop>("sh_bakery");
		// The shop's serialized lots are taken before the save so that the reloaded shop can be
		// compared text for text.
		string lots = shop.serialize().ToString();
		CarPark.instance.delivery.level = 1;
		PlayerItems.AddItem("boards", 4);
		Player.instance.level = 3;
		Profile.instance.SaveNow(true, false);

		Play.Start(dir);
		Assert.Equal(3, Player.instance.level);
		Assert.Equal(4, PlayerItems.itemCount("boards"));
		Assert.Equal(1, PlayerItems.itemCount("chicken_food"));
		Assert.Equal(TranStates.END_TRANING, Traning.currentState);
		Petholder loaded = Play.Find<Petholder>("nest_chicken");
		Assert.Equal(2, loaded.petsInside.Count);
		Assert.Contains(loaded.petsInside, p => p.currentState.name == "fed" && p.timerOn);
		Play.Send("openUp " + loaded.ID);
		// Reopening the nest after the reload must show a running timer, between 0 and 50.
		Assert.InRange(GUID.timerMenu.GetMember("fltTimer").GetNumber(), 0, 50);
		Assert.Equal(lots, Play.Find<TownShop>("sh_bakery").serialize().ToString());
		Assert.Equal(1, CarPark.instance.delivery.level);
	}
}
