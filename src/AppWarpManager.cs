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

	void Awake()
	{
		if (instance == null)
			instance = this;
		else
			Destroy(this);
	}

	public void ConnectToServer() { }
	public void DisconnectFromServer() { }
	public void AutoDisconnect() { }
	public bool isDisconnected() { return !GameData.isConnectedToServer; }
	public void FireRetryConnection() { }
	public void RefreshRoomList() { }
	public void ConnectToRoom() { }
	public void ConnectToRoom(string roomAddress) { }
	public void ConnectToRoom(Dictionary<string, object> properties) { }
	public void ReturnToLobby() { }
	public void GetFacebookFrndsStatus() { }
	public void GetUserInfo(string userID) { }
	public void RequestForTablePlayerInfo() { }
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
