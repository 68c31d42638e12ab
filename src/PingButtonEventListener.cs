using UnityEngine;

public class PingButtonEventListener : MonoBehaviour {

	//"Global" variable of the script 
	tk2dUIItem thistk2dUIItem;
	
	internal string userID;
	
	// Called when this script is created
	void Awake(){
		thistk2dUIItem = GetComponent<tk2dUIItem>();
	}
	
	// Called when the script is enabled
	void OnEnable(){
		thistk2dUIItem.OnClick += DoPing;
	}
	
	// Called when the script is disabled
	void OnDisable(){
		thistk2dUIItem.OnClick -= DoPing;
	}

	void DoPing(){
		// The push text carries the sender's display name so the friend sees who is asking.
		string msg = GameData.user_displayName + " wants to play poker with you. Click here to join!";
		PushSample.instance.sendPushToUser(userID, msg);
		GUIManager.instance.ShowPingMsgSendWindow();
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
