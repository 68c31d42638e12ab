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

	// The table's messages: JSON with the sender and a key. Private ones go by private chat; the
	// room's go as updates to the room, so every player (the sender too) gets them in the order
	// the server took them.
	JSONClass Message(string key)
	{
		return Stamp(new JSONClass(), key);
	}

	// Adds the sender and the key to a message's fields.
	JSONClass Stamp(JSONClass m, string key)
	{
		m.Add("sender", GameData.user_id);
		m.Add("key", key);
		return m;
	}

	// An update's bytes are the string's chars copied byte for byte, as AppWarpListener.GetString
	// reads them.
	void SendToRoom(JSONClass m)
	{
		string s = m.ToString();
		byte[] bytes = new byte[s.Length * sizeof(char)];
		System.Buffer.BlockCopy(s.ToCharArray(), 0, bytes, 0, bytes.Length);
		WarpClient.GetInstance().SendUpdatePeers(bytes);
	}

	internal static string Field(JObject ob, string key)
	{
		return ob[key].ToString().Split('"')[1];
	}

	// This player's live user data, as the listener reads it when he sits down.
	JSONClass MyData()
	{
		JSONClass m = new JSONClass();
		m.Add("name", GameData.user_displayName);
		m.Add("fblog", GameData.isLogedinWithFB ? "1" : "0");
		if (GameData.isLogedinWithFB)
			m.Add("url", "https://graph.facebook.com/" + GameData.user_id + "/picture?type=large");
		m.Add("chips", GameData.user_inGameBalance.ToString());
		return m;
	}

	static GameObject SeatNamed(string name)
	{
		foreach (GameObject s in GameData.joinedRoomInfo.maxUser == 5 ? GUIManager.instance.seats_5 : GUIManager.instance.seats_9)
			if (s.name == name)
				return s;
		return null;
	}

	// Asks the room for the seat; every player books it for the first who asked for it.
	public void RequestForSeat(int seatNo)
	{
		WarpClient.GetInstance().SetCustomUserData(GameData.user_id, MyData().ToString());
		JSONClass m = Message("seat?");
		m.Add("seat", "Seat" + seatNo);
		SendToRoom(m);
	}

	// Stands up: every player frees the seat.
	public void LeaveSeat()
	{
		if (GameData.isSitting)
			SendToRoom(Message("stand"));
	}

	// Puts this player's stack into his live user data.
	public void UpdateBalanceInMasterServer()
	{
		listen.settingUserBalance = true;
		WarpClient.GetInstance().GetLiveUserInfo(GameData.user_id);
	}

	public void SendPublicAdminInfoRequest()
	{
		SendToRoom(Message("admin?"));
	}

	public void SendNewAdminInfo(string adminID)
	{
		JSONClass m = Message("admin=");
		m.Add("admin", adminID);
		SendToRoom(m);
	}

	// The admin left or paused: every player picks the same new one from the room's users.
	public void FindNewAdmin()
	{
		if (EventManager.instance.IsUserPaused(GameData.admin_id))
			listen.setAdminMutually = true;
		else
			listen.requesting4NewAdmin = true;
		WarpClient.GetInstance().GetLiveRoomInfo(GameData.joinedRoomAdd);
	}

	// The table's part of the messages.
	void ProcessTableMessage(string key, JObject ob)
	{
		string sender = Field(ob, "sender");
		GUIManager gui = GUIManager.instance;
		if (GameData.joinedRoomInfo == null)
			return;
		switch (key)
		{
		case "admin?":
			if (GameData.isUserAdmin && sender != GameData.user_id)
			{
				JSONClass m = Message("admin=");
				m.Add("admin", GameData.user_id);
				WarpClient.GetInstance().sendPrivateChat(sender, m.ToString());
			}
			// Two who came to an empty table at once: every client picks the same admin.
			else if (GameData.admin_id == string.Empty && sender != GameData.user_id && !listen.setAdminMutually)
			{
				listen.setAdminMutually = true;
				WarpClient.GetInstance().GetLiveRoomInfo(GameData.joinedRoomAdd);
			}
			break;
		case "admin=":
			bool was = GameData.isUserAdmin;
			GameData.admin_id = Field(ob, "admin");
			GameData.isUserAdmin = GameData.admin_id == GameData.user_id;
			if (GameData.isUserAdmin && !was)
				PokerManager.instance.FireCheckPokerStart();
			break;
		case "info?":
			if (GameData.isUserAdmin && GameData.hasGameStarted && PokerManager.instance.new_poker_game.activePlayerID >= 0)
				SendTimerStartMsgToSpec(PokerManager.instance.ActiveName());
			if (gui.occupied_seats.ContainsKey(GameData.user_id))
			{
				JSONClass m = Stamp(MyData(), "info=");
				m.Add("seat", gui.occupied_seats[GameData.user_id].name);
				WarpClient.GetInstance().sendPrivateChat(sender, m.ToString());
			}
			break;
		case "info=":
			if (ob["seat"] != null && !gui.occupied_seats.ContainsKey(sender) && gui.BookPlayerSeat(Field(ob, "seat"), sender))
			{
				RoomPlayer p = new RoomPlayer();
				p.id = sender;
				p.name = Field(ob, "name");
				p.fblog = Field(ob, "fblog") == "1";
				if (p.fblog)
					p.url = Field(ob, "url");
				p.chips = long.Parse(Field(ob, "chips"));
				gui.IEAddPlayerToTable(p);
			}
			break;
		case "seat?":
			GameObject seat = SeatNamed(Field(ob, "seat"));
			if (seat != null && seat.transform.FindChild("Sit Button").gameObject.activeSelf && !gui.occupied_seats.ContainsKey(sender))
			{
				gui.BookPlayerSeat(seat.name, sender);
				listen.addingPlayerOnTable++;
				WarpClient.GetInstance().GetLiveUserInfo(sender);
				if (sender == GameData.user_id)
				{
					gui.UpdateUserChipsInfo();
					UpdateBalanceInMasterServer();
				}
			}
			break;
		case "stand":
			RoomPlayer leaving = GameData.roomPlayers.Find(x => x.id == sender);
			if (leaving != null)
			{
				if (GameData.hasGameStarted)
					PokerManager.instance.RemovePokerPlayer(sender);
				gui.FireRemovePlayerFromTable(leaving);
			}
			if (sender == GameData.user_id)
			{
				GameData.isSitting = false;
				GameData.isPlaying = false;
				gui.UpdateUserChipsInfo();
				GameData.user_inGameBalance = 0;
				GameData.user_inGameBaseBalance = 0;
				UpdateBalanceInMasterServer();
				gui.ChangeSitButtongTexture();
				gui.gameTableMsg.text = "Take a Seat To Play";
				gui.gameTableMsg.Commit();
			}
			break;
		default:
			PokerManager.instance.ProcessGameMessage(key, sender, ob);
			break;
		}
	}

	// A private message from another player: its "key" says what it is.
	public void FireMessageProcessor(string msg)
	{
		JObject ob = (JObject)JSON.Parse(msg);
		string key = Field(ob, "key");
		if (key == "invite")
			GUIManager.instance.ShowInvitation(Field(ob, "name") + " invites you to play at the table", Field(ob, "room"));
		else
			ProcessTableMessage(key, ob);
	}

	// A message to the room: a chat line ("mtype") is shown, anything else is the table's.
	public void FirePublicMessageProcessor(string msg)
	{
		JObject ob = (JObject)JSON.Parse(msg);
		if (ob["mtype"] != null)
			GUIManager.instance.ShowMessage(ob);
		else
			FireMessageProcessor(msg);
	}

	// This player's move, once a turn; every client plays it (PokerManager).
	public void SendGameMove(string turn, string amount)
	{
		if (!canSendMove || !GameData.hasGameStarted)
			return;
		canSendMove = false;
		GUIManager.instance.controllBox.SetActive(false);
		JSONClass m = Message("move");
		m.Add("turn", turn);
		m.Add("amount", amount);
		SendToRoom(m);
	}

	// Whose turn it is and what he may do, for those at the table who are not in the hand.
	public void SendTimerStartMsgToSpec(string userID)
	{
		JSONClass m = Message("timer");
		m.Add("id", userID);
		m.Add("turns", PokerManager.instance.TurnData());
		SendToRoom(m);
	}

	// A message of the game to the room, with these fields.
	internal void SendGameMessage(string key, JSONClass fields)
	{
		SendToRoom(Stamp(fields, key));
	}

	// Invites a friend (userID) to this room; name is the inviting player's.
	public void SendInvitation(string name, string userID, string roomAddress)
	{
		JSONClass jc = Message("invite");
		jc.Add("name", name);
		jc.Add("room", roomAddress);
		WarpClient.GetInstance().sendPrivateChat(userID, jc.ToString());
	}

	// A chat line to everyone in the room.
	public void SendMessage(JSONClass msg)
	{
		WarpClient.GetInstance().SendChat(msg.ToString());
	}
}
