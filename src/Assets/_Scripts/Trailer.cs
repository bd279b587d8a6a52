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

	public static Vector2 getCrossroad(int block, int num, moverType mode = moverType.mob)
	{
		float num2 = blockSize - 1;
		Vector2 vector;
		if (mode == moverType.mob)
		{
			vector = new Vector2(Landmark.instance.blockRoots[block].x - thread, Landmark.instance.blockRoots[block].y - thread);
			num2 += 0.5f;
		}
		else if (mode == moverType.delivery)
		{
			vector = new Vector2(Landmark.instance.blockRoots[block].x + cart, Landmark.instance.blockRoots[block].y + cart);
		}
		else
		{
			vector = new Vector2(Landmark.instance.blockRoots[block].x - cart, Landmark.instance.blockRoots[block].y - cart);
			num2 += 2.5f;
		}
		if (num % 2 == 1)
		{
			vector.x += num2 * Entities.cSize;
		}
		if (num > 1)
		{
			vector.y += num2 * Entities.cSize;
		}
		if (block == 0 && num % 2 == 1)
		{
			if (mode == moverType.mob)
			{
				vector.x -= 1.75f * Entities.cSize;
			}
			else
			{
				vector.x += 7.125f * Entities.cSize;
			}
		}
		if (mode != moverType.mob && block == Landmark.instance.beachRoot && num == 1)
		{
			vector.x += 7.125f * Entities.cSize;
		}
		return vector;
	}

	public static List<Vector2> carTrail(Vector2 slot, bool delivery, bool revert = false)
	{
		int num = (int)slot.x;
		int num2 = (int)slot.y;
		moverType moverType;
		if (delivery)
		{
			moverType = moverType.delivery;
			if (num == 0)
			{
				num2 = 2;
			}
			else if (num == Landmark.instance.beachRoot)
			{
				num = 0;
				num2 = 2;
			}
			else
			{
				num2 = (int)slot.y + 1;
			}
		}
		else
		{
			moverType = moverType.wagon;
		}
		List<Vector2> list = new List<Vector2>();
		bool flag;
		if (moverType == moverType.wagon)
		{
			flag = (num == 0 || (num == Landmark.instance.beachRoot && num2 % 2 == 1));
		}
		else
		{
			flag = false;
		}
		if (flag)
		{
			if (num2 % 2 == 0)
			{
				list.Add(getCrossroad(0, 0, moverType));
			}
			else
			{
				list.Add(getCrossroad(0, 1, moverType));
			}
			if (num != 0 || num2 > 1)
			{
				list.Add(getCrossroad(num, num2, moverType));
			}
		}
		else
		{
			if (moverType == moverType.wagon)
			{
				list.Add(getCrossroad(1, 1, moverType));
			}
			int num3 = 1;
			while ((num3 != num && Landmark.instance.blockRoots[num3].y != Landmark.instance.blockRoots[num].y) || Landmark.instance.blockRoots[num3].x > Landmark.instance.blockRoots[1].x)
			{
				num3++;
			}
			if (num2 <= 1)
			{
				list.Add(getCrossroad(num3, 1, moverType));
			}
			else
			{
				list.Add(getCrossroad(num3, 3, moverType));
			}
			if (num2 % 2 == 0 || num3 != num)
			{
				list.Add(getCrossroad(num, num2, moverType));
			}
		}
		if (revert)
		{
			list.Reverse();
		}
		return list;
	}
}
