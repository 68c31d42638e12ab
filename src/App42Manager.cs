using UnityEngine;
using SimpleJSON;
using AssemblyCSharp;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.storage;
using com.shephertz.app42.paas.sdk.csharp.timer;

/// <summary>
/// Talks to App42: the game version check, the player's record and the server time.
/// </summary>
public class App42Manager : MonoBehaviour
{
	public static App42Manager instance;
	internal bool isChecking = false;
	internal string savedName = string.Empty;
	internal string checkedTime = string.Empty;
	internal string date_string = string.Empty;
	StorageService storageService;
	TimerService timerService;

	void Awake()
	{
		if (instance == null)
			instance = this;
		else
			Destroy(this);
		ServiceAPI api = new ServiceAPI(Constants.ApiKey, Constants.SecretKey);
		storageService = api.BuildStorageService();
		timerService = api.BuildTimerService();
	}

	public void CheckGameVersion()
	{
		storageService.FindAllDocuments(GameData.dbName, GameData.versionCollectionName, new VersionCallback());
	}

	/// <summary>
	/// Looks the Facebook player's record up by id; StorageResponse hands it to CheckUserData, or
	/// on "Not Found" asks FireRequestForEntry to create it.
	/// </summary>
	public void FireApp42DBCheck()
	{
		ConnectionJob.instance.AddJob(ConnectionJob.dbchkJob);
		GameData.isReadyToConnect = false;
		savedName = GameData.user_id;
		isChecking = true;
		storageService.FindDocumentByKeyValue(GameData.dbName, GameData.collectionName, GameData.KEY_ID, savedName, new StorageResponse());
	}

	/// <summary>
	/// Fills GameData from the found record, then asks for the server time (NextPhaseOfEntry).
	/// </summary>
	public void CheckUserData(string jsonDoc)
	{
		JObject o = JSON.Parse(jsonDoc);
		GameData.user_balance = long.Parse(Field(o, GameData.KEY_BALANCE, "10000"));
		GameData.user_lastdate = Field(o, GameData.KEY_LASTDATE, "");
		GameData.user_handPlayed = int.Parse(Field(o, GameData.KEY_HANDPLAYED, "0"));
		GameData.user_handWon = int.Parse(Field(o, GameData.KEY_HANDWON, "0"));
		GameData.user_maxBalanceEver = long.Parse(Field(o, GameData.KEY_MAXBALANCE, "10000"));
		GameData.user_bestCard = Field(o, GameData.KEY_BESTCARD, "");
		GameData.user_maxHandWonAmount = long.Parse(Field(o, GameData.KEY_MAXHANDWONAMOUNT, "0"));
		GameData.user_totalLogin = int.Parse(Field(o, GameData.KEY_LOGINNO, "1"));
		GameData.user_dailyBonusGotTime = int.Parse(Field(o, GameData.KEY_DAILYBOUNUSTIMES, "1"));
		GameData.user_noOfFrndsInvited = int.Parse(Field(o, GameData.KEY_FRIENDINVITENO, "0"));
		GameData.user_noOfTimesBuyMenuClicked = int.Parse(Field(o, GameData.KEY_BUYMENUCLICK, "0"));
		GameData.user_totalMoneySpent = int.Parse(Field(o, GameData.KEY_MONEYSPENT, "0"));
		GameData.user_androidDeviceIds = Field(o, GameData.KEY_ANDROIDIDS, "");
		GameData.user_iosDeviceIds = Field(o, GameData.KEY_IOSIDS, "");
		GameData.user_startDate = Field(o, GameData.KEY_STARTDATE, "");
		timerService.GetCurrentTime(new TimerCallback());
	}

	static string Field(JObject o, string key, string empty)
	{
		return o[key] == null ? empty : o[key].ToString().Split('"')[1];
	}

	/// <summary>
	/// Starts a new player's record from the starting values; it is written once the server time
	/// is known (NextPhaseOfEntry).
	/// </summary>
	public void FireRequestForEntry(string name, RequestType type)
	{
		savedName = name;
		GameData.user_docID = string.Empty;
		GameData.user_balance = 10000;
		GameData.user_lastdate = string.Empty;
		GameData.user_handPlayed = 0;
		GameData.user_handWon = 0;
		GameData.user_maxBalanceEver = 10000;
		GameData.user_bestCard = string.Empty;
		GameData.user_maxHandWonAmount = 0;
		// The AppWarp connection counts this login.
		GameData.user_totalLogin = 0;
		GameData.user_dailyBonusGotTime = 1;
		GameData.user_noOfFrndsInvited = 0;
		GameData.user_noOfTimesBuyMenuClicked = 0;
		GameData.user_totalMoneySpent = 0;
		GameData.user_androidDeviceIds = string.Empty;
		GameData.user_iosDeviceIds = string.Empty;
		GameData.user_startDate = string.Empty;
		timerService.GetCurrentTime(new TimerCallback());
	}

	/// <summary>
	/// With the server time known: a new record gets its start date and is inserted; a found one
	/// on a new date gets the daily chips (the balance topped up to 10000). Either way the record
	/// keeps the date, and its answer (StorageResponse) connects to AppWarp.
	/// </summary>
	public void NextPhaseOfEntry()
	{
		GameData.isReadyToConnect = true;
		if (GameData.user_docID == string.Empty)
		{
			GameData.user_startDate = date_string;
			GameData.user_lastdate = checkedTime;
			storageService.InsertJSONDocument(GameData.dbName, GameData.collectionName, UserRecord(), new StorageResponse());
			return;
		}
		if (GameData.user_lastdate != checkedTime)
		{
			GameData.user_lastdate = checkedTime;
			GameData.user_dailyBonusGotTime++;
			if (GameData.user_balance < 10000)
				GameData.user_balance = 10000;
			GUIManager.instance.ShowGotChipsMsg();
		}
		UpdateUserInfo();
	}

	public void UpdateUserInfo()
	{
		if (GameData.user_balance > GameData.user_maxBalanceEver)
			GameData.user_maxBalanceEver = GameData.user_balance;
		storageService.UpdateDocumentByDocId(GameData.dbName, GameData.collectionName, GameData.user_docID, UserRecord(), new StorageResponse());
	}

	string UserRecord()
	{
		JSONClass o = new JSONClass();
		o.Add(GameData.KEY_ID, savedName);
		o.Add(GameData.KEY_FBNAME, GameData.user_displayName);
		o.Add(GameData.KEY_BALANCE, GameData.user_balance.ToString());
		o.Add(GameData.KEY_LASTDATE, GameData.user_lastdate);
		o.Add(GameData.KEY_HANDPLAYED, GameData.user_handPlayed.ToString());
		o.Add(GameData.KEY_HANDWON, GameData.user_handWon.ToString());
		o.Add(GameData.KEY_MAXBALANCE, GameData.user_maxBalanceEver.ToString());
		o.Add(GameData.KEY_BESTCARD, GameData.user_bestCard);
		o.Add(GameData.KEY_MAXHANDWONAMOUNT, GameData.user_maxHandWonAmount.ToString());
		o.Add(GameData.KEY_LOGINNO, GameData.user_totalLogin.ToString());
		o.Add(GameData.KEY_DAILYBOUNUSTIMES, GameData.user_dailyBonusGotTime.ToString());
		o.Add(GameData.KEY_FRIENDINVITENO, GameData.user_noOfFrndsInvited.ToString());
		o.Add(GameData.KEY_BUYMENUCLICK, GameData.user_noOfTimesBuyMenuClicked.ToString());
		o.Add(GameData.KEY_MONEYSPENT, GameData.user_totalMoneySpent.ToString());
		o.Add(GameData.KEY_ANDROIDIDS, GameData.user_androidDeviceIds);
		o.Add(GameData.KEY_IOSIDS, GameData.user_iosDeviceIds);
		o.Add(GameData.KEY_STARTDATE, GameData.user_startDate);
		o.Add(GameData.KEY_FBURL, "https://graph.facebook.com/" + savedName + "/picture");
		return o.ToString();
	}

	/// <summary>
	/// Asks for another player's record for the statistics window (UserDataCallback).
	/// </summary>
	public void GetOtherUserInfo(string userID)
	{
		storageService.FindDocumentByKeyValue(GameData.dbName, GameData.collectionName, GameData.KEY_ID, userID, new UserDataCallback());
	}
}
