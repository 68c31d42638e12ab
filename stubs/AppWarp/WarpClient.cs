// Stand-in for the AppWarp client (WarpClient): sends each request as a line of JSON to the stand-in server
// (WarpServer, at WARP_SERVER) and queues what comes back on a reader thread; Update(), called from the
// frame loop, hands the queued answers and notices to the listeners on the caller's thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using com.shephertz.app42.gaming.multiplayer.client.command;
using com.shephertz.app42.gaming.multiplayer.client.events;
using com.shephertz.app42.gaming.multiplayer.client.listener;
using com.shephertz.app42.gaming.multiplayer.client.message;

namespace com.shephertz.app42.gaming.multiplayer.client
{
	public class WarpClient
	{
		// GetConnectionState(): 0 disconnected, 1 connecting or recovering, 2 connected, 3 disconnecting.
		const int DISCONNECTED = 0, CONNECTING = 1, CONNECTED = 2, DISCONNECTING = 3;

		static WarpClient instance;

		List<ConnectionRequestListener> connectionListeners = new List<ConnectionRequestListener>();
		List<LobbyRequestListener> lobbyListeners = new List<LobbyRequestListener>();
		List<ZoneRequestListener> zoneListeners = new List<ZoneRequestListener>();
		List<RoomRequestListener> roomListeners = new List<RoomRequestListener>();
		List<ChatRequestListener> chatListeners = new List<ChatRequestListener>();
		List<UpdateRequestListener> updateListeners = new List<UpdateRequestListener>();
		List<NotifyListener> notifyListeners = new List<NotifyListener>();

		// Guarded by itself, together with socket and writer.
		Queue<JsonObject> inbox = new Queue<JsonObject>();
		TcpClient socket;
		StreamWriter writer;
		int state = DISCONNECTED;
		bool closing;
		string userName;
		int sessionId;
		int recoveryAllowance;

		// The keys are not checked by the stand-in. A new instance replaces (and closes) the old one.
		public static void initialize(string apiKey, string secretKey)
		{
			if (instance != null)
				instance.Close();
			instance = new WarpClient();
		}

		public static WarpClient GetInstance()
		{
			if (instance == null)
				instance = new WarpClient();
			return instance;
		}

		// Tests make further clients of their own with it.
		public WarpClient()
		{
		}

		public void AddConnectionRequestListener(ConnectionRequestListener l) { connectionListeners.Add(l); }
		public void AddLobbyRequestListener(LobbyRequestListener l) { lobbyListeners.Add(l); }
		public void AddZoneRequestListener(ZoneRequestListener l) { zoneListeners.Add(l); }
		public void AddRoomRequestListener(RoomRequestListener l) { roomListeners.Add(l); }
		public void AddChatRequestListener(ChatRequestListener l) { chatListeners.Add(l); }
		public void AddUpdateRequestListener(UpdateRequestListener l) { updateListeners.Add(l); }
		public void AddNotificationListener(NotifyListener l) { notifyListeners.Add(l); }

		#region connection

		// Seconds the server keeps a user whose connection broke, for RecoverConnection; 0 (the default)
		// drops him at once. Takes effect at the next Connect.
		public void setRecoveryAllowance(int seconds)
		{
			recoveryAllowance = seconds;
		}

		public void Connect(string userName)
		{
			if (state != DISCONNECTED) {
				Enqueue(Log("Connect ignored: not disconnected"));
				return;
			}
			this.userName = userName;
			Open(new JsonObject { ["op"] = WarpCommand.CONNECT, ["user"] = userName, ["recovery"] = recoveryAllowance });
		}

		public void RecoverConnection()
		{
			if (state != DISCONNECTED) {
				Enqueue(Log("RecoverConnection ignored: not disconnected"));
				return;
			}
			Open(new JsonObject { ["op"] = WarpCommand.RECOVER, ["user"] = userName, ["session"] = sessionId });
		}

		// The server drops the user and closes the connection; its end gives onDisconnectDone.
		public void Disconnect()
		{
			closing = true;
			if (writer == null) {
				Enqueue(new JsonObject { ["ev"] = WarpCommand.LOST });
				return;
			}
			state = DISCONNECTING;
			Send(new JsonObject { ["op"] = WarpCommand.DISCONNECT });
		}

		public int GetConnectionState() { return state; }
		public int GetSessionId() { return sessionId; }

		void Open(JsonObject hello)
		{
			state = CONNECTING;
			closing = false;
			WarpWire.Endpoint(out string host, out int port);
			TcpClient s = new TcpClient();
			try {
				s.Connect(host, port);
			} catch (SocketException) {
				s.Dispose();
				Enqueue(new JsonObject { ["ev"] = WarpCommand.LOST });
				return;
			}
			StreamReader reader = WarpWire.Reader(s.GetStream());
			lock (inbox) {
				socket = s;
				writer = WarpWire.Writer(s.GetStream());
			}
			new Thread(() => Read(s, reader)) { IsBackground = true, Name = "WarpClient reader" }.Start();
			Send(hello);
		}

		void Read(TcpClient s, StreamReader reader)
		{
			while (true) {
				JsonObject m = WarpWire.Read(reader);
				lock (inbox) {
					if (s != socket)
						return;
					inbox.Enqueue(m ?? new JsonObject { ["ev"] = WarpCommand.LOST });
				}
				if (m == null)
					return;
			}
		}

		void Close()
		{
			TcpClient s;
			lock (inbox) {
				s = socket;
				socket = null;
				writer = null;
			}
			if (s != null)
				s.Close();
		}

		#endregion

		#region requests

		public void JoinLobby() { Send(Op(WarpCommand.JOIN_LOBBY)); }
		public void SubscribeLobby() { Send(Op(WarpCommand.SUBSCRIBE_LOBBY)); }
		public void UnsubscribeLobby() { Send(Op(WarpCommand.UNSUBSCRIBE_LOBBY)); }

		public void GetAllRooms() { Send(Op(WarpCommand.ALL_ROOMS)); }
		public void GetOnlineUsers() { Send(Op(WarpCommand.ONLINE_USERS)); }

		public void GetLiveRoomInfo(string roomId) { Send(RoomOp(WarpCommand.LIVE_ROOM, roomId)); }

		public void GetLiveUserInfo(string userName)
		{
			JsonObject m = Op(WarpCommand.LIVE_USER);
			m["user"] = userName;
			Send(m);
		}

		public void SetCustomUserData(string userName, string customData)
		{
			JsonObject m = Op(WarpCommand.SET_USER_DATA);
			m["user"] = userName;
			m["data"] = customData;
			Send(m);
		}

		// The stand-in keeps no turn timer, so turnTime is not used.
		public void CreateTurnRoom(string name, string owner, int maxUsers, Dictionary<string, object> tableProperties, int turnTime)
		{
			JsonObject m = Op(WarpCommand.CREATE_ROOM);
			m["name"] = name;
			m["owner"] = owner;
			m["max"] = maxUsers;
			m["props"] = PropertiesJson(tableProperties);
			Send(m);
		}

		public void DeleteRoom(string roomId) { Send(RoomOp(WarpCommand.DELETE_ROOM, roomId)); }

		public void JoinRoom(string roomId) { Send(RoomOp(WarpCommand.JOIN_ROOM, roomId)); }

		// Joins the first room, in creation order, whose properties include all of these and that has a
		// free place.
		public void JoinRoomWithProperties(Dictionary<string, object> tableProperties)
		{
			JsonObject m = Op(WarpCommand.JOIN_ROOM_PROPERTIES);
			m["props"] = PropertiesJson(tableProperties);
			Send(m);
		}

		// Joins a room holding from minUsers to maxUsers users, the fullest of them when maxPreferred,
		// else the emptiest.
		public void JoinRoomInRange(int minUsers, int maxUsers, bool maxPreferred)
		{
			JsonObject m = Op(WarpCommand.JOIN_ROOM_RANGE);
			m["min"] = minUsers;
			m["max"] = maxUsers;
			m["maxPreferred"] = maxPreferred;
			Send(m);
		}

		public void LeaveRoom(string roomId) { Send(RoomOp(WarpCommand.LEAVE_ROOM, roomId)); }
		public void SubscribeRoom(string roomId) { Send(RoomOp(WarpCommand.SUBSCRIBE_ROOM, roomId)); }
		public void UnsubscribeRoom(string roomId) { Send(RoomOp(WarpCommand.UNSUBSCRIBE_ROOM, roomId)); }

		// Chat and updates go to the subscribers of the sender's room (his lobby when he is in none),
		// the sender too when he is subscribed.
		public void SendChat(string message)
		{
			JsonObject m = Op(WarpCommand.CHAT);
			m["msg"] = message;
			Send(m);
		}

		public void sendPrivateChat(string toUser, string message)
		{
			JsonObject m = Op(WarpCommand.PRIVATE_CHAT);
			m["to"] = toUser;
			m["msg"] = message;
			Send(m);
		}

		public void SendUpdatePeers(byte[] update)
		{
			JsonObject m = Op(WarpCommand.UPDATE);
			m["data"] = Convert.ToBase64String(update);
			Send(m);
		}

		// Starts the game in the sender's room: onGameStarted(sender's name, room id, first joined user).
		public void startGame()
		{
			// AppWarp answers a start through TurnBasedRoomListener.onStartGameDone. This stub has
			// no such listener. The sender hears nothing back unless he subscribes to his room and
			// so gets the game-started notice. If the server refuses, he gets an onLog line
			// instead.
			Send(Op(WarpCommand.START_GAME));
		}

		// onGameStarted(startData, room id, nextTurn) on every subscriber of the sender's room.
		public void startGame(string startData, string nextTurn)
		{
			JsonObject m = Op(WarpCommand.START_GAME);
			m["data"] = startData;
			m["next"] = nextTurn;
			Send(m);
		}

		// The next turn goes to the user who joined after the sender (round the room).
		public void sendMove(string moveData)
		{
			// AppWarp reports the result to TurnBasedRoomListener.onSendMoveDone. Here a move that
			// goes through gives the sender no answer of its own, and a refusal comes back as an
			// onLog line.
			JsonObject m = Op(WarpCommand.MOVE);
			m["data"] = moveData;
			Send(m);
		}

		public void sendMove(string moveData, string nextTurn)
		{
			JsonObject m = Op(WarpCommand.MOVE);
			m["data"] = moveData;
			m["next"] = nextTurn;
			Send(m);
		}

		/// <summary>
		/// AppWarp reports the result to TurnBasedRoomListener.onStopGameDone. Here only a refusal
		/// comes back to the sender, as an onLog line. A stop that goes through gives him no
		/// answer.
		/// </summary>
		public void stopGame()
		{
			Send(Op(WarpCommand.STOP_GAME));
		}

		static JsonObject Op(string op) { return new JsonObject { ["op"] = op }; }

		static JsonObject RoomOp(string op, string roomId) { return new JsonObject { ["op"] = op, ["room"] = roomId }; }

		static JsonObject PropertiesJson(Dictionary<string, object> props)
		{
			return WarpWire.Properties(props.Select(p => new KeyValuePair<string, string>(p.Key, p.Value.ToString())));
		}

		static JsonObject Log(string message) { return new JsonObject { ["ev"] = WarpCommand.LOG, ["msg"] = message }; }

		// A request without a connection is dropped with a log line; a write that fails is left to the
		// reader, which reports the lost connection.
		void Send(JsonObject m)
		{
			StreamWriter w;
			lock (inbox)
				w = writer;
			if (w == null) {
				Enqueue(Log("Not connected: " + (string)m["op"] + " dropped"));
				return;
			}
			try {
				WarpWire.Write(w, m.ToJsonString());
			} catch (IOException) {
			} catch (ObjectDisposedException) {
			}
		}

		void Enqueue(JsonObject m)
		{
			lock (inbox)
				inbox.Enqueue(m);
		}

		#endregion

		#region dispatch

		// Hands what has arrived so far to the listeners; what the callbacks cause waits for the next call.
		public void Update()
		{
			int n;
			lock (inbox)
				n = inbox.Count;
			for (int i = 0; i < n; i++) {
				JsonObject m;
				lock (inbox)
					m = inbox.Dequeue();
				Dispatch(m);
			}
		}

		void Dispatch(JsonObject m)
		{
			string ev = (string)m["ev"];
			byte result = m["result"] == null ? WarpResponseResultCode.SUCCESS : (byte)m["result"];
			RoomData room = m["room"] == null ? null : Room(m["room"]);
			string sender = (string)m["sender"];
			switch (ev) {
			case WarpCommand.CONNECT:
				if (result == WarpResponseResultCode.SUCCESS || result == WarpResponseResultCode.SUCCESS_RECOVERED) {
					state = CONNECTED;
					sessionId = (int)m["session"];
				} else {
					Close();
					state = DISCONNECTED;
				}
				foreach (ConnectionRequestListener l in connectionListeners.ToArray())
					l.onConnectDone(new ConnectEvent(result));
				break;
			case WarpCommand.LOST:
				Close();
				if (closing) {
					closing = false;
					state = DISCONNECTED;
					foreach (ConnectionRequestListener l in connectionListeners.ToArray())
						l.onDisconnectDone(new ConnectEvent(WarpResponseResultCode.SUCCESS));
				} else {
					byte r = state == CONNECTED && recoveryAllowance > 0 ? WarpResponseResultCode.CONNECTION_ERROR_RECOVERABLE : WarpResponseResultCode.CONNECTION_ERR;
					state = DISCONNECTED;
					foreach (ConnectionRequestListener l in connectionListeners.ToArray())
						l.onConnectDone(new ConnectEvent(r));
				}
				break;
			case WarpCommand.LOG:
				foreach (ConnectionRequestListener l in connectionListeners.ToArray())
					l.onLog((string)m["msg"]);
				break;

			case WarpCommand.JOIN_LOBBY:
				foreach (LobbyRequestListener l in lobbyListeners.ToArray())
					l.onJoinLobbyDone(new LobbyEvent(result));
				break;
			case WarpCommand.SUBSCRIBE_LOBBY:
				foreach (LobbyRequestListener l in lobbyListeners.ToArray())
					l.onSubscribeLobbyDone(new LobbyEvent(result));
				break;
			case WarpCommand.UNSUBSCRIBE_LOBBY:
				foreach (LobbyRequestListener l in lobbyListeners.ToArray())
					l.onUnSubscribeLobbyDone(new LobbyEvent(result));
				break;

			case WarpCommand.CREATE_ROOM:
				foreach (ZoneRequestListener l in zoneListeners.ToArray())
					l.onCreateRoomDone(new RoomEvent(result, room));
				break;
			case WarpCommand.DELETE_ROOM:
				foreach (ZoneRequestListener l in zoneListeners.ToArray())
					l.onDeleteRoomDone(new RoomEvent(result, room));
				break;
			case WarpCommand.ALL_ROOMS:
				foreach (ZoneRequestListener l in zoneListeners.ToArray())
					l.onGetAllRoomsDone(new AllRoomsEvent(result, WarpWire.Strings(m["ids"])));
				break;
			case WarpCommand.ONLINE_USERS:
				foreach (ZoneRequestListener l in zoneListeners.ToArray())
					l.onGetOnlineUsersDone(new AllUsersEvent(WarpWire.Strings(m["users"])));
				break;
			case WarpCommand.LIVE_USER:
				foreach (ZoneRequestListener l in zoneListeners.ToArray())
					l.onGetLiveUserInfoDone(UserInfo(m, result));
				break;
			case WarpCommand.SET_USER_DATA:
				foreach (ZoneRequestListener l in zoneListeners.ToArray())
					l.onSetCustomUserDataDone(UserInfo(m, result));
				break;

			case WarpCommand.JOIN_ROOM:
				foreach (RoomRequestListener l in roomListeners.ToArray())
					l.onJoinRoomDone(new RoomEvent(result, room));
				break;
			case WarpCommand.LEAVE_ROOM:
				foreach (RoomRequestListener l in roomListeners.ToArray())
					l.onLeaveRoomDone(new RoomEvent(result, room));
				break;
			case WarpCommand.SUBSCRIBE_ROOM:
				foreach (RoomRequestListener l in roomListeners.ToArray())
					l.onSubscribeRoomDone(new RoomEvent(result, room));
				break;
			case WarpCommand.UNSUBSCRIBE_ROOM:
				foreach (RoomRequestListener l in roomListeners.ToArray())
					l.onUnSubscribeRoomDone(new RoomEvent(result, room));
				break;
			case WarpCommand.LIVE_ROOM:
				string[] users = m["users"] == null ? null : WarpWire.Strings(m["users"]);
				Dictionary<string, object> props = m["props"] == null ? null
					: WarpWire.Properties(m["props"]).ToDictionary(p => p.Key, p => (object)p.Value);
				foreach (RoomRequestListener l in roomListeners.ToArray())
					l.onGetLiveRoomInfoDone(new LiveRoomInfoEvent(result, room, users, props));
				break;

			case WarpCommand.CHAT:
				if (sender == null) {
					foreach (ChatRequestListener l in chatListeners.ToArray())
						l.onSendChatDone(result);
				} else {
					foreach (NotifyListener l in notifyListeners.ToArray())
						l.onChatReceived(new ChatEvent(sender, (string)m["msg"]));
				}
				break;
			case WarpCommand.PRIVATE_CHAT:
				if (sender == null) {
					foreach (ChatRequestListener l in chatListeners.ToArray())
						l.onSendPrivateChatDone(result);
				} else {
					foreach (NotifyListener l in notifyListeners.ToArray())
						l.onPrivateChatReceived(sender, (string)m["msg"]);
				}
				break;
			case WarpCommand.UPDATE:
				if (sender == null) {
					foreach (UpdateRequestListener l in updateListeners.ToArray())
						l.onSendUpdateDone(result);
				} else {
					foreach (NotifyListener l in notifyListeners.ToArray())
						l.onUpdatePeersReceived(new UpdateEvent(Convert.FromBase64String((string)m["data"])));
				}
				break;

			case WarpCommand.ROOM_CREATED:
				foreach (NotifyListener l in notifyListeners.ToArray())
					l.onRoomCreated(room);
				break;
			case WarpCommand.ROOM_DESTROYED:
				foreach (NotifyListener l in notifyListeners.ToArray())
					l.onRoomDestroyed(room);
				break;
			case WarpCommand.USER_JOINED_ROOM:
				foreach (NotifyListener l in notifyListeners.ToArray())
					l.onUserJoinedRoom(room, (string)m["user"]);
				break;
			case WarpCommand.USER_LEFT_ROOM:
				foreach (NotifyListener l in notifyListeners.ToArray())
					l.onUserLeftRoom(room, (string)m["user"]);
				break;
			case WarpCommand.USER_JOINED_LOBBY:
				// An empty LobbyData is passed here, while AppWarp fills in the lobby's details.
				foreach (NotifyListener l in notifyListeners.ToArray())
					l.onUserJoinedLobby(new LobbyData(), (string)m["user"]);
				break;
			case WarpCommand.USER_LEFT_LOBBY:
				foreach (NotifyListener l in notifyListeners.ToArray())
					l.onUserLeftLobby(new LobbyData(), (string)m["user"]);
				break;
			case WarpCommand.GAME_STARTED:
				foreach (NotifyListener l in notifyListeners.ToArray())
					l.onGameStarted((string)m["data"], room.getId(), (string)m["next"]);
				break;
			case WarpCommand.MOVE:
				foreach (NotifyListener l in notifyListeners.ToArray())
					l.onMoveCompleted(new MoveEvent(sender, (string)m["data"], (string)m["next"], room.getId()));
				break;
			case WarpCommand.GAME_STOPPED:
				foreach (NotifyListener l in notifyListeners.ToArray())
					l.onGameStopped(sender, room.getId());
				break;
			case WarpCommand.USER_PAUSED:
				foreach (NotifyListener l in notifyListeners.ToArray())
					l.onUserPaused((string)m["loc"], (bool)m["lobby"], (string)m["user"]);
				break;
			case WarpCommand.USER_RESUMED:
				foreach (NotifyListener l in notifyListeners.ToArray())
					l.onUserResumed((string)m["loc"], (bool)m["lobby"], (string)m["user"]);
				break;
			}
		}

		static RoomData Room(JsonNode n)
		{
			return new RoomData((string)n["id"], (string)n["name"], (string)n["owner"], n["max"] == null ? 0 : (int)n["max"]);
		}

		static LiveUserInfoEvent UserInfo(JsonObject m, byte result)
		{
			return new LiveUserInfoEvent(result, (string)m["user"], (string)m["data"], m["lobby"] != null && (bool)m["lobby"], (string)m["loc"]);
		}

		#endregion
	}
}
