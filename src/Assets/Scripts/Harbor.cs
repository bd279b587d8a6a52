/*
 * Runs the harbor ship cycle as a state machine on the static phase. The values used are: 3
 * waiting at the start point, 4 sailing in, 5 visitors walking off, 1 visitors walking back, 2
 * ship leaving, 0 visitors done. nextShip holds the departure time: -1 means no timer, 0 means due
 * now, and a positive value is a clock time. init sets up the reward flyers and subscribes check
 * to the clock step. check calls sendShip when the time is reached. sendShip starts movers, and
 * shipArrived advances the phase for each mover it is handed. spawn creates the visitors and
 * counts them in tourMove.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Scaleform;

public class Harbor : MonoBehaviour {
	public static Harbor instance;
	public static long nextShip = -1;
	public static float reEnter = 0;
	public static int tourMove = 0;
	public static int phase = 0;
	/// <summary>
	/// addSteps is the number of visitors spawn creates. tourMove is decremented as each one
	/// arrives, and the phase moves on only when it reaches zero.
	/// </summary>
	public static int addSteps = 0;

	public static Dictionary<string, int> names;
	public static ItemFly rewardExp = null;
	public static ItemFly rewardCoin = null;

	public int wait;
	public Vector2 shipStart;
	public Vector2 shipStay;
	public Vector2 shipTurn;
	public Vector2 shipEnd;
	public List<Vector2> arrivalTrail;
	
	public EntityBase ship;

	void Awake () {
		instance = this;
		// The inspector values are in cell units and are scaled to map coordinates once, so Awake
		// must run before init or any other method here.
		shipStart *= Entities.cSize;
		shipStay *= Entities.cSize;
		shipTurn *= Entities.cSize;
		shipEnd *= Entities.cSize;
		ship.pos = shipStay;
	}
	
	public static void init() {
		rewardExp = new ItemFly("exp", Hotel.level, PlayerEntities.premade[2], true);
		rewardCoin = new ItemFly("coin", Hotel.profit(-1), PlayerEntities.premade[2], true);

		// Outside training, a timer that is already due (including 0) is dropped to -1. The next
		// block then parks the ship at the start and waits, rather than firing a departure on
		// load.
		if (!Traning.isActive && nextShip <= Clocks.time) 
			nextShip = -1;

		if (nextShip < 0 && !Traning.isActive ) {
			instance.ship.Visuals.Invoke("moveTo", (int)instance.shipStart.x, (int)instance.shipStart.y, 0);
			instance.ship.pos = instance.shipStart;
			phase = 3;
			PlayerEntities.premade[4].Invoke("bubble", 3, 1);
			GUID.playShip();
		}
		instance.ship.ID = PlayerEntities.assignID;
		Clocks.stepUpdate += check;
	}

	public static void check () {		
		// A due timer is set to 0 before sendShip, and that 0 is what makes sendShip choose the
		// departure branch.
		if (nextShip > 0 && nextShip <= Clocks.time && !Traning.isActive) { // ship arrive
			nextShip = 0;
			instance.sendShip();
			if (GUID.portMenu.GetMember("isOpen").GetBool())
				GUID.toPort();
			Player.needResave = true;
		} else if (GUID.portMenu.GetMember("isOpen").GetBool() && nextShip > 0) { // update timer at port
			float time = nextShip - Clocks.time;
			GUID.portMenu.GetMember("txtComment").SetMember("text", Clocks.secToStr(time));
			// Shows elapsed progress as a percentage, with wait in minutes: wait 10 and 150 s left
			// gives (1 - 150/600) * 100 = 75.
			GUID.portMenu.SetMember("fltTimer", (double)((1f - time / (instance.wait * 60f)) * 100f));
			GUID.portMenu.Invoke("update");
		}
	}
	
	public void sendShip() {
		if (Traning.isActive) { // tran strolls
			phase = 5;
			StartCoroutine(spawn(false));
		} else if (nextShip == 0) { // ship time, rev to spawn
			phase = 1;
			StartCoroutine(spawn(true));
		} else { // ship to port
			phase = 4;
			List<Vector2> trail = new List<Vector2>();
			trail.Add(instance.shipStay);
			float diff = Vector2.Distance(instance.shipStart, instance.shipStay) - 240f;
			// The ship starts partway along start→stay. The distance is capped by zoom and always
			// leaves at least 240 short of the stay point. Example: with distance 1000 at zoom
			// 0.4, min(760, 850) places it 760 along; at zoom 0.3, min(760, 600) places it 600
			// along.
			instance.ship.pos = Vector2.MoveTowards(instance.shipStart, instance.shipStay, Mathf.Min(diff, 2500f * CameraMovie.currentZoom - 150f));
			instance.ship.Visuals.Invoke("playAnim", "p_move", true);
			MovementHandler.movers.Add(new SingleMover(instance.ship, trail, false));
			PlayerEntities.premade[4].Invoke("bubble", -1, 1);
			StartCoroutine(shipFocusDelay());
		}
	}

	public void shipArrived(EntityBase mover) {
		// Kids are removed without touching tourMove, so only main visitors count toward finishing
		// the phase.
		if (mover.name == "kid"){ // remove kids
			PlayerEntities.mapRoot.Invoke("DestroyEntity", mover.Visuals);
			mover.Visuals = null;
		}else
		if (phase == 1 || phase == 5) {	
			// almost spawned
			if (Traning.isActive && Traning.currentState == TranStates.HELLO_1) {
				MovementHandler.followID = -256;
				mover.Visuals.Invoke("playAnim", "hungry", false);
                Traning.host = mover;
                Traning.call(true, string.Empty);
			} else { // regular spawn, just wait for everyone to appear
				PlayerEntities.mapRoot.Invoke("DestroyEntity", mover.Visuals);
				mover.Visuals = null;
				tourMove--;
				if (phase == 5) {
					rewardExp.goFly(0);
					rewardCoin.goFly(0);
					if (Traning.isActive && Traning.currentState < TranStates.HARBOR_3) {
						MovementHandler.followID = -256;
						Traning.call(true, string.Empty);
					}
				}
				
				// Arrivals are counted down, and only the last one moves the phase on.
				if (tourMove > 0) return;
				
				if (phase == 1) {
					SoundControl.PlaySound("ship", true);
					// almost spawned, ship to go
					List<Vector2> trail = new List<Vector2>();
					trail.Add(shipTurn);
					trail.Add(shipEnd);

					ship.Visuals.Invoke("playAnim", "p_move", true);
					phase = 2;
					MovementHandler.movers.Add(new SingleMover(ship, trail, false));
					SoundControl.PlaySound("ship", true);
				} else {
					phase = 0;
				}
			}
		} else if (phase == 2) {
			// ship gone, wait again
			ship.Visuals.Invoke("moveTo", (int)shipStart.x, (int)shipStart.y, 0);
			ship.pos = shipStart;
			PlayerEntities.premade[4].Invoke("bubble", 3, 1);
			phase = 3;
			nextShip = -1;
			if (GUID.portMenu.GetMember("isOpen").GetBool())
				GUID.portMenu.Invoke("close");
			
			if (!Traning.isActive)
				GUID.playShip();
		} else if (phase == 4) {
			// ship, back to shore
			ship.Visuals.Invoke("playAnim", "p_stay", false);
			SoundControl.PlaySound("ship", true);
		
			// In the training greeting step a single host walks arrivalTrail[0]→[1] and is
			// followed by the camera; otherwise the full visitor spawn runs.
			phase = 5;
			Debug.Log(Traning.isActive);
			if (Traning.isActive && Traning.currentState == TranStates.HELLO_1) {
				List<Vector2> trail = new List<Vector2>();
				trail.Add(arrivalTrail[1]);

				EntityBase mob = new EntityBase();
				mob.ID = PlayerEntities.assignID;
				mob.pos = arrivalTrail[0];
				mob.Visuals = PlayerEntities.mapRoot.Invoke("CreateEntity", Mobs.instance.hostName, mob.ID);
				mob.name = "mob";
				mob.Visuals.Invoke("moveTo", (int)arrivalTrail[0].x, (int)arrivalTrail[0].y, 0);
				mob.Visuals.Invoke("playAnim", "moveLeft", true);
				mob.Visuals.SetMember("enabled", false);
				mob.WhoAmI = EntityTypes.SHIP;
				MovementHandler.followID = mob.ID;
				MovementHandler.movers.Add(new SingleMover(mob, trail, false));
				PlayerEntities.cityRoot.Invoke("order");
			} else
				StartCoroutine(spawn(false));
		}
	}
	
	public IEnumerator spawn(bool revert) {
		// The host name is excluded, so getRandomFace draws visitors only from the other mob
		// names.
		names = new Dictionary<string, int>();
		for (int i = 0; i < Mobs.instance.mobNames.Length; i++)
			if (Mobs.instance.mobNames[i] != Mobs.instance.hostName)
				names.Add(Mobs.instance.mobNames[i], 0);
		
		addSteps = Mobs.instance.walkers;
		tourMove = addSteps;
		
		if (!revert) {
			// Rewards are granted up front for all visitors (profit times count, level times
			// count), and the next departure is scheduled wait minutes ahead.
			PlayerItems.AddItem("coin", Hotel.profit(-1) * tourMove, PlayerEntities.premade[2], false);
			PlayerItems.AddItem("exp", Hotel.level * tourMove, PlayerEntities.premade[2], false);
			nextShip = Clocks.time + wait * 60;
		}
		
		for (int i = 0; i < addSteps; i++) {
			List<Vector2> trail = new List<Vector2>();
			// Trails take arrivalTrail minus its last three points, then a fixed (-999,-999)
			// entry, then the last points offset by the final block root. With A..E and root R,
			// forward is A,B,C,(-999,-999),D-R,E-R; revert reverses A,B,(-999,-999),C-R,D-R,E-R.
			for (int j = 0; j < arrivalTrail.Count - 3; j++)
				trail.Add(arrivalTrail[j]);
			if (!revert)
				trail.Add(arrivalTrail[arrivalTrail.Count - 3]);
			trail.Add(new Vector2(-999, -999));
			if (revert)
				trail.Add(arrivalTrail[arrivalTrail.Count - 3] - Landmark.instance.blockRoots[Landmark.instance.blockRoots.Length - 1]);
			trail.Add(arrivalTrail[arrivalTrail.Count - 2] - Landmark.instance.blockRoots[Landmark.instance.blockRoots.Length - 1]);
			trail.Add(arrivalTrail[arrivalTrail.Count - 1] - Landmark.instance.blockRoots[Landmark.instance.blockRoots.Length - 1]);
			if (revert)
				trail.Reverse();
			EntityBase mob = new EntityBase();
			mob.pos = trail[0];
			string newName = Mobs.getRandomFace(names, true);
			mob.Visuals = PlayerEntities.mapRoot.Invoke("CreateEntity", newName, instance.ship.ID);
			mob.name = "mob";
			mob.Visuals.Invoke("moveTo", (int)trail[0].x, (int)trail[0].y, 0);
			mob.Visuals.Invoke("playAnim", "moveLeft", true);
			if (revert)
				PlayerEntities.hotelBlock.Invoke("addIsoChild", mob.Visuals);
			mob.WhoAmI = EntityTypes.SHIP;
			// The ID is assigned after CreateEntity, which here receives the ship's ID instead.
			mob.ID = PlayerEntities.assignID;
			MovementHandler.movers.Add(new SingleMover(mob, trail, revert));
			PlayerEntities.cityRoot.Invoke("order");
			// During training the camera follows the first visitor only.
			if (Traning.isActive && i == 0)
				MovementHandler.followID = mob.ID;
			// Names with a bound companion spawn a kid half a second later on an identical trail.
			// Its arrival is only cleaned up in shipArrived.
			if (Mobs.bounds.ContainsKey(newName)) {
				trail = new List<Vector2>();
				for (int j = 0; j < arrivalTrail.Count - 3; j++)
					trail.Add(arrivalTrail[j]);
				if (!revert)
					trail.Add(arrivalTrail[arrivalTrail.Count - 3]);
				trail.Add(new Vector2(-999, -999));
				if (revert)
					trail.Add(arrivalTrail[arrivalTrail.Count - 3] - Landmark.instance.blockRoots[Landmark.instance.blockRoots.Length - 1]);
				trail.Add(arrivalTrail[arrivalTrail.Count - 2] - Landmark.instance.blockRoots[Landmark.instance.blockRoots.Length - 1]);
				trail.Add(arrivalTrail[arrivalTrail.Count - 1] - Landmark.instance.blockRoots[Landmark.instance.blockRoots.Length - 1]);
				if (revert)
					trail.Reverse();
				mob = new EntityBase();
				mob.pos = trail[0];
				yield return new WaitForSeconds(0.5f);
				mob.Visuals = PlayerEntities.mapRoot.Invoke("CreateEntity", Mobs.bounds[newName], instance.ship.ID);
				mob.name = "kid";
				mob.Visuals.Invoke("moveTo", (int)trail[0].x, (int)trail[0].y, 0);
				mob.Visuals.Invoke("playAnim", "moveLeft", true);
				if (revert)
					PlayerEntities.hotelBlock.Invoke("addIsoChild", mob.Visuals);
				mob.WhoAmI = EntityTypes.SHIP;
				mob.ID = PlayerEntities.assignID;
				MovementHandler.movers.Add(new SingleMover(mob, trail, revert));
				PlayerEntities.cityRoot.Invoke("order");
			}
			
			yield return new WaitForSeconds(1f);
		}
		// The resave flag is set only after every visitor has been created, because the coroutine
		// yields between spawns.
		Player.needResave = true;
	}
	
	public void focusOnShip() {
		StartCoroutine(shipFocusDelay());
	}

	public IEnumerator shipFocusDelay() {
		yield return new WaitForSeconds(0.25f);
		// Each step re-checks phase 4, so if the ship has moved on during the delays the camera is
		// left alone.
		if (phase == 4)
			CameraMovie.centerOn(PlayerEntities.premade[5]);

		yield return new WaitForSeconds(0.25f);
		if (phase == 4)
			MovementHandler.followID = ship.ID;
	}

	public static void cinematicInit() {
		// Places the ship 720 below its stay point and sails it in under phase 4, so its arrival
		// runs the normal unloading branch.
		instance.ship.pos = new Vector2(instance.shipStay.x, instance.shipStay.y - 720);
		instance.ship.Visuals.Invoke("moveTo", (int)instance.ship.pos.x, (int)instance.ship.pos.y, 0);
		instance.ship.Visuals.Invoke("playAnim", "p_move", true);
		PlayerEntities.premade[4].Invoke("bubble", -1, 1);
		
		nextShip = -1;
		List<Vector2> trail = new List<Vector2>();
		trail.Add(instance.shipStay);
		phase = 4;
		MovementHandler.movers.Add(new SingleMover(instance.ship, trail, false));
	}

	public static void cinematicResume() {
		// Snaps the ship to its stay point and clears the timer without changing phase or adding
		// movers.
		instance.ship.pos = instance.shipStay;
		instance.ship.Visuals.Invoke("moveTo", (int)instance.ship.pos.x, (int)instance.ship.pos.y, 0);
		instance.ship.Visuals.Invoke("playAnim", "p_stay", false);
		PlayerEntities.premade[4].Invoke("bubble", -1, 1);
		nextShip = -1;
	}
}
