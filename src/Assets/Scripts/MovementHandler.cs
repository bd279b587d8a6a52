/*
 * Moves every registered mover one step per call along its waypoint list, redraws its display
 * object and fires its arrival callbacks when the list runs out. Movers enter through the shared
 * movers list or, after a delay, through onHold via delayOver. A waypoint pair with both
 * coordinates below -995 is a marker that moves the entity's display object between containers,
 * and its position between the matching coordinate spaces. After the loop, the nests, city root
 * and hotel block that had moving content are re-sorted once, so updateMoves must run each frame
 * after loading has finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Scaleform;
using Mathf = UnityEngine.Mathf;
#pragma warning disable 618

public class MovementHandler
{
	/// <summary>
	/// Active movers, walked by index in updateMoves; entries are removed on arrival or by
	/// stopMover.
	/// </summary>
	public static List<SingleMover> movers=new List<SingleMover> ();
	/// <summary>
	/// Movers waiting on a delay, keyed by mover ID; delayOver moves an entry into movers.
	/// </summary>
	public static Dictionary<int,SingleMover> onHold=new Dictionary<int, SingleMover>();
	/// <summary>
	/// ID of the mover the camera keeps centred on; -256 and any other value not above zero mean no
	/// target.
	/// </summary>
	public static int followID=-256;

	public static void updateMoves(float ticks)
	{
		// Skips the whole frame while loading is in progress or the main UI is not ready, so no
		// positions advance then.
		if (!(movers!=null && movers.Count>0) || PlayerEntities.loadInProgress || !MainMC.ready)return;
		bool shouldCityUpd=false;
		bool shouldHotelUpd=false;
		List<int> nestIDs=new List<int>();
		for (int i=0; i<movers.Count; i++)
		{
			// Each moving, unpaused animal's nest is recorded once, so that nest is re-sorted a
			// single time after the loop.
			if (movers[i].mover.WhoAmI==EntityTypes.ANIMAL && !nestIDs.Contains (((Entity)movers[i].mover).nestID) && !movers[i].checkPause)
				nestIDs.Add (((Entity)movers[i].mover).nestID);
			else
			{
				// Paused movers neither move nor count towards container re-sorting this frame.
				if (movers[i].checkPause)
					continue;
				if (movers[i].mover.WhoAmI==EntityTypes.CAR || (movers[i].mover.WhoAmI==EntityTypes.SHIP && (Harbor.phase==2) ) )
				{
					if (movers[i].speedLimit>0)
					{
						// Cars, and ships while the harbor phase is 2, speed up by 0.5 per call.
						// Setting speedLimit to -1 marks the acceleration as finished. For
						// example, speed 3 with limit 4 reaches 4 after two calls.
						movers[i].speed+=0.5f;
						if (movers[i].speed>=movers[i].speedLimit)
						{
							movers[i].speed=movers[i].speedLimit;
							movers[i].speedLimit=-1;
						}
					}
				}
			}

			if (!shouldCityUpd)
			{
				if (movers[i].mover.WhoAmI==EntityTypes.CAR || movers[i].mover.WhoAmI==EntityTypes.SHIP || movers[i].mover.WhoAmI==EntityTypes.MOB)
					shouldCityUpd=true;
			}

			if (!shouldHotelUpd)
			{
				// The hotel block needs re-sorting for ships and for mobs bound for the last block
				// root, whether through "death" or a matching shop ID.
				if (movers[i].mover.WhoAmI==EntityTypes.SHIP 
					|| (movers[i].mover.WhoAmI==EntityTypes.MOB && ( ((SingleMob)movers[i].mover).goodNeeded=="death"
						|| ( ((SingleMob)movers[i].mover).myShop==1-Landmark.instance.blockRoots.Length ) )) )
					shouldHotelUpd=true;
			}

			// Arrival happens when this frame's step would reach or pass the waypoint, so the
			// mover snaps onto it instead of overshooting.
			if (Mathf.Abs(Vector2.Distance(movers[i].mover.pos,movers[i].points[0]))<=movers[i].speed*ticks)
			{
				movers[i].mover.pos.x=movers[i].points[0].x;
				movers[i].mover.pos.y=movers[i].points[0].y;
				movers[i].points.RemoveAt(0);
				// A following point with x and y both below -995 is a container-change marker, not
				// a place to move to. It is consumed at the end of this branch.
				if (movers[i].points.Count!=0 && movers[i].points[0].x<-995)
				{
					if (movers[i].points[0].y<-995)
					{
						if (movers[i].mover.WhoAmI==EntityTypes.MOB)
						{
							int shopID=((SingleMob)movers[i].mover).myShop;
							// Mobs headed for "death" are sent to the last root nest. With 4 block
							// roots, shopID becomes -3, which selects rootNests[3] and
							// blockRoots[3].
							if (((SingleMob)movers[i].mover).goodNeeded=="death")
								shopID=1-Landmark.instance.blockRoots.Length;
							TownShop s=(TownShop)PlayerEntities.GetByID(shopID,EntityTypes.SHOP);
							if (s!=null)
							{
								// A mounted mob leaves the shop for the city root, so its
								// shop-local position gets the shop and block offsets added back.
								// Otherwise it enters the shop and the offsets are subtracted.
								if (movers[i].mounted)
								{
									PlayerEntities.cityRoot.Invoke("addIsoChild", movers[i].mover.Visuals);
									movers[i].mover.pos+=s.pos+Landmark.instance.blockRoots[(int)s.mySlot.x];
									((SingleMob)movers[i].mover).myShop=-100;
									((SingleMob)movers[i].mover).nested=false;
								}
								else 
								{
									s.Visuals.Invoke("addIsoChild", movers[i].mover.Visuals);
									movers[i].mover.pos-=s.pos+Landmark.instance.blockRoots[(int)s.mySlot.x];
									((SingleMob)movers[i].mover).nested=true;
								}
							}
							else if (shopID<=0 && Landmark.rootNests.Count>-shopID)
							{
								if (movers[i].mounted)
								{
									PlayerEntities.cityRoot.Invoke("addIsoChild", movers[i].mover.Visuals);
									movers[i].mover.pos+=Landmark.instance.blockRoots[-shopID];
									((SingleMob)movers[i].mover).myShop=-100;
								}
								else
								{
									Landmark.rootNests[-shopID].Invoke("addIsoChild", movers[i].mover.Visuals);
									movers[i].mover.pos-=Landmark.instance.blockRoots[-shopID];
									((SingleMob)movers[i].mover).nested=true;
								}
							}
						}
						else if (movers[i].mover.WhoAmI==EntityTypes.SHIP)
						{
							// Ships go into the hotel block during training or harbor phase 5, and
							// back to the city root otherwise, with the position converted by the
							// last block root's offset.
							if (Traning.isActive || Harbor.phase==5)
							{
								PlayerEntities.hotelBlock.Invoke("addIsoChild", movers[i].mover.Visuals);
								movers[i].mover.pos-=Landmark.instance.blockRoots[Landmark.instance.blockRoots.Length-1];
							}
							else
							{
								PlayerEntities.cityRoot.Invoke("addIsoChild", movers[i].mover.Visuals);
								movers[i].mover.pos+=Landmark.instance.blockRoots[Landmark.instance.blockRoots.Length-1];
							}
						}
						movers[i].points.RemoveAt(0);
					}
				}

				// A parked delivery car lives inside the park container, so its display position
				// is made relative to parkPos.
				if (movers[i].mover.WhoAmI==EntityTypes.CAR && ((Car)movers[i].mover).parked && ((Car)movers[i].mover).delivery)
					movers[i].mover.Visuals.Invoke("moveTo", (int)(movers[i].mover.pos.x-((Car)movers[i].mover).parkPos.x), (int)(movers[i].mover.pos.y-((Car)movers[i].mover).parkPos.y), 0);
				else movers[i].mover.Visuals.Invoke ("moveTo",(int)movers[i].mover.pos.x,(int)movers[i].mover.pos.y, 0);

				// With no points left, each entity type runs its arrival callback. A forward car
				// starts its return or next trip, and any other car resets.
				if (movers[i].points.Count==0)
				{
					if (movers[i].mover.WhoAmI==EntityTypes.MOB)
						((SingleMob)movers[i].mover).Reached ();
					if (movers[i].mover.WhoAmI==EntityTypes.SHIP)
						Harbor.instance.shipArrived(movers[i].mover);
					if (movers[i].mover.WhoAmI==EntityTypes.ANIMAL)
						((Entity)movers[i].mover).dropViewState ();
					if (movers[i].mover.WhoAmI==EntityTypes.CAR)
					{
						if (((Car)movers[i].mover).forward)
						{
							if (((Car)movers[i].mover).delivery)
								((Car)movers[i].mover).goBack();
							else ((Car)movers[i].mover).goTrade(null, false);
						}else ((Car)movers[i].mover).reset ();
					}
					movers.Remove(movers[i]);
					// Stepping back keeps the next mover from being skipped after the removal.
					// This can leave i at -1, which the follow check below guards against.
					i--;
					if (movers.Count==0)
						break;
				}
				else
				{
					if (movers[i].mover.WhoAmI==EntityTypes.CAR)
					{
						// Picks one of four isometric directions from the signs of the dx-dy and
						// x+y differences. From (0,0) towards (10,0), -10 ≤ 0 and 0 ≤ 10 give
						// downRight.
						if (movers[i].mover.pos.x-movers[i].points[0].x <= movers[i].mover.pos.y-movers[i].points[0].y)
						{
							if (movers[i].mover.pos.x+movers[i].mover.pos.y <= movers[i].points[0].x+movers[i].points[0].y)
								((Car)movers[i].mover).dir=direction.downRight;							
							else ((Car)movers[i].mover).dir=direction.upRight;
						}else{
							if (movers[i].mover.pos.x+movers[i].mover.pos.y <= movers[i].points[0].x+movers[i].points[0].y)
								((Car)movers[i].mover).dir=direction.downLeft;
							else ((Car)movers[i].mover).dir=direction.upLeft;
						}
						((Car)movers[i].mover).switchAnim();
					}else movers[i].mover.revCalibrate(movers[i].points[0]);
				}
			}
			else 
			{
				if (movers[i].mover.WhoAmI==EntityTypes.CAR 
					|| movers[i].mover.WhoAmI==EntityTypes.SHIP && (Harbor.phase==4) )
				{
					// Cars, and ships while the harbor phase is 4, slow by 0.5 per call on their
					// final leg once within 240*ticks of it, but not below 4.5 units of speed.
					if (movers[i].speed>=4.5f && movers[i].points.Count==1 && 
						Vector2.Distance(movers[i].mover.pos,movers[i].points[0])<=240f*ticks)
						movers[i].speed-=0.5f;
				}
				movers[i].mover.pos=Vector2.MoveTowards(movers[i].mover.pos,movers[i].points[0],movers[i].speed*ticks);
				if (movers[i].mover.WhoAmI==EntityTypes.CAR && ((Car)movers[i].mover).delivery)
				{
					// Crossing parkingBorder in y flips the parked flag and moves the car between
					// the city root and its park container.
					if (((Car)movers[i].mover).parked && movers[i].mover.pos.y>CarPark.parkingBorder)
					{
						((Car)movers[i].mover).parked=false;
						PlayerEntities.cityRoot.Invoke("addIsoChild", movers[i].mover.Visuals);
					}
					else if (!((Car)movers[i].mover).parked && movers[i].mover.pos.y<CarPark.parkingBorder)
					{
						((Car)movers[i].mover).parked=true; 
						((Car)movers[i].mover).parkContainer.Invoke("addIsoChild", movers[i].mover.Visuals);
					} 
					if (((Car)movers[i].mover).parked)
						movers[i].mover.Visuals.Invoke("moveTo", (double)(movers[i].mover.pos.x-((Car)movers[i].mover).parkPos.x), (double)(movers[i].mover.pos.y-((Car)movers[i].mover).parkPos.y), 0);
					else movers[i].mover.Visuals.Invoke("moveTo", (double)movers[i].mover.pos.x,(double)movers[i].mover.pos.y, 0);	
				}
				else movers[i].mover.Visuals.Invoke("moveTo", (double)movers[i].mover.pos.x,(double)movers[i].mover.pos.y, 0);
			}
			// Any manual camera scroll drops the follow target.
			if (CameraMovie.isScrolling)followID=-256;
			if (followID>0 && movers.Count>0 && i>=0 && i<movers.Count && movers[i].mover.ID==followID)
				CameraMovie.quickCenter(movers[i].mover.Visuals);
		}
		for (int i=0; i<nestIDs.Count; i++)
		{
			EntityBase n=PlayerEntities.GetByID(nestIDs[i], EntityTypes.NEST);
			if (n!=null)
				n.Visuals.Invoke("order");
		}
		if (shouldCityUpd)PlayerEntities.cityRoot.Invoke("order");
		// Harbor phases 1 and 5 always re-sort the hotel block, even with no flagged mover.
		if (shouldHotelUpd || Harbor.phase==1 || Harbor.phase==5)PlayerEntities.hotelBlock.Invoke("order");
	}

	/// <summary>
	/// Removes only the first mover with this ID, without calling its arrival callbacks.
	/// </summary>
	public static void stopMover(int ID){
		for (int i=0; i<movers.Count; i++) {
			if (movers [i].mover.ID == ID) {
				movers.RemoveAt (i);
				return;
			}
		}
	}

	public static void pauseMover(int ID){
		for (int i=0; i<movers.Count; i++) {
			if (movers [i].mover.ID == ID) {
				// Pauses the first matching mover; the meaning of the arguments is defined by
				// SingleMover.pause.
				movers[i].pause(1.8f, true);
				return;
			}
		}
	}

	/// <summary>
	/// Does nothing for IDs not on hold. Cars get their animation refreshed, and non-delivery cars
	/// are re-attached to the city root before moving resumes.
	/// </summary>
	public static void delayOver(int ID){
		if (onHold.ContainsKey (ID)) {
			if (onHold[ID].mover.WhoAmI==EntityTypes.CAR)
			{
				((Car)onHold[ID].mover).switchAnim();
				if (!((Car)onHold[ID].mover).delivery)
					PlayerEntities.cityRoot.Invoke("addIsoChild", onHold[ID].mover.Visuals);
			}
			movers.Add (onHold [ID]);
			onHold.Remove (ID);
		}
	}
}
