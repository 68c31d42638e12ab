using UnityEngine;
using AssemblyCSharp;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.storage;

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

	void Awake()
	{
		if (instance == null)
			instance = this;
		else
			Destroy(this);
		storageService = new ServiceAPI(Constants.ApiKey, Constants.SecretKey).BuildStorageService();
	}

	public void CheckGameVersion()
	{
		storageService.FindAllDocuments(GameData.dbName, GameData.versionCollectionName, new VersionCallback());
	}

	public void FireApp42DBCheck()
	{
	}

	public void CheckUserData(string jsonDoc)
	{
	}

	public void FireRequestForEntry(string name, RequestType type)
	{
	}

	public void NextPhaseOfEntry()
	{
	}

	public void UpdateUserInfo()
	{
	}

	public void GetOtherUserInfo(string userID)
	{
	}
}
