// Stand-in for the AppWarp client's listener interfaces: the callbacks that WarpClient.Update() makes.
using com.shephertz.app42.gaming.multiplayer.client.events;

namespace com.shephertz.app42.gaming.multiplayer.client.listener
{
	/// <summary>
	/// AppWarp's own ConnectionRequestListener also has onInitUDPDone. This one lacks that callback
	/// and adds onLog.
	/// </summary>
	public interface ConnectionRequestListener
	{
		void onConnectDone(ConnectEvent eventObj);
		void onDisconnectDone(ConnectEvent eventObj);
		// Requests the server refused without a result callback of their own (startGame, sendMove, ...).
		void onLog(string message);
	}

	public interface LobbyRequestListener
	{
		void onJoinLobbyDone(LobbyEvent eventObj);
		void onSubscribeLobbyDone(LobbyEvent eventObj);
		void onUnSubscribeLobbyDone(LobbyEvent eventObj);
	}

	public interface ZoneRequestListener
	{
		void onCreateRoomDone(RoomEvent eventObj);
		void onDeleteRoomDone(RoomEvent eventObj);
		void onGetAllRoomsDone(AllRoomsEvent eventObj);
		void onGetMatchedRoomsDone(MatchedRoomsEvent eventObj);
		void onGetOnlineUsersDone(AllUsersEvent eventObj);
		void onGetLiveUserInfoDone(LiveUserInfoEvent eventObj);
		void onSetCustomUserDataDone(LiveUserInfoEvent eventObj);
	}

	public interface RoomRequestListener
	{
		void onJoinRoomDone(RoomEvent eventObj);
		void onLeaveRoomDone(RoomEvent eventObj);
		void onSubscribeRoomDone(RoomEvent eventObj);
		void onUnSubscribeRoomDone(RoomEvent eventObj);
		void onGetLiveRoomInfoDone(LiveRoomInfoEvent eventObj);
	}

	public interface ChatRequestListener
	{
		void onSendChatDone(byte result);
		void onSendPrivateChatDone(byte result);
	}

	public interface UpdateRequestListener
	{
		void onSendUpdateDone(byte result);
		void onSendPrivateUpdateDone(byte result);
	}

	/// <summary>
	/// AppWarp's NotifyListener has further callbacks, among them onUserChangeRoomProperty and
	/// onNextTurnRequest, which this one lacks.
	/// </summary>
	public interface NotifyListener
	{
		void onRoomCreated(RoomData eventObj);
		void onRoomDestroyed(RoomData eventObj);
		void onUserJoinedRoom(RoomData eventObj, string username);
		void onUserLeftRoom(RoomData eventObj, string username);
		void onUserJoinedLobby(LobbyData eventObj, string username);
		void onUserLeftLobby(LobbyData eventObj, string username);
		void onChatReceived(ChatEvent eventObj);
		void onPrivateChatReceived(string sender, string message);
		void onUpdatePeersReceived(UpdateEvent eventObj);
		void onPrivateUpdateReceived(string sender, byte[] update, bool fromUdp);
		void onGameStarted(string started, string roomId, string nextTurn);
		void onMoveCompleted(MoveEvent move);
		void onGameStopped(string sender, string roomId);
		void onUserPaused(string locId, bool isLobby, string username);
		void onUserResumed(string locId, bool isLobby, string username);
	}
}
