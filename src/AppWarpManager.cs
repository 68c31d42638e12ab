using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using AssemblyCSharp;
using com.shephertz.app42.gaming.multiplayer.client;

/// <summary>
/// Talks to the AppWarp server: the connection, the lobby, the rooms, the seats and the moves.
/// </summary>
public class AppWarpManager : MonoBehaviour
{
	public static AppWarpManager instance;
	internal bool canSendMove = false;
	internal bool tryToConnect = false;
	internal bool tryToReconnect = false;
	internal bool recoveryDone = false;
	internal bool returnToMM = false;
	internal int frndsInfoToCollect = 0;
	internal AppWarpListener listen = new AppWarpListener();
	// Seconds the server keeps a user whose connection broke, and between two tries to connect.
	const int recoverySeconds = 20;
	const float retrySeconds = 3f;
	float nextTry;
	bool disconnecting;

	void Awake()
	{
		if (instance == null)
			instance = this;
		else
			Destroy(this);
		WarpClient.initialize(Constants.ApiKey, Constants.SecretKey);
		WarpClient.GetInstance().setRecoveryAllowance(recoverySeconds);
		WarpClient.GetInstance().AddConnectionRequestListener(listen);
		WarpClient.GetInstance().AddChatRequestListener(listen);
		WarpClient.GetInstance().AddLobbyRequestListener(listen);
		WarpClient.GetInstance().AddNotificationListener(listen);
		WarpClient.GetInstance().AddRoomRequestListener(listen);
		WarpClient.GetInstance().AddUpdateRequestListener(listen);
		WarpClient.GetInstance().AddZoneRequestListener(listen);
	}

	// Hands the server's answers to the listener, then acts on the flags that it set.
	void Update()
	{
		WarpClient.GetInstance().Update();
		if (recoveryDone)
		{
			recoveryDone = false;
			GameData.isGameHalt = false;
		}
		if (returnToMM)
		{
			returnToMM = false;
			disconnecting = false;
			GUIManager.instance.ReturnToMainMenu();
		}
		if (tryToConnect && Time.time >= nextTry && WarpClient.GetInstance().GetConnectionState() == 0)
		{
			tryToConnect = false;
			ConnectToServer();
		}
	}

	public void ConnectToServer()
	{
		nextTry = Time.time + retrySeconds;
		tryToReconnect = false;
		ConnectionJob.instance.AddJob(ConnectionJob.serverConectJob);
		WarpClient.GetInstance().Connect(GameData.user_id);
	}

	public void DisconnectFromServer()
	{
		disconnecting = true;
		tryToConnect = false;
		WarpClient.GetInstance().Disconnect();
	}

	// The connection broke: the listener recovers it, unless it broke again while a recovery was
	// under way; then it gives up recovering and connects afresh.
	public void AutoDisconnect()
	{
		listen.doDisconnect = tryToReconnect;
		tryToReconnect = true;
	}

	// True while a disconnect has not come back yet.
	public bool isDisconnected() { return disconnecting; }

	public void FireRetryConnection() { tryToConnect = true; }

	public void RefreshRoomList()
	{
		ConnectionJob.instance.AddJob(ConnectionJob.roomListJob);
		WarpClient.GetInstance().GetAllRooms();
	}

	// Play Now: a table with 1 to 4 players; the listener tries twice, then makes a table with
	// these properties.
	public void ConnectToRoom()
	{
		Dictionary<string, object> properties = new Dictionary<string, object>();
		properties.Add("Blind", GUIManager.BLINDS[0].ToString());
		properties.Add("Player", "5");
		GameData.target_room_properties = properties;
		WarpClient.GetInstance().JoinRoomInRange(1, 4, true);
	}

	public void ConnectToRoom(string roomAddress)
	{
		WarpClient.GetInstance().JoinRoom(roomAddress);
	}

	// A table with these properties; the listener makes one when there is none.
	public void ConnectToRoom(Dictionary<string, object> properties)
	{
		GameData.target_room_properties = properties;
		WarpClient.GetInstance().JoinRoomWithProperties(properties);
	}

	// Leaves the room; the listener then unsubscribes it and subscribes the lobby again.
	public void ReturnToLobby()
	{
		if (GameData.joinedRoomAdd.Length == 0)
			return;
		WarpClient.GetInstance().LeaveRoom(GameData.joinedRoomAdd);
		GameData.joinedRoomAdd = string.Empty;
	}
	// Asks the server about every Facebook friend (a friend is online when it knows his id); the
	// listener fills the friends' lists with the last answer, and with no friends they fill at once.
	public void GetFacebookFrndsStatus()
	{
		GameData.myFBFrnds.Clear();
		GameData.onlineFriends.Clear();
		frndsInfoToCollect = listen.fbFrndsToGet = FBManager.myFriendsId.Count;
		if (FBManager.myFriendsId.Count == 0)
		{
			if (GUIManager.instance.collectingOnlineFrnds)
				GUIManager.instance.UpdateOnlineFrndsTable();
			else
				GUIManager.instance.PopulateOffLineFrndsList();
			return;
		}
		listen.gettingFBFrndsStatus = true;
		foreach (string id in FBManager.myFriendsId)
			WarpClient.GetInstance().GetLiveUserInfo(id);
	}

	public void GetUserInfo(string userID)
	{
		WarpClient.GetInstance().GetLiveUserInfo(userID);
	}
	public void RequestForTablePlayerInfo()
	{
		listen.requesting4SingleRoomInfo = true;
		WarpClient.GetInstance().GetLiveRoomInfo(GameData.joinedRoomAdd);
	}
	public void RequestForSeat(int seatNo) { }
	public void LeaveSeat() { }
	public void UpdateBalanceInMasterServer() { }
	public void SendPublicAdminInfoRequest() { }
	public void SendNewAdminInfo(string adminID) { }
	public void FindNewAdmin() { }
	public void FireMessageProcessor(string msg) { }
	public void FirePublicMessageProcessor(string msg) { }
	public void SendGameMove(string turn, string amount) { }
	public void SendTimerStartMsgToSpec(string userID) { }
	public void SendInvitation(string name, string userID, string roomAddress) { }
	public void SendMessage(JSONClass msg) { }
}
