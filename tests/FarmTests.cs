/*
 * Drives the farm through the same text commands the UI movies send, using Play.Send, then checks
 * item counts, entity states and which windows are open. Each test starts from a fresh game with
 * Play.Free, so starting amounts such as twenty rubies hold in every test. A timer is finished by
 * setting the entity's currentTimer to Clocks.time, and the next openUp or Tick then acts on the
 * expired state. When goods or rubies run short, the tests check that the game routes through the
 * NA window or the last-seed prompt instead of acting at once.
 */
using Xunit;

public class FarmTests {
	/// <summary>
	/// Picks the n-th bed in farmEntities order, so Bed(0) and Bed(1) are the first two beds the
	/// starting farm holds.
	/// </summary>
	static Entity Bed(int n) { return PlayerEntities.instance.farmEntities.FindAll(e => e.name == "gb_bed")[n]; }

	[Fact]
	public void SeedPlantedThenHarvested() {
		Play.Free();
		Entity bed = Bed(0);
		Play.Send("openUp " + bed.ID);
		// The seed menu's first row names the action on offer, and an idle bed offers wheat.
		Assert.Equal("wheat", GUID.seedMenu.GetMember("dataProvider").GetElement(0).GetMember("stateName").GetString());
		Play.Send("DragItem gb_ wheat");
		Play.Send("ItemDrop " + bed.ID);
		// Planting leaves five wheat, and the harvest later brings it to seven, so one harvest
		// yields two wheat.
		Assert.Equal(5, PlayerItems.itemCount("wheat"));
		Assert.True(bed.timerOn);
		Play.Send("RedrawSeed true");
		// Once the bed is planted and the seed menu redrawn, the last tap has moved on to the
		// second bed.
		Assert.Equal(Bed(1).ID, MainMC.lastTap);

		// Setting the timer to the current time ripens the crop without waiting.
		bed.currentTimer = Clocks.time;
		Play.Send("openUp " + bed.ID);
		Assert.Equal("empty", GUID.seedMenu.GetMember("dataProvider").GetElement(0).GetMember("stateName").GetString());
		Play.Send("DragItem gb_ empty");
		Play.Send("ItemDrop " + bed.ID);
		Assert.Equal(7, PlayerItems.itemCount("wheat"));
		Assert.Equal(1, PlayerItems.itemCount("exp"));
		Assert.Equal(StateType.IDLE, bed.status);

		// Corn is not offered for this bed, so the drop leaves it idle.
		Play.Send("DragItem gb_ corn");
		Play.Send("ItemDrop " + bed.ID);
		Assert.Equal(StateType.IDLE, bed.status);
	}

	[Fact]
	public void CraftQueuedFinishedAndCollected() {
		Play.Free();
		Entity bakery = Play.Find<Entity>("fc_bakery");
		PlayerItems.AddItem("wheat", 10);
		Play.Send("openUp " + bakery.ID);
		for (int i = 0; i < 4; i++) {
			Play.Send("DragItem _none_ bread");
			Play.Send("OnMenuDrop " + bakery.ID);
		}
		// Four drops queue only two jobs, which matches the menu's two slots, so drops beyond the
		// slot count are refused.
		Assert.Equal(2, bakery.jobStack.Count);
		Assert.Equal(7, PlayerItems.itemCount("wheat"));
		Assert.Equal(2, GUID.taskMenu.GetMember("intSlotCount").GetInt());

		// Finishing the first job and reopening collects one bread and starts the next queued job,
		// which leaves one job in the stack.
		bakery.currentTimer = Clocks.time;
		Play.Send("openUp " + bakery.ID);
		Assert.Equal(1, PlayerItems.itemCount("bread"));
		Assert.True(bakery.timerOn);
		Assert.Single(bakery.jobStack);
	}

	[Fact]
	public void CraftShortOfGoodsGoesThroughTheNaWindow() {
		Play.Free();
		Entity bakery = Play.Find<Entity>("fc_bakery");
		// With four wheat removed the bread recipe is one short, so the timer does not start and
		// the NA window offers the gap for one ruby.
		PlayerItems.RemoveItem("wheat", 4);
		Play.Send("DragItem _none_ bread");
		Play.Send("OnMenuDrop " + bakery.ID);
		Assert.False(bakery.timerOn);
		Assert.True(GUID.NAWind.GetMember("isOpen").GetBool());
		Assert.Equal("1", Play.Text(GUID.NAWind, "txtButton"));
		// Buying the gap takes rubies from 20 to 19 and then raises the last-seed prompt, because
		// the recipe would use up all the wheat that is left.
		Play.Send("NABuy true");
		Assert.Equal(19, PlayerItems.itemCount("ruby"));
		Assert.True(GUID.lastSeedMenu.GetMember("isOpen").GetBool());
		Play.Send("BuyLastSeed true");
		Assert.True(bakery.timerOn);
		Assert.Equal(0, PlayerItems.itemCount("wheat"));
	}

	[Fact]
	public void LastSeedAsksFirst() {
		Play.Free();
		Entity bakery = Play.Find<Entity>("fc_bakery");
		// Removing three leaves exactly what one bread needs, so the prompt appears without the NA
		// window.
		PlayerItems.RemoveItem("wheat", 3);
		Play.Send("DragItem _none_ bread");
		Play.Send("OnMenuDrop " + bakery.ID);
		Assert.False(bakery.timerOn);
		Assert.True(GUID.lastSeedMenu.GetMember("isOpen").GetBool());
		Play.Send("BuyLastSeed true");
		Assert.True(bakery.timerOn);
		Assert.Equal(0, PlayerItems.itemCount("wheat"));
	}

	[Fact]
	public void AnimalFedThenHarvested() {
		Play.Free();
		Petholder nest = Play.Find<Petholder>("nest_chicken");
		Entity hen = nest.petsInside[0];
		Play.Send("openUp " + nest.ID);
		Assert.Equal("fed", GUID.seedMenu.GetMember("dataProvider").GetElement(0).GetMember("stateName").GetString());
		Play.Send("DragItem an_chicken fed");
		Play.Send("ItemDrop " + hen.ID);
		Assert.Equal("fed", hen.currentState.name);
		Assert.Equal(1, PlayerItems.itemCount("chicken_food"));

		hen.currentTimer = Clocks.time;
		// Play.Tick waits for the whole-second clock to step, so the expired timer is noticed and
		// the nest bubble shows the state's icon.
		Play.Tick();
		Assert.Equal(hen.currentState.getIcon(), nest.bubble);
		Play.Send("DragItem an_chicken hungry");
		Play.Send("ItemDrop " + hen.ID);
		Assert.Equal("hungry", hen.currentState.name);
		// Collecting the eggs returns the hen to hungry.
		Assert.Equal(2, PlayerItems.itemCount("egg"));
	}

	[Fact]
	public void AnimalFedFromTheStorageOrThroughTheNaWindow() {
		Play.Free();
		Petholder nest = Play.Find<Petholder>("nest_chicken");
		Entity hen = nest.petsInside[0], other = nest.petsInside[1];
		Play.Send("DragItem storage chicken_food");
		// Feed dropped on a bed is not taken, and the bed stays idle.
		Play.Send("ItemDrop " + Bed(0).ID);
		Play.Send("ItemDrop " + hen.ID);
		Assert.Equal("fed", hen.currentState.name);
		Assert.Equal(StateType.IDLE, Bed(0).status);
		// A second drop on the already fed hen still leaves one chicken food.
		Play.Send("ItemDrop " + hen.ID);
		Assert.Equal(1, PlayerItems.itemCount("chicken_food"));
		Play.Send("DragItem storage wheat");
		// Wheat is not hen feed, so the other hen stays hungry.
		Play.Send("ItemDrop " + other.ID);
		Assert.Equal("hungry", other.currentState.name);

		// With no feed left, the drop opens the NA window; buying feeds the hen and swaps the task
		// menu for the timer menu.
		PlayerItems.RemoveItem("chicken_food", 1);
		Play.Send("DragItem an_chicken fed");
		Play.Send("ItemDrop " + other.ID);
		Play.Send("NABuy true");
		Assert.Equal("fed", other.currentState.name);
		Assert.False(GUID.taskMenu.GetMember("isOpen").GetBool());
		Assert.True(GUID.timerMenu.GetMember("isOpen").GetBool());
	}

	[Fact]
	public void BoostCostsRubiesAndNeedsThem() {
		Play.Free();
		Entity bakery = Play.Find<Entity>("fc_bakery");
		bakery.action("bread");
		// With 900 seconds left, the boost is priced at three rubies.
		bakery.currentTimer = Clocks.time + 900;
		Play.Send("openUp " + bakery.ID);
		Assert.Equal("3", Play.Text(GUID.taskMenu, "txtRuby"));
		// 20 − 18 leaves two rubies, which is too few, so the timer keeps running; one more ruby
		// makes three, and the boost then finishes the job and rubies reach zero.
		PlayerItems.RemoveItem("ruby", 18);
		Play.Send("Boost " + bakery.ID);
		Assert.True(bakery.timerOn);
		PlayerItems.AddItem("ruby", 1);
		Play.Send("Boost " + bakery.ID);
		Assert.False(bakery.timerOn);
		Assert.Equal(0, PlayerItems.itemCount("ruby"));
	}

	[Fact]
	public void FactorySlotBoughtUpToItsMax() {
		Play.Free();
		Entity mill = Play.Find<Entity>("fc_feedmill");
		// Two purchases spend ten rubies and reach two slots; with forty rubies, two more calls
		// spend twenty and stop at three, so the last call is refused at the maximum.
		Play.Send("addSlot " + mill.ID);
		Play.Send("addSlot " + mill.ID);
		Assert.Equal(2, mill.stackSlotAvail);
		Assert.Equal(10, PlayerItems.itemCount("ruby"));
		PlayerItems.AddItem("ruby", 30);
		Play.Send("addSlot " + mill.ID);
		Play.Send("addSlot " + mill.ID);
		Assert.Equal(3, mill.stackSlotAvail);
		Assert.Equal(20, PlayerItems.itemCount("ruby"));
	}

	[Fact]
	public void TreeCutTakesItsTool() {
		Play.Free();
		// maxDrops 3 picks a young tree that can still be picked, and maxDrops 0 picks an old tree
		// that can only be cut.
		Plant young = PlayerEntities.instance.farmEntities.Find(e => e is Plant && ((Plant)e).maxDrops == 3) as Plant;
		Play.Send("DragItem tr_ pick");
		Play.Send("ItemDrop " + young.ID);
		Play.Send("openUp " + young.ID);
		// Picking starts a timer, so reopening the tree shows the timer menu.
		Assert.True(GUID.timerMenu.GetMember("isOpen").GetBool());
		Plant old = PlayerEntities.instance.farmEntities.Find(e => e is Plant && ((Plant)e).maxDrops == 0) as Plant;
		Play.Send("openUp " + old.ID);
		Assert.Equal("cut_axe", GUID.seedMenu.GetMember("dataProvider").GetElement(0).GetMember("stateName").GetString());
		Play.Send("DragItem tr_ cut_axe");
		Play.Send("ItemDrop " + old.ID);
		// Cutting uses up the axe, yields one board and removes the tree, and a redraw then closes
		// the seed menu because there is nothing left to show.
		Assert.Equal(0, PlayerItems.itemCount("axe"));
		Assert.Equal(1, PlayerItems.itemCount("boards"));
		Assert.DoesNotContain(old, PlayerEntities.instance.farmEntities);
		Play.Send("RedrawSeed true");
		Assert.False(GUID.seedMenu.GetMember("isOpen").GetBool());

		Plant trash = Play.Find<Plant>("tr_trash");
		// No rake is owned, so the NA window sells one, and buying it clears the trash.
		Play.Send("DragItem tr_ cut_rake");
		Play.Send("ItemDrop " + trash.ID);
		Assert.True(GUID.NAWind.GetMember("isOpen").GetBool());
		Play.Send("NABuy true");
		Assert.Null(Play.Find<Plant>("tr_trash"));
	}

	[Fact]
	public void FullNestBuysAPlaceForTheNextAnimal() {
		Play.Free();
		Petholder nest = Play.Find<Petholder>("nest_chicken");
		Play.Send("ShopDrag an_chicken");
		// The first hen fills the nest to three; the second is refused, and the NA window asks
		// five rubies for a place.
		Play.Send("DragDrop 520 880");
		Assert.Equal(3, nest.petsInside.Count);
		Play.Send("ShopDrag an_chicken");
		Play.Send("DragDrop 520 880");
		Assert.Equal(3, nest.petsInside.Count);
		Assert.Equal("5", Play.Text(GUID.NAWind, "txtButton"));
		// Buying adds the fourth place and the hen, rubies go from 20 to 15, and the serialized
		// nest records slot 4.
		Play.Send("NABuy true");
		Assert.Equal(4, nest.petsInside.Count);
		Assert.Equal(4, nest.stackSlotAvail);
		Assert.Equal(15, PlayerItems.itemCount("ruby"));
		Assert.Contains("\"slot\":\"4\"", nest.serialize().ToString());
	}
}
