/*
 * Computes waypoints on the town's block grid for walking mobs and for vehicles. getCrossroad
 * turns a block index and a corner from 0 to 3 into a world position, offset by the kind of mover.
 * carTrail chains such corners into a route to a shop slot and can reverse it for the return trip.
 * init must run first, because the mob offset thread comes from Entities.cSize.
 */
using System.Collections.Generic;
using UnityEngine;

public class Trailer
{
	public static int cart = 120;

	public static int blockSize = 8;

	public static int thread;

	public static void init()
	{
		thread = (int)Entities.cSize / 4;
	}

	/// <summary>
	/// Bit 0 of corner moves the point to the far x side and corner &gt; 1 to the far y side. The
	/// span is 7 cells for delivery, 7.5 for mobs and 9.5 for wagons, so wagon corner 3 adds 9.5 *
	/// cSize to both x and y.
	/// </summary>
	public static Vector2 getCrossroad(int block, int corner, moverType mode = moverType.mob)
	{
		float span = blockSize - 1;
		Vector2 crossroad;
		if (mode == moverType.mob)
		{
			crossroad = new Vector2(Landmark.instance.blockRoots[block].x - thread, Landmark.instance.blockRoots[block].y - thread);
			span += 0.5f;
		}
		else if (mode == moverType.delivery)
		{
			crossroad = new Vector2(Landmark.instance.blockRoots[block].x + cart, Landmark.instance.blockRoots[block].y + cart);
		}
		else
		{
			crossroad = new Vector2(Landmark.instance.blockRoots[block].x - cart, Landmark.instance.blockRoots[block].y - cart);
			span += 2.5f;
		}
		if (corner % 2 == 1)
		{
			crossroad.x += span * Entities.cSize;
		}
		if (corner > 1)
		{
			crossroad.y += span * Entities.cSize;
		}
		if (block == 0 && corner % 2 == 1)
		{
			if (mode == moverType.mob)
			{
				crossroad.x -= 1.75f * Entities.cSize;
			}
			else
			{
				crossroad.x += 7.125f * Entities.cSize;
			}
		}
		if (mode != moverType.mob && block == Landmark.instance.beachRoot && corner == 1)
		{
			crossroad.x += 7.125f * Entities.cSize;
		}
		return crossroad;
	}

	public static List<Vector2> carTrail(Vector2 slot, bool delivery, bool revert = false)
	{
		int block = (int)slot.x;
		int corner = (int)slot.y;
		moverType mode;
		// Delivery targets block 0 corner 2 for block 0 and for the beach block; other blocks use
		// the next corner, so slot (4, 0) goes to corner 1.
		if (delivery)
		{
			mode = moverType.delivery;
			if (block == 0)
			{
				corner = 2;
			}
			else if (block == Landmark.instance.beachRoot)
			{
				block = 0;
				corner = 2;
			}
			else
			{
				corner = (int)slot.y + 1;
			}
		}
		else
		{
			mode = moverType.wagon;
		}
		List<Vector2> trail = new List<Vector2>();
		if (mode == moverType.wagon && (block == 0 || (block == Landmark.instance.beachRoot && corner % 2 == 1)))
		{
			if (corner % 2 == 0)
			{
				trail.Add(getCrossroad(0, 0, mode));
			}
			else
			{
				trail.Add(getCrossroad(0, 1, mode));
			}
			if (block != 0 || corner > 1)
			{
				trail.Add(getCrossroad(block, corner, mode));
			}
		}
		else
		{
			if (mode == moverType.wagon)
			{
				trail.Add(getCrossroad(1, 1, mode));
			}
			// Scans from index 1 for the first block that is the target or shares its row y, and
			// whose root x is not right of block 1's. The route enters at that block, then goes to
			// the target unless the target is an odd corner of that same block.
			int rowStart = 1;
			while ((rowStart != block && Landmark.instance.blockRoots[rowStart].y != Landmark.instance.blockRoots[block].y) || Landmark.instance.blockRoots[rowStart].x > Landmark.instance.blockRoots[1].x)
			{
				rowStart++;
			}
			if (corner <= 1)
			{
				trail.Add(getCrossroad(rowStart, 1, mode));
			}
			else
			{
				trail.Add(getCrossroad(rowStart, 3, mode));
			}
			if (corner % 2 == 0 || rowStart != block)
			{
				trail.Add(getCrossroad(block, corner, mode));
			}
		}
		if (revert)
		{
			trail.Reverse();
		}
		return trail;
	}
}
