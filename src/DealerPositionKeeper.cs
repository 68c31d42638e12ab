/*
 * Links seat positions to dealer pointer transforms. Each constructed keeper takes its seat's
 * "DealerPositionPointer" child, moves it under the seat's parent, numbers its name, hides it and
 * records the seat's local x/y in a static list. SetPositionAfterChecking later places a transform
 * on the pointer whose seat matches its grandparent's position.
 */
using UnityEngine;
using System.Collections.Generic;

public class DealerPositionKeeper
{
	/// <summary>
	/// This list is shared by every keeper and created by the first constructor call.
	/// </summary>
	private static List<DealerPositionKeeper> SPKlist;
	private static int id;
	public Vector2 seatPosition;
	public Transform seatRelativeChipTransform;
	
	public DealerPositionKeeper(Transform seat)
	{
		if (SPKlist == null)
		{
			SPKlist = new List<DealerPositionKeeper>();
		}

		seatPosition			= new Vector2(seat.localPosition.x, seat.localPosition.y);
		seatRelativeChipTransform = seat.FindChild("DealerPositionPointer");
		// Once moved, the pointer is no longer under the seat, so a second keeper for the same
		// seat cannot find it.
		seatRelativeChipTransform.SetParent(seat.parent);
        seatRelativeChipTransform.name += id.ToString();
        seatRelativeChipTransform.gameObject.GetComponent<Renderer>().enabled = false;
        id++;

		SPKlist.Add(this);
	}

	static float tolerance = 0.00001f;

	/// <summary>
	/// Returns the first registered seat within tolerance, or null if none matches.
	/// </summary>
	public static Transform GetRelativePositioner(Transform transform)
	{
		Vector2 curPos = new Vector2(transform.localPosition.x, transform.localPosition.y);
		Vector2 basePos;

		foreach (var pos in SPKlist)
		{
			basePos = pos.seatPosition;

			if (IsCloseEnough(basePos, curPos))
			{
				return pos.seatRelativeChipTransform;
			}
		}

		return null;
	}

	public static bool IsCloseEnough(Vector2 basePos, Vector2 curPos)
	{
		// This is Euclidean distance. Example: (0,0) against (0.000003,0.000004) gives 0.000005,
		// which is within the tolerance.
		float diffNorm = Mathf.Pow((basePos.x - curPos.x) * (basePos.x - curPos.x) + (basePos.y - curPos.y) * (basePos.y - curPos.y), 0.5f);

		if (diffNorm <= tolerance)
		{
			return true;
		}

		return false;
	}

	public static void SetPositionAfterChecking(Transform transform)
	{
		Transform oldparent = transform.parent;
		Transform relativepos = GetRelativePositioner(transform.parent.parent);
		// This parents to the pointer, zeroes the local position and reparents back; SetParent
		// keeps the world position, so the transform stays on the pointer. With no match it is
		// parented to the scene root and lands at the world origin.
		transform.SetParent(relativepos);

		transform.localPosition = Vector3.zero;
		transform.SetParent(oldparent);
	}
}
