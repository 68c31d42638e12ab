using UnityEngine;

public class JoinFrndRoomBtnEventListener : MonoBehaviour {

	//"Global" variable of the script 
	tk2dUIItem thistk2dUIItem;
	
	internal string roomAddress;
	
	
	// Called when this script is created
	void Awake(){
		thistk2dUIItem = GetComponent<tk2dUIItem>();
	}
	
	// Called when the script is enabled
	void OnEnable(){
		thistk2dUIItem.OnClick += JoinRoom;
	}
	
	// Called when the script is disabled
	void OnDisable(){
		thistk2dUIItem.OnClick -= JoinRoom;
	}

	void JoinRoom()
	{
		// Addresses of two characters or fewer are ignored, so an empty address never triggers a
		// connect.
		if(roomAddress.Length >2 ){
			AppWarpManager.instance.ConnectToRoom(roomAddress);
		}
	}
}
