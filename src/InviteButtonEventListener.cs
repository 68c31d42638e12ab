using UnityEngine;

public class InviteButtonEventListener : MonoBehaviour {

	//"Global" variable of the script 
	tk2dUIItem thistk2dUIItem;
	
	internal string addres, name;
	
	// Called when this script is created
	void Awake(){
		thistk2dUIItem = GetComponent<tk2dUIItem>();
	}
	
	// Called when the script is enabled
	void OnEnable(){
		// Subscribing here and unsubscribing in OnDisable keeps one handler per enable, so a click
		// never sends twice.
		thistk2dUIItem.OnClick += SendInvitation;
	}
	
	// Called when the script is disabled
	void OnDisable(){
		thistk2dUIItem.OnClick -= SendInvitation;
	}

	void SendInvitation()
	{
		// Sends the invitation with the room the user is currently in.
		AppWarpManager.instance.SendInvitation(name, addres, GameData.joinedRoomAdd);
	}
}
