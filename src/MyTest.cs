/*
 * Runs a turn-based multiplayer test from an immediate-mode GUI. Start initializes WarpClient and
 * registers the same Listener for seven kinds of callback, and Update pumps the client each frame.
 * OnGUI shows a Connect form first, then room buttons, then a move button while GlobalContext
 * marks the local turn. It also shows a score list built from GlobalContext's parallel player and
 * score arrays.
 */
using UnityEngine;
using AssemblyCSharp;
using com.shephertz.app42.gaming.multiplayer.client;
using com.shephertz.app42.gaming.multiplayer.client.events;
using com.shephertz.app42.gaming.multiplayer.client.listener;
using com.shephertz.app42.gaming.multiplayer.client.message;
using com.shephertz.app42.gaming.multiplayer.client.command;

public class MyTest : MonoBehaviour {
	
	public static string apiKey = "YOUR_API_KEY";
	public static string secretKey = "YOUR_SECRET_KEY";
	public static string roomid = "1532913750";
	/// <summary>
	/// Set once when the class is first used, giving a name from Player0 to Player98, since the
	/// integer Range excludes its maximum; the Connect form can overwrite it.
	/// </summary>
	public static string username = "Player"+ Random.Range(0,99).ToString();
	public static Vector3 newPos = new Vector3(0,0,0);
	public bool isConnected = false;
	private Listener listen = new Listener();
	private string roomIdTxt = "00";


	// Use this for initialization
	void Start () {
		WarpClient.initialize(apiKey, secretKey);
		WarpClient.GetInstance().AddConnectionRequestListener(listen);
		WarpClient.GetInstance().AddChatRequestListener(listen);
		WarpClient.GetInstance().AddLobbyRequestListener(listen);
		WarpClient.GetInstance().AddNotificationListener(listen);
		WarpClient.GetInstance().AddRoomRequestListener(listen);
		WarpClient.GetInstance().AddUpdateRequestListener(listen);
		WarpClient.GetInstance().AddZoneRequestListener(listen);
	}

	void OnApplicationQuit(){
		WarpClient.GetInstance().DeleteRoom(roomid);
	}
	
	// Update is called once per frame
	void Update () {
		WarpClient.GetInstance().Update();
	}

	void OnGUI(){
		GUI.contentColor = Color.black;
		GUI.skin.label.fontSize = 20;
		GUI.Label(new Rect(10,10,500,300),listen.getDebug());
		if(!isConnected){
			username = GUI.TextArea(new Rect(375,20,50,50), username);

			if(GUI.Button(new Rect(475,20,50,50),"Connect")){
				GlobalContext.localUsername = username;
				WarpClient.GetInstance().Connect(username);
				// Set as soon as the request is sent, not when a connection is confirmed, so the
				// form switches on the next GUI pass.
				isConnected = true;
			}
		}else{
			
			if(listen.state == 1){
				if(GUI.Button(new Rect(300,20,50,50),"CreateRoom")){
					// Asks for a two-player turn room owned by the local user, using table
					// properties and turn time from GlobalContext.
					WarpClient.GetInstance().CreateTurnRoom("TurnBasedRoom",GlobalContext.localUsername,2,GlobalContext.tableProperties,GlobalContext.turnTime);
				}
			}

			roomIdTxt = GUI.TextArea(new Rect(375,20,50,50),roomIdTxt);

			if(GUI.Button(new Rect(475,20,50,50),"join")){
				WarpClient.GetInstance().JoinRoom(roomIdTxt);
			}
			if(GUI.Button(new Rect(550,20,50,50),"roomList")){
				WarpClient.GetInstance().GetAllRooms();
			}

			if(GlobalContext.isLocalMove){
				if(GUI.Button(new Rect(500,100,100,50),"Its YourMove")){
					// The score is raised locally first and the new total is sent as the move
					// data, so a score of 3 becomes 4 and "4" is sent.
					GlobalContext.myPoint++;
					WarpClient.GetInstance().sendMove(GlobalContext.myPoint.ToString());
				}
			}

			if(GlobalContext.players != null){
				string str = string.Empty;
				for(int i=0;i<GlobalContext.players.Length;i++){
					str = str + GlobalContext.players[i]+" : "+GlobalContext.players_Score[i] +"\n";
				}
				GUI.Label(new Rect(500,200,100,300),str);
			}
		}
	}
}
