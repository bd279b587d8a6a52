using System;
using UnityEngine;
using Scaleform;

// the map movie (Buildings.swf): its view, and the events that it sends back
public class MainMC : Movie
{
	public static MainMC instance = null;
	public static Value theMovie = null;
	public static bool ready = false;
	public static int lastTap = -1;
	public static string activeClass = string.Empty;
	public static string activeItem = string.Empty;

	private CameraMovie parent;
	private Vector2 offset = Vector2.zero;
	public Vector2 bottomRightBound = new Vector2(-2400f, -1600f);

	public MainMC(CameraMovie parent, SFManager sfmgr, SFMovieCreationParams cp)
		: base(sfmgr, cp)
	{
		this.parent = parent;
		this.SFMgr = sfmgr;
		instance = this;
	}

	public void OnRegisterSWFCallback(Value movieRef)
	{
		theMovie = movieRef;
		tryInit();
	}

	// once both movies are up, the game starts
	public static void tryInit()
	{
		if (ready || theMovie == null || InterfaceMC.theMovie == null)
			return;
		JSONObject cars = Profile.instance.part("cars");
		GUID.initPartial(InterfaceMC.theMovie);
		Game.instance.StartGame();
		GUID.initFinal();
		Harbor.init();
		CarPark.instance.init();
		CarPark.load(cars);
		Trailer.init();
		Fireworks.overlay = PlayerEntities.mapRoot.Invoke("CreateContainer", "overlay");
		if (Player.bonusVisuals != null)
			GUID.toBonus();
		ready = true;
		Traning.start();
		Game.instance.killLoader();
	}

	public static bool checkObject(Value clip)
	{
		return clip != null && !clip.IsNull() && !clip.IsUndefined();
	}

	public Vector2 GetViewPortOffset()
	{
		return offset;
	}

	public void MoveViewPort(int x, int y)
	{
		offset = new Vector2(-x, -y);
		theMovie.Invoke("MoveViewPort", x, y);
	}

	public void PanViewPort(int dx, int dy)
	{
		MoveViewPort((int)-offset.x + dx, (int)-offset.y + dy);
	}

	public void SetZoom(float zoom)
	{
		theMovie.Invoke("SetZoom", Math.Round(zoom, 3));
	}

	// the map's drop of an item dragged from a menu onto the entity under it
	public void ItemDrop(int objectID)
	{
		EntityBase target = PlayerEntities.GetByID(objectID);
		PlayerEntities.mapRoot.Invoke("stopItemDrag");
		if (target == null)
			return;
		if (activeClass == "storage")
			Mobs.itemDrag(target as SingleMob, activeItem);
		else if (target is Entity)
			((Entity)target).action(activeItem);
	}

	public void getNests(string entName, double length, double width)
	{
		throw new NotImplementedException("the build shop's placing (issue 5)");
	}

	public void TryPlace(double x, double y)
	{
		throw new NotImplementedException("the build shop's placing (issue 5)");
	}
}
