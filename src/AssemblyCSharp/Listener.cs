/*
 * Receives every WarpClient callback in one object; most callbacks only prepend a line to a text
 * log read through getDebug. Successful callbacks drive the session forward: connect leads to
 * subscribing the lobby, then joining it, then fetching rooms and online users. A room-created
 * notice makes the client unsubscribe the lobby and join that room, which leads to subscribing the
 * room and requesting live room info. Before the game starts, live room info that shows two joined
 * users starts the game. Afterwards, it rebuilds GlobalContext.players and players_Score, using
 * the last move that onMoveCompleted stored. onGameStarted and onMoveCompleted set
 * GlobalContext.isLocalMove by comparing the next turn with the local username.
 */
using System;
using System.Collections.Generic;
using com.shephertz.app42.gaming.multiplayer.client;
using com.shephertz.app42.gaming.multiplayer.client.events;
using com.shephertz.app42.gaming.multiplayer.client.listener;
using com.shephertz.app42.gaming.multiplayer.client.message;
using UnityEngine;

namespace AssemblyCSharp
{
	public class Listener : ConnectionRequestListener, ChatRequestListener, LobbyRequestListener, NotifyListener, RoomRequestListener, UpdateRequestListener, ZoneRequestListener
	{
		/// <summary>
		/// Set to 1 after a successful lobby or room join; sendMsg sends chat only in that state.
		/// </summary>
		public int state;
		string debug = string.Empty;
		/// <summary>
		/// preScore and preUser hold the last move's data and sender, recorded by onMoveCompleted
		/// and written into that player's score slot on the next room-info refresh.
		/// </summary>
		private string preScore = "0";
		private string preUser = string.Empty;
		/// <summary>
		/// Switches onGetLiveRoomInfoDone from waiting for players to refreshing scores. It is set
		/// by the two-player check there and by onGameStarted.
		/// </summary>
		private bool gameStarted;

		public Listener ()
		{

		}

		void Log (string msg)
		{
			// Prepends, so getDebug returns the newest entry first.
			debug = msg + "\n" + debug;
		}

		public string getDebug ()
		{
			return debug;
		}

		#region connectionRequestListener

		public void onConnectDone (ConnectEvent eventObj)
		{
			// First link of the chain: only a successful connect subscribes to the lobby, and
			// onSubscribeLobbyDone then joins it.
			if (eventObj.getResult () == WarpResponseResultCode.SUCCESS) {
				WarpClient.GetInstance ().SubscribeLobby ();
			}
			Log ("onConnectDone : " + eventObj.getResult ());
		}
		public void onInitUDPDone (byte res)
		{
		}
		public void onLog (string message)
		{
			Log (message);
		}

		public void onDisconnectDone (ConnectEvent eventObj)
		{
			Log ("onDisconnectDone : " + eventObj.getResult ());
		}

		#endregion

		#region lobbyRequestListener

		public void onJoinLobbyDone (LobbyEvent eventObj)
		{
			Log ("onJoinLobbyDone : " + eventObj.getResult ());
			if (eventObj.getResult() == WarpResponseResultCode.SUCCESS) {
				state = 1;
				// The local name recorded here is what the turn checks compare against nextTurn.
				GlobalContext.localUsername = MyTest.username;
				WarpClient.GetInstance().GetAllRooms();
				WarpClient.GetInstance().GetOnlineUsers();
			}
		}

		public void onLeaveLobbyDone (LobbyEvent eventObj)
		{
			Log ("onLeaveLobbyDone : " + eventObj.getResult ());
		}

		public void onSubscribeLobbyDone (LobbyEvent eventObj)
		{
			Log ("onSubscribeLobbyDone : " + eventObj.getResult ());
			if (eventObj.getResult () == WarpResponseResultCode.SUCCESS) {
				WarpClient.GetInstance ().JoinLobby();
			}
		}

		public void onUnSubscribeLobbyDone (LobbyEvent eventObj)
		{
			Log ("onUnSubscribeLobbyDone : " + eventObj.getResult ());
		}

		public void onGetLiveLobbyInfoDone (LiveRoomInfoEvent eventObj)
		{
			Log ("onGetLiveLobbyInfoDone : " + eventObj.getResult ());
		}

		#endregion

		#region roomRequestListener

		public void onDeleteRoomDone (RoomEvent eventObj)
		{
			Log ("onDeleteRoomDone : " + eventObj.getResult ());
		}

		public void onGetAllRoomsDone (AllRoomsEvent eventObj)
		{
			Log ("onGetAllRoomsDone : " + eventObj.getResult ());
			string roomNames = string.Empty;
			// Joins all room ids with " ## " into one log line.
			for (int i = 0; i < eventObj.getRoomIds().Length; i++)
			{
				roomNames += eventObj.getRoomIds()[i] + " ## ";
			}
			Log ("Available rooms : " + roomNames);
		}

		public void onCreateRoomDone (RoomEvent eventObj)
		{
			Log ("onCreateRoomDone : " + eventObj.getResult ());
		}

		public void onGetOnlineUsersDone (AllUsersEvent eventObj)
		{
			// Logs only the first name in the returned array.
			Log ("onGetOnlineUsersDone : " + eventObj.getUserNames()[0]);
		}

		public void onGetLiveUserInfoDone (LiveUserInfoEvent eventObj)
		{
			Log ("onGetLiveUserInfoDone : " + eventObj.getName ());
		}

		public void onSetCustomUserDataDone (LiveUserInfoEvent eventObj)
		{
			Log ("onSetCustomUserDataDone : " + eventObj.getResult ());
		}

		public void onGetMatchedRoomsDone (MatchedRoomsEvent eventObj)
		{
			if(eventObj.getResult() == WarpResponseResultCode.SUCCESS)
			{
				//handle get matched rooms success case
				Log ("GetMatchedRooms event received with success status");
				foreach(RoomData eventRoomData in eventObj.getRoomsData())
				{
					//Log room id
					Log("Room ID:" + eventRoomData.getId());
				}
			}
		}

		public void onSubscribeRoomDone (RoomEvent eventObj)
		{
			if (eventObj.getResult () == WarpResponseResultCode.SUCCESS) {
				// Room info requested here arrives in onGetLiveRoomInfoDone.
				WarpClient.GetInstance ().GetLiveRoomInfo (eventObj.getData().getId());
			}
			Log ("onSubscribeRoomDone : " + eventObj.getResult ());
		}

		public void onUnSubscribeRoomDone (RoomEvent eventObj)
		{
			Log ("onUnSubscribeRoomDone : " +eventObj.getResult ());
		}

		public void onJoinRoomDone (RoomEvent eventObj)
		{
			if (eventObj.getResult() == WarpResponseResultCode.SUCCESS) {
				state = 1;
				// A successful join subscribes the room, continuing in onSubscribeRoomDone.
				WarpClient.GetInstance().SubscribeRoom(eventObj.getData().getId());
			}
			Log ("onJoinRoomDone : " + eventObj.getResult () );
		}

		public void onLockPropertiesDone (byte result)
		{
			Log ("onLockPropertiesDone : " + result);
		}

		public void onUnlockPropertiesDone (byte result)
		{
			Log ("onUnlockPropertiesDone : " + result);
		}

		public void onLeaveRoomDone (RoomEvent eventObj)
		{
			Log ("onLeaveRoomDone : " + eventObj.getResult ());
		}

		public void onGetLiveRoomInfoDone (LiveRoomInfoEvent eventObj)
		{
			Log ("onGetLiveRoomInfoDone : " + eventObj.getResult());
			// While waiting, the joined users are logged, and a count of exactly two starts the
			// game. Because onUserJoinedRoom re-requests room info, the second arrival reaches
			// this check.
			if (!gameStarted) {
				string playersList = string.Empty;
				for (int i = 0; i < eventObj.getJoinedUsers().Length; i++)
				{
					playersList += eventObj.getJoinedUsers()[i] + " ";
				}
				Log ("Joined users : " + playersList);
				if (eventObj.getJoinedUsers().Length == 2) {
					Log ("2 users has joined the game. game will now start");
					Log ("got master");
					gameStarted = true;
					WarpClient.GetInstance().startGame();
				}
			} else {
				// The players array is rebuilt on every refresh, but players_Score is reallocated
				// only when shorter than 2, so earlier scores carry over.
				GlobalContext.players = new string[eventObj.getJoinedUsers().Length];
				if(GlobalContext.players_Score.Length < 2)
				{
					GlobalContext.players_Score = new string[eventObj.getJoinedUsers().Length];
				}
				for (int index = 0; index < eventObj.getJoinedUsers().Length; index++) {
					GlobalContext.players [index] = eventObj.getJoinedUsers () [index];
					// Empty score slots default to "0". Then the slot whose user matches preUser
					// takes preScore: with preUser "b", preScore "40" and joined users ["a","b"],
					// a fresh array ends as ["0","40"].
					if(GlobalContext.players_Score[index] == null)
					{
						GlobalContext.players_Score [index] = "0";
					}
					if(eventObj.getJoinedUsers()[index].Equals(preUser))
					{
						GlobalContext.players_Score[index] = preScore;
					}
				}
			}
		}

		public void onSetCustomRoomDataDone (LiveRoomInfoEvent eventObj)
		{
			Log ("onSetCustomRoomDataDone : " + eventObj.getResult ());
		}

		public void onUpdatePropertyDone (LiveRoomInfoEvent eventObj)
		{
			if (eventObj.getResult () == WarpResponseResultCode.SUCCESS) {
				//handle update property success case
				Log ("UpdateProperty event received with success status");

			} else {
				//updation of property failed handle error code 
				Log ("Update Propert event received with fail status. Status is :" + eventObj.getResult ().ToString ());
			}
		}

		#endregion

		#region chatRequestListener

		public void onSendChatDone (byte result)
		{
			Log ("onSendChatDone result : " + result);
		}

		public void onSendPrivateChatDone (byte result)
		{
			Log ("onSendPrivateChatDone : " + result);
		}

		#endregion

		#region updateRequestListener

		public void onSendUpdateDone (byte result)
		{
		}

		public void onSendPrivateUpdateDone (byte result)
		{
			Log ("onSendPrivateUpdateDone : " + result);
		}

		#endregion

		#region NotifyListener

		public void onRoomCreated (RoomData eventObj)
		{
			Log ("onRoomCreated " + eventObj.getId() + " " + eventObj.getRoomOwner());
			// Every room-created notice stops lobby updates and joins that room; the flow
			// continues in onJoinRoomDone.
			WarpClient.GetInstance().UnsubscribeLobby();
			WarpClient.GetInstance().JoinRoom (eventObj.getId());
		}

		public void onPrivateUpdateReceived (string sender, byte[] update, bool fromUdp)
		{
			Log ("onPrivateUpdate");
		}

		public void onRoomDestroyed (RoomData eventObj)
		{
			Log ("onRoomDestroyed");
		}

		public void onUserLeftRoom (RoomData eventObj, string username)
		{
			Log ("onUserLeftRoom : " + username);
		}

		public void onUserJoinedRoom (RoomData eventObj, string username)
		{
			Log ("onUserJoinedRoom : " + username);
			// Re-fetching room info on each join lets the player list and start check see the new
			// user.
			WarpClient.GetInstance ().GetLiveRoomInfo (eventObj.getId());
		}

		public void onUserLeftLobby (LobbyData eventObj, string username)
		{
			Log ("onUserLeftLobby : " + username);
		}

		public void onUserJoinedLobby (LobbyData eventObj, string username)
		{
			Log ("onUserJoinedLobby : " + username);
		}

		public void onUserChangeRoomProperty (RoomData roomData, string sender, Dictionary<string, object> properties, Dictionary<string, string> lockedPropertiesTable)
		{
			
			Log ("onUserChangeRoomProperty : " + sender);
		}

		public void onPrivateChatReceived (string sender, string message)
		{
			Log ("onPrivateChatReceived : " + sender);
		}

		public void onMoveCompleted (MoveEvent move)
		{
			Log ("onMoveCompleted by : " + move.getSender ());
			Log ("next Turn : " + move.getNextTurn ());
			// Turn ownership is recomputed from each move's next-turn name.
			if(move.getNextTurn().Equals(GlobalContext.localUsername))
			{
				GlobalContext.isLocalMove = true;
			} else {
				GlobalContext.isLocalMove = false;
			}
			// Stored before the info request below, so the refresh it triggers can apply this
			// move's data as the sender's score.
			preUser = move.getSender ();
			preScore = move.getMoveData ();
			WarpClient.GetInstance().GetLiveRoomInfo(move.getRoomId());
		}

		public void onChatReceived(ChatEvent eventObj)
		{
			Log (eventObj.getSender() + " sended " + eventObj.getMessage());

			com.shephertz.app42.gaming.multiplayer.client.SimpleJSON.JSONNode parsedMessageJson = com.shephertz.app42.gaming.multiplayer.client.SimpleJSON.JSON.Parse (eventObj.getMessage() );
		}

		public void onUpdatePeersReceived(UpdateEvent eventObj)
		{
			Log ("onUpdatePeersReceived");
		}

		public void onUserChangeRoomProperty(RoomData roomData, string sender, Dictionary<string, object> properties)
		{
			Log ("Notification for User Changed Room Propert received");
			
			//Log room id for which notification has come
			Log (roomData.getId());
			
			//Log user name information
			Log (sender);
			
			//Log properties table.
			foreach(KeyValuePair<string, object> pair in properties)
			{
				Log("KEY:"+pair.Key);
				// Each property value is logged through its own ToString.
				Log("VALUE:"+pair.Value.ToString());
			}
		}

		#endregion

		public void sendMsg(string msg)
		{
			// Chat is sent only after a successful lobby or room join; otherwise the message is
			// dropped without any log.
			if (state==1)
			{

				WarpClient.GetInstance().SendChat(msg);
			}
		}

		public void onUserPaused(string a,bool b,string c)
		{			
		}
		public void onUserResumed(string a,bool b,string c)
		{			
		}
		public void onGameStarted(string started,string id,string nextTurn)
		{
			Log ("Game has started. Next turn : " + nextTurn);
			Log ("Started = " + started);
			// Sets the same turn flag as onMoveCompleted, so the first turn is known before any
			// move arrives.
			if(nextTurn.Equals(GlobalContext.localUsername))
			{
				GlobalContext.isLocalMove = true;
			} else {
				GlobalContext.isLocalMove = false;
			}
			// Marks the game as started even on a client whose room-info check never saw two
			// users, so its later refreshes update scores.
			gameStarted = true;
		}
		
		public void onGameStopped(string a,string b)
		{			
		}

		public void onInvokeZoneRPCDone(RPCEvent rEvent)
		{			
		}
		public void onInvokeRoomRPCDone (RPCEvent rEvent)
		{			
		}
		public void onDeleteRoomDone(RPCEvent rEvent)
		{			
		}
	}

}
