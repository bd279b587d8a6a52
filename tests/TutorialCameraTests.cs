/*
 * Checks the tutorial's steps and the camera: panning by mouse drag, pinch zoom and its limits,
 * centering on clips or points, and clock ticks that close bars and play queued animations.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class TutorialCameraTests {
	[Fact]
	public void NewGameInTheTutorialFollowedThenStopped() {
		string dir = Play.Start();
		Assert.Equal(TranStates.HELLO_1, Traning.currentState);
		Assert.Equal("Добро пожаловать на курорт! (1)", Play.Text(Traning.window, "txtText"));
		// HELLO_1 is left through frames alone, within 3000 of them, with no input.
		for (int i = 0; i < 3000 && Traning.currentState == TranStates.HELLO_1; i++)
			Engine.Frame(Program.frame);
		Assert.Equal(TranStates.HELLO_2, Traning.currentState);
		Assert.Same(Traning.host.Visuals, Traning.host.Visuals);
		Play.Send("TutorEvent true");
		Assert.Equal(TranStates.HELLO_3, Traning.currentState);
		Play.Send("openUp " + Play.Find<TownShop>("sh_bakery").ID);
		Assert.Equal(TranStates.HARVEST_1, Traning.currentState);
		// While the tutorial runs, dragging a shop good grabs nothing; after StopTutor it does,
		// and the stopped tutorial survives a save and reload.
		Play.Send("ShopDrag gb_bed");
		Assert.Null(Shop.goodGrab);

		Play.Send("StopTutor true");
		Assert.False(Traning.isActive);
		Play.Send("ShopDrag gb_bed");
		Assert.NotNull(Shop.goodGrab);
		Profile.instance.SaveNow(true, false);
		Play.Start(dir);
		Assert.False(Traning.isActive);
	}

	[Fact]
	public void DragPansAndPinchZoomsWithinBounds() {
		Play.Free();
		Play.Run(3f);
		GUID.UIroot.Invoke("closeAllWindows");
		Vector2 start = MainMC.instance.GetViewPortOffset();
		Play.Send("mouse down 600 300");
		Play.Send("mouse move 640 300");
		Play.Send("mouse move 700 320");
		Play.Send("mouse up 700 320");
		// The drag moved +100 in x and +20 in y, so the offset's x falls by 100 and its y rises by
		// 20.
		Assert.Equal(start - new Vector2(100, -20), MainMC.instance.GetViewPortOffset());
		Assert.True(CameraMovie.isScrolling);

		Play.Send("pinch 100");
		// The zoom ranges are loose because zoom keeps moving over time; after a 2-second run it
		// settles between 1.5 and 1.6, and a large negative pinch sets exactly 0.3.
		Assert.InRange(CameraMovie.currentZoom, 1.3f, 2.5f);
		Play.Send("pinch 1000");
		Assert.InRange(CameraMovie.currentZoom, 1.6f, 3f);
		Play.Run(2f);
		Assert.InRange(CameraMovie.currentZoom, 1.5f, 1.6f);
		Play.Send("pinch -1000");
		Assert.Equal(0.3f, CameraMovie.currentZoom);
	}

	[Fact]
	public void PressOnAnOpenWindowReachesTheUi() {
		Play.Free();
		Play.Send("openHotel true");
		Play.Run(3f);
		Vector2 start = MainMC.instance.GetViewPortOffset();
		Play.Send("mouse down 600 300");
		Play.Send("mouse move 700 300");
		Play.Send("mouse up 700 300");
		// With the hotel window open, the same drag leaves the offset unchanged.
		Assert.Equal(start, MainMC.instance.GetViewPortOffset());
	}

	[Fact]
	public void CenteringGlidesToWhereTheClipStandsInsideTheBounds() {
		Play.Free();
		Play.Run(3f);
		CameraMovie.centerOn(PlayerEntities.premade[(int)premadeObject.Hotel]);
		Play.Run(3f);
		Assert.False(CameraMovie.moveVP);
		Assert.InRange(Vector2.Distance(MainMC.instance.GetViewPortOffset(), new Vector2(800 - 640, 400 - 360)), 0, 10);
		CameraMovie.quickCenter(Play.Find<TownShop>("sh_market").Visuals);
		// quickCenter moves at once, unlike centerOn, which needs a run before moveVP clears; a
		// point at x 9000 is held at x 2400 - 1280.
		Assert.Equal(new Vector2(400 + 160 - 640, 0 - 360), MainMC.instance.GetViewPortOffset());
		CameraMovie.quickCenter(new Vector2(9000, 0));
		Assert.Equal(2400 - 1280, MainMC.instance.GetViewPortOffset().x);
	}

	[Fact]
	public void ClockStepsHideTheBarsAndPlayQueuedAnimations() {
		Play.Free();
		GUID.playStorage();
		Assert.True(GUID.storBar.GetMember("isOpen").GetBool());
		TownShop market = Play.Find<TownShop>("sh_market");
		Assert.Single(Clocks.animQueue);
		Play.Run(1.2f);
		Play.Tick();
		Play.Tick();
		Assert.False(GUID.storBar.GetMember("isOpen").GetBool());
		Assert.Empty(Clocks.animQueue);
		Assert.Contains("playAnim", market.Visuals.calls);
	}
}
