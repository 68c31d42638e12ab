/*
 * Implements the AppWarp client listener interfaces and turns their callbacks into changes in the
 * shared GameData statics, GUIManager screens, PokerManager game steps and the ConnectionJob list
 * of pending requests. Many callbacks issue the next request in a chain: a connect success joins
 * the lobby, a lobby join subscribes to it, a room join subscribes to the room, and the room
 * subscription asks for the room's live info. One live-room-info callback and one live-user-info
 * callback answer several kinds of request. Public boolean flags set before each request decide
 * how the reply is read, and they are checked in a fixed order. Incoming chats and binary updates
 * are passed on as strings to AppWarpManager's message processors.
 */
using UnityEngine;
using com.shephertz.app42.gaming.multiplayer.client;
using System.Collections.Generic;
using com.shephertz.app42.gaming.multiplayer.client.events;
using com.shephertz.app42.gaming.multiplayer.client.listener;
using System;
using SimpleJSON;

namespace AssemblyCSharp
{
	/// <summary>
	/// One object serves all seven listener interfaces, so fields such as the request flags below
	/// are shared by connection, room, chat and notification callbacks.
	/// </summary>
	public class AppWarpListener : 
	ConnectionRequestListener
	,ChatRequestListener
	,LobbyRequestListener
	,NotifyListener
	,RoomRequestListener
	,UpdateRequestListener
	,ZoneRequestListener
	{
		/// <summary>
		/// Gates sendMsg: public chat goes out only while this is 1.
		/// </summary>
		public int state = 0;
		/// <summary>
		/// When set, the next recoverable connection error drops the connection instead of
		/// recovering it. It is cleared after that use and after any successful connect or
		/// recovery.
		/// </summary>
		public bool doDisconnect;
		private string debug = string.Empty;
		private bool alternateTry;
		/// <summary>
		/// Set just before a disconnect forced by a CONNECTION_ERR result, so the following
		/// successful onDisconnectDone clears it instead of sending the user back to the main menu.
		/// </summary>
		private bool justDisconnect;
		/// <summary>
		/// Index into GameData.room_ids of the next room whose live info is expected while the room
		/// list is built; the fallback branch of onGetLiveRoomInfoDone uses it to know which room a
		/// reply belongs to.
		/// </summary>
		private int no_of_roominfo_collected;
		/// <summary>
		/// Number of live-user-info replies still to be read as new table players; each such reply
		/// decrements it.
		/// </summary>
		public int addingPlayerOnTable;
		/// <summary>
		/// settingUserBalance and checkingMyInfo pick how the next onGetLiveUserInfoDone reply is
		/// read, and each is cleared once its reply is handled.
		/// </summary>
		public bool settingUserBalance;
		public bool gettingFBFrndsStatus;
		/// <summary>
		/// Facebook friends whose live info is still awaited; every reply, with or without live
		/// info, decrements it, and dropping below 1 ends the query and refreshes a friends list.
		/// </summary>
		public int fbFrndsToGet;
		public bool checkingMyInfo;
		/// <summary>
		/// This flag and the admin flags below pick how the next onGetLiveRoomInfoDone reply is
		/// read, and each is cleared as soon as its reply is handled.
		/// </summary>
		public bool requesting4SingleRoomInfo;
		public bool requesting4NewAdmin;
		public bool requesting4NextAdmin;
		public bool setAdminMutually;
		/// <summary>
		/// Raised by onSubscribeRoomDone right before it asks for the joined room's info, and
		/// checked first in onGetLiveRoomInfoDone.
		/// </summary>
		public bool savingJoinedRoomInfo;
		
		
		public AppWarpListener ()
		{
		}

		/// <summary>
		/// Prepends each message, so the newest lines come first and the truncation below drops the
		/// oldest text. For example, adding a 20-character line to a 990-character log gives 20 + 1
		/// + 990 = 1011 characters, and the last 11 are cut.
		/// </summary>
		private void Log(string msg) {
			debug = msg + "\n" + debug;
			
			if (debug.Length > 1000) { // Restrict to 1000 bytes to prevent memory problems
				debug = debug.Substring(0, 1000); // Keep first x number of characters.
			}
		}
		/// <summary>
		/// Returns the newest-first log kept by Log, at most 1000 characters long.
		/// </summary>
		public string getDebug() {
			return debug;
		}


		/// <summary>
		/// Branches on the connect result. Success starts the lobby chain; the error results retry,
		/// recover or disconnect depending on the result, on doDisconnect and on the client's
		/// connection state.
		/// </summary>
		public void onConnectDone(ConnectEvent eventObj) {

			Log("onConnectDone : "+eventObj.getResult());

			if(eventObj.getResult() == WarpResponseResultCode.SUCCESS ) { 
				// The connect job is swapped for a join-lobby job, so ConnectionJob tracks the one
				// request now pending; onJoinLobbyDone removes it.
				ConnectionJob.instance.RemoveJob(ConnectionJob.serverConectJob);
				GameData.isConnectedToServer = true;
				GameData.isGameHalt = false;
				WarpClient.GetInstance().JoinLobby();
				ConnectionJob.instance.AddJob(ConnectionJob.joinLobbyJob);
			
				GUIManager.instance.ToLobbyWindow();

				doDisconnect = false;

				// PlayerPrefs keeps the session id across restarts of the app.
				PlayerPrefs.SetInt("SessionID",WarpClient.GetInstance().GetSessionId());
				PlayerPrefs.Save();

				GameData.user_totalLogin ++;

				if(GameData.isLogedinWithFB){
                    App42Manager.instance.UpdateUserInfo();
				}

				Debug.LogWarning("Total login number increased to "+GameData.user_totalLogin);
			}
			else if(eventObj.getResult() == WarpResponseResultCode.AUTH_ERROR) {
				GameData.isConnectedToServer = false;
				alternateTry = !alternateTry;
				// An auth failure marks the client offline and asks AppWarpManager to retry the
				// connection.
				AppWarpManager.instance.FireRetryConnection();
			}
			else if(eventObj.getResult()==WarpResponseResultCode.CONNECTION_ERROR_RECOVERABLE) {
				GUIManager.instance.ShowLogMessage("Trying to recover the connection");
				
				// Halting the game stops the move and game-start callbacks from driving the turn
				// counter until a connect or a room join clears the halt.
				GameData.isGameHalt = true;
				
				GameData.isConnectedToServer = false;
				GameData.isReady = false;
				AppWarpManager.instance.AutoDisconnect();
				// With doDisconnect set, the connection is dropped instead of recovered. At
				// connection state 0 only a new connect is flagged; otherwise Disconnect is
				// called. Either way the flag is cleared, so the next recoverable error recovers.
				if(doDisconnect){
					if(WarpClient.GetInstance().GetConnectionState()==0){
						AppWarpManager.instance.tryToConnect=true;
					}
					else WarpClient.GetInstance().Disconnect();
					doDisconnect = false;
				}
				else WarpClient.GetInstance().RecoverConnection();
			}
			else if(eventObj.getResult()==WarpResponseResultCode.SUCCESS_RECOVERED) {
				// Unlike a fresh connect, a recovered connection starts no lobby join; only the
				// connect job and the reconnect flags are cleared.
				ConnectionJob.instance.RemoveJob(ConnectionJob.serverConectJob);
				GUIManager.instance.ShowLogMessage("Connection Successfully Recovered");
				AppWarpManager.instance.recoveryDone = true;

				GameData.isConnectedToServer = true;
				AppWarpManager.instance.tryToReconnect = false;
				doDisconnect = false;
			}
			else if(eventObj.getResult()==WarpResponseResultCode.CONNECTION_ERR) {
				GUIManager.instance.ShowLogMessage("You Have Been Disconnected");
				GameData.isConnectedToServer = false;
				
				// At connection state 0 a reconnect is flagged. Otherwise justDisconnect marks the
				// coming disconnect, so onDisconnectDone does not also send the user to the main
				// menu.
				if(WarpClient.GetInstance().GetConnectionState()==0){
					AppWarpManager.instance.tryToConnect=true;
				}
				else {
					justDisconnect = true;
					AppWarpManager.instance.DisconnectFromServer();
				}
			}
			else if(eventObj.getResult() == WarpResponseResultCode.BAD_REQUEST){
				// A bad request flags a reconnect only when the connection state is 0; otherwise
				// nothing is done.
				if(WarpClient.GetInstance().GetConnectionState()==0){
					AppWarpManager.instance.tryToConnect=true;
				}
			}
		}
		
		/// <summary>
		/// Clears the joined room, seat, admin and game state and resets the GUI and poker state,
		/// but only when the user is on neither the main menu nor the login window. Unless the
		/// login window is showing, it then asks for a reconnect.
		/// </summary>
		public void ReturnToMainMenu() {
			if(GUIManager.instance.currWindow!=GUIManager.instance.WindowMainMenu && GUIManager.instance.currWindow!=GUIManager.instance.WindowLogin){
				GUIManager.instance.GoToMainMenu();
				GameData.joinedRoomAdd = string.Empty;
				GameData.joinedRoomInfo = null;
				GameData.roomPlayers.Clear();
				GameData.roomPlayers_Playing.Clear();
				
				GameData.admin_id = string.Empty;
				GameData.isUserAdmin = false;
				
				GameData.isPlaying = false;
				GameData.isSitting = false;
				GameData.hasGameStarted = false;
				
				GameData.thisPokerPlayerID = -1;
				
				GUIManager.instance.StartCoroutine(GUIManager.instance.ResetSeats());
				GUIManager.instance.DeactivateAllWindow();
				GUIManager.instance.Reset();
				
				PokerManager.instance.Reset(false);
			}
			
			if(GUIManager.instance.currWindow!=GUIManager.instance.WindowLogin){
				AppWarpManager.instance.FireRetryConnection();
			}

		}

		public void onInitUDPDone(byte res) {
		}

		public void onLog(string message) {
			Log(message);
		}

		/// <summary>
		/// A successful disconnect either consumes justDisconnect or sets
		/// AppWarpManager.returnToMM. A failed one calls Disconnect again, which leads back here.
		/// </summary>
		public void onDisconnectDone(ConnectEvent eventObj) {

			if(eventObj.getResult() == WarpResponseResultCode.SUCCESS ) {

				GameData.isConnectedToServer = false;

				if(justDisconnect){
					justDisconnect = false;
				}
				else AppWarpManager.instance.returnToMM = true;
			}
			else
			{
				WarpClient.GetInstance().Disconnect();
			}
		}

		/// <summary>
		/// On success the join-lobby job is swapped for a subscribe-lobby job before subscribing.
		/// Each failure simply repeats JoinLobby.
		/// </summary>
		public void onJoinLobbyDone(LobbyEvent eventObj) {

			Log("onJoinLobbyDone : "+eventObj.getResult());
			
			if(eventObj.getResult() == WarpResponseResultCode.SUCCESS ) {
				ConnectionJob.instance.RemoveJob(ConnectionJob.joinLobbyJob);
				WarpClient.GetInstance().SubscribeLobby();
				ConnectionJob.instance.AddJob(ConnectionJob.subsLobbyJob);
			} else {
				WarpClient.GetInstance().JoinLobby();
			}
		}

		public void onLeaveLobbyDone(LobbyEvent eventObj) {
			Log("onLeaveLobbyDone : "+eventObj.getResult());
		}
		
		/// <summary>
		/// Ends the connect chain by removing the subscribe job; a failure subscribes again.
		/// </summary>
		public void onSubscribeLobbyDone(LobbyEvent eventObj) {
			Log("onSubscribeLobbyDone : "+eventObj.getResult());
			
			if(eventObj.getResult() == WarpResponseResultCode.SUCCESS ) {
				ConnectionJob.instance.RemoveJob(ConnectionJob.subsLobbyJob);
			} else {
				WarpClient.GetInstance().SubscribeLobby();
			}

		}

		public void onUnSubscribeLobbyDone(LobbyEvent eventObj) {
			Log("onUnSubscribeLobbyDone : "+eventObj.getResult());
		}
		
		public void onGetLiveLobbyInfoDone(LiveRoomInfoEvent eventObj) {
			Log("onGetLiveLobbyInfoDone : "+eventObj.getResult());
		}

		public void onDeleteRoomDone(RoomEvent eventObj) {
			Log("onDeleteRoomDone : "+eventObj.getResult());
		}
		
		/// <summary>
		/// Starts a sequential walk over all room ids. Only the first room's live info is requested
		/// here, and each reply in the fallback branch of onGetLiveRoomInfoDone requests the next,
		/// so room_infos fills in id order. With zero rooms the tables are refreshed at once.
		/// </summary>
		public void onGetAllRoomsDone(AllRoomsEvent eventObj) {
			Log("onGetAllRoomsDone : "+eventObj.getResult());
            ConnectionJob.instance.RemoveJob(ConnectionJob.roomListJob);

			GameData.room_ids = eventObj.getRoomIds();
			GameData.room_count = GameData.room_ids.Length;
			// The counter and room_infos must be reset before the first request, because replies
			// are matched to ids by this counter.
			no_of_roominfo_collected = 0;
			GameData.room_infos.Clear();
            ConnectionJob.instance.AddJob(ConnectionJob.liveRoomInfoJob);
			if(no_of_roominfo_collected < GameData.room_count) {
				WarpClient.GetInstance().GetLiveRoomInfo(GameData.room_ids[no_of_roominfo_collected]);
			} else {
				GUIManager.instance.UpdateAllTable();
				ConnectionJob.instance.RemoveJob(ConnectionJob.liveRoomInfoJob);
				if(GameData.onFrndsTableWindow){
					GUIManager.instance.CheckForFriends();
				}
			}
		}
		
		/// <summary>
		/// A successfully created room is handed to AppWarpManager.ConnectToRoom with the same
		/// target properties used to create it.
		/// </summary>
		public void onCreateRoomDone(RoomEvent eventObj) {
			Log("onCreateRoomDone : "+eventObj.getResult());
			if(eventObj.getResult() == WarpResponseResultCode.SUCCESS ) {
				AppWarpManager.instance.ConnectToRoom(GameData.target_room_properties);
			}
		}

        /// <summary>
        /// Logs only the first online user name, or an empty string when the list is null or empty.
        /// </summary>
        public void onGetOnlineUsersDone(AllUsersEvent eventObj) {
			Log("onGetOnlineUsersDone : "+(eventObj.getUserNames() != null && eventObj.getUserNames().Length > 0 ? eventObj.getUserNames()[0] : string.Empty));
		}
		
		/// <summary>
		/// Each reply first decrements AppWarpManager.frndsInfoToCollect. The flags are then tested
		/// in this order: own-info check, Facebook friend status, balance update, table player, and
		/// last the default friends-table scan. A failed result means the user has no live info,
		/// and only the friend counters advance.
		/// </summary>
		public void onGetLiveUserInfoDone(LiveUserInfoEvent eventObj) {
			AppWarpManager.instance.frndsInfoToCollect --;
			if(eventObj.getResult()==WarpResponseResultCode.SUCCESS) { //user has live info
				if(checkingMyInfo){
					// When the user is still listed in a room and is not looking at the game
					// table, that room is left; the flag is cleared either way.
					if(!eventObj.isLocationLobby() && GUIManager.instance.currWindow!=GUIManager.instance.WindowGameTable){
						//leave the last room
						WarpClient.GetInstance().LeaveRoom(eventObj.getLocationId());
					}
					checkingMyInfo = false;
				}
				
				else if(gettingFBFrndsStatus){
					fbFrndsToGet --;
					FacebookFriend f = new FacebookFriend(eventObj.getName(), eventObj.isLocationLobby(), eventObj.getLocationId());
					GameData.myFBFrnds.Add(f);
					GameData.onlineFriends.Add(eventObj.getName());
					// When the last awaited friend has answered, GUIManager.collectingOnlineFrnds
					// decides whether the online table or the offline list is rebuilt.
					if(fbFrndsToGet < 1){
						gettingFBFrndsStatus = false;
						if(GUIManager.instance.collectingOnlineFrnds){
							Debug.LogWarning("called form here");
							GUIManager.instance.UpdateOnlineFrndsTable();
						}
						else GUIManager.instance.PopulateOffLineFrndsList();
					}
				}
				
				else if(settingUserBalance && eventObj.getName() == GameData.user_id){
					settingUserBalance = false;
					JObject ob = (JObject) SimpleJSON.JSON.Parse(eventObj.getCustomData());
					ob.Add ("chips", GameData.user_inGameBalance.ToString());
					WarpClient.GetInstance().SetCustomUserData(GameData.user_id, ob.ToString());
				}
				
				else if(addingPlayerOnTable > 0){
					addingPlayerOnTable--;
					RoomPlayer p = new RoomPlayer();
					JObject ob = (JObject) SimpleJSON.JSON.Parse(eventObj.getCustomData());
					p.id = eventObj.getName();
					// Each field is read by splitting the node's text form on double quotes and
					// taking the piece after the first quote, so a string node printed as "abc"
					// yields abc; chips is then parsed as a 64-bit integer.
					p.name = ob["name"].ToString().Split('"')[1];
					string fb = ob["fblog"].ToString().Split('"')[1];
					// Any fblog value other than "0" counts as a Facebook login, and only then is
					// the picture url read.
					p.fblog = (fb == "0") ? false : true;
					p.chips = Int64.Parse(ob["chips"].ToString().Split('"')[1]);
					if(p.fblog){
						p.url = ob["url"].ToString().Split('"')[1];
						
					}
					GUIManager.instance.IEAddPlayerToTable(p);
					
					
					// The join notice goes through the same ShowMessage path as chat, built as
					// JSON with mtype and chat keys.
					JSONClass jc = new JSONClass();
					jc.Add ("mtype", GUIManager.MessageType.JoinRomm.ToString());
					jc.Add ("chat", p.name + " has Joined the Room");
					GUIManager.instance.ShowMessage(JSON.Parse(jc.ToString()));

				} else {
					// Default case: the user is an online friend, and the room they are in, if it
					// is not the lobby, is added to friends_room_ids once.
					GameData.onlineFriends.Add(eventObj.getName());
					if(!eventObj.isLocationLobby() && !GameData.friends_room_ids.Contains(eventObj.getLocationId())){
						GameData.friends_room_ids.Add(eventObj.getLocationId());
					}
					//the last friend's place is in: list the friends' tables
					if(GameData.onFrndsTableWindow && AppWarpManager.instance.frndsInfoToCollect < 1){
						GUIManager.instance.collectingFrndInfo = false;
						GUIManager.instance.UpdateFriendsTable();
					}
				}
			}
			else { //user have no live info
				// Without live info, a Facebook friend is counted as answered but is not added to
				// either list.
				if(gettingFBFrndsStatus){
					fbFrndsToGet --;
					
					if(fbFrndsToGet < 1){
						gettingFBFrndsStatus = false;
						if(GUIManager.instance.collectingOnlineFrnds){
							Debug.LogWarning("called from here");
							GUIManager.instance.UpdateOnlineFrndsTable();
						}
						else GUIManager.instance.PopulateOffLineFrndsList();
					}
				}
				else if(GameData.onFrndsTableWindow && AppWarpManager.instance.frndsInfoToCollect < 1){
					GUIManager.instance.collectingFrndInfo = false;
					GUIManager.instance.UpdateFriendsTable();
				}
			}
		}
		
		public void onSetCustomUserDataDone(LiveUserInfoEvent eventObj) {
			Log("onSetCustomUserDataDone : "+eventObj.getResult());
		}


		public void onGetMatchedRoomsDone(MatchedRoomsEvent eventObj) {
		}
		
		/// <summary>
		/// After a room subscription the room id is stored, the seat and play flags and the player
		/// list are reset, and savingJoinedRoomInfo is raised so the room-info reply is read as the
		/// joined room's details.
		/// </summary>
		public void onSubscribeRoomDone(RoomEvent eventObj) {
			Log("onSubscribeRoomDone : "+eventObj.getResult());
			if(eventObj.getResult() == WarpResponseResultCode.SUCCESS ) {
				GameData.joinedRoomAdd = eventObj.getData().getId();
				GameData.isSitting = false;
				GameData.isPlaying = false;
				GameData.roomPlayers.Clear();
				savingJoinedRoomInfo = true;
				WarpClient.GetInstance().GetLiveRoomInfo(eventObj.getData().getId());
			}

		}

		/// <summary>
		/// A room leave ends here after onLeaveRoomDone unsubscribes, and the lobby is subscribed
		/// again.
		/// </summary>
		public void onUnSubscribeRoomDone(RoomEvent eventObj) {
			Log("onUnSubscribeRoomDone : "+eventObj.getResult());
            WarpClient.GetInstance().SubscribeLobby();
		}

		/// <summary>
		/// Success swaps the lobby subscription for the room's and clears per-game data; the room
		/// details arrive later through onSubscribeRoomDone.
		/// </summary>
		public void onJoinRoomDone(RoomEvent eventObj) {
			if(eventObj.getResult() == WarpResponseResultCode.SUCCESS ) {

				GameData.joinedRoomAdd = eventObj.getData().getId();
				WarpClient.GetInstance().UnsubscribeLobby() ;
				//subscribing the room here
				WarpClient.GetInstance().SubscribeRoom(eventObj.getData().getId());


				GameData.isGameHalt = false ;
				GameData.isReady = false;
				GameData.isPlaying = false;

				GameData.GameID = string.Empty;
				GameData.moveList.Clear();
				GameData.user_inGameBalance = 0;
				GameData.user_inGameBaseBalance = 0;
				GUIManager.instance.Reset();
				GUIManager.instance.StartCoroutine(GUIManager.instance.ResetSeats());
				

			} else if(eventObj.getResult() == WarpResponseResultCode.RESOURCE_NOT_FOUND){
				
				// Unless Play Now was used, a turn room is created with the target Player count
				// plus 5 as its size. Reading room info subtracts the same 5, so Player 4 gives a
				// 9-user room shown as 4 seats. Play Now instead clears its flag and calls
				// JoinRoomInRange(1, 4, true).
				if(!GUIManager.instance.isPlayNowBtnHit) {
					int players = int.Parse(GameData.target_room_properties["Player"].ToString());
					players = players + 5;
					GameData.target_room_properties.Add("isEmpty","1");
					// The room name is TrunRoom followed by a random number from 0 to 999, since
					// the integer Random.Range excludes its upper bound.
					WarpClient.GetInstance().CreateTurnRoom("TrunRoom"+UnityEngine.Random.Range(0,1000).ToString(), GameData.user_id, players, GameData.target_room_properties, GameData.turnTime);
				}
				else{
					GUIManager.instance.isPlayNowBtnHit = false;
					WarpClient.GetInstance().JoinRoomInRange(1,4, true);
					
				}
			} else if(eventObj.getResult() == WarpResponseResultCode.BAD_REQUEST){
				// A bad request at connection state 2 starts a check of the user's own live info,
				// which leaves any room the user is still listed in (see onGetLiveUserInfoDone).
				if (WarpClient.GetInstance().GetConnectionState()== 2){
					checkingMyInfo = true;
					WarpClient.GetInstance().GetLiveUserInfo(GameData.user_id);
				}
			} else {
				NoInternet.instance.ShowMsg("some gg");
			}
		}

		public void onLockPropertiesDone(byte result) {

			Log("onLockPropertiesDone : "+result);

		}

		public void onUnlockPropertiesDone(byte result) {
			Log("onUnlockPropertiesDone : "+result);

		}

		/// <summary>
		/// Success unsubscribes the room, and the chain continues in onUnSubscribeRoomDone. Failure
		/// goes straight back to the lobby subscription and tracks it as a job that
		/// onSubscribeLobbyDone removes.
		/// </summary>
		public void onLeaveRoomDone(RoomEvent eventObj) {
			Log("onLeaveRoomDone : "+eventObj.getResult());

			if( eventObj.getResult() == WarpResponseResultCode.SUCCESS ) {
				
				WarpClient.GetInstance().UnsubscribeRoom(eventObj.getData().getId());
				
			} else {
				ConnectionJob.instance.AddJob(ConnectionJob.subsLobbyJob);
				WarpClient.GetInstance().SubscribeLobby();
			}
		}

		/// <summary>
		/// The first flag that is set decides how this reply is read. With none set, the reply is
		/// taken as the next room of the room-list walk started in onGetAllRoomsDone.
		/// </summary>
		public void onGetLiveRoomInfoDone(LiveRoomInfoEvent eventObj) {
			Log("onGetLiveRoomInfoDone : "+eventObj.getResult());

			if(savingJoinedRoomInfo){
				
				savingJoinedRoomInfo = false;
				GameData.joinedRoomInfo = new RoomInfo();
				// The 5 extra users added when the room was created are taken off to get the table
				// size.
				GameData.joinedRoomInfo.maxUser = ((RoomEvent) eventObj).getData().getMaxUsers() - 5;
				GameData.joinedRoomInfo.properties = eventObj.getProperties();
				GameData.joinedRoomInfo.roomID = ((RoomEvent) eventObj).getData().getId();
				GameData.joinedRoomInfo.roomName = ((RoomEvent) eventObj).getData().getName();
				// A room with no joined users comes back as null, which is counted as 0.
				if(eventObj.getJoinedUsers() == null){
					GameData.joinedRoomInfo.userPlaying = 0;
				} else {
					GameData.joinedRoomInfo.userPlaying = eventObj.getJoinedUsers().Length;
				}
				
				
				(GUIManager.instance as GUIManager).FireWorksToDoAfterRoomJoin();
			} else if(setAdminMutually){
				setAdminMutually = false;

				// Scans from the last joined user back to the first and takes the first one who is
				// not paused as admin; if all are paused, no admin is set. For [a, b, c] with c
				// paused, b becomes admin.
				for( int i = eventObj.getJoinedUsers().Length - 1 ; i >= 0 ; i--) {
					if(!EventManager.instance.IsUserPaused(eventObj.getJoinedUsers()[i])){
						//select the admin
						GameData.admin_id = eventObj.getJoinedUsers()[i];
						
						//now sync up the admin update for current user
						if(GameData.user_id.Equals(GameData.admin_id)) {
							GameData.isUserAdmin = true;
							GUIManager.instance.customSwitch1 = false;
							GameData.isPlaying = true;
							PokerManager.instance.CountDownStart();
						} else {
							GameData.isUserAdmin = false;
						}
						// Told to the room too, for a player who missed the question and so picks none.
						AppWarpManager.instance.SendNewAdminInfo(GameData.admin_id);
						break;
					}
				}
				
			} else if(requesting4NextAdmin){
				
				requesting4NextAdmin = false;
				
				// Passes admin to the user after this one in the joined list, wrapping to the
				// start. For [a, b, c] with this user as c, i becomes 0 and a is chosen; if that
				// user is paused, this user names itself. i is changed inside the loop only right
				// before the break.
				for(int i = 0 ; i < eventObj.getJoinedUsers().Length ; i++){
					if(eventObj.getJoinedUsers()[i].Equals(GameData.user_id)){
						i = (i + 1 == eventObj.getJoinedUsers().Length) ? 0 : i + 1;
						if(EventManager.instance.IsUserPaused(eventObj.getJoinedUsers()[i])){
							AppWarpManager.instance.SendNewAdminInfo(GameData.user_id);
						} else {
							AppWarpManager.instance.SendNewAdminInfo(eventObj.getJoinedUsers()[i]);
						}
						break;
					}
				}
				
			} else if(requesting4NewAdmin){
				
				requesting4NewAdmin = false;
				
				// The new admin is the first joined user, or the second when the first is still
				// the recorded admin. With old admin a and users [a, b], b is chosen.
				if(GameData.admin_id != eventObj.getJoinedUsers()[0]){
					GameData.admin_id = eventObj.getJoinedUsers()[0];
				} else {
					GameData.admin_id = eventObj.getJoinedUsers()[1];
				}
				
				// Only the new admin checks whether a poker round can start.
				if(GameData.user_id.Equals(GameData.admin_id)) {
					GameData.isUserAdmin = true;
					PokerManager.instance.FireCheckPokerStart();
				} else {
					GameData.isUserAdmin = false;
				}
				
				GUIManager.instance.ShowLogMessage("Previous admin left. New Admin "+GameData.admin_id);
				
			} else if(requesting4SingleRoomInfo){
				
				// Builds this user's own table entry. If the user is not yet playing and is alone
				// in the room, they become admin and are seated at once.
				GameData.playingUsersList = eventObj.getJoinedUsers();
				requesting4SingleRoomInfo = false;
				GameData.roomPlayers.Clear();
				
				RoomPlayer p = new RoomPlayer();
				p.id = GameData.user_id;
				p.name = GameData.user_displayName;
				p.chips = GameData.user_inGameBalance;
				p.fblog = GameData.isLogedinWithFB;
				p.proPic = GameData.user_propic;
				
				if(!GameData.isPlaying){
					if(eventObj.getJoinedUsers().Length < 2){
						GameData.isUserAdmin = true;
						GameData.admin_id = GameData.user_id;
						//add own
						GUIManager.instance.IEAddPlayerToTable(p);
					} else {
						
						//sending admin info request
						JSONClass jc = new JSONClass();
						jc.Add ("sender", GameData.user_id);
						jc.Add ("key","admin?");
						WarpClient.GetInstance().sendPrivateChat(eventObj.getJoinedUsers()[0],jc.ToString());
						AppWarpManager.instance.SendPublicAdminInfoRequest();
						
						foreach(string u in eventObj.getJoinedUsers()){
							
							if(u != GameData.user_id) {
								JSONClass c = new JSONClass();
								c.Add ("sender", GameData.user_id);
								c.Add ("key","info?");
								WarpClient.GetInstance().sendPrivateChat(u,c.ToString());
								
								JSONClass c2 = new JSONClass();
								c2.Add ("sender", GameData.user_id);
								c2.Add ("key","info=");
								if(GameData.isLogedinWithFB){
									c2.Add ("fblog", "1");
									// For Facebook logins, the picture url is built from the user
									// id with the Graph API picture path.
									string url = "https://graph.facebook.com/"+GameData.user_id+"/picture?type=large";
									c2.Add("url", url);
								}else{
									c2.Add ("fblog", "0");
								}
								c2.Add ("name", GameData.user_displayName);
								c2.Add ("chips", GameData.user_inGameBalance.ToString());
								WarpClient.GetInstance().sendPrivateChat(u,c2.ToString());
							} else {
								GUIManager.instance.IEAddPlayerToTable(p);
							}
						}
					}
				}
				
				
			} else {
				
				// Room-list walk: the reply is stored under the id at the current index, then the
				// next room is requested, or the tables are refreshed after the last room.
				RoomInfo r = new RoomInfo();
				r.maxUser = ((RoomEvent)eventObj).getData().getMaxUsers() - 5;
				r.properties = eventObj.getProperties();
				r.roomID = GameData.room_ids[no_of_roominfo_collected];
				r.roomName = ((RoomEvent) eventObj).getData().getName();
				if(eventObj.getJoinedUsers() == null) {r.userPlaying = 0;}
				else { r.userPlaying = eventObj.getJoinedUsers().Length;}
				GameData.room_infos.Add(r);
				no_of_roominfo_collected ++;
				if(no_of_roominfo_collected < GameData.room_count) {
					WarpClient.GetInstance().GetLiveRoomInfo(GameData.room_ids[no_of_roominfo_collected]);
					
				} else {
					GUIManager.instance.UpdateAllTable();
                    ConnectionJob.instance.RemoveJob(ConnectionJob.liveRoomInfoJob);
					if(GameData.onFrndsTableWindow){
						GUIManager.instance.CheckForFriends();
					}
				}
			}
		}
		
		public void onSetCustomRoomDataDone(LiveRoomInfoEvent eventObj) {
			Log("onSetCustomRoomDataDone : "+eventObj.getResult());
		}

		public void onUpdatePropertyDone(LiveRoomInfoEvent eventObj) {
			
			if(eventObj.getResult() == WarpResponseResultCode.SUCCESS ) {
				Log("UpdateProperty event received with success status");
			}
			else {
				Log("Update Propert event received with fail status. Status is :" + eventObj.getResult().ToString());
			}
		}

		/// <summary>
		/// A failed public chat send is shown to the user; a successful one is only logged.
		/// </summary>
		public void onSendChatDone(byte result) {

			Log ("onSendChatDone result : " + result);
			
			if(result != WarpResponseResultCode.SUCCESS) {
				GUIManager.instance.ShowLogMessage ("Public Message Sending Failed");
			}
		}

		public void onSendPrivateChatDone(byte result) {
			Log ("onSendPrivateChatDone : " + result);
			
			if(result != WarpResponseResultCode.SUCCESS) {
				GUIManager.instance.ShowLogMessage ("Private Message Sending Failed");
			}
		}
		
		public void onSendUpdateDone(byte result) {
		}
		
		public void onSendPrivateUpdateDone(byte result) {
			Log ("onSendPrivateUpdateDone : " + result);
		}

		public void onRoomCreated(RoomData eventObj) {
			Log ("onRoomCreated " + eventObj.getId () +" "+ eventObj.getRoomOwner());
		}

		/// <summary>
		/// Binary private updates are decoded by GetString and handled by the same processor as
		/// private chats.
		/// </summary>
		public void onPrivateUpdateReceived(string sender, byte[] update, bool fromUdp) {
			Log("onPrivateUpdate");
			AppWarpManager.instance.FireMessageProcessor(GetString(update));
		}

		/// <summary>
		/// A destroyed room sends the user back through GUIManager's to-lobby handler.
		/// </summary>
		public void onRoomDestroyed(RoomData eventObj) {
			Log ("onRoomDestroyed");
			GUIManager.instance.to_lobbyBtnF();
		}

		/// <summary>
		/// For this user's own departure, all room, admin and game state is cleared as in
		/// ReturnToMainMenu, but windows are left unchanged. For another user in the joined room,
		/// their seat is removed and announced, their poker player is dropped while a game runs,
		/// and a new admin is sought if they were admin.
		/// </summary>
		public void onUserLeftRoom(RoomData eventObj, string username) {
			Log ("onUserLeftRoom : " + username);

			if(username.Equals(GameData.user_id)){
				//it is for me

				GameData.joinedRoomAdd = string.Empty;
				GameData.joinedRoomInfo = null;
				GameData.roomPlayers.Clear();
				GameData.roomPlayers_Playing.Clear();
				
				GameData.admin_id = string.Empty;
				GameData.isUserAdmin = false;
			
				GameData.isPlaying = false;
				GameData.hasGameStarted = false;
				GameData.thisPokerPlayerID = -1;
				
				GUIManager.instance.StartCoroutine(GUIManager.instance.ResetSeats());
				
				GUIManager.instance.Reset();
				
				PokerManager.instance.Reset(false);
			}
			else {
				
				if(eventObj.getId().Equals(GameData.joinedRoomAdd))
				{
					// The loop breaks after the first match, so at most one seat is removed.
					foreach(RoomPlayer s in GameData.roomPlayers) {
						if(s.id.Equals(username)){
							GUIManager.instance.FireRemovePlayerFromTable(s);
							
							JSONClass jc = new JSONClass();
							jc.Add ("mtype", GUIManager.MessageType.LeftRoom.ToString());
							jc.Add ("chat", s.name + " has Left the Room");
							GUIManager.instance.ShowMessage(JSON.Parse(jc.ToString()));
							break;
						}
					}
					if(GameData.isPlaying && GameData.hasGameStarted){
						PokerManager.instance.RemovePokerPlayer(username);
					}
					EventManager.instance.MakeLeftUserEntry(username);
					if(GameData.admin_id == username){
						AppWarpManager.instance.FindNewAdmin();
					}
				}
				
			}
		}

		/// <summary>
		/// Only events for the joined room count. Count + 1 &gt; 1 holds once roomPlayers has at
		/// least one entry, so an admin who is not yet playing starts the countdown. An admin who
		/// is already playing but whose game has not started rechecks instead.
		/// </summary>
		public void onUserJoinedRoom(RoomData eventObj, string username) {
			Log ("onUserJoinedRoom : " + username);

			if(eventObj.getId().Equals(GameData.joinedRoomAdd)) {
				if(GameData.isUserAdmin && !GameData.isPlaying && (GameData.roomPlayers.Count + 1 ) > 1 ) {
					
					GUIManager.instance.customSwitch1 = false;
					GameData.isPlaying = true;
					PokerManager.instance.CountDownStart();
					Log("Starting Game");
				} else if(GameData.isUserAdmin && !GameData.hasGameStarted) {
					
					PokerManager.instance.FireCheckPokerStart();
				}

				EventManager.instance.MakeJoinUserEntry(username);
			}
		}
		
		public void onUserLeftLobby(LobbyData eventObj, string username) {
			Log ("onUserLeftLobby : " + username);
		}
		
		public void onUserJoinedLobby(LobbyData eventObj, string username) {
			Log ("onUserJoinedLobby : "+username);
		}
		
		public void onUserChangeRoomProperty(RoomData roomData, string sender, Dictionary<string, object> properties,
		                                     Dictionary<string, string> lockedPropertiesTable) {
			
			Log ("onUserChangeRoomProperty : "+sender);
		}
		
		public void onPrivateChatReceived(string sender, string message) {
			Log ("onPrivateChatReceived : "+sender+message);
			AppWarpManager.instance.FireMessageProcessor(message);
		}

		/// <summary>
		/// The move data is JSON whose turns field, taken as the text between its quotes, is passed
		/// with the next turn's id to the turn counter, unless the game is halted after a
		/// connection error.
		/// </summary>
		public void onMoveCompleted(MoveEvent move) {
			Log("onMoveCompleted by : "+move.getSender()) ;
			Log("next Turn : "+move.getNextTurn());
			
			JObject ob = (JObject) SimpleJSON.JSON.Parse(move.getMoveData());

            string moveData = ob["turns"].ToString().Split('"')[1];

			if(!GameData.isGameHalt) {GUIManager.instance.StartNextPlayerCounter( move.getNextTurn(), moveData);}
		}

		/// <summary>
		/// Public chat and peer updates both go to the public message processor.
		/// </summary>
		public void onChatReceived(ChatEvent eventObj) {
			Log (eventObj.getSender() + " sended " + eventObj.getMessage());
			AppWarpManager.instance.FirePublicMessageProcessor(eventObj.getMessage());
		}

		public void onUpdatePeersReceived(UpdateEvent eventObj) {
			Log("onUpdatePeersReceived");
			AppWarpManager.instance.FirePublicMessageProcessor(GetString(eventObj.getUpdate ()));
		}

		/// <summary>
		/// Logs the room id, the sender and every property pair, one line each.
		/// </summary>
		public void onUserChangeRoomProperty(RoomData roomData , string sender,  Dictionary<string, object> properties) {
			
			Log ("Notification for User Changed Room Propert received");		
			
			Log (roomData.getId());
			Log (sender);
			foreach (KeyValuePair<string, object> pair in properties) {
				Log ("KEY:" + pair.Key);
				Log ("VALUE:" + pair.Value.ToString());
			}
		}

		/// <summary>
		/// Public chat is sent only while state is 1; otherwise the message is dropped.
		/// </summary>
		public void sendMsg(string msg) {
			if(state == 1) {
				WarpClient.GetInstance().SendChat(msg);
			}
		}
		
		/// <summary>
		/// Records the pause with EventManager, which the admin choices in onGetLiveRoomInfoDone
		/// consult through IsUserPaused; a paused admin is replaced.
		/// </summary>
		public void onUserPaused(string locId, bool isLobby,string username ) {
			Log("someone paused the game");
			EventManager.instance.MakeUserPauseEntry(username) ;

			if(GameData.admin_id == username){
				//only if the paused user is admin call for new admin request
				AppWarpManager.instance.FindNewAdmin();
			}
			
		}
		
		/// <summary>
		/// A resume rechecks starting the game with the same rules as onUserJoinedRoom.
		/// </summary>
		public void onUserResumed(string locId, bool isLobby, string username) {
			EventManager.instance.MakeUserResumeEntry(username);

			if(GameData.isUserAdmin && !GameData.isPlaying && (GameData.roomPlayers.Count+1) > 1) {
				GUIManager.instance.customSwitch1 = false;
				GameData.isPlaying = true;
				PokerManager.instance.CountDownStart();
				Log("Starting Game");
			} else if(GameData.isUserAdmin && !GameData.hasGameStarted){
				PokerManager.instance.FireCheckPokerStart();
			}
		}

		/// <summary>
		/// The start payload holds turns and DealerID fields. The dealer button moves before the
		/// turn counter starts, and the table message then shows whether this user is playing,
		/// seated and waiting, or not seated.
		/// </summary>
		public void onGameStarted (string started, string id, string nextTurn) {
			Log("Game has started. Next turn : "+nextTurn);

			GUIManager.instance.UpdateTotalPotText(string.Empty);
			JObject ob = (JObject) SimpleJSON.JSON.Parse(started);
            string moveData = ob["turns"].ToString().Split('"')[1];
            string dealerId = ob["DealerID"].ToString().Split('"')[1];
            GUIManager.instance.UpdateDealerButton(dealerId);

			if(!GameData.isGameHalt) {GUIManager.instance.StartNextPlayerCounter(nextTurn, moveData);}
			
			if(!GameData.isPlaying && GameData.isSitting){
				GUIManager.instance.gameTableMsg.text = "Wait for fhe next game to start";
				GUIManager.instance.gameTableMsg.Commit();
			} else if(!GameData.isPlaying && !GameData.isSitting){
				GUIManager.instance.gameTableMsg.text = "Take a Seat To Play";
				GUIManager.instance.gameTableMsg.Commit();
			} else {
				GUIManager.instance.gameTableMsg.text =  string.Empty;
				GUIManager.instance.gameTableMsg.Commit();
			}
		}

		/// <summary>
		/// Stopping a game resets the GUI, shows a new-game notice in the pot text and marks the
		/// user as not playing, so the waiting message is shown.
		/// </summary>
		public void onGameStopped(string sender, string roomId) {
			GUIManager.instance.Reset();
			GUIManager.instance.UpdateTotalPotText("Starting A New Game");
			GameData.isPlaying = false;
			if(!GameData.isPlaying){
				GUIManager.instance.gameTableMsg.text = "Wait for the next game to start";
				GUIManager.instance.gameTableMsg.Commit();
			}
		}

		/// <summary>
		/// Copies the raw bytes into a char array of half the length, reading each pair of bytes as
		/// one UTF-16 char in the machine's byte order, so 10 bytes give a 5-character string.
		/// </summary>
		private string GetString(byte[] bytes)
		{
			char[] chars = new char[bytes.Length / sizeof(char)];
			System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
			return new string(chars);
		}
		//zone rpc
		public void onInvokeZoneRPCDone(RPCEvent rEvent) {
			
		}
		
		//room rpc
		public void onInvokeRoomRPCDone(RPCEvent rEvent) {
			
		}
		
		public void onDeleteRoomDone(RPCEvent rEvent) {
			
		}
		
	}
}
