using System.Collections.Generic;
using UnityEngine;

// one entity moving along its points (MovementHandler moves them each fixed step)
public class SingleMover {
	public EntityBase mover;
	public List<Vector2> points;
	public float speed = 1.5f;
	public float speedLimit = -1f;
	public bool mounted;
	public bool paused;
	public float wait;

	public SingleMover(EntityBase mover, List<Vector2> points) {
		this.mover = mover;
		this.points = points;
		if (mover.WhoAmI == EntityTypes.CAR) {
			speed = 1f;
			speedLimit = 8f;
		}
		else if (mover.WhoAmI == EntityTypes.SHIP)
			speed = 3f;
	}

	// a tourist given a new trail leaves the one it walked
	public SingleMover(EntityBase mover, List<Vector2> points, bool mounted) : this(mover, points) {
		this.mounted = mounted;
		if (mover.WhoAmI == EntityTypes.MOB)
			MovementHandler.stopMover(mover.ID);
	}

	// a pet walking to a spot of its nest
	public SingleMover(EntityBase pet, Vector2 point, int dropspot)
		: this(pet, new List<Vector2> { point * dropspot }) {
		speed = 0.5f;
	}

	public bool checkPause {
		get {
			if (paused && Time.time >= wait)
				paused = false;
			return paused;
		}
	}

	public void pause(float seconds, bool stop) {
		paused = stop;
		wait = Time.time + seconds;
	}
}
