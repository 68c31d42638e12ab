/*
 * Handles Facebook login and loads the player's profile, picture and friends, reporting progress
 * through ConnectionJob. Awake calls FB.Init; SetInit then either goes to OnLoggedIn or shows the
 * login button and starts the version check. OnLoggedIn sends the profile request, picture load
 * and friends request together. The profile and friends requests each add a ConnectionJob that
 * their callbacks remove. canEnter limits that sequence to one pass per login attempt. The results
 * land in the static profile and friends fields and in GameData.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook;
using Facebook.MiniJSON;
using UnityEngine.UI;

public class FBManager : MonoBehaviour
{
    public static FBManager instance;
    /// <summary>
    /// Cleared when OnLoggedIn runs and set again by LoginFacebook, so a fresh login can pass
    /// through.
    /// </summary>
    private bool canEnter = true;
    /// <summary>
    /// Counts failed profile requests since the last OnLoggedIn.
    /// </summary>
    private int profileTries = 0;
    internal static Dictionary<string, string> profile = null;
    internal static List<object> friends = null;
    internal static List<string> myFriendsId = new List<string>();
    internal static Dictionary<string, string> myFriends = new Dictionary<string, string>();

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }

        // SetInit runs once the SDK is ready; OnHideUnity runs when Facebook UI hides or shows the
        // game.
        FB.Init(SetInit, OnHideUnity);
    }

    // Use this for initialization
    void Start ()
    {
    }

    private void SetInit()
    {
        enabled = true;

        if (FB.IsLoggedIn)
        {
            OnLoggedIn();
        }
        else
        {
            GUIManager.instance.ShowFacebookLogingBtn();
            App42Manager.instance.CheckGameVersion();
            ConnectionJob.instance.AddJob(ConnectionJob.versionJob);
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }
    
    public void LoginFacebook()
    {
        if (!FB.IsLoggedIn)
        {
            // The callback is asynchronous; canEnter is set so its OnLoggedIn can proceed even if
            // an earlier pass cleared it.
            FB.Login("email,user_friends", LoginCallback);
            canEnter = true;
        }
    }

    public void LogoutFacebook()
    {
        if (FB.IsLoggedIn)
        {
            FB.Logout();
            // The saved session and push subscription are cleared only for a logged-in user, but
            // the server disconnect below always happens.
            PlayerPrefs.DeleteKey("SessionID");
            PlayerPrefs.Save();
            PushSample.instance.UnsubscribeDevice();
        }

        AppWarpManager.instance.DisconnectFromServer();
    }

    private void LoginCallback(FBResult result)
    {
        if (FB.IsLoggedIn)
        {
            OnLoggedIn();
        }
    }

    private void OnLoggedIn()
    {
        if(!canEnter)
            return;

        canEnter = false;
        profileTries = 0;
        // Requests id, first_name and up to 100 friends; APICallback handles the response.
        FB.API("/me?fields=id,first_name,friends.limit(100).fields(first_name,id)", Facebook.HttpMethod.GET, APICallback);        
        ConnectionJob.instance.AddJob(ConnectionJob.fbinfoJob);
        // The picture load adds no ConnectionJob, so the overlay can close before the picture
        // arrives.
        LoadPicture(Util.GetPictureURL("me", 128, 128), MyPictureCallback);

        FB.API("/me/friends", HttpMethod.GET, handleFriendsLoad);
        ConnectionJob.instance.AddJob(ConnectionJob.fbifrndsJob);
    }

    private void handleFriendsLoad(FBResult r)
    {
        // The job is removed first, so even an empty or malformed response closes it.
        ConnectionJob.instance.RemoveJob(ConnectionJob.fbifrndsJob);
        
        if (friends != null)
        {
            friends.Clear();
        }
        
        // Clearing first stops repeated loads from appending; a duplicate id within one response
        // still makes myFriends.Add throw.
        myFriendsId.Clear();
        myFriends.Clear();

        var dict = Json.Deserialize(r.Text) as Dictionary<string, object>;
        if (dict == null || !dict.ContainsKey("data"))
            return;
        // APICallback also assigns friends, so whichever response arrives last decides its
        // contents.
        friends = (List<object>)dict["data"];
        
        if (friends.Count < 1)
        {
            return;
        }

        for (int i = 0; i < friends.Count; i++)
        {
            Dictionary<string, object> value = (Dictionary<string, object>)friends[i];
            Dictionary<string, string> newValue = new Dictionary<string, string>();
            // Each entry must contain "id" and "name", or the indexer throws.
            newValue["id"] = (string)value["id"];
            newValue["first_name"] = (string)value["name"];
            myFriendsId.Add((string)value["id"]);
            myFriends.Add((string)value["id"], (string)value["name"]);
        }
    }

    private void OnGUI()
    {
    }
    
    //==========================================================
    // This method handles demonstrates how to handle reading in
    // data returned from the API.
    //==========================================================
    private void APICallback(FBResult result)
    {
        if (result.Error != null)
        {
            Debug.LogError(result.Error);
            // Let's just try again, three times; then the job ends with the no-internet message
            if (++profileTries <= 3)
            {
                FB.API("/me?fields=id,first_name,friends.limit(100).fields(first_name,id)", Facebook.HttpMethod.GET, APICallback);
                return;
            }
            ConnectionJob.instance.RemoveJob(ConnectionJob.fbinfoJob);
            GUIManager.instance.ShowVersionMismatchDialogue("No Internet Connection Found!");
            return;
        }

        profile                         = Util.DeserializeJSONProfile(result.Text);
        // Throws if the profile has no "first_name".
        GameData.user_displayName       = profile["first_name"];
        GameData.user_id                = FB.UserId;
        GameData.isLogedinWithFB        = true;
        friends                         = Util.DeserializeJSONFriends(result.Text);
        GUIManager.instance.btn_mainmenu_logout.gameObject.SetActive(true);
        App42Manager.instance.CheckGameVersion();
        // The version job is added before fbinfoJob is removed, so the count never drops to zero
        // in between and the overlay stays up.
        ConnectionJob.instance.AddJob(ConnectionJob.versionJob);
        GUIManager.instance.GoToMainMenu();
        ConnectionJob.instance.RemoveJob(ConnectionJob.fbinfoJob);

        // A missing "registerID" reads as "null", so a device with no stored value subscribes.
        if(PlayerPrefs.GetString("registerID", "null") != GameData.user_id)
        {
            PushSample.instance.SubscribeDevice();
        }
    }

    //==========================================================
    // This is an example of a callback which is used to load the
    // given texture from a url string.
    //==========================================================
    delegate void LoadPictureCallback(Texture texture);
    private void MyPictureCallback(Texture texture)
    {
        Util.Log("MyPictureCallback");
        if(texture == null)
        {
            Util.LogError("Error loading user picture");
            // Let's just try again
            LoadPicture(Util.GetPictureURL("me", 128, 128), MyPictureCallback);
            return;
        }

        GUIManager.instance.ChangeProfilePicture(texture);
        GameData.user_propic = texture;
    }

    //==================================================================
    // This is a fully formed IEnumerator function, and can be used to
    // allow a coroutine, such as downloading images.
    //==================================================================
    private IEnumerator LoadPictureEnumerator(string url, LoadPictureCallback callback)
    {
        var www = new WWW(url);
        yield return www;

        callback(www.texture);
    }
    
    //==========================================================
    // Requests the picture URL from Facebook, then starts a
    // coroutine that downloads the image.
    //==========================================================
    private void LoadPicture(string url, LoadPictureCallback callback)
    {
        // First fetches the picture URL from the Graph API, then downloads the image in a
        // coroutine. If the Graph call fails, the callback never runs, so no retry happens.
        FB.API(url, Facebook.HttpMethod.GET, result =>
        {
            if (result.Error != null)
            {
                Util.LogError(result.Error);
                return;
            }
            
            var link = Util.DeserializePictureURLString(result.Text);
            StartCoroutine(LoadPictureEnumerator(link, callback));

            return;
        });
    }

    public void ShowFrndInvitationWindow()
    {
        if (FB.IsLoggedIn)
        {
            FacebookDelegate callback = InvitesCallBack;
            FB.AppRequest("Come play this great game!", null, null, null, null, "", "", callback);
        }
    }

    public void InvitesCallBack(FBResult result)
    {
        if (result != null)
        {
            // n comma-separated pieces count as n-1 invites. Example: "a,b,c" adds 2, and a single
            // piece adds none. UpdateUserInfo runs either way.
            string[] friendIds = result.Text.Split(',');

            if (friendIds.Length > 1)
            {
                GameData.user_noOfFrndsInvited += friendIds.Length - 1;
            }
            
            App42Manager.instance.UpdateUserInfo();
        }
    }
}
