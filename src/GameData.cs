/*
 * Holds process-wide game state in static fields, so every script reads and writes the same values
 * without needing an instance. This covers the signed-in user's statistics and balance, connection
 * flags, room lists and the current room's players, move history, Facebook friends and matchmaking
 * targets. The KEY_ constants are fixed string keys for those values. RoomInfo, RoomPlayer,
 * FacebookFriend and PlayerInput are small holders kept in these fields and lists. RoomInfo
 * derives buy-in limits from a room's Blind property, and PlayerInput decodes a '#'-separated
 * string of allowed actions and amounts.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class GameData : MonoBehaviour {
	/// <summary>
	/// Separate version strings are kept for each platform, with a matching key constant for each
	/// below.
	/// </summary>
	public static string version_ios = "1.0.6";
	public static string version_android = "1.1.5";
	public static string version_web = "1.1.5";
	public static bool checkingversion = false;
	/// <summary>
	/// These constants are only names for values, and nothing here reads or writes them. Changing a
	/// value changes the key that other code uses.
	/// </summary>
	public const string KEY_ID = "id";
	public const string KEY_BALANCE = "balance";
	public const string KEY_LASTDATE = "lastdata";
	public const string KEY_VERSION_IOS = "v";
	public const string KEY_VERSION_WEB = "v_web";
	public const string KEY_VERSION_ANDROID = "v_android";
	public const string KEY_GUESTBALANCE = "guestbalance";
	public const string KEY_VERSIONCHK = "chk";
	public const string KEY_PASSWORD = "Fenrinex";
	
	public const string KEY_HANDPLAYED = "hands_played";
	public const string KEY_HANDWON = "hands_won";
	public const string KEY_MAXBALANCE = "highest_balance";
	public const string KEY_BESTCARD = "best_cards";
	public const string KEY_MAXHANDWONAMOUNT = "max_hand_won_amount";
	public const string KEY_LOGINNO = "num_logins";
	public const string KEY_DAILYBOUNUSTIMES = "daily_bonus";
	public const string KEY_FBNAME = "fbname";
	public const string KEY_FRIENDINVITENO="friendsinvitedno";
	public const string KEY_BUYMENUCLICK = "buy_menu_click";
	public const string KEY_MONEYSPENT = "money_spent";
	public const string KEY_ANDROIDIDS = "androidids";
	public const string KEY_IOSIDS="iosids";
	public const string KEY_STARTDATE = "start_date";
	public const string KEY_FBURL = "fb_url";
	
	public const string KEY_SOUND = "sound";
	public const string KEY_VIBRATE = "vibrate";
	
	public static Texture user_propic;
	//User data
	public static int user_handPlayed = 0, user_handWon = 0;
	public static string user_bestCard = string.Empty;
	public static long user_maxHandWonAmount = 0, user_maxBalanceEver = 10000;
	public static int user_totalLogin = 1, user_dailyBonusGotTime = 1, user_noOfFrndsInvited = 0;
	public static int user_noOfTimesBuyMenuClicked = 0, user_totalMoneySpent = 0;
	public static string user_androidDeviceIds = string.Empty,user_iosDeviceIds = string.Empty, user_startDate = string.Empty ;
	
	public static string user_displayName = string.Empty, user_id = string.Empty;
	//User balance count
	public static long user_balance = 0, user_inGameBalance = 0, user_inGameBaseBalance = 0;
	public static string user_lastdate = string.Empty;
	
	//User game center Id
	public static string user_docID = string.Empty;
	
	//Time
	public static long game_time = 0;
	
	public static bool	isConnectedToServer = false;
	public static bool 	isReadyToConnect = false;
	public static bool	isLogedinWithFB = false;
	
	/// <summary>
	/// These room lists and counters are shared by every script. Whoever fills them must also clear
	/// them, because nothing here resets them.
	/// </summary>
	public static List<string> friends_room_ids = new List<string>();
	public static int room_count = 0;
	public static List<RoomInfo> room_infos = new List<RoomInfo>();
	public static string joinedRoomAdd = string.Empty;
	
	//Tournament mode data
	public static int thisPokerPlayerID =-1;
	public static int turnTime = 20;
	public static bool hasGameStarted = false;
	
	//Other Players
	public static string admin_id = string.Empty;
	/// <summary>
	/// roomPlayers_Playing is a separate list from roomPlayers, so adding a player to one does not
	/// add it to the other.
	/// </summary>
	public static List<RoomPlayer> roomPlayers = new List<RoomPlayer>();
	public static List<RoomPlayer> roomPlayers_Playing = new List<RoomPlayer>();
	public static bool isSitting = false, isPlaying = false;
	public static int mySeatNo = -1;
	public static bool isReady = false;
	public static bool isGameHalt = false;
	public static bool isUserAdmin = false;
	
	//GameForPokers Request
	public static List<JSONClass> moveList = new List<JSONClass>();
	public static List<JSONClass> lastgame_moveList = new List<JSONClass>();
	public static List<JObject> pendingMoves = new List<JObject>();
	public static string GameID = string.Empty;
	
	//Collections
	public static string dbName="base";
	public static string collectionName="general";
	public static string versionCollectionName="version";
	
	//FB
	public static bool onFrndsTableWindow = false;
	public static List<FacebookFriend> myFBFrnds = new List<FacebookFriend>();
	public static List<string> onlineFriends = new List<string>();
	
	//Push Notification
	public static bool registerForPushNotification = false;
	public static string deviceID = string.Empty;
	
	//Game Log
	public static string gameLog= "Log";
		
	//Use the target room properties for room creation
	public static Dictionary<string, object> target_room_properties;

	public static string[] room_ids;
	
	public static UnityEngine.GameObject user_profileTmp;
	
	//Current Playing User for statistics
	public static string[] playingUsersList;
	
	//Used for Poker User Input
	public static PlayerInput myInput;
	
	//Matchmaking
	public static RoomInfo joinedRoomInfo,roomToJoin;
	
}

/// <summary>
/// RoomInfo describes one room. Its buy-in limits come entirely from the "Blind" entry in
/// properties.
/// </summary>
public class RoomInfo{
	
	public string roomID = string.Empty, roomName = string.Empty;
	public Dictionary<string, object> properties;
	public int maxUser;
	public int userPlaying;
	
	//Represent from server
	public long GetMaxBuyIn(){
		// The maximum buy-in is 200 blinds. With a Blind of 50 this gives 10000.
		return GetBlind() * 200;
	}
	//Represent from server
	public long GetMinBuyIn(){
		// The minimum buy-in is 10 blinds. With a Blind of 50 this gives 500.
		return GetBlind() * 10;
	}
	//Represent from server
	public long GetBlind(){
		// The value is parsed through ToString, so any stored type whose text is an integer works.
		// A missing "Blind" key throws KeyNotFoundException, text that is not an integer throws
		// FormatException, and a null properties throws NullReferenceException.
		return long.Parse(properties["Blind"].ToString ());
	}
}

/// <summary>
/// turnType and turnDetails start as "null" and "$0" and are plain text fields, nothing more.
/// </summary>
public class RoomPlayer {
	public string id = string.Empty, name = string.Empty, url = string.Empty;
	public long chips, givenChips;
	public bool fblog, playing;
	public Texture proPic;
	public GameObject profileTmp, seat;
	
	public string turnType = "null", turnDetails = "$0";
}

public class FacebookFriend{
	string fbid = string.Empty,name = string.Empty, roomID= string.Empty;
	bool isLobby;
	
	/// <summary>
	/// The name is looked up once, when the object is built. A friend missing from
	/// FBManager.myFriends gets an empty name, and later changes to that dictionary are not seen.
	/// </summary>
	public FacebookFriend(string id, bool lobby,string roomID=""){
		fbid = id;
		name = FBManager.myFriends.ContainsKey(id) ? FBManager.myFriends[fbid] : string.Empty;
		isLobby = lobby;
		this.roomID = roomID;
	}
	
	public string GetName(){
		return name;
	}
	
	public bool IsLocationLobby(){
		return isLobby;
	}
	
	public string GetRoomID(){
		return roomID;
	}
	
	public string GetFacebookID(){
		return fbid;
	}
}

/// <summary>
/// The input string holds eight '#'-separated fields in order: call, check, bet, raise and all-in
/// flags, then the minimum amount, the maximum amount and the current bet. For example
/// "1#0#0#1#1#100#5000#50".
/// </summary>
public class PlayerInput{
	string[] inputs = null;
	
	public PlayerInput(string input){
		// No field count is checked here. A shorter string throws IndexOutOfRangeException only
		// when a missing field is read.
		inputs = input.Split('#');
	}
	
	public bool isAbleToCall()
	{
		// Only the exact text "1" counts as allowed. "true" and " 1" both read as false.
		return inputs[0] == "1" ? true : false;
	}
	
	public bool isAbleToCheck()
	{
		return inputs[1] == "1" ? true : false;
	}
	
	public bool isAbleToBet()
	{
		return inputs[2] == "1" ? true : false;
	}
	
	public bool isAbleToRaise()
	{
		return inputs[3] == "1" ? true : false;
	}
	
	public bool isAbleToAllin()
	{
		return inputs[4] == "1" ? true : false;
	}
	
	public long ValidMinAmount()
	{
		// Each amount getter calls long.Parse on every read, so non-numeric text throws
		// FormatException at that call.
		return long.Parse(inputs[5]);
	}
	
	public long ValidMaxAmount()
	{
		return long.Parse(inputs[6]);
	}
	
	public long CurrentBet(){
		return long.Parse(inputs[7]);
	}
}
