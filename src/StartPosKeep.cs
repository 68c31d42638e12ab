/*
 * Each instance records a seat's local position and moves its ChipPositionPointer child up to the
 * seat's parent, renaming it and destroying its C2P child; every instance joins a static list.
 * SetPositionAfterChecking finds the pointer whose seat matches a transform's grandparent and
 * moves the transform onto it. A constructor must run first, since it creates the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class StartPosKeep
{
	public Vector2 seatPosition;
	public Transform seatRelativeChipTransform;

	private static List<StartPosKeep> SPKlist;

	public StartPosKeep(Transform seat)
	{
		if(SPKlist == null)
		{
			SPKlist = new List<StartPosKeep>();
		}

		seatPosition = new Vector2(seat.localPosition.x, seat.localPosition.y);
		seatRelativeChipTransform = seat.FindChild("ChipPositionPointer");

		seatRelativeChipTransform.SetParent(seat.parent);
		// The shared counter makes names unique, so the first pointer becomes
		// "ChipPositionPointer0".
		seatRelativeChipTransform.name = seatRelativeChipTransform.name + id.ToString();

		Object.Destroy(seatRelativeChipTransform.FindChild("C2P").gameObject);
		id++;

		SPKlist.Add(this);
	}
	
	private static float tolerance = 0.00001f;
	public static  Transform GetRelativePositioner(Transform transform)
	{
		Vector2 keyPosition=new Vector2(transform.localPosition.x, transform.localPosition.y);
		Vector2 basePosition;
		
		foreach(StartPosKeep keyholes in SPKlist)
		{
			basePosition= keyholes.seatPosition;
			if(IsCloseEnough(basePosition,keyPosition))
			{return keyholes.seatRelativeChipTransform;}
		}
		return null;
	}


	public static bool IsCloseEnough( Vector2 basePos, Vector2 curPos)
	{
		float distance= Mathf.Pow(  (basePos.x - curPos.x)*(basePos.x - curPos.x)+ 
		                       			(basePos.y - curPos.y)*(basePos.y - curPos.y) ,0.5f);
		if (distance <= tolerance) 
		{return true;}
		return false;
	}

	public static void SetPositionAfterChecking (Transform transform)
	{
		Transform tempPrnt= transform.parent;

		Transform t = GetRelativePositioner(transform.parent.parent);

		// SetParent keeps world position, so zeroing the local position and reparenting back
		// leaves the transform on the pointer; with no match it lands at the world origin.
		transform.SetParent(t);

		transform.localPosition= Vector3.zero;

		transform.SetParent(tempPrnt);
	}

	private static int id = 0;
}
