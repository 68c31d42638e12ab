/*
 * Makes a seat button open the invite action when the player is already seated, or else record the
 * seat and open the buy-in window for the joined room.
 */
using UnityEngine;
using System.Collections;

public class SitButtonEventListener : MonoBehaviour 
{
	private void Awake()
	{
		thistk2dUIItem = GetComponent<tk2dUIItem>();
	}
	
	private void Start()
	{
		// Character 4 of the parent's name is the seat digit, so a parent named "Seat3" gives 3.
		seatNo = int.Parse(transform.parent.gameObject.name[4].ToString());
	}
	
	private void OnEnable()
	{
		thistk2dUIItem.OnClick += Sit;
	}
	
	private void OnDisable()
	{
		thistk2dUIItem.OnClick -= Sit;	
	}
	
	private tk2dUIItem thistk2dUIItem;

	private int seatNo;
	
	private void Sit()
	{
		if(GameData.isSitting)
		{
			GUIManager.instance.inviteBtnF();			
		}
		else
		{
			GameData.mySeatNo = seatNo;

			GUIManager.instance.ShowBuyInWindow(GameData.joinedRoomInfo);
		}
	}
	
	private IEnumerator NextHit()
	{
		thistk2dUIItem.OnClick -= Sit;
		
		yield return new WaitForSeconds(3);
		
		thistk2dUIItem.OnClick += Sit;
	}
}
