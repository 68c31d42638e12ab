using UnityEngine;

public class JoinButtonEventListener : MonoBehaviour {

	//"Global" variable of the script 
	tk2dUIItem thistk2dUIItem;
	
	internal string roomAddress;
	
	internal RoomInfo myRoom;
	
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
		// A length above 2 is treated as being in a room; leave that room before joining another.
		if(GameData.joinedRoomAdd.Length >2 )
		{
			// Clicking the room the user is already in only closes the window.
			if(GameData.joinedRoomAdd == roomAddress){
				GUIManager.instance.WindowFriendsInvitation.SetActive(false);
				return;
			}
			GUIManager.instance.to_lobbyBtnF();
		}
		GUIManager.instance.WindowFriendsInvitation.SetActive(false);
		AppWarpManager.instance.ConnectToRoom(roomAddress);
	}
}
