/*
 * Runs the poker client's 2D interface from one singleton MonoBehaviour. It moves between lobby
 * windows by hiding the window held in currWindow and showing the next one. It builds scrollable
 * room and friend lists from template rows, and it turns button clicks into calls on
 * AppWarpManager, FBManager, App42Manager, unibillpoker and PokerManager. At the table it keeps
 * the seat maps occupied_seats, booked_seats and seats_array in step with GameData.roomPlayers,
 * runs turn timers, fills the action buttons from each turn's input, and plays DOTween sequences
 * for dealing, board reveals, pot collection and winners. A join must pass through
 * WorksToDoAfterRoomJoin, which builds the seats before setting GameData.isReady, the flag
 * AddPlayerToTable waits on.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PokerClass;
using HoldemHand;
using SimpleJSON;
using DG.Tweening;

public class GUIManager : tk2dUIBaseDemoController
{
    /// <summary>
    /// Single live instance, set in Awake; the handlers here and other classes reach the interface
    /// through it.
    /// </summary>
    internal static GUIManager instance;

    #region Window Elements
    [Header("Window Elements")]
    //Login Window Elements
    public tk2dUIItem loginWindow_loginBtn;
    public GameObject loginWindow_fbloadingmsg;
    public tk2dUIItem loginWindow_guestplayBtn;
    public tk2dTextMesh loginWindow_guestName;
    
    //Mainmenu elelments
    public tk2dTextMesh user_name;
    public tk2dTextMesh user_balance;    
    public GameObject pro_pic;
    public tk2dUIItem btn_mainmenu_alltables;
    public tk2dUIItem btn_mainmenu_holdem;
	public tk2dUIItem btn_mainmenu_frndstables;    
    public tk2dUIItem btn_mainmenu_play;      
    public tk2dUIItem btn_mainmenu_logout;
	public tk2dUIItem btn_mainmenu_settings;
	public tk2dUIItem btn_mainmenu_sound;
    public tk2dUIItem btn_mainmenu_vibrate;
    public tk2dUIItem btn_mainmenu_buyMore;
    public tk2dUIItem btn_mainmenu_playWithFrnds;
    public tk2dUIItem btn_mainmenu_userInfoBtn;
    public GameObject settingsButtonsContainer;
    public GameObject noNetText;
    public Texture defaultProPic;
    /// <summary>
    /// Sprite ids for the sound and vibrate buttons, set in the inspector; ManageSoundButtonImage
    /// and ManageVibrateButtonImage choose the on or off normal/hover pair from the saved prefs.
    /// </summary>
    public int id_soundon_normal, id_soundon_hover, id_soundoff_normal, id_soundoff_hover, id_vibrateon_normal, id_vibrateon_hover, id_vibrateoff_normal, id_vibrateoff_hover;
	
	//AllTables
    public tk2dUIItem btn_gametable_refresh;	
	public tk2dUIItem btn_gametable_back; 
	public GameObject template;
	public Transform template_container;
	public tk2dUIScrollableArea scrollArea;
	/// <summary>
	/// Loop counter kept as a field and shared by every list builder. UpdateAllTable also uses its
	/// final value, the room count, to size the scroll area, so a builder that returns early would
	/// leave a stale count.
	/// </summary>
	int index=0;
    /// <summary>
    /// Vertical gap between generated rows in local units. Row t sits at the template's y minus
    /// t*0.18, so the fourth row (t=3) lies 0.54 below the template, and each list's ContentLength
    /// grows by 0.18 per row.
    /// </summary>
    float offset = 0.18f;
	/// <summary>
	/// Rows made by UpdateAllTable; ClearDataTable destroys and empties them before each rebuild so
	/// rows never pile up.
	/// </summary>
	List<GameObject> listrr=new List<GameObject>();
	
	//FrndsTable
    public tk2dUIItem btn_frndtable_refresh;	
	public tk2dUIItem btn_frndtable_back;
	public GameObject f_template;
	public Transform f_template_container;
	public tk2dUIScrollableArea f_scrollArea;    
	/// <summary>
	/// Rows made by UpdateFriendsTable, destroyed by ClearFrndDataTable at the start of each
	/// rebuild.
	/// </summary>
	List<GameObject> f_listrr=new List<GameObject>();
    
    #endregion
    
    
    #region GameObjects
    //Windows Of 2D Elements
    [Header("Windows Of 2D Elements")]
    public GameObject WindowLogin;
	public GameObject WindowMainMenu;
	public GameObject WindowFriendsPlaying;
    public GameObject WindowHoldemTables;
    public GameObject WindowGameTable;
    public GameObject WindowBuyIn;
    public GameObject WindowOnlineFriends;
    public GameObject WindowFriendsInvitation;
    public GameObject WindowVersionMisMatch;    
    public GameObject WindowHoldem;
    public GameObject WindowBuyMore;
    public GameObject WindowPlayWithFriends;
    
    public GameObject WindowGotChipsMsg;
    public GameObject WindowLoginWithFBMsgBox;
    public GameObject WindowPingMsgSend;
    
    public GameObject windowUserDataViewr;
    public tk2dTextMesh udv_name;
    public tk2dTextMesh udv_handPlayed;
    public tk2dTextMesh udv_handWon;
    public tk2dTextMesh udv_winlossRation;
    public tk2dTextMesh udv_mostWonHand;
    public tk2dTextMesh udv_maxBalance;
    public tk2dTextMesh udv_balance;
    public tk2dTextMesh udv_startdate;
    public Renderer udv_profilePicture;
    public GameObject udv_bestCard;
    public tk2dUIItem udv_close;
    
    public tk2dUIItem fbLoginMsg_okBtn;
    public tk2dUIItem fbLoginMsg_exitBtn;
    
    public tk2dUIItem gotChips_okBtn;
    public tk2dUIItem gotChips_exitBtn;
    
	/// <summary>
	/// Main window now on screen. Every switch hides this one first and only then reassigns it, so
	/// the hide call must read it before it changes. Update, OnApplicationPause, OnGUI and several
	/// handlers compare it with WindowLogin or WindowGameTable to decide what to do.
	/// </summary>
	[HideInInspector]
	internal GameObject currWindow;
    #endregion



    //BuyMore Window Elements
    public tk2dUIItem buyMore_cancelBtn;
    public tk2dUIItem buyMore_chips1Btn;
    public tk2dUIItem buyMore_chips2Btn;
    public tk2dUIItem buyMore_chips3Btn;
    public tk2dUIItem buyMore_chips4Btn;
    public tk2dUIItem buyMore_chips5Btn;
    public tk2dUIItem buyMore_chips6Btn;
    
    //PlayWithFriends Window Elements
	public tk2dUIItem playWithFrnds_inviteBtn;
    public tk2dUIItem playWithFrnds_cancelBtn;
    public GameObject playwithFrnds_OnF_Template;
    public Transform playwithFrnds_OnF_container;
    public tk2dUIScrollableArea playwithFrnds_OnF_scrollArea;
    /// <summary>
    /// Rows of the play-with-friends window, online and offline apart; ClearPlayWithFrndsTable
    /// destroys both lists together.
    /// </summary>
    List<GameObject> playwithFrnds_OnF_listrr=new List<GameObject>();
    public GameObject playwithFrnds_OffF_Template;
    public Transform playwithFrnds_OffF_container;
    public tk2dUIScrollableArea playwithFrnds_OffF_scrollArea;
    List<GameObject> playwithFrnds_OffF_listrr=new List<GameObject>();
    /// <summary>
    /// Subtracted from every list's content length; at 0 the length is simply rows times offset.
    /// </summary>
    float beginPoint=0f;
    
    //Version Mismatch Window Elements
    public tk2dUIItem version_okBtn;
    public tk2dTextMesh version_msg;

    
    //Online Friends Window Elements
    public GameObject of_template;
    public Transform of_template_container;
    public tk2dUIScrollableArea of_scrollArea;
    public tk2dUIItem of_cancelBtn;
	
    /// <summary>
    /// Set while an online-friends query started by inviteBtnF is pending; UpdateOnlineFrndsTable
    /// clears it when the table is built, so repeated presses send only one query at a time.
    /// </summary>
    [HideInInspector]
	internal bool collectingOnlineFrnds = false;
    List<GameObject> of_listrr = new List<GameObject>();

    /// <summary>
    /// False while a room list refresh is pending; btn_gametable_refreshF asks again only after
    /// UpdateAllTable has set it back to true.
    /// </summary>
    bool hasRoomListAcquired=true;
	
    //FriendInvitation Window Elements
    public tk2dTextMesh of_invitationText;
    public tk2dUIItem of_invitation_cancelBtn;
    public tk2dUIItem of_invitation_joinBtn;
    bool showOnlineFrnd = false;
    /// <summary>
    /// Guards btn_frndtable_refreshF against sending a second refresh; of_cancelBtnF clears it.
    /// </summary>
    public bool collectingFrndInfo = false;
	
    //Other Window Elements
    [HideInInspector]
    internal bool customSwitch1=true;
    /// <summary>
    /// True when a join came from Play Now with no room properties, false when it came from the
    /// holdem Join button with a chosen blind and seat count.
    /// </summary>
    [HideInInspector]
    public bool isPlayNowBtnHit = false;
	
	//GameTable Elements
	[HideInInspector]
    internal Dictionary<string, GameObject> occupied_seats = new Dictionary<string, GameObject>();
	/// <summary>
	/// Maps a player id to a seat reserved by BookPlayerSeat before that player's profile exists;
	/// AddPlayerToTable moves the entry into occupied_seats, and RemoveBooking frees it.
	/// </summary>
	Dictionary<string, GameObject> booked_seats = new Dictionary<string, GameObject>();
    /// <summary>
    /// Seat layouts for 9- and 5-player tables; GetGameTableSeats turns on one and hides the other
    /// by the room's maxUser.
    /// </summary>
    public GameObject[] seats_9;
    public GameObject[] seats_5;
    /// <summary>
    /// Screen spot, one per table size, that RotateSeates turns the seats toward until the local
    /// player's seat stands there.
    /// </summary>
    public Transform usersit_table5;
    public Transform usersit_table9;
    public GameObject dummyseat;
    /// <summary>
    /// Seats of the current table, filled by GetGameTableSeats. Entries are set to null by
    /// FindNextSeatArray and FillSeatGap, and searched by name in BookPlayerSeat and
    /// ShowAllUserCard.
    /// </summary>
    GameObject[] seats_array;

    /// <summary>
    /// True while a locally run turn timer counts; ChkTimer waits on it, and PlayerTurnCountDown
    /// clears it to end a turn early or on time-out.
    /// </summary>
    [HideInInspector]
    internal bool turnCountBreakSwitch=false;
    public GameObject playerTemplate;
    public GameObject countDownSlide;
    public tk2dTextMesh countDownText;
    public tk2dUIItem to_lobbyBtn;
    public tk2dUIItem standUp_Btn;
    public tk2dUIItem backMenu_closeBtn;
    public tk2dUIItem backMenuBtn;
    public GameObject backMenuPanel;
    public tk2dUIItem chatBtn;
    public tk2dUIItem inviteBtn;
    /// <summary>
    /// Timer object of the player whose turn is being shown; each new turn stops and hides it
    /// before it takes the next player's timer.
    /// </summary>
    GameObject pre_timer;
    /// <summary>
    /// Set by a logout so that ReturnToMainMenu skips its switch to the main menu and its seat
    /// reset, then cleared there.
    /// </summary>
    bool logoutHit =false;
    public tk2dTextMesh totalpot_text;
    public GameObject target;
    public tk2dSlicedSprite[] sitButtonTexture;
    public tk2dTextMesh gameTableMsg;
	
	//Controller Box Elements
    public GameObject controllBox;
    public tk2dUIItem ct_box_callcheckBtn;
    public tk2dUIItem ct_box_callBtn, ct_box_betraiseBtn;
    public tk2dUIItem ct_box_foldBtn, ct_box_allinBtn;
    public GameObject ct_box_slidergroup;
    public tk2dUIScrollbar ct_box_scroll;
    public tk2dTextMesh ct_box_callText;
    public tk2dTextMesh ct_box_betraiseText;
    public tk2dTextMesh ct_box_betamountText;
    /// <summary>
    /// Amount sent with TURN_BET, set from the slider in ct_box_scrollF and reset to the valid
    /// minimum at each new turn.
    /// </summary>
    long betamount;
    long maxRaise=500;
	/// <summary>
	/// Action picked ahead of time in the offline toggle group; it is applied automatically when
	/// the local player's turn starts and then reset to None.
	/// </summary>
	[HideInInspector]
	internal PredefineChoice myChoice=PredefineChoice.None;
	int preChoice=-1;
	
	//Offline Controller Box 
	public GameObject ofct_box;
	public tk2dUIToggleButtonGroup ofct_box_group;

	
	//Flop Card elements    
    public GameObject[] flopCards;
	/// <summary>
	/// Index of the next board card slot to reveal; RevealFlopCard advances it for each card and
	/// Reset sets it back to 0.
	/// </summary>
	[HideInInspector]
    internal int revealedFolpCards = 0;
    public GameObject cardGroup;
    public  tk2dSprite card1, card2;
	
    //chat Display Elements        
    Rect chatBox=new Rect(0, Screen.height * 0.8f, Screen.width * 0.4f, Screen.height * 0.2f);    
    /// <summary>
    /// Chat log with the newest line first; ShowMessage prepends to it and ShowGameTableWindow
    /// clears it on entering a table.
    /// </summary>
    string chatBoxMsg = string.Empty;

	//chat input Elements    
    Rect chatInputBox = new Rect(Screen.width - 300, 68, 300, 475);
    string theChatText = string.Empty;
	bool chatInputShowing = false;
    public GUISkin chatGUISkin;

	//Buy In Elements    
    public static readonly long[] BLINDS = {2, 4, 10, 20, 50, 200, 400, 1000, 2000, 4000, 10000, 20000, 40000, 80000, 200000, 400000, 800000, 1000000, 2000000, 4000000, 10000000, 20000000, 40000000, 100000000, 500000000};
    public tk2dUIScrollbar buyin_scroll;            
    public tk2dTextMesh buyin_minmax;
    public tk2dTextMesh buyin_size;
    public tk2dTextMesh buyin_msg;
    public tk2dUIItem buyin_cancelBtn;
    public tk2dUIItem buyin_okBtn;
	public tk2dUIItem buyin_buyMoreBtn;
    int autoKickCount = 0;
	
	//Holdem Elements    
    public tk2dTextMesh holdem_stakes;
    public tk2dTextMesh holdem_minmax;
    public tk2dUIScrollbar holdem_scroll;
    public tk2dUIDropDownMenu holdem_combobox;
    public tk2dUIItem holdem_btnJoin;
    public tk2dUIItem holdem_btnCancel;
    public tk2dUIItem holdem_9PBtn;
    public tk2dUIItem holdem_5PBtn;
    /// <summary>
    /// Seat count sent as the room property "Player"; it resets to "5" each time the holdem window
    /// opens.
    /// </summary>
    string holdem_personChoice = "5";
    
    //Ping Msg Window Elements
    public tk2dUIItem pingMsgOkBtn;
    public tk2dUIItem pingMsgExitBtn;
    
    //Buy Chips Window Elements
    [HideInInspector]
    public bool hasSeated=false;    
    /// <summary>
    /// Set elsewhere when a hand ends; the next IEStartNextPlayerCounter clears it and hides all
    /// turn notifications once.
    /// </summary>
    [HideInInspector]
    internal bool isHandOver=false;
    /// <summary>
    /// Set when a chip purchase starts; while it is true, OnApplicationPause does not halt the
    /// game.
    /// </summary>
    [HideInInspector]
    internal bool isBuyInPressed=false;
    /// <summary>
    /// Holdem slider position scaled to 0..250; divided by 10 it picks a BLINDS index, so 125 picks
    /// index 12.
    /// </summary>
    long scrollValue=0;
    long maxScrollValue=250;
    /// <summary>
    /// Room whose buy-in window is open; buyin_scrollF reads its min and max from here.
    /// </summary>
    RoomInfo buyin_roominfo;
    /// <summary>
    /// Chips chosen in the buy-in window; it starts at the room minimum and is changed by the
    /// slider.
    /// </summary>
    long buy_in_amount;
    /// <summary>
    /// Pot shown last; the next pot animation counts the text up from here.
    /// </summary>
    long prevPotValue=0;

    //Animation Elements
    AnimManiac AnimMan;
    /// <summary>
    /// Profile transforms of the players being dealt in, in id order, built by
    /// DistributeCardsFromDealer and read by LoopOfCardDistribution.
    /// </summary>
    List<Transform> playersActiveForThisRound;
    public Transform dealerCard;
    public Animator dealerAnimator;
    /// <summary>
    /// True while GetEligiblePlayerList walks the seats; FillSeatGap waits one more frame when it
    /// sees it set.
    /// </summary>
    bool isAccesingSeats;
    public Transform winnerPack;
    /// <summary>
    /// A board card flips in animRotationTime, half to shrink and half to grow back. Each next card
    /// starts at startNextRotationRatio of that time after the one before, and each dealt card
    /// flies for singleFlyTime.
    /// </summary>
    float animRotationTime = 0.5f;
    float startNextRotationRatio = 0.75f;
    float singleFlyTime = 0.4f;
    float intervalRatio = 0.8f;
    object syncObj = new object();
    /// <summary>
    /// Pulse count and scale factor passed to the winner celebration in AnimatePlayer.
    /// </summary>
    int winnerTitlePulseCount = 6;
    float scaleUpMult = 1.5f;

    /// <summary>
    /// Cached vibrate pref, 1 for on; IEStartNextPlayerCounter vibrates the device only when it is
    /// 1.
    /// </summary>
    int canVibrate=1;
    
    /// <summary>
    /// Keeps the first instance as the singleton; any later copy destroys its own component. The
    /// login window is then shown and recorded as current.
    /// </summary>
    void Awake()
    {
        if (instance == null)
            instance = this;
        else
            Destroy(this);
		ShowWindow(WindowLogin.transform);
		currWindow=WindowLogin;
        
        
    }
    
    /// <summary>
    /// Shows the no-network text while the game is halted, or while the client is disconnected
    /// anywhere but the login window. Checking activeSelf first avoids calling SetActive every
    /// frame.
    /// </summary>
    void Update()
    {
        if (GameData.isGameHalt || ( !GameData.isConnectedToServer && currWindow!=WindowLogin))
        {
            if (!noNetText.activeSelf)
                noNetText.SetActive(true);
        }else
        {
            if (noNetText.activeSelf)
                noNetText.SetActive(false);
        }
    }

    /// <summary>
    /// After 5 seconds it lifts the halt, but only if the connection is back; otherwise
    /// GameData.isGameHalt stays set.
    /// </summary>
    IEnumerator FreeGameHaltin2()
    {
        yield return new WaitForSeconds(5f);

        if (GameData.isConnectedToServer == true)
        {
            GameData.isGameHalt = false;
        }
    }

    /// <summary>
    /// Going to the background halts the game, except during a chip purchase or on the login
    /// window. Coming back, and those excepted cases, start the delayed release in FreeGameHaltin2.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == true && isBuyInPressed == false && currWindow != WindowLogin)
        {
            GameData.isGameHalt = true;
        }
        else
        {
            StartCoroutine(FreeGameHaltin2());
        }
    }
    
    #region Event Registration
    /// <summary>
    /// Subscribes every button, slider and toggle handler. OnDisable removes the same set, so each
    /// line added here needs its match there, or the handler would run twice after a re-enable.
    /// </summary>
    void OnEnable()
    {
        //Login Window Events
        loginWindow_loginBtn.OnClick += LoginFacebook;
        loginWindow_guestplayBtn.OnClick += loginWindow_guestplayBtnF;
        
        //MainMenu Events
        btn_mainmenu_alltables.OnClick += btn_mainmenu_alltablesF;
        btn_mainmenu_holdem.OnClick += btn_mainmenu_holdemF;
        btn_mainmenu_play.OnClick += btn_mainmenu_playF;
		btn_mainmenu_logout.OnClick += btn_mainmenu_logoutF;
        btn_mainmenu_buyMore.OnClick += btn_mainmenu_buyMoreF;
        btn_mainmenu_playWithFrnds.OnClick += btn_mainmenu_playWithFrndsF;
        btn_mainmenu_frndstables.OnClick += btn_mainmenu_frndstablesF;
		
		//Table Events        
		btn_gametable_refresh.OnClick += btn_gametable_refreshF;
		btn_gametable_back.OnClick += btn_gametable_backF;
		
		//FriendsTable Events        
		btn_frndtable_refresh.OnClick += btn_frndtable_refreshF;
		// The friends-tables back button shares the rooms list handler; both return to the main
		// menu.
		btn_frndtable_back.OnClick += btn_gametable_backF;
		
		//Game Table Events
        to_lobbyBtn.OnClick += to_lobbyBtnF;
        chatBtn.OnClick += chatBtnF;
		standUp_Btn.OnClick += standUp_BtnF;
        
        //Controller Table Events
        ct_box_callcheckBtn.OnClick += ct_box_callcheckBtnF;
        ct_box_betraiseBtn.OnClick += ct_box_betraiseBtnF;
        ct_box_scroll.OnScroll += ct_box_scrollF;
        ct_box_allinBtn.OnClick += ct_box_allinBtnF;
        ct_box_foldBtn.OnClick += ct_box_foldBtnF;
        ct_box_callBtn.OnClick += ct_box_callBtnF;

        inviteBtn.OnClick += inviteBtnF;
		of_cancelBtn.OnClick += of_cancelBtnF;
		of_invitation_cancelBtn.OnClick += of_invitation_cancelBtnF;
		
		backMenu_closeBtn.OnClick += backMenu_closeBtnF;
        backMenuBtn.OnClick += backMenuBtnF;
		
		buyin_scroll.OnScroll += buyin_scrollF;
		buyin_okBtn.OnClick += buyin_okBtnF;
		buyin_cancelBtn.OnClick += buyin_cancelBtnF;
		
		version_okBtn.OnClick += version_okBtnF;
		
		ofct_box_group.OnChange += ofct_box_groupF;

        holdem_scroll.OnScroll += holdem_scrollF;
        holdem_btnJoin.OnClick += holdem_btnJoinF;
        holdem_btnCancel.OnClick += holdem_btnCancelF;
        
        //BuyMoreWindow Events
        holdem_5PBtn.OnClick += holdem_5PBtnF;
        holdem_9PBtn.OnClick += holdem_9PBtnF;
        buyMore_cancelBtn.OnClick += buyMore_cancelBtnF;
        buyMore_chips1Btn.OnClick += buyMore_chips1BtnF;
        buyMore_chips2Btn.OnClick += buyMore_chips2BtnF;
        buyMore_chips3Btn.OnClick += buyMore_chips3BtnF;
        buyMore_chips4Btn.OnClick += buyMore_chips4BtnF;
        buyMore_chips5Btn.OnClick += buyMore_chips5BtnF;
        buyMore_chips6Btn.OnClick += buyMore_chips6BtnF;
        
        //PlayWithFriendsWindow Events
        playWithFrnds_inviteBtn.OnClick += playWithFrnds_inviteBtnF;
        playWithFrnds_cancelBtn.OnClick += playWithFrnds_cancelBtnF;

        //GotChipsMsg Events
        gotChips_okBtn.OnClick += gotChips_okBtnF;
        // The close button of the got-chips box uses the OK handler, since both only hide it.
        gotChips_exitBtn.OnClick += gotChips_okBtnF;
        
        //LoginFBMsg Events
        fbLoginMsg_okBtn.OnClick += fbLoginMsg_okBtnF;
        fbLoginMsg_exitBtn.OnClick += fbLoginMsg_okBtnF;

        buyin_buyMoreBtn.OnClick += buyin_buyMoreBtnF;
        
        //Ping Msg Events
        pingMsgOkBtn.OnClick += pingMsgOkBtnF;
        pingMsgExitBtn.OnClick += pingMsgOkBtnF;
        
        //UserDataWindow
        udv_close.OnClick += udv_closeF;

        btn_mainmenu_settings.OnClick += btn_mainmenu_settingsF;

        btn_mainmenu_sound.OnClick += btn_mainmenu_soundF;

        btn_mainmenu_vibrate.OnClick += btn_mainmenu_vibrateF;

        btn_mainmenu_userInfoBtn.OnClick += btn_mainmenu_userInfoBtnF;
        
    }

    /// <summary>
    /// Mirror of OnEnable; it removes each handler added there.
    /// </summary>
    void OnDisable()
    {
        //Login Window Events
        loginWindow_loginBtn.OnClick -= LoginFacebook;
        loginWindow_guestplayBtn.OnClick -= loginWindow_guestplayBtnF;
        
        //MainMenu Events
        btn_mainmenu_alltables.OnClick -= btn_mainmenu_alltablesF;
        btn_mainmenu_holdem.OnClick -= btn_mainmenu_holdemF;
        btn_mainmenu_play.OnClick -= btn_mainmenu_playF;
		btn_mainmenu_logout.OnClick -= btn_mainmenu_logoutF;
        btn_mainmenu_buyMore.OnClick -= btn_mainmenu_buyMoreF;
        btn_mainmenu_playWithFrnds.OnClick -= btn_mainmenu_playWithFrndsF;
        btn_mainmenu_frndstables.OnClick -= btn_mainmenu_frndstablesF;
		
		//Table Events        
		btn_gametable_refresh.OnClick -= btn_gametable_refreshF;
		btn_gametable_back.OnClick -= btn_gametable_backF;
		
		//FriendsTable Events        
		btn_frndtable_refresh.OnClick -= btn_frndtable_refreshF;
		btn_frndtable_back.OnClick -= btn_gametable_backF;
		
		//Game Table Events
        to_lobbyBtn.OnClick -= to_lobbyBtnF;
        chatBtn.OnClick -= chatBtnF;
		standUp_Btn.OnClick -= standUp_BtnF;
        
        //Controller Table Events
        ct_box_callcheckBtn.OnClick -= ct_box_callcheckBtnF;
        ct_box_betraiseBtn.OnClick -= ct_box_betraiseBtnF;
        ct_box_scroll.OnScroll -= ct_box_scrollF;
        ct_box_allinBtn.OnClick -= ct_box_allinBtnF;
        ct_box_foldBtn.OnClick -= ct_box_foldBtnF;
        ct_box_callBtn.OnClick -= ct_box_callBtnF;

        inviteBtn.OnClick -= inviteBtnF;
		of_cancelBtn.OnClick -= of_cancelBtnF;
		of_invitation_cancelBtn.OnClick -= of_invitation_cancelBtnF;
		
		backMenu_closeBtn.OnClick -= backMenu_closeBtnF;
        backMenuBtn.OnClick -= backMenuBtnF;
		
		buyin_scroll.OnScroll -= buyin_scrollF;
		buyin_okBtn.OnClick -= buyin_okBtnF;
		buyin_cancelBtn.OnClick -= buyin_cancelBtnF;
		
		version_okBtn.OnClick -= version_okBtnF;
		
		ofct_box_group.OnChange -= ofct_box_groupF;

        holdem_scroll.OnScroll -= holdem_scrollF;
        holdem_btnJoin.OnClick -= holdem_btnJoinF;
        holdem_btnCancel.OnClick -= holdem_btnCancelF;
        
        //BuyMoreWindow Events
        holdem_5PBtn.OnClick -= holdem_5PBtnF;
        holdem_9PBtn.OnClick -= holdem_9PBtnF;
        buyMore_cancelBtn.OnClick -= buyMore_cancelBtnF;
        buyMore_chips1Btn.OnClick -= buyMore_chips1BtnF;
        buyMore_chips2Btn.OnClick -= buyMore_chips2BtnF;
        buyMore_chips3Btn.OnClick -= buyMore_chips3BtnF;
        buyMore_chips4Btn.OnClick -= buyMore_chips4BtnF;
        buyMore_chips5Btn.OnClick -= buyMore_chips5BtnF;
        buyMore_chips6Btn.OnClick -= buyMore_chips6BtnF;
        
        //PlayWithFriendsWindow Events
        playWithFrnds_inviteBtn.OnClick -= playWithFrnds_inviteBtnF;
        playWithFrnds_cancelBtn.OnClick -= playWithFrnds_cancelBtnF;

        //GotChipsMsg Events
        gotChips_okBtn.OnClick -= gotChips_okBtnF;
        gotChips_exitBtn.OnClick -= gotChips_okBtnF;
        
        //LoginFBMsg Events
        fbLoginMsg_okBtn.OnClick -= fbLoginMsg_okBtnF;
        fbLoginMsg_exitBtn.OnClick -= fbLoginMsg_okBtnF;

        buyin_buyMoreBtn.OnClick -= buyin_buyMoreBtnF;
        
        //Ping Msg Events
        pingMsgOkBtn.OnClick -= pingMsgOkBtnF;
        pingMsgExitBtn.OnClick -= pingMsgOkBtnF;
        
        //UserDataWindow
        udv_close.OnClick -= udv_closeF;

        btn_mainmenu_settings.OnClick -= btn_mainmenu_settingsF;

        btn_mainmenu_sound.OnClick -= btn_mainmenu_soundF;

        btn_mainmenu_vibrate.OnClick -= btn_mainmenu_vibrateF;

        btn_mainmenu_userInfoBtn.OnClick -= btn_mainmenu_userInfoBtnF;
        
    }
    #endregion

    #region Events
    /// <summary>
    /// Stores the current profile texture for UpdateUserDataWindow to show, then opens the stats
    /// window for the local player.
    /// </summary>
    void btn_mainmenu_userInfoBtnF()
    {
        GUIManager.instance.savedImageForUserInfo = pro_pic.gameObject.GetComponent<Renderer>().material.mainTexture;
        ShowUserDataWindow(GameData.user_id);
    }

    /// <summary>
    /// Flips the saved vibrate pref, which defaults to 1 when it has never been set, and mirrors it
    /// into canVibrate.
    /// </summary>
    void btn_mainmenu_vibrateF()
    {
        canVibrate = PlayerPrefs.GetInt("vibrate", 1);

        if (canVibrate == 1)
        {
            PlayerPrefs.SetInt("vibrate",0);
            canVibrate = 0;
        }
        else
        {
            PlayerPrefs.SetInt("vibrate", 1);
            canVibrate = 1;
        }
        // Flips the settings panel, which closes it after a choice made from inside it, then
        // redraws the button for the new state.
        settingsButtonsContainer.gameObject.SetActive(!settingsButtonsContainer.activeSelf);
        ManageVibrateButtonImage();
    }

    /// <summary>
    /// Sets the shown sprite and the hover pair from the saved pref, so the hover effect swaps
    /// within the matching on or off pair.
    /// </summary>
    void ManageVibrateButtonImage()
    {
        canVibrate = PlayerPrefs.GetInt("vibrate", 1);
        
        if (canVibrate == 1)
        {
            GameObject go = btn_mainmenu_vibrate.transform.FindChild("ButtonGraphic").gameObject;
            go.GetComponent<tk2dSlicedSprite>().spriteId = id_vibrateon_normal;
            go.GetComponent<ButtonHoverEffect>().normalSpriteID = id_vibrateon_normal;
            go.GetComponent<ButtonHoverEffect>().hoverSpriteID = id_vibrateon_hover;
        }
        else
        {
            GameObject go = btn_mainmenu_vibrate.transform.FindChild("ButtonGraphic").gameObject;
            go.GetComponent<tk2dSlicedSprite>().spriteId = id_vibrateoff_normal;
            go.GetComponent<ButtonHoverEffect>().normalSpriteID = id_vibrateoff_normal;
            go.GetComponent<ButtonHoverEffect>().hoverSpriteID = id_vibrateoff_hover;
        }
    }

    /// <summary>
    /// Flips the saved sound pref, which defaults to on, and passes the new state to AudioManager
    /// at once.
    /// </summary>
    public void btn_mainmenu_soundF()
    {
        int value = PlayerPrefs.GetInt("sound", 1);
        if (value == 1)
        {
            PlayerPrefs.SetInt("sound", 0);
            AudioManager.instance.isSoundOn = false;
        }else
        {
            PlayerPrefs.SetInt("sound", 1);
            AudioManager.instance.isSoundOn = true;
        }
        settingsButtonsContainer.gameObject.SetActive(!settingsButtonsContainer.activeSelf);
        ManageSoundButtonImage();
    }

    /// <summary>
    /// Same as ManageVibrateButtonImage, but for the sound button and the sound pref.
    /// </summary>
    void ManageSoundButtonImage()
    {
        int value = PlayerPrefs.GetInt("sound", 1);
        if (value == 1)
        {
            GameObject go = btn_mainmenu_sound.transform.FindChild("ButtonGraphic").gameObject;
            go.GetComponent<tk2dSlicedSprite>().spriteId = id_soundon_normal;
            go.GetComponent<ButtonHoverEffect>().normalSpriteID = id_soundon_normal;
            go.GetComponent<ButtonHoverEffect>().hoverSpriteID = id_soundon_hover;
        }
        else
        {
            GameObject go = btn_mainmenu_sound.transform.FindChild("ButtonGraphic").gameObject;
            go.GetComponent<tk2dSlicedSprite>().spriteId = id_soundoff_normal;
            go.GetComponent<ButtonHoverEffect>().normalSpriteID = id_soundoff_normal;
            go.GetComponent<ButtonHoverEffect>().hoverSpriteID = id_soundoff_hover;
        }
    }
    
	/// <summary>
	/// Opens or closes the settings buttons; the sound, vibrate and logout handlers flip the same
	/// panel again after acting.
	/// </summary>
	void btn_mainmenu_settingsF()
	{
		settingsButtonsContainer.gameObject.SetActive(!settingsButtonsContainer.activeSelf);
	}
    
    /// <summary>
    /// Shows the Dealer marker only on the player whose id matches and hides it on every other
    /// player, so one call moves the marker. The shown marker is placed by
    /// DealerPositionKeeper.SetPositionAfterChecking.
    /// </summary>
    public void UpdateDealerButton(string id)
    {
        Transform trans;
        foreach(RoomPlayer p in GameData.roomPlayers)
        {
            if (p.id == id)
            {
                trans = p.profileTmp.transform.FindChild("Dealer");
                trans.gameObject.SetActive(true);
                DealerPositionKeeper.SetPositionAfterChecking(trans);
            }
            else
            {
                p.profileTmp.transform.FindChild("Dealer").gameObject.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Toggles the in-table menu that holds stand-up and lobby; the close button and both of those
    /// actions hide it.
    /// </summary>
    public void backMenuBtnF()
    {
        backMenuPanel.SetActive(!backMenuPanel.activeSelf);
    }
    void backMenu_closeBtnF()
    {
        backMenuPanel.SetActive(false);
    }
    /// <summary>
    /// Asks the server to free the seat; the profile itself is removed later through
    /// RemovePlayerFromTable.
    /// </summary>
    void standUp_BtnF()
    {
        AppWarpManager.instance.LeaveSeat();
        backMenuPanel.SetActive(false);
    }
    void udv_closeF()
    {
        windowUserDataViewr.SetActive(false);
    }

    public void ShowPingMsgSendWindow()
    {   
        WindowPingMsgSend.SetActive(true);
    }
    
    void pingMsgOkBtnF()
    {   
        WindowPingMsgSend.SetActive(false);
    }

    /// <summary>
    /// Shows the server's message; the OK button on this dialog quits the application.
    /// </summary>
    public void ShowVersionMismatchDialogue(string msg)
    {
        version_msg.text = msg;
        version_msg.Commit();
        WindowVersionMisMatch.SetActive(true);
    }
    
    /// <summary>
    /// Works only while the buy-in window is open. It frees the seat and stops the pending
    /// auto-kick, so the player is not sent to the lobby while buying, then swaps to the buy-more
    /// window and records the visit.
    /// </summary>
    public void buyin_buyMoreBtnF()
    {
        if (WindowBuyIn.activeSelf)
        {
            AppWarpManager.instance.LeaveSeat();
            StopCoroutine("AutoKickFromRoom");
            instance.WindowBuyIn.SetActive(false);
            instance.WindowBuyMore.SetActive(true);
            GameData.user_noOfTimesBuyMenuClicked++;
            
            // The visit counter is pushed to the server for FB users only.
            if (GameData.isLogedinWithFB)
                App42Manager.instance.UpdateUserInfo();
        }
    }
    
    public void ShowFbLoginMsgBox()
    {
        WindowLoginWithFBMsgBox.SetActive(true);
    }
    void fbLoginMsg_okBtnF()
    {
        WindowLoginWithFBMsgBox.SetActive(false);
    }
    
    void gotChips_okBtnF()
    {
        WindowGotChipsMsg.SetActive(false);
    }
    public void ShowGotChipsMsg()
    {   
        WindowGotChipsMsg.SetActive(true);
    }
    
    
    /// <summary>
    /// Destroys both friend row lists and empties them, so a rebuild starts from an empty window.
    /// </summary>
    void ClearPlayWithFrndsTable()
    {
        //remove all the other objects
        foreach (GameObject g in playwithFrnds_OnF_listrr)
            Destroy(g);
        playwithFrnds_OnF_listrr.Clear();
        
        foreach (GameObject g in playwithFrnds_OffF_listrr)
            Destroy(g);
        playwithFrnds_OffF_listrr.Clear();
    }
    
    /// <summary>
    /// Builds one row for each FB friend who is not in GameData.onlineFriends, then goes on to the
    /// online rows.
    /// </summary>
    public void PopulateOffLineFrndsList()
    {
        ClearPlayWithFrndsTable();
        
        string fbFrndID="";
        string fbFrndName="";
        GameObject ga;
        int t = 0;
        // The offline list is the friend list minus those online, so a friend appears in only one
        // of the two lists.
        for (index = 0; index < FBManager.myFriendsId.Count; index++)
        {
            if (GameData.onlineFriends.Contains(FBManager.myFriendsId[index]))
                continue;
            
            fbFrndID = FBManager.myFriendsId[index];
            // Only the first word of the name is shown, so "Ann Lee" becomes "Ann".
            fbFrndName = FBManager.myFriends[fbFrndID].Split(' ')[0];
            ga = Instantiate(playwithFrnds_OffF_Template) as GameObject;
            ga.name = "New One";
            ga.transform.parent = playwithFrnds_OffF_container;
            ga.transform.localRotation = playwithFrnds_OffF_Template.transform.localRotation;
            ga.transform.localPosition = new Vector3(playwithFrnds_OffF_Template.transform.localPosition.x,
                                                    playwithFrnds_OffF_Template.transform.localPosition.y - t * offset,
                                                    playwithFrnds_OffF_Template.transform.localPosition.z);
            ga.transform.localScale = playwithFrnds_OffF_Template.transform.localScale;
            ga.SetActive(true);
            ga.transform.FindChild("Name").GetComponent<tk2dTextMesh>().text = fbFrndName;//short length
            ga.transform.FindChild("Name").GetComponent<tk2dTextMesh>().Commit();
            // The ping button keeps the friend's id so a press can target this friend.
            ga.transform.FindChild("PingButton").GetComponent<PingButtonEventListener>().userID = fbFrndID;
            SynchronizedImageLoader.instance.AddJob(fbFrndID, ga.transform.FindChild("ProPic").gameObject);
            playwithFrnds_OffF_listrr.Add(ga);
            t++;
        }
            // With beginPoint at 0 the length is rows times 0.18, so 5 offline friends give 0.9.
            playwithFrnds_OffF_scrollArea.ContentLength = t * offset - beginPoint;
            
        
        PopulateOnLineFrndsList();
    }
    
    /// <summary>
    /// Builds the online friend rows; each row's join button goes to the friend's room, or is
    /// disabled and labelled In Lobby.
    /// </summary>
    void PopulateOnLineFrndsList()
    {
        string fbFrndID = "";
        string fbFrndName = "";
        bool fbFrndLocation = false;
        string fbRoomID="";
        
        GameObject ga;
        int t = 0;
        for (index = 0; index < GameData.onlineFriends.Count; index++)
        {
            fbFrndID = GameData.onlineFriends[index];
            fbFrndName = GameData.myFBFrnds[index].GetName().Split(' ')[0];
            fbFrndLocation = GameData.myFBFrnds[index].IsLocationLobby();
            fbRoomID = GameData.myFBFrnds[index].GetRoomID();
            ga = Instantiate(playwithFrnds_OnF_Template) as GameObject;
            ga.name = "New One";
            ga.transform.parent = playwithFrnds_OnF_container;
            ga.transform.localRotation = playwithFrnds_OnF_Template.transform.localRotation;
            ga.transform.localPosition = new Vector3(playwithFrnds_OnF_Template.transform.localPosition.x,
                                                    playwithFrnds_OnF_Template.transform.localPosition.y - t * offset,
                                                    playwithFrnds_OnF_Template.transform.localPosition.z);
            ga.transform.localScale = playwithFrnds_OnF_Template.transform.localScale;
            ga.SetActive(true);
            ga.transform.FindChild("Name").GetComponent<tk2dTextMesh>().text = fbFrndName ;//short length
            ga.transform.FindChild("Name").GetComponent<tk2dTextMesh>().Commit();
            SynchronizedImageLoader.instance.AddJob(fbFrndID, ga.transform.FindChild("ProPic").gameObject);
            // A room id of 2 characters or fewer counts as not being in a room.
            if (fbRoomID.Length > 2)
            {
                ga.transform.FindChild("JoinButton").GetComponent<JoinFrndRoomBtnEventListener>().roomAddress = fbRoomID;
            }else
            {
                // ChangeButtonState also turns off the collider, so the greyed button can't be
                // pressed.
                ChangeButtonState(ga.transform.FindChild("JoinButton").gameObject, ButtonState.Deactive);
                ga.transform.FindChild("JoinButton").FindChild("ButtonGraphic").FindChild("Text").GetComponent<tk2dTextMesh>().text = "In Lobby";
                ga.transform.FindChild("JoinButton").FindChild("ButtonGraphic").FindChild("Text").GetComponent<tk2dTextMesh>().Commit();
            }
            playwithFrnds_OnF_listrr.Add(ga);
            t++;
        }
            playwithFrnds_OnF_scrollArea.ContentLength = t * offset - beginPoint;
            
            
        // Closes the fbifrndsJob that btn_mainmenu_playWithFrndsF opened before asking for the
        // friends' status.
        ConnectionJob.instance.RemoveJob(ConnectionJob.fbifrndsJob);
    }
    
    /// <summary>
    /// Opens the shop window and counts the visit; the count reaches the server only for FB users.
    /// </summary>
    void btn_mainmenu_buyMoreF()
    {
        WindowBuyMore.SetActive(true);
        GameData.user_noOfTimesBuyMenuClicked++;
        
        if (GameData.isLogedinWithFB)
            App42Manager.instance.UpdateUserInfo();
    }
    
    /// <summary>
    /// Guests get the FB login prompt instead. For FB users the old rows are cleared and the window
    /// is shown at once, and the rows arrive when the status query answers.
    /// </summary>
    void btn_mainmenu_playWithFrndsF()
    {
        
        if (!GameData.isLogedinWithFB)
        {
            ShowFbLoginMsgBox();
            return;
        }
        collectingOnlineFrnds=false;
        ClearPlayWithFrndsTable();
        AnimateHideWindow(currWindow.transform);
        AnimateShowWindow(WindowPlayWithFriends.transform);
        currWindow = WindowPlayWithFriends;
        // The job added here is removed again at the end of PopulateOnLineFrndsList.
        ConnectionJob.instance.AddJob(ConnectionJob.fbifrndsJob);
        AppWarpManager.instance.GetFacebookFrndsStatus();
        
    }
    void playWithFrnds_cancelBtnF()
    {
        AnimateHideWindow(currWindow.transform);
        AnimateShowWindow(WindowMainMenu.transform);
        currWindow = WindowMainMenu;
    }
    void playWithFrnds_inviteBtnF()
    {
        FBManager.instance.ShowFrndInvitationWindow();
    }

    /// <summary>
    /// The six shop buttons map to product indexes 0 to 5 for unibillpoker.Buy.
    /// </summary>
    void buyMore_chips1BtnF()
    {
        BuyChips(0);
    }
    void buyMore_chips2BtnF()
    {
        BuyChips(1);
    }
    void buyMore_chips3BtnF()
    {
        BuyChips(2);
    }
    void buyMore_chips4BtnF()
    {
        BuyChips(3);
    }
    void buyMore_chips5BtnF()
    {
        BuyChips(4);
    }
    void buyMore_chips6BtnF()
    {
        BuyChips(5);
    }
    
    /// <summary>
    /// Marks a purchase as running, so OnApplicationPause won't halt the game, and opens a
    /// buyMoreJob. It closes the shop before calling Buy with the product index.
    /// </summary>
    void BuyChips(int index)
    {
        isBuyInPressed = true;
        ConnectionJob.instance.AddJob(ConnectionJob.buyMoreJob);
        buyMore_cancelBtnF();
        unibillpoker.instance.Buy(index);
    }
    
    
    void buyMore_cancelBtnF()
    {
        WindowBuyMore.SetActive(false);
    }

    /// <summary>
    /// The two seat-count buttons act as a radio pair: one is drawn active, the other inactive, and
    /// the choice is stored as "5" or "9".
    /// </summary>
    void holdem_5PBtnF()
    {
        ChangeToggleButtonState(holdem_9PBtn.gameObject, ButtonState.Deactive);
        ChangeToggleButtonState(holdem_5PBtn.gameObject, ButtonState.Active);
        holdem_personChoice = "5";
    }
    void holdem_9PBtnF()
    {
        ChangeToggleButtonState(holdem_5PBtn.gameObject, ButtonState.Deactive);
        ChangeToggleButtonState(holdem_9PBtn.gameObject, ButtonState.Active);
        holdem_personChoice = "9";
    }
    
    /// <summary>
    /// Opens the holdem window with the slider at 0 and the 5-seat option chosen, and fills the
    /// labels for the smallest blind.
    /// </summary>
    void btn_mainmenu_holdemF()
    {
        AnimateHideWindow(currWindow.transform);
        AnimateShowWindow(WindowHoldem.transform);
        currWindow = WindowHoldem;
        holdem_scroll.Value = 0.0f;
        // At index 0 the blind is 2, so min buy-in 1, max 400 and table minimum 20 show as $1/$2
        // and $20/$400.
        int index = 0;
        long amount = BLINDS[index];
        long minbuyin = amount / 2;
        long maxbuyin = amount * 200;
        long mintableplayingAmount = amount * 10;
        holdem_stakes.text = FormatedNumber(minbuyin) + "/" + FormatedNumber(amount);
        holdem_stakes.Commit();

        holdem_minmax.text = FormatedNumber(mintableplayingAmount) + "/" + FormatedNumber(maxbuyin);
        holdem_minmax.Commit();

        holdem_personChoice = "5";
        ChangeToggleButtonState(holdem_5PBtn.gameObject, ButtonState.Active);
        ChangeToggleButtonState(holdem_9PBtn.gameObject, ButtonState.Deactive);
    }
    
    /// <summary>
    /// Picks the blind from the last slider value and asks AppWarpManager for a room with that
    /// blind and seat count. isPlayNowBtnHit is set false to mark the join as a chosen one.
    /// </summary>
    void holdem_btnJoinF()
    {
        // scrollValue 0..250 divided by 10 and clamped to 0..24 always picks a valid BLINDS index;
        // 250 gives 25, which is clamped to 24.
        int index = (int)Mathf.Clamp(scrollValue / 10f, 0f, 24f);
        long amount = BLINDS[index];
        
        string pp=holdem_personChoice;
        
        Dictionary<string, object> properties = new Dictionary<string, object>();
        properties.Add("Blind", amount.ToString());
        properties.Add("Player", pp);
        isPlayNowBtnHit = false;
        AppWarpManager.instance.ConnectToRoom(properties);
        
    }
    void holdem_btnCancelF()
    {
        AnimateHideWindow(currWindow.transform);
        AnimateShowWindow(WindowMainMenu.transform);
        currWindow = WindowMainMenu;
    }
    /// <summary>
    /// Maps the slider to a BLINDS entry and refreshes both labels, using the same formulas as
    /// btn_mainmenu_holdemF.
    /// </summary>
    void holdem_scrollF(tk2dUIScrollbar s)
    {
        
        long temp = 0;
    	// Value 0.5 gives scrollValue 125, index 12, blind 40000, so the labels read $20K/$40K and
    	// $400K/$8M.
    	scrollValue = temp + (long)(s.Value * maxScrollValue);
        
        int index = (int)Mathf.Clamp(scrollValue / 10f, 0f, 24f);

        long amount = BLINDS[index];
        long minbuyin = amount / 2;
        long maxbuyin = amount * 200;
        long mintableplayingAmount = amount * 10;
        holdem_stakes.text = FormatedNumber(minbuyin) + "/" + FormatedNumber(amount);
        holdem_stakes.Commit();
        
        holdem_minmax.text = FormatedNumber(mintableplayingAmount) + "/" + FormatedNumber(maxbuyin);
        holdem_minmax.Commit();
    }
    
    #region CTRL_PANEL
    /// <summary>
    /// The toggle's index is taken directly as a PredefineChoice, so the toggle order must match
    /// that enum.
    /// </summary>
    void ofct_box_groupF(tk2dUIToggleButtonGroup t)
    {
        myChoice=(PredefineChoice)t.SelectedIndex;
    }
    #endregion
    
    /// <summary>
    /// Hides every popup window, but not the main windows that currWindow tracks.
    /// </summary>
    public void DeactivateAllWindow()
    {
        WindowBuyMore.SetActive(false);
        WindowBuyIn.SetActive(false);
        WindowFriendsInvitation.SetActive(false);
        WindowOnlineFriends.SetActive(false);
        WindowVersionMisMatch.SetActive(false);
        WindowGotChipsMsg.SetActive(false);
        WindowLoginWithFBMsgBox.SetActive(false);
        windowUserDataViewr.SetActive(false);
    }
    
    /// <summary>
    /// Ignored while the game is halted. logoutHit tells ReturnToMainMenu to skip its own switch
    /// and table reset, since the login window is already shown here.
    /// </summary>
    public void btn_mainmenu_logoutF()
    {
        if (GameData.isGameHalt)
            return;
        
        logoutHit = true;
        AnimateHideWindow(currWindow.transform);
        AnimateShowWindow(WindowLogin.transform);
        currWindow = WindowLogin;
        instance.ShowFacebookLogingBtn();
        FBManager.instance.LogoutFacebook();

        // Flips the settings panel closed, since logout is pressed from inside it.
        settingsButtonsContainer.gameObject.SetActive(!settingsButtonsContainer.activeSelf);
    }
    
    void version_okBtnF()
    {
        Application.Quit();
    }
    
    /// <summary>
    /// Restores the login buttons and hides the loading message, so another login can be tried.
    /// </summary>
    public void ShowFacebookLogingBtn()
    {
        loginWindow_loginBtn.gameObject.SetActive(true);
        loginWindow_fbloadingmsg.SetActive(false);
        loginWindow_guestplayBtn.gameObject.SetActive(true);
    }
    
    void btn_gametable_backF()
    {
        AnimateHideWindow(currWindow.transform);
        AnimateShowWindow(WindowMainMenu.transform);
        currWindow = WindowMainMenu;
    }
    /// <summary>
    /// Only closes the invitation; the join button sends the player to the room stored by
    /// ShowInvitation.
    /// </summary>
    void of_invitation_cancelBtnF()
    {
        WindowFriendsInvitation.SetActive(false);
    }
    /// <summary>
    /// Closing the list also clears collectingFrndInfo, so the friends-tables refresh works again.
    /// </summary>
    void of_cancelBtnF()
    {
        WindowOnlineFriends.SetActive(false);
        showOnlineFrnd=false;
        collectingFrndInfo=false;
    }
	
    /// <summary>
    /// Only FB users can invite. collectingOnlineFrnds stops a second query while one is pending,
    /// and the old rows are cleared before the answer rebuilds them in UpdateOnlineFrndsTable.
    /// </summary>
    public void inviteBtnF()
    {        
        Debug.LogWarning("this button pressed");
        if (collectingOnlineFrnds == false && GameData.isLogedinWithFB == true)
        {
            collectingOnlineFrnds = true;
            ClearOnlineFrndDataTable();
            AppWarpManager.instance.GetFacebookFrndsStatus();
        }else
            Debug.LogWarning("not ent");
    }
    
	/// <summary>
	/// Builds one invite row per friend and gives each invite button the local display name and the
	/// friend's id. It then clears collectingOnlineFrnds and shows the window.
	/// </summary>
	public void UpdateOnlineFrndsTable()
	{
        string fbFrndID = "";
        string fbFrndName = "";
        
        int t = 0;
        GameObject ga;
        for (index = 0; index < GameData.myFBFrnds.Count; index++)
        {
            fbFrndID = GameData.onlineFriends[index];
            fbFrndName = GameData.myFBFrnds[index].GetName().Split(' ')[0];
            
            ga = Instantiate(of_template) as GameObject;
            ga.name = "New One";
            ga.transform.parent = of_template_container;
            ga.transform.localRotation = of_template.transform.localRotation;
            ga.transform.localPosition = new Vector3(of_template.transform.localPosition.x,
                                                    of_template.transform.localPosition.y - t * offset,
                                                    of_template.transform.localPosition.z);
            ga.transform.localScale = of_template.transform.localScale;
            ga.SetActive(true);
            ga.transform.FindChild("Name").GetComponent<tk2dTextMesh>().text = fbFrndName ;//short length
            ga.transform.FindChild("Name").GetComponent<tk2dTextMesh>().Commit();
            SynchronizedImageLoader.instance.AddJob(fbFrndID, ga.transform.FindChild("ProPic").gameObject);
            ga.transform.FindChild("InviteButton").GetComponent<InviteButtonEventListener>().name = GameData.user_displayName;
            ga.transform.FindChild("InviteButton").GetComponent<InviteButtonEventListener>().addres = fbFrndID;
            of_listrr.Add(ga);
            t++;
        }
        of_scrollArea.ContentLength = t * offset - beginPoint;
        collectingOnlineFrnds = false;
        WindowOnlineFriends.SetActive(true);
        Debug.LogWarning("skjfhkjsdfhkjsdh");
	}
	
	
    
    /// <summary>
    /// Starts a room list refresh unless one from this window is pending; it also clears
    /// hasRoomListAcquired, so the rooms refresh waits for the same answer.
    /// </summary>
    void btn_frndtable_refreshF()
	{
		if (collectingFrndInfo == false)
        {
            collectingFrndInfo = true;
            hasRoomListAcquired=false;
            AppWarpManager.instance.RefreshRoomList();
        }
	}
    
    /// <summary>
    /// Shows the invite text and stores the room on the join button, so Join goes to the inviting
    /// friend's room.
    /// </summary>
    public void ShowInvitation(string msg, string roomID)
    {
        WindowFriendsInvitation.SetActive(true);
        of_invitationText.text = msg;
        of_invitationText.Commit();
        of_invitation_joinBtn.GetComponent<JoinButtonEventListener>().roomAddress = roomID;
    }
    
    /// <summary>
    /// Rebuilds the online friend data from nothing: both lists are cleared, AppWarpManager is told
    /// how many answers to expect, and one info request goes out per FB friend.
    /// </summary>
    public void CheckForFriends()
    {
        if (!GameData.isLogedinWithFB)
            return;
        
        GameData.friends_room_ids.Clear();
        GameData.onlineFriends.Clear();
        AppWarpManager.instance.frndsInfoToCollect = FBManager.myFriendsId.Count;
        foreach (string fid in FBManager.myFriendsId)
        {
            AppWarpManager.instance.GetUserInfo(fid);
        }
    }

    /// <summary>
    /// Sends one room list request at a time; UpdateAllTable sets the flag back to true when the
    /// list has been drawn.
    /// </summary>
    void btn_gametable_refreshF()
	{
        if (hasRoomListAcquired)
        {
            hasRoomListAcquired=false;
            AppWarpManager.instance.RefreshRoomList();
        }
	}
    
    
	
	/// <summary>
	/// Only FB users can open the friends' tables. The current room list is drawn at once and the
	/// refresh sent here updates it later, and onFrndsTableWindow marks where the list is shown.
	/// </summary>
	void btn_mainmenu_frndstablesF()
	{
		//deactive mainmenu and active table
        if (GameData.isLogedinWithFB)
        {
    		AnimateHideWindow(currWindow.transform);
    		AnimateShowWindow(WindowFriendsPlaying.transform);
    		currWindow = WindowFriendsPlaying;
            AppWarpManager.instance.RefreshRoomList();
            UpdateFriendsTable();
            GameData.onFrndsTableWindow=true;
        }
	}
	
    /// <summary>
    /// Draws only the rooms whose id is in GameData.friends_room_ids, with the same row layout as
    /// UpdateAllTable.
    /// </summary>
    public void UpdateFriendsTable()
    {
         //clear all data        
        ClearFrndDataTable();
        //put new data
        
        string roomID="",roomName="",userCount="",blind="",minmax="";
        GameObject ga;
        int t=0;
        for (index = 0; index < GameData.room_infos.Count; index++)
        {
            // Rooms without a friend are skipped before t advances, so the rows stay packed with
            // no gaps.
            if (!GameData.friends_room_ids.Contains(GameData.room_infos[index].roomID))
                continue;
            
            roomID = GameData.room_infos[index].roomID;
            roomName = GameData.room_infos[index].roomName;
            userCount = GameData.room_infos[index].userPlaying.ToString() + "/" + GameData.room_infos[index].maxUser.ToString();            
            blind = GameData.room_infos[index].properties["Blind"].ToString();
            minmax = GameData.room_infos[index].GetMinBuyIn().ToString()+"/"+GameData.room_infos[index].GetMaxBuyIn().ToString();

            ga = Instantiate(f_template) as GameObject;
            ga.name = "New One";
            ga.transform.parent = f_template_container;
            ga.transform.localRotation = f_template.transform.localRotation;
            ga.transform.localPosition = new Vector3(f_template.transform.localPosition.x,
                                                    f_template.transform.localPosition.y - t * offset,
                                                    f_template.transform.localPosition.z);
            ga.transform.localScale = f_template.transform.localScale;
            ga.SetActive(true);
            ga.transform.FindChild("RoomName").GetComponent<tk2dTextMesh>().text = roomName;
            ga.transform.FindChild("RoomName").GetComponent<tk2dTextMesh>().Commit();
            
            ga.transform.FindChild("Players").GetComponent<tk2dTextMesh>().text = userCount;
            ga.transform.FindChild("Players").GetComponent<tk2dTextMesh>().Commit();
            
            ga.transform.FindChild("Blind").GetComponent<tk2dTextMesh>().text = blind;
            ga.transform.FindChild("Blind").GetComponent<tk2dTextMesh>().Commit();
            
            ga.transform.FindChild("MinMax").GetComponent<tk2dTextMesh>().text = minmax;
            ga.transform.FindChild("MinMax").GetComponent<tk2dTextMesh>().Commit();
                        
            ga.transform.FindChild("JoinButton").GetComponent<JoinButtonEventListener>().roomAddress = roomID;
            ga.transform.FindChild("JoinButton").GetComponent<JoinButtonEventListener>().myRoom = GameData.room_infos[index];
            
            f_listrr.Add(ga);
            t++;
        }
        
         f_scrollArea.ContentLength = t * offset - beginPoint;
    }
	
	
    #region CHATBOX_EVENTS
    /// <summary>
    /// Opens or closes the chat input window drawn in OnGUI.
    /// </summary>
    void chatBtnF()
    {
        chatInputShowing = !chatInputShowing;
    }
    #endregion

    #region CONTROL_PANEL
    /// <summary>
    /// Joins any room through AppWarpManager without properties, and marks the join as Play Now.
    /// </summary>
    void btn_mainmenu_playF()
    {
        isPlayNowBtnHit = true;
        AppWarpManager.instance.ConnectToRoom();
    }

    #region Buyin EVENTS
    /// <summary>
    /// Maps the slider linearly from the room's min to its max. With min 1000, max 40000 and value
    /// 0.5 the amount is 19500 + 1000 = 20500, shown as $20.5K.
    /// </summary>
    void buyin_scrollF(tk2dUIScrollbar s)
    {
        long min = buyin_roominfo.GetMaxBuyIn() - buyin_roominfo.GetMinBuyIn();
        long minAmount = buyin_roominfo.GetMinBuyIn();

        buy_in_amount = (long)((double)s.Value * min) + minAmount;
        buyin_size.text = FormatedNumber(buy_in_amount);
        buyin_size.Commit();
    }

    /// <summary>
    /// A second call while the window is open is ignored, so the slider and the pending auto-kick
    /// are not reset. Each opening starts at the room minimum with an empty message.
    /// </summary>
    public void ShowBuyInWindow(RoomInfo r)
    {
        if (WindowBuyIn.activeSelf)
            return;
        buyin_roominfo = r;
        WindowBuyIn.SetActive(true);
        buyin_scroll.Value = 0f;
        buyin_minmax.text = FormatedNumber(r.GetMinBuyIn()) + "/" + FormatedNumber(r.GetMaxBuyIn());
        buyin_minmax.Commit();
        buy_in_amount = r.GetMinBuyIn();
        buyin_size.text = FormatedNumber(r.GetMinBuyIn());
        buyin_size.Commit();
        buyin_msg.text=string.Empty;
        buyin_msg.Commit();

        // Only at a table is the auto-kick timer started; it is started by name so
        // StopCoroutine("AutoKickFromRoom") can cancel it.
        if (currWindow == WindowGameTable)
        {
            StartCoroutine("AutoKickFromRoom");
        }
    }

    /// <summary>
    /// After 30 seconds it sends a player still too short to play back to the lobby and closes the
    /// buy-in window; if the room was left first, it does nothing.
    /// </summary>
    IEnumerator AutoKickFromRoom()
    {
        yield return new WaitForSeconds(30f);
        if (GameData.joinedRoomInfo == null)
            yield break;
        long blindamount = long.Parse(GameData.joinedRoomInfo.properties["Blind"].ToString());
        // With a blind of 20, a balance of 20 is kicked and 21 stays, since the test is balance <
        // blind + 1.
        if (GameData.user_inGameBalance < (blindamount + 1))
        {
            to_lobbyBtnF();
            WindowBuyIn.SetActive(false);
        }
    }
    
    /// <summary>
    /// Checks the amount against the full balance, then adds it to the table stack only when the
    /// stack can't cover the blind. It then seats the player, or refreshes the seat of one already
    /// sitting.
    /// </summary>
    void buyin_okBtnF()
    {
        long a = buy_in_amount;

        // The error text stays in the open window so another amount can be chosen.
        if (GameData.user_balance < a)
        {
            buyin_msg.text = "Not Enough Chips";
            buyin_msg.Commit();
            return;
        }
        autoKickCount=0;
        
        WindowBuyIn.SetActive(false);
        
        long blindamount = long.Parse(GameData.joinedRoomInfo.properties["Blind"].ToString());
        // A stack above the blind keeps its chips, and the buy-in is not added to it.
        if (GameData.user_inGameBalance < (blindamount+1))
        {
            Debug.LogWarning(buyin_size);
            GameData.user_inGameBalance += a;
            // Raising the base together with the stack means UpdateUserChipsInfo sees no gain from
            // the buy-in itself.
            GameData.user_inGameBaseBalance = GameData.user_inGameBalance;
        }

        if(currWindow==WindowGameTable)
        {
            // The buy-in is done, so the pending kick is cancelled before seating.
            StopCoroutine("AutoKickFromRoom");
            //seat that user
            RoomPlayer p = new RoomPlayer();
            p.id = GameData.user_id;
            p.name = GameData.user_displayName;
            p.chips = GameData.user_inGameBalance;
            p.givenChips = 0;
            p.turnType = "null";
            // A seated player has only the stack refreshed, and true also sends the balance to the
            // server; otherwise a seat is requested for GameData.mySeatNo.
            if (GameData.isSitting == true)
            {
                instance.UpdateRoomPlayerInfo(p, true);
            }
            else
            {
                AppWarpManager.instance.RequestForSeat(GameData.mySeatNo);
            }
        }
    }
    #endregion

    /// <summary>
    /// Cancelling at a table leaves the room; in the lobby it only closes the window. Each cancel
    /// adds to autoKickCount.
    /// </summary>
    void buyin_cancelBtnF()
    {
        if(currWindow==WindowGameTable)
        {
            to_lobbyBtnF();
        }
  
        WindowBuyIn.SetActive(false);
        autoKickCount++;
    }

    /// <summary>
    /// Leaves the room, shows the main menu if it isn't already shown, closes popups, and zeroes
    /// the table stack and sitting state.
    /// </summary>
    public void to_lobbyBtnF()
    {
        GameData.joinedRoomInfo = null;
        AppWarpManager.instance.ReturnToLobby();
        if (currWindow != WindowMainMenu)
        {
            AnimateHideWindow(currWindow.transform);
    		AnimateShowWindow(WindowMainMenu.transform);
            currWindow = WindowMainMenu;
        }
        DeactivateAllWindow();
        // Guests get their main menu labels redrawn here.
        if (GameData.isLogedinWithFB == false)
            instance.UpdateMainMenu();

        GameData.user_inGameBalance = 0;
        GameData.user_inGameBaseBalance = 0;
        GameData.isSitting = false;

        backMenuPanel.SetActive(false);
    }
    
    public void test()
    {
        StartCoroutine(tt());
    }
    
    public IEnumerator tt()
    {
        yield return new WaitForSeconds(1f);
        yield return new WaitForSeconds(1f);
        yield return new WaitForSeconds(1f);
        yield return new WaitForSeconds(1f);
    }
    
    /// <summary>
    /// Clears per-hand visuals: the turn timer, the pre-chosen action, the board, the local hole
    /// cards, every player's card transforms, the control boxes, the countdown, the pot text and
    /// the seat buttons.
    /// </summary>
    public void Reset()
    {  
        if(pre_timer)
        {
            StartCoroutine(pre_timer.transform.FindChild("ProgressBars").GetComponent<RectProgressBar>().StopProBar());
            pre_timer.SetActive(false);
            pre_timer=null;
        }       
        
        //Reset offline box radio buttons
        myChoice=PredefineChoice.None;
        
        //Deactivate flop cards
        for (int i = 0; i < 5; i++)
        {
            flopCards[i].SetActive(false);
            // Each slot is moved back to y 0, undoing the lift AnimateWinningHand gives winning
            // cards, and gets the same sprite name ShowUserDataWindow uses for empty best-card
            // slots.
            flopCards[i].GetComponent<tk2dSprite>().SetSprite("PlayingCards_113");
            Vector3 card_pos = flopCards[i].transform.localPosition;
            card_pos.y = 0f;
            flopCards[i].transform.localPosition = card_pos;
        }
        revealedFolpCards = 0;
        
        //Deactivate users card
        cardGroup.SetActive(false);
        // A SystemException from any player's profile is ignored, so the rest of the reset still
        // runs.
        try
        {
		    foreach (RoomPlayer p in GameData.roomPlayers)
		    {
			    // These transforms match the small card pose that ShowAllUserCard(string) enlarges
			    // at showdown.
			    p.profileTmp.transform.FindChild("c1").GetComponent<tk2dSprite>().spriteId=52;
			    p.profileTmp.transform.FindChild("c2").GetComponent<tk2dSprite>().spriteId=52;
                
                p.profileTmp.transform.FindChild("c1").transform.localScale = new Vector3(1f, 1f, 1f);
                p.profileTmp.transform.FindChild("c1").transform.localPosition = new Vector3(-0.2068405f, 0.02714443f, -0.1f);
                p.profileTmp.transform.FindChild("c1").transform.localEulerAngles = new Vector3(0f, 0f, 15f);

                p.profileTmp.transform.FindChild("c2").transform.localScale = new Vector3(1f, 1f, 1f);
                p.profileTmp.transform.FindChild("c2").transform.localPosition = new Vector3(-0.1528931f, 0.02827613f, -0.2f);
                p.profileTmp.transform.FindChild("c2").transform.localEulerAngles = new Vector3(0f, 0f, -15f);
		    }
        }
        catch (SystemException)
        {
        }
        controllBox.SetActive(false);
		ofct_box.SetActive(false);
        
        //Hide Profile Pics
        StopCoroutine(DownloadProfilePicture(null, null));
        
        //Count Down Slide
        countDownSlide.SetActive(false);
        
        //Total pot text
        UpdateTotalPotText(0);

        //Seat Button Texture
        ChangeSitButtongTexture();
    }

    /// <summary>
    /// Amounts below 1, such as the 0 passed from Reset, start no animation and leave prevPotValue
    /// unchanged.
    /// </summary>
    public void UpdateTotalPotText(long amount)
    {
		// The chips shrink for 0.3 s and fly to the pot for 1.2 s, then the label counts from the
		// last pot to the new one over 1.3 s. The new amount is stored only when that count
		// starts.
		if(amount>=1 ){
			AnimMan = new AnimManiac ();
			AnimMan.Init ();
			AnimMan.SwitchToTempPlayerChips ();
			Sequence seq = DOTween.Sequence ();
            
			seq.Append (AnimMan.ShrinkToChipPersonal (0.3f));
            
			seq.Append (AnimMan.PersonalChipCollect (1.2f, amount));
            
			seq.AppendCallback(() => 
				{
					StartCoroutine(AnimManiac.ChangeTextGradually(string.Empty,totalpot_text,prevPotValue,amount,1.3f));
					prevPotValue=amount;
				}
			);
            seq.Play();
		}
    }
    /// <summary>
    /// Shows a fixed text such as a hand description in the pot label, and hides its background.
    /// </summary>
    public void UpdateTotalPotText(string text)
    {
        totalpot_text.text = text;
        totalpot_text.Commit();
        totalpot_text.transform.FindChild("bg").gameObject.SetActive(false);
    }
    public void FireWorksToDoAfterRoomJoin()
    {
        StartCoroutine(WorksToDoAfterRoomJoin());
    }

    /// <summary>
    /// Runs in order: clear the hand, clear seats, build the seat layout for the room size, and
    /// switch to the table window. Only after that does it ask for the players and set isReady, so
    /// AddPlayerToTable can't seat anyone into a stale layout.
    /// </summary>
    public IEnumerator WorksToDoAfterRoomJoin()
    {
        //reset everything
        Reset();

        yield return StartCoroutine(ResetSeats());
        yield return StartCoroutine(GetGameTableSeats(GameData.joinedRoomInfo.maxUser));
        yield return StartCoroutine(instance.ShowGameTableWindow());

        AppWarpManager.instance.RequestForTablePlayerInfo();
        GameData.isReady = true;
        GameData.isGameHalt = false;

        // A spectator is asked to take a seat.
        if (GameData.isSitting == false)
        {
            gameTableMsg.text = "Take a Seat To Play";
            gameTableMsg.Commit();
        }
    }
    
    
    /// <summary>
    /// Stops any running timer and empties both seat maps, then destroys each profile on both
    /// layouts.
    /// </summary>
    public IEnumerator ResetSeats()
    {
        if(pre_timer)
        {
            StartCoroutine(pre_timer.transform.FindChild("ProgressBars").GetComponent<RectProgressBar>().StopProBar());
            pre_timer=null;
        }

		occupied_seats.Clear();
		booked_seats.Clear();
        foreach (GameObject g in seats_5)
        {
            if (g.transform.FindChild("PlayerProfile(Clone)"))
                Destroy(g.transform.FindChild("PlayerProfile(Clone)").gameObject);
        }
        foreach (GameObject g in seats_9)
        {
            if (g.transform.FindChild("PlayerProfile(Clone)"))
                Destroy(g.transform.FindChild("PlayerProfile(Clone)").gameObject);
        }
        // Waiting to the end of the frame lets the Destroy calls take effect, so the FindChild
        // checks that follow no longer find the old profiles.
        yield return new WaitForEndOfFrame();
    }
    
    /// <summary>
    /// Flips the next board cards from the back to the face given in the message. Cards run on a
    /// shared timeline that starts each card before the previous one ends.
    /// </summary>
    public void RevealFlopCard(JObject data)
    {
        Debug.LogWarning("Starting card viewing process");
        Sequence main = DOTween.Sequence();
        // The JSON value is read as the text between its first pair of quotes, so "3" yields 3.
        int total = int.Parse(data["revealno"].ToString().Split('"')[1]);
        for (int i = 0; i < total; i++)
        {
            string revealnostring = "reveal" + i;
            int id = int.Parse(data[revealnostring].ToString().Split('"')[1]);
            
            // Slots fill from where the last reveal stopped, so three cards and then one card use
            // slots 0-2 and then slot 3.
            tk2dSprite tkSprite = flopCards[revealedFolpCards++].GetComponent<tk2dSprite>();

            Sequence s = DOTween.Sequence();
            
            // The card's width is saved so the second tween can grow it back after the face is
            // swapped at zero width.
            float w = tkSprite.scale.x;
            Tween a1 = DOTween.To(() => tkSprite.scale.x, x => 
            {
				Vector3 temp = tkSprite.scale;
				temp.x = x;
				tkSprite.scale=temp;
			}, 0f, animRotationTime / 2f);

            Tween a2 = DOTween.To(() => tkSprite.scale.x, x => 
            {
				Vector3 temp = tkSprite.scale;
                temp.x = x;
				tkSprite.scale = temp;
			}, w, animRotationTime / 2f);

            s.AppendCallback(() =>
            {
                AudioManager.instance.PlayDealSound();
                tkSprite.gameObject.SetActive(true);
            }).AppendInterval(0.1f);
            
            s.Append(a1).AppendCallback(() => {
                tkSprite.spriteId = id;
            });
            s.Append(a2);
            // Each card takes 0.1 s wait + 0.25 s shrink + 0.25 s grow = 0.6 s. Card 1 starts at
            // (0 + 0.75) * 0.5 = 0.375 s, card 2 at 0.875 s, so the flips overlap.
            if (i == 0)
            {
                main.Append(s);
            }
            else
            {
                main.Insert((i - 1 + startNextRotationRatio) * animRotationTime, s);
            }
        }
        main.Play();
        Debug.LogWarning("Card shown done!");
    }
    
    /// <summary>
    /// Copies chips, given chips and turn type into the matching GameData.roomPlayers entry. It
    /// then redraws that seat's action badge, name and count, and bet chips, and books any change
    /// in the local player's balance.
    /// </summary>
    public void UpdateRoomPlayerInfo(RoomPlayer p, bool UpdateOnServer)
    {
        //saving which one is updated
        RoomPlayer thisOne = new RoomPlayer();
        
        long oldupdatedamount = 0;
        foreach(RoomPlayer pp in GameData.roomPlayers)
        {
            if(pp.id==p.id)
            {
                oldupdatedamount = pp.chips;                
                pp.chips=p.chips;
                pp.givenChips=p.givenChips;
                pp.turnType=p.turnType;
                thisOne = pp;
                break;
            }
        }
        
         //update user in his current seat
        GameObject go = null;
        // A player who is not seated has the data updated but nothing drawn.
        if(occupied_seats.TryGetValue(p.id, out go)==false)
            return;
        
        
        GameObject user1 = occupied_seats[p.id].transform.FindChild("PlayerProfile(Clone)").gameObject;               
        
        //Playing user noti
        int nimgid=-1;
        // Maps the turn type to a badge sprite and a sound; BET and RAISE share a branch, FOLD has
        // no sound, and any other type hides the badge.
        switch(p.turnType)
        {
        case "CALL" : nimgid=11;
            AudioManager.instance.PlayChipsSound();
            break;
        
        case "CHECK" : nimgid=12;
            AudioManager.instance.PlayCheckSound();
            break;
        
        case "BET" : 
        case "RAISE" : nimgid=13;
            AudioManager.instance.PlayChipsSound();            
            break;
            
        case "ALLIN" : nimgid=13;
            AudioManager.instance.PlayAllinSound();
            break;
            
        case "FOLD" : nimgid=13;
            break;
        
        default : nimgid=-1;
            break;
        }
        if(nimgid==-1){
            user1.transform.FindChild("Noti").gameObject.SetActive(false);
            user1.transform.FindChild("NotiDescrip").gameObject.SetActive(false);
        }else{
            user1.transform.FindChild("Noti").gameObject.SetActive(true);
            user1.transform.FindChild("NotiDescrip").gameObject.SetActive(true);
            user1.transform.FindChild("Noti").GetComponent<tk2dSprite>().spriteId=nimgid;
            // A detail of "$0" is left out, so a check reads CHECK while a raise reads RAISE $40.
            user1.transform.FindChild("NotiDescrip").GetComponent<tk2dTextMesh>().text = p.turnDetails=="$0"? p.turnType : p.turnType + " " + p.turnDetails;
            user1.transform.FindChild("NotiDescrip").GetComponent<tk2dTextMesh>().Commit();
        }

        string shortname = string.Empty;
        // Names longer than 8 characters are cut to their first 7, so PlayerName shows as PlayerN;
        // names of exactly 8 are kept.
        if (thisOne.name.Length > 8)
        {
            shortname = thisOne.name.Remove(7) + "\n";
        }
        else
            shortname = thisOne.name + "\n";

        tk2dTextMesh target = user1.transform.FindChild("N and B").GetComponent<tk2dTextMesh>();
        // The chip count rolls from the old value to the new one over 1 second under the name.
        StartCoroutine(AnimManiac.ChangeTextGradually(shortname, target, oldupdatedamount, p.chips, 1f));
        
        
        
        //c2p
        if (p.givenChips != 0L)
        {
            // The bet stack picks a chip sprite by size through ChipImageId and shows the amount;
            // a zero bet hides it.
            int g_imgId = ChipImageId(p.givenChips);
            user1.transform.FindChild("C2P").FindChild("Sprite1").GetComponent<tk2dSprite>().spriteId=g_imgId;
            user1.transform.FindChild("C2P").gameObject.SetActive(true);
            user1.transform.FindChild("C2P").GetComponent<tk2dTextMesh>().text = FormatedNumber(p.givenChips);
            user1.transform.FindChild("C2P").GetComponent<tk2dTextMesh>().Commit();
        }
        else
            user1.transform.FindChild("C2P").gameObject.SetActive(false);

        //if my info
        if (p.id == GameData.user_id)
        {
            // The local player's table stack is mirrored into GameData and then compared with its
            // base by UpdateUserChipsInfo.
            GameData.user_inGameBalance = p.chips;
            UpdateUserChipsInfo();
        }
        
        // Only the local player's own update, and only when asked, is sent to the master server.
        if (p.id == GameData.user_id && UpdateOnServer)
        {                                    
            AppWarpManager.instance.UpdateBalanceInMasterServer();
            
        }
    }
    
    /// <summary>
    /// Picks a chip picture by amount band: below 50 gives 0, 50 to 99 gives 1, up to 499 gives 2,
    /// up to 999 gives 3, up to 9999 gives 4, up to 999999 gives 5, and above that 6. For example
    /// 750 gives 3.
    /// </summary>
    public static int ChipImageId(long amount)
    {
        int result = 0;
                
        if(amount<50)
            result= 0;
        else if(amount<100)
            result= 1;
        else if(amount<500)
            result= 2;
        else if(amount<1000)
            result= 3;
        else if(amount<10000)
            result= 4;        
        else if(amount<1000000)
            result= 5;
        else result= 6;
        
        return result;
    }

    /// <summary>
    /// Books the change in the table stack since the last booking into the main balance, then saves
    /// it. A stack of 1500 on a base of 1000 adds 500 and moves the base to 1500, so the same chips
    /// are never booked twice.
    /// </summary>
    public void UpdateUserChipsInfo()
    {
        long actualUpdatedValue = GameData.user_inGameBalance - GameData.user_inGameBaseBalance;
        
        //the user took the money        
        if (actualUpdatedValue != 0)
        {
            GameData.user_balance += actualUpdatedValue;
            GameData.user_inGameBaseBalance = GameData.user_inGameBalance;
            
            // FB users save through App42Manager; guests save the balance locally under
            // "guestbalance", which loginWindow_guestplayBtnF reads back.
            if (GameData.isLogedinWithFB)
            {
                App42Manager.instance.UpdateUserInfo();
            }
            else
            {
                SecurePlayerPrefs.SetString("guestbalance",GameData.user_balance.ToString(), "YOUR_PREFS_PASSWORD");
            }
        }
    }
    
    /// <summary>
    /// Hides and zeroes the bet stack of every room player.
    /// </summary>
    public void ResetGivenChipsField()
    {
        foreach (RoomPlayer p in GameData.roomPlayers)
        {
            GameObject g = occupied_seats[p.id].transform.FindChild("PlayerProfile(Clone)").gameObject;
            g.transform.FindChild("C2P").GetComponent<tk2dTextMesh>().text = "$" + 0.ToString();
            g.transform.FindChild("C2P").GetComponent<tk2dTextMesh>().Commit();
            g.transform.FindChild("C2P").gameObject.SetActive(false);
        }
    }
    #endregion
    
    #region CTRL_PANEL
    /// <summary>
    /// Each action button sends its move only while the game is not halted.
    /// </summary>
    void ct_box_foldBtnF()
    {
        if(!GameData.isGameHalt)
            AppWarpManager.instance.SendGameMove(PokerClass.Poker.TURN_FOLD, "0");
    }
    void ct_box_allinBtnF()
    {
        if (!GameData.isGameHalt)
            AppWarpManager.instance.SendGameMove(PokerClass.Poker.TURN_ALLIN, "0");
    }
    /// <summary>
    /// A two-step raise: the first press shows the slider and reads Confirm, and the second press
    /// sends the bet. When a bet or raise isn't allowed, either press sends all-in instead.
    /// </summary>
    void ct_box_betraiseBtnF()
    {
        if (!GameData.isGameHalt)
        {
            // The state is read from the sprite that ChangeButtonState sets: 2 for Active and 5
            // for Pressed.
            int imgid = ct_box_betraiseBtn.gameObject.GetComponentInChildren<tk2dSlicedSprite>().spriteId;

            if (imgid == 2)//needs pressed image
            {
                ChangeButtonState(ct_box_betraiseBtn.gameObject, ButtonState.Pressed);
                ct_box_slidergroup.SetActive(true);
                if (GameData.myInput.isAbleToBet() || GameData.myInput.isAbleToRaise())
                {
                    ct_box_betraiseText.text = "Confirm";
                    ct_box_betraiseText.Commit();
                }
                else
                {
                    // A player who can't bet or raise goes all-in on the first press, and the
                    // button returns to its normal look.
                    AppWarpManager.instance.SendGameMove(PokerClass.Poker.TURN_ALLIN, "0");
                    ChangeButtonState(ct_box_betraiseBtn.gameObject, ButtonState.Active);
                    ct_box_slidergroup.SetActive(false);
                }
            }
            else if (imgid == 5)//means confirm
            {
                // After confirming, the label and sprite go back, so the next press starts the two
                // steps again.
                ct_box_betraiseText.text = "Raise";
                ct_box_betraiseText.Commit();
                ChangeButtonState(ct_box_betraiseBtn.gameObject, ButtonState.Active);
                if (GameData.myInput.isAbleToBet() || GameData.myInput.isAbleToRaise())
                {
                    AppWarpManager.instance.SendGameMove(PokerClass.Poker.TURN_BET, betamount.ToString());
                }
                else
                {
                    AppWarpManager.instance.SendGameMove(PokerClass.Poker.TURN_ALLIN, "0");
                }
            }
        }
    }
    void ct_box_callcheckBtnF()
    {
        if (!GameData.isGameHalt)
            AppWarpManager.instance.SendGameMove(PokerClass.Poker.TURN_CHECK, "0");
    }
    void ct_box_callBtnF()
    {
        if (!GameData.isGameHalt)
            AppWarpManager.instance.SendGameMove(PokerClass.Poker.TURN_CALL, "0");
    }
    /// <summary>
    /// Maps the slider between the valid minimum and maximum. With minimum 40, maximum 1040 and
    /// value 0.5, the bet is 40 + 500 = 540.
    /// </summary>
    void ct_box_scrollF(tk2dUIScrollbar s)
    {
        long mina = GameData.myInput.ValidMinAmount();
        maxRaise = GameData.myInput.ValidMaxAmount() - mina;
        
		betamount=mina+(long)(s.Value*maxRaise);

        ct_box_betamountText.text = betamount.ToString();
        ct_box_betamountText.Commit();
    }
    #endregion
    
    #region CARD_SHOWS
    /// <summary>
    /// Shows every player's hole cards from the local game. A room player is matched to the poker
    /// player whose name equals their id, and folded players stay hidden.
    /// </summary>
    public void ShowAllUserCard()
    {
        foreach (RoomPlayer p in GameData.roomPlayers)
        {
            for (int t = 0; t < PokerManager.instance.new_poker_game.player.Length; t++)
            {
                if (PokerManager.instance.new_poker_game.player[t].name == p.id && PokerManager.instance.new_poker_game.player[t].isFolded == false)
                {
                    int card1 = 0, card2 = 0;
					// Cards are kept in pairs, so poker player id 3 reads cards 6 and 7 of
					// randomCardIndex.
					int uid=PokerManager.instance.new_poker_game.player[t].id*2;
					card1=PokerManager.instance.new_poker_game.randomCardIndex[uid];
					card2=PokerManager.instance.new_poker_game.randomCardIndex[uid+1];

                    p.profileTmp.transform.FindChild("c1").GetComponent<tk2dSprite>().spriteId = card1;
                    p.profileTmp.transform.FindChild("c2").GetComponent<tk2dSprite>().spriteId = card2;
                    break;
                }
            }
        }
        AudioManager.instance.PlayCardFlipSound();
    }

    /// <summary>
    /// Shows the hole cards from a showdown message. The message holds count and entries p0, p1…
    /// each made of a seat number and two card sprite ids.
    /// </summary>
    public void ShowAllUserCard(string msg)
    {

        JObject o = JSON.Parse(msg);
        // A count of 0 returns before any card is touched.
        int len = int.Parse(o["count"].ToString().Split('"')[1]);
        if (len == 0)
            return;
        for (int t = 0; t < len; t++)
        {
            string name = "p" + t;
            // An entry such as "2 14 27" becomes Seat2 with sprites 14 and 27.
            string data = o[name].ToString().Split('"')[1];
            string[] info = data.Split(' ');
            string sitname = "Seat"+info[0];
            int card1 = int.Parse(info[1]);
            int card2 = int.Parse(info[2]);
            
            GameObject g = null;
            // The seat is looked up by name among the non-null seats_array entries, and a seat
            // with no profile is skipped.
            for (int i = 0; i < seats_array.Length; i++)
            {
                if(seats_array[i] != null && seats_array[i].name==sitname)
                {
                    g = seats_array[i];
                    break;
                }
            }
            
             if (g != null && g.transform.FindChild("PlayerProfile(Clone)"))
             {
                 Transform trans = g.transform.FindChild("PlayerProfile(Clone)");
                 trans.FindChild("c1").GetComponent<tk2dSprite>().spriteId=card1;
                 trans.FindChild("c2").GetComponent<tk2dSprite>().spriteId=card2;
                 
                 // Both cards are enlarged three times and moved to a wider fan; Reset puts back
                 // the small pose.
                 trans.FindChild("c1").transform.localScale = new Vector3(3f, 3f, 1f);
                 trans.FindChild("c1").transform.localPosition = new Vector3(-0.07894897f, 0.04864883f, -0.1f);
                 trans.FindChild("c1").transform.localEulerAngles = new Vector3(0f, 0f, 15f);
                 
                 trans.FindChild("c2").transform.localScale = new Vector3(3f, 3f, 1f);
                 trans.FindChild("c2").transform.localPosition = new Vector3(-0.0001017253f, 0.04978053f, -0.2f);
                 trans.FindChild("c2").transform.localEulerAngles = new Vector3(0f, 0f, -15f);
             }
        }
        
    }

    /// <summary>
    /// Turns the two card strings into sprite ids with Card.GetIndex and shows them in the local
    /// player's cardGroup.
    /// </summary>
    public void ShowUserCard(string pcard1, string pcard2)
    {
        int cardIndex1 = 0, cardIndex2 = 0;
        cardIndex1 = Card.GetIndex(pcard1);
        
        cardIndex2 = Card.GetIndex(pcard2);
        
        cardGroup.SetActive(true);
        card1.spriteId = cardIndex1;
        card2.spriteId = cardIndex2;
        
        AudioManager.instance.PlayCardFlipSound();
    }
    #endregion
	/// <summary>
	/// Waits, checking every 0.5 s, until turnCountBreakSwitch is cleared, then stops and hides the
	/// current timer. It is started by name so StartPlayerTurnCountDown can cancel it.
	/// </summary>
	public IEnumerator ChkTimer()
	{
		while(turnCountBreakSwitch)
			yield return new WaitForSeconds(0.5f);
		StartCoroutine(pre_timer.transform.FindChild("ProgressBars").GetComponent<RectProgressBar>().StopProBar());
		pre_timer.gameObject.SetActive(false);
	}
    public void OnTimerEnd()
    {
        
    }

	/// <summary>
	/// Entry point for a server-driven turn; the work runs as a coroutine because it may have to
	/// wait for the player to appear.
	/// </summary>
	public void StartNextPlayerCounter(string id,string turnData)
	{
		StartCoroutine(IEStartNextPlayerCounter(id,turnData));
	}
    /// <summary>
    /// Lets a caller wait until the current timer bar has stopped, then hides it.
    /// </summary>
    public IEnumerator StopRunningTimer()
    {
        if(pre_timer)
        {
            yield return StartCoroutine(pre_timer.transform.FindChild("ProgressBars").GetComponent<RectProgressBar>().StopProBar());
            pre_timer.gameObject.SetActive(false);
        }
    }
	/// <summary>
	/// Starts the turn timer on the given player and, on the local player's turn, sets up the
	/// action buttons from turnData. It applies a pre-chosen action instead when one is set and the
	/// game is running.
	/// </summary>
	public IEnumerator IEStartNextPlayerCounter(string id,string turnData)
	{        
        float timeToWait=5f;
        bool isDone=false;
        // Polls once a frame for up to about 5 seconds, so a player whose profile arrives just
        // after the turn still gets a timer; on time-out the coroutine ends with nothing shown.
        do
        {
            timeToWait-=Time.deltaTime;
            if (timeToWait < 0)
                yield break;
            yield return new WaitForEndOfFrame();
            foreach (RoomPlayer p in GameData.roomPlayers)
            {                
                if (p.id.Equals(id))
                {
                    RectProgressBar rBar = p.profileTmp.transform.FindChild("Timer").FindChild("ProgressBars").GetComponent<RectProgressBar>();
                    // The previous timer is fully stopped before the new one is taken, so only one
                    // bar runs.
                    if (pre_timer)
                    {
                        yield return StartCoroutine(pre_timer.transform.FindChild("ProgressBars").GetComponent<RectProgressBar>().StopProBar());
                        pre_timer.gameObject.SetActive(false);                        
                    }
                    pre_timer = p.profileTmp.transform.FindChild("Timer").gameObject;
                    pre_timer.SetActive(true);
                    StartCoroutine(rBar.StartProBar());                    
                    isDone=true;
                    break;
                }
            }
        }while(!isDone);
        
        if (id == GameData.user_id)
        {
            AudioManager.instance.PlayTimeCountSound();
            //check if this user choice hit on prev round
            AppWarpManager.instance.canSendMove = true;
            
            // turnData becomes the PlayerInput that the action buttons and the slider check
            // against.
            GameData.myInput = new PlayerInput(turnData);
            
            // A pre-chosen action is handed to PokerManager and cleared, and the control box is
            // not shown for this turn.
            if (myChoice != PredefineChoice.None && !GameData.isGameHalt)
            {
                ofct_box.SetActive(false);
                PokerManager.instance.PredefinedInput(myChoice);
                myChoice = PredefineChoice.None;
                yield break;
            }
            controllBox.SetActive(true);
            ofct_box.SetActive(false);

            //user is at this seat

            //Sort out things for callBtn
            if (GameData.myInput.isAbleToCall())
            {
                // Call shows the current bet, e.g. Call $40; without a call it reads Call and is
                // disabled.
                ct_box_callText.text = "Call " + FormatedNumber(GameData.myInput.CurrentBet());
                ct_box_callText.Commit();
                ChangeButtonState(ct_box_callBtn.gameObject, ButtonState.Active);
            }
            else
            {
                ct_box_callText.text = "Call";
                ct_box_callText.Commit();
                
                ChangeButtonState(ct_box_callBtn.gameObject, ButtonState.Deactive);
            }

            //Sort out things for checkBtn
            if (GameData.myInput.isAbleToCheck())
            {
                ChangeButtonState(ct_box_callcheckBtn.gameObject, ButtonState.Active);
            }
            else
            {
                ChangeButtonState(ct_box_callcheckBtn.gameObject, ButtonState.Deactive);
            }

            //Shot out things for raiseBtn
            if (!GameData.myInput.isAbleToBet() && !GameData.myInput.isAbleToRaise() && !GameData.myInput.isAbleToAllin())
            {
                ct_box_betraiseText.text = "Raise";
                ct_box_betraiseText.Commit();
                
                ChangeButtonState(ct_box_betraiseBtn.gameObject, ButtonState.Deactive);
            }
            else if (!GameData.myInput.isAbleToBet() && !GameData.myInput.isAbleToRaise() && GameData.myInput.isAbleToAllin())
            {
                // When only all-in is left, the raise button reads All-In; ct_box_betraiseBtnF
                // then sends TURN_ALLIN, since bet and raise both fail.
                ct_box_betraiseText.text = "All-In";
                ct_box_betraiseText.Commit();
                ChangeButtonState(ct_box_betraiseBtn.gameObject, ButtonState.Active);
            }
            else
            {
                ChangeButtonState(ct_box_betraiseBtn.gameObject, ButtonState.Active);
                ct_box_betraiseText.text = "Raise";
                ct_box_betraiseText.Commit();
            }

            //Sort out things for allinBtn
            if (GameData.myInput.isAbleToAllin())
            {
                ChangeButtonState(ct_box_allinBtn.gameObject, ButtonState.Active);
            }
            else
            {
                ChangeButtonState(ct_box_allinBtn.gameObject, ButtonState.Deactive);
            }

            //Sort out things for foldBtn
            //he can fold anytime

            betamount = GameData.myInput.ValidMinAmount();
            // Each turn starts with the slider at 0 and hidden, and the amount at the valid
            // minimum, which is what the slider maps 0 to.
            ct_box_betamountText.text = betamount.ToString();
            ct_box_betamountText.Commit();
            ct_box_scroll.Value = 0f;
            ct_box_slidergroup.SetActive(false);

            // Vibrates only when the vibrate pref is on.
            if(canVibrate==1)
            Handheld.Vibrate();
        }
        else
        {
            controllBox.SetActive(false);
            // Other players' turns show the pre-choice box to players in the hand, with no option
            // picked; a box already shown keeps its selection.
            if (GameData.isPlaying && !ofct_box.activeSelf)
            {
                ofct_box.SetActive(true);
                ofct_box_group.SelectedIndex = -1;
                myChoice = PredefineChoice.None;
            }
        }

        // The first turn after a hand ends hides the action badges left from that hand.
        if (isHandOver)
        {
            isHandOver = false;
            ClearAllNotification();
        }
    }

    //This function is called to start counting of user time chips
    public void StartPlayerTurnCountDown()
    {
        // Runs the turn from the local poker game instead of a server message: the active player
        // is found through new_poker_game. The admin also tells spectators that this timer has
        // started.
        int mm = PokerManager.instance.new_poker_game.activePlayerID;
        string id = PokerManager.instance.new_poker_game.player[mm].name;

        foreach (RoomPlayer p in GameData.roomPlayers)
        {
            if (p.id.Equals(id))
            {
                RectProgressBar rBar = p.profileTmp.transform.FindChild("Timer").FindChild("ProgressBars").GetComponent<RectProgressBar>();
				// The previous ChkTimer is cancelled by name before a new one starts, so only one
				// waits on the switch.
				StopCoroutine("ChkTimer");
                if (pre_timer)
                {
                    pre_timer.gameObject.SetActive(false);
                    StartCoroutine(pre_timer.transform.FindChild("ProgressBars").GetComponent<RectProgressBar>().StopProBar());
                    
                    // The end-of-timer handler moves from the old bar to the new one, so a bar
                    // that finishes late does not call it.
                    pre_timer.transform.FindChild("ProgressBars").GetComponent<RectProgressBar>().OnTimerDone -= OnTimerEnd;
                }
                // The switch is set before ChkTimer starts, so ChkTimer waits until the turn ends.
                turnCountBreakSwitch = true;
                pre_timer = p.profileTmp.transform.FindChild("Timer").gameObject;
                pre_timer.SetActive(true);
                
                rBar.OnTimerDone += OnTimerEnd;
                
                StartCoroutine(rBar.StartProBar());
				StartCoroutine("ChkTimer");
                if (GameData.isUserAdmin)
                AppWarpManager.instance.SendTimerStartMsgToSpec(p.id);
                break;
            }
        }

        // The button setup repeats IEStartNextPlayerCounter's, but queries the poker player
        // instead of a PlayerInput and has no separate All-In label.
        if (id == GameData.user_id)
        {
            //check if this user choice hit on prev round
            if (myChoice != PredefineChoice.None && !GameData.isGameHalt)
            {
                ofct_box.SetActive(false);
                PokerManager.instance.PredefinedInput(myChoice);
                myChoice = PredefineChoice.None;
                return;
            }
            controllBox.SetActive(true);
            ofct_box.SetActive(false);

            //user is at this seat

            //Sort out things for callBtn
            if (PokerManager.instance.new_poker_game.player[mm].isAbleToCall())
            {
                ct_box_callText.text = "Call $" + PokerManager.instance.new_poker_game.currentBet;
                ct_box_callText.Commit();
                ChangeButtonState(ct_box_callBtn.gameObject, ButtonState.Active);
            }
            else
            {
                ct_box_callText.text = "Call";
                ct_box_callText.Commit();
                
                ChangeButtonState(ct_box_callBtn.gameObject, ButtonState.Deactive);
            }

            //Sort out things for checkBtn
            if (PokerManager.instance.new_poker_game.player[mm].isAbleToCheck())
            {
                ChangeButtonState(ct_box_callcheckBtn.gameObject, ButtonState.Active);
            }
            else
            {
                ChangeButtonState(ct_box_callcheckBtn.gameObject, ButtonState.Deactive);
            }

            //Shot out things for raiseBtn
            if (!PokerManager.instance.new_poker_game.player[mm].isAbleToBet() && !PokerManager.instance.new_poker_game.player[mm].isAbleToRaise() && !PokerManager.instance.new_poker_game.player[mm].isAbleToAllin())
            {
                ct_box_betraiseText.text = "Raise";
                ct_box_betraiseText.Commit();
                
                ChangeButtonState(ct_box_betraiseBtn.gameObject, ButtonState.Deactive);
            }
            else
            {
                ChangeButtonState(ct_box_betraiseBtn.gameObject, ButtonState.Active);
                ct_box_betraiseText.text = "Raise";
                ct_box_betraiseText.Commit();
            }

            //Sort out things for allinBtn
            if (PokerManager.instance.new_poker_game.player[mm].isAbleToAllin())
            {
                ChangeButtonState(ct_box_allinBtn.gameObject, ButtonState.Active);
            }
            else
            {
                ChangeButtonState(ct_box_allinBtn.gameObject, ButtonState.Deactive);
            }

            //Sort out things for foldBtn
            //he can fold anytime

            betamount = PokerManager.instance.new_poker_game.player[GameData.thisPokerPlayerID].ValidMinAmount();
            // The amount shown is the valid minimum of GameData.thisPokerPlayerID, the local
            // player's seat in the poker game.
            ct_box_betamountText.text = betamount.ToString();
            ct_box_betamountText.Commit();
            ct_box_scroll.Value = 0f;
            ct_box_slidergroup.SetActive(false);
        }
        else
        {
            controllBox.SetActive(false);
            if (!ofct_box.activeSelf)
            {
                ofct_box.SetActive(true);
                ofct_box_group.SelectedIndex = -1;
                myChoice = PredefineChoice.None;
            }
        }
    }

    #region HELPER FUNCS    
    /// <summary>
    /// Only swaps the sprite, so the button keeps taking clicks; this suits the seat-count radio
    /// pair, where both buttons stay pressable.
    /// </summary>
    void ChangeToggleButtonState(GameObject button, ButtonState state)
    {
        int imgid = 0;
        switch (state)
        {
            case ButtonState.Active:
                imgid = 2;
                break;
            case ButtonState.Deactive:
                imgid = 1;
                break;
        }
        button.transform.FindChild("ButtonGraphic").GetComponent<tk2dSlicedSprite>().spriteId = imgid;
    }
    /// <summary>
    /// Active and Deactive also turn the collider on or off, so a disabled button ignores clicks.
    /// Pressed only changes the sprite and leaves the collider as it was.
    /// </summary>
    void ChangeButtonState(GameObject button, ButtonState state)
    {
        int imgid = 0;
        switch (state)
        {
            case ButtonState.Active:
                imgid = 2;
                button.GetComponent<Collider>().enabled=true;
                break;
            case ButtonState.Deactive:
                imgid = 1;
                button.GetComponent<Collider>().enabled=false;
                break;
            case ButtonState.Pressed:
                imgid = 5;
                break;
        }
        button.transform.FindChild("ButtonGraphic").GetComponent<tk2dSlicedSprite>().spriteId = imgid;
    }

    /// <summary>
    /// Counts GameData.turnTime down once a second, for 15 showing 15 to 1. It stops early when the
    /// switch is cleared; on time-out it clears the switch itself and reports a missed turn, or
    /// while halted hides the controls.
    /// </summary>
    IEnumerator PlayerTurnCountDown(tk2dTextMesh counttext)
    {
        for (int i = 0; i < GameData.turnTime; i++)
        {
            counttext.text = (GameData.turnTime - i).ToString();
            counttext.Commit();
            yield return new WaitForSeconds(1f);
            if(!turnCountBreakSwitch)
            {
                if (counttext != null)
                    counttext.gameObject.SetActive(false);
                break;
            }
        }
        
        if(instance.turnCountBreakSwitch)
        {          
            turnCountBreakSwitch=false;  
            counttext.gameObject.SetActive(false);
            if(!GameData.isGameHalt)
            {
                PokerManager.instance.NoTurnInTime();
            }else
            {
                controllBox.SetActive(false);
                if (!ofct_box.activeSelf)
                {
                    ofct_box.SetActive(true);
                    ofct_box_group.SelectedIndex = -1;
                    myChoice = PredefineChoice.None;
                }
            }                        
        }
    }
    
    /// <summary>
    /// Waits for the hide and show animations in turn, then records the table as current and clears
    /// the chat log.
    /// </summary>
    public IEnumerator ShowGameTableWindow()
    {
        yield return StartCoroutine(IEAnimateHideWindow(currWindow.transform));
        yield return StartCoroutine(IEAnimateShowWindow(WindowGameTable.transform));
        currWindow = WindowGameTable;
        chatBoxMsg = string.Empty;
    }

    /// <summary>
    /// Three seconds later it opens the buy-in window for a player still at the table with no
    /// chips.
    /// </summary>
    IEnumerator ShowBuyInAfter1Sec()
    {
        yield return new WaitForSeconds(3f);
        if (GameData.user_inGameBalance < 1 && currWindow == WindowGameTable)
        {
            ShowBuyInWindow(GameData.joinedRoomInfo);
        }
    }

    /// <summary>
    /// Does nothing while disconnected. It makes a new guest id and name, loads the saved guest
    /// balance with a floor of 10000, shows the main menu, and connects.
    /// </summary>
    void loginWindow_guestplayBtnF()
    {
        if (AppWarpManager.instance.isDisconnected())
            return;

        // The id is a number from 0 to 98, a G, and the current UTC tick count, so each guest
        // login gets a new id.
        GameData.user_id = UnityEngine.Random.Range(0, 99) + "G" + System.DateTime.UtcNow.Ticks;
        GameData.user_displayName = UnityEngine.SystemInfo.deviceName;
        // A saved 2500 is raised to 10000, while 25000 is kept.
        long curbalance = long.Parse(SecurePlayerPrefs.GetString("guestbalance", "0","YOUR_PREFS_PASSWORD"));
        if (curbalance < 10000)
            curbalance = 10000;

        GameData.user_balance = curbalance;
        GameData.isLogedinWithFB = false;
        GoToMainMenu();
        instance.ChangeProfilePicture(defaultProPic);
        GameData.user_propic = null;
        AppWarpManager.instance.ConnectToServer();
    }

    void btn_mainmenu_alltablesF()
    {
        AnimateHideWindow(currWindow.transform);
        AnimateShowWindow(WindowHoldemTables.transform);
        currWindow = WindowHoldemTables;
    }

    /// <summary>
    /// The login itself is done by FBManager.
    /// </summary>
    void LoginFacebook()
    {
        FBManager.instance.LoginFacebook();
    }

    #endregion

    //Must Have Calls
    #region MANUAL FUNCTIONS
    public void ChangeProfilePicture(Texture pic)
    {
        pro_pic.GetComponent<Renderer>().material.mainTexture = pic;
    }

    #region GAME PLAY

    //This IEnumerator take cares of showing countdown while gaming
    public void StartCountDown(int seconds)
    {
        // Shows the countdown slide, asks PokerManager to check whether a hand can start, and
        // counts down the given seconds.
        countDownSlide.SetActive(true);

        PokerManager.instance.FireCheckPokerStart();

        StartCoroutine(CountDown(seconds));
    }

    /// <summary>
    /// CountDown(5) shows 5, 4, 3, 2 and 1, each for one second, then hides the slide.
    /// </summary>
    IEnumerator CountDown(int time)
    {
        for(int i=0;i<time;i++)
        {
            countDownText.text = (time - i).ToString();
            countDownText.Commit();
            yield return new WaitForSeconds(1);
        }

        countDownSlide.SetActive(false);
    }
    #endregion

    //Room joined, so updaet mainmenu
    public void UpdateMainMenu()
    {
        // A player with no display name is shown by user id; the balance uses FormatedNumberM.
        user_name.text = string.IsNullOrEmpty(GameData.user_displayName) ? GameData.user_id : GameData.user_displayName;
        user_name.Commit();
        user_balance.text = FormatedNumberM(GameData.user_balance);
        user_balance.Commit();
    }

    /// <summary>
    /// Switches to the main menu from whatever window is current and redraws the name and balance.
    /// </summary>
    public void GoToMainMenu()
    {
        AnimateHideWindow(currWindow.transform);
    	AnimateShowWindow(WindowMainMenu.transform);
        currWindow = WindowMainMenu;
        UpdateMainMenu();
    }

    /// <summary>
    /// Turns the whole ring of seats one step at a time until the local player's seat stands on the
    /// spot for this table size.
    /// </summary>
    public void RotateSeates()
    {
        Transform seateee = GameData.user_profileTmp.transform.parent;
        Transform target = GameData.joinedRoomInfo.maxUser == 5 ? usersit_table5 : usersit_table9;
        GameObject[] seats = GameData.joinedRoomInfo.maxUser == 5 ? seats_5 : seats_9;
        // A seat already in place needs no turning.
        if (target.position == seateee.position)
            return;
        
        
        List<GameObject> oldBackup = new List<GameObject>();
        // Each pass snapshots every seat's position in dummy clones, moves seat i to the old spot
        // of seat i+1 and the last seat to seat 0's, then destroys the clones. A user in seats[2]
        // with the target at seat 0's spot arrives after 3 passes on a 5-seat table.
        while (target.position != seateee.position)
        {
            foreach (GameObject g in seats)
            {
                GameObject newTrans = Instantiate(dummyseat, g.transform.position, g.transform.rotation) as GameObject;
                oldBackup.Add(newTrans);
            }
            for (int i = 0; i < seats.Length; i++)
            {
                seats[i].transform.position = oldBackup[i + 1 == seats.Length ? 0 : i + 1].transform.position;
            }
            foreach (GameObject g in oldBackup)
                Destroy(g);
            
            oldBackup.Clear();
        }
    }

    /// <summary>
    /// Re-places every seated player's bet stack through StartPosKeep, which is needed after seats
    /// move.
    /// </summary>
    void RepositionC2P()
    {
        foreach (KeyValuePair<string, GameObject> kvp in occupied_seats)
        {
            GameObject g = kvp.Value;
            Transform c2p = g.transform.FindChild("PlayerProfile(Clone)").FindChild("C2P");
            StartPosKeep.SetPositionAfterChecking(c2p);
        }
    }
    #endregion

    #region UNITY FUNCTIONS
    /// <summary>
    /// Sets up DOTween and the shared animation data, keeps the screen awake (-1 is Unity's
    /// never-sleep value), hides the pot background, and sets the sound and vibrate buttons from
    /// the saved prefs.
    /// </summary>
    void Start()
    { 
        DOTween.Init();
        AnimManiac.StaticInit();
        
        Screen.sleepTimeout = -1;
        totalpot_text.gameObject.transform.FindChild("bg").gameObject.SetActive(false);


        // One StartPosKeep and one DealerPositionKeeper are built for every seat of both layouts;
        // the instances are not stored here.
        foreach (GameObject g in seats_9)
        {
            StartPosKeep s = new StartPosKeep(g.transform);
            DealerPositionKeeper d = new DealerPositionKeeper(g.transform);
        }
        foreach (GameObject g in seats_5)
        {
            StartPosKeep s = new StartPosKeep(g.transform);
            DealerPositionKeeper d = new DealerPositionKeeper(g.transform);
        }

        ManageVibrateButtonImage();
        ManageSoundButtonImage();
    }
    #endregion

    #region CARD DISTRIBUTION
    

    /// <summary>
    /// Deals two cards to each listed player in two rounds of flights from the dealer, then runs
    /// the callback. The ids string is '#'-separated and ends with '#'.
    /// </summary>
    public void DistributeCardsFromDealer(string idstring, Action callback)
    {
        // New tweens stay idle until started, which is why every sequence built in this class ends
        // with an explicit Play.
        DOTween.defaultAutoPlay = AutoPlay.None;
        Transform userTrans = null;

        playersActiveForThisRound = new List<Transform>();
        string[] ids = idstring.Split('#');

        // The last piece after the closing '#' is empty, so "a#b#" deals to a and b; ids with no
        // occupied seat are skipped.
        for (int i = 0; i < ids.Length - 1; i++)
        {
            GameObject go = null;
            if (occupied_seats.TryGetValue(ids[i], out go))
            {
                Transform trans = occupied_seats[ids[i]].transform.FindChild("PlayerProfile(Clone)");
                playersActiveForThisRound.Add(trans);
                if (ids[i] == GameData.user_id)
                    userTrans = trans;
            }
        }
        // Cards are hidden first, and each is shown again the moment its flight starts.
        foreach (Transform trans in playersActiveForThisRound)
        {
            trans.FindChild("c1").gameObject.SetActive(false);
            trans.FindChild("c2").gameObject.SetActive(false);
        }
        Sequence mainSequence = DOTween.Sequence();
        mainSequence.AppendCallback(() =>
        {
            AudioManager.instance.PlayCardShuffleSound();
        });
        // Dealing starts only after the shuffle sound has finished.
        mainSequence.AppendInterval(AudioManager.instance.cardShuffleSound.length);

        mainSequence.Append(LoopOfCardDistribution("c1"));
        mainSequence.Append(LoopOfCardDistribution("c2"));

        mainSequence.AppendCallback(() =>
        {
            // The local player's cards flown from the dealer are hidden again at the end, since
            // their own hand is shown in cardGroup instead; one who is not dealt in has none.
            if (userTrans != null)
            {
                userTrans.FindChild("c1").gameObject.SetActive(false);
                userTrans.FindChild("c2").gameObject.SetActive(false);
            }

            callback();
        });

        mainSequence.Play();
    }

    /// <summary>
    /// Builds one round of the deal: one card named childcardname flies to each active player in
    /// order, for 0.4 s each, so 4 players take 1.6 s per round.
    /// </summary>
    public Sequence LoopOfCardDistribution(string childcardname)
    {
        Sequence main = DOTween.Sequence();

        for (int i = 0; i < playersActiveForThisRound.Count; i++)
        {
            Sequence s = DOTween.Sequence();
            Transform playerCard = playersActiveForThisRound[i].FindChild(childcardname);

            // From() makes the card start at the dealer's position and rotation and end at its own
            // seat pose.
            Tween a = playerCard.DOMove(dealerCard.position, singleFlyTime).From();
            Tween b = playerCard.DORotate(dealerCard.rotation.eulerAngles, singleFlyTime).From();
            s.AppendCallback(() =>
            {
                dealerAnimator.SetTrigger("deal");
                AudioManager.instance.PlayCardDealSound();
            });
            // The move and the rotation run together, and the card is shown at the start of its
            // flight.
            s.Append(a).Insert(0, b).InsertCallback(0, () =>
            {
                playerCard.gameObject.SetActive(true);
            });

            main.Append(s);
        }
        return main;
    }

    /// <summary>
    /// Hides the action badge and its text on every seated player.
    /// </summary>
    public void ClearAllNotification()
    {
        foreach (KeyValuePair<string, GameObject> kvp in occupied_seats)
        {
            GameObject g = kvp.Value;
            g.transform.FindChild("PlayerProfile(Clone)").FindChild("Noti").gameObject.SetActive(false);
            g.transform.FindChild("PlayerProfile(Clone)").FindChild("NotiDescrip").gameObject.SetActive(false);
        }
    }
    #endregion

    
    #region TABLE UPDATES
    /// <summary>
    /// Rebuilds the all-tables list, one row per room with name, players, blind, buy-in range and a
    /// join button. It then sets hasRoomListAcquired so the refresh button works again.
    /// </summary>
    public void UpdateAllTable()
    {
        //clear all data        
        ClearDataTable();
        //put new data
        index = 0;
        
        string roomID,roomName,userCount,blind,minmax;
        GameObject ga;
        while (index < GameData.room_infos.Count)
        {
            roomID = GameData.room_infos[index].roomID;
            roomName = GameData.room_infos[index].roomName;
            userCount = GameData.room_infos[index].userPlaying.ToString() + "/" + GameData.room_infos[index].maxUser.ToString();            
            blind = GameData.room_infos[index].properties["Blind"].ToString();
            minmax = GameData.room_infos[index].GetMinBuyIn().ToString()+"/"+GameData.room_infos[index].GetMaxBuyIn().ToString();

            ga = Instantiate(template) as GameObject;
            ga.name = "New One";
            ga.transform.parent = template_container;
            ga.transform.localRotation = template.transform.localRotation;
            ga.transform.localPosition = new Vector3(template.transform.localPosition.x,
                                                    template.transform.localPosition.y - index * offset,
                                                    template.transform.localPosition.z);
            ga.transform.localScale = template.transform.localScale;
            ga.SetActive(true);
            ga.transform.FindChild("RoomName").GetComponent<tk2dTextMesh>().text = roomName;
            ga.transform.FindChild("RoomName").GetComponent<tk2dTextMesh>().Commit();
            
            ga.transform.FindChild("Players").GetComponent<tk2dTextMesh>().text = userCount;
            ga.transform.FindChild("Players").GetComponent<tk2dTextMesh>().Commit();
            
            ga.transform.FindChild("Blind").GetComponent<tk2dTextMesh>().text = blind;
            ga.transform.FindChild("Blind").GetComponent<tk2dTextMesh>().Commit();
            
            ga.transform.FindChild("MinMax").GetComponent<tk2dTextMesh>().text = minmax;
            ga.transform.FindChild("MinMax").GetComponent<tk2dTextMesh>().Commit();
                        
            ga.transform.FindChild("JoinButton").GetComponent<JoinButtonEventListener>().roomAddress = roomID;
            ga.transform.FindChild("JoinButton").GetComponent<JoinButtonEventListener>().myRoom = GameData.room_infos[index];
            
            listrr.Add(ga);
            index++;
        }
        // The shared index ends at the room count, so 10 rooms give a length of 1.8.
        scrollArea.ContentLength = index * offset - beginPoint;
        hasRoomListAcquired=true;
    }
    
    /// <summary>
    /// Each Clear method destroys its rows and empties the list, so the list never holds destroyed
    /// rows.
    /// </summary>
    public void ClearDataTable()
    {        
        //remove all the other objects
        foreach (GameObject g in listrr)
            Destroy(g);
        listrr.Clear();
    }
    
    public void ClearFrndDataTable()
    {        
        //remove all the other objects
        foreach (GameObject g in f_listrr)
            Destroy(g);
        f_listrr.Clear();
    }
    
    public void ClearOnlineFrndDataTable()
    {        
        //remove all the other objects
        foreach (GameObject g in of_listrr)
            Destroy(g);
        of_listrr.Clear();
    }
    
#endregion

    #region UPDATE INGAME PLAYER INFO
    /// <summary>
    /// Runs the removal as a coroutine so it can wait for the end of the frame.
    /// </summary>
    public void FireRemovePlayerFromTable(RoomPlayer p)
    {
        StartCoroutine(RemovePlayerFromTable(p));
    }

    /// <summary>
    /// A seated player loses the profile, the seat's Sit Button comes back, and the player leaves
    /// occupied_seats and roomPlayers. A player who only held a booking has that freed instead, and
    /// both cases are dropped from the info database.
    /// </summary>
    public IEnumerator RemovePlayerFromTable(RoomPlayer p)
    {
        GameObject value = null;
        if (occupied_seats.TryGetValue(p.id, out value))
        {
            Destroy(p.profileTmp);
            GameObject seat = p.seat;
            seat.transform.FindChild("Sit Button").gameObject.SetActive(true);
            occupied_seats.Remove(p.id);
			GameData.roomPlayers.Remove(p);
        }else
        {
            //we have to remove booking
            RemoveBooking(p.id);
        }
        ActiveUserInfoDatabase.RemoverUserInfoOnDatabase(p.id);
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Builds seats_array for a 5- or 9-seat room, turns that layout and its Sit Buttons on, and
    /// hides the other layout. Any other size only waits a frame and leaves the layout unchanged.
    /// </summary>
    public IEnumerator GetGameTableSeats(int no)
    {
		booked_seats.Clear();
        occupied_seats.Clear();
        
        if (no == 5)
        {
            seats_array = new GameObject[5];
            for (int i = 0; i < 5; i++)
            {
                seats_array[i] = seats_5[i];
                seats_5[i].SetActive(true);
                seats_5[i].transform.FindChild("Sit Button").gameObject.SetActive(true);
            }
            for (int i1 = 0; i1 < 9; i1++)
            {
                seats_9[i1].SetActive(false);
            }
        }
        else if (no == 9)
        {
            seats_array = new GameObject[9];
            for (int i = 0; i < 9; i++)
            {
                seats_array[i] = seats_9[i];
                seats_9[i].SetActive(true);
                seats_9[i].transform.FindChild("Sit Button").gameObject.SetActive(true);
            }
            for (int i1 = 0; i1 < 5; i1++)
            {
                seats_5[i1].SetActive(false);
            }
        }else
        {
            yield return new WaitForEndOfFrame();
        }
    }
    
    /// <summary>
    /// Fills GameData.roomPlayers_Playing in seat order, starting at the admin's seat and going
    /// once round the table. Only players with more chips than the blind are added.
    /// </summary>
    public void GetEligiblePlayerList(long blindamount)
    {
        isAccesingSeats = true;
        GameObject start=null;
        int sIndex=0;
        GameObject[] ourTableSeats = GameData.joinedRoomInfo.maxUser == 5? seats_5:seats_9;
        GameData.roomPlayers_Playing.Clear();
        
        foreach (RoomPlayer p in GameData.roomPlayers)
        {
            if (p.id == GameData.admin_id)
            {
                start = p.seat;
                break;
            }
        }
        // The walk starts and ends at the admin's seat index; with 5 seats and the admin at 3 it
        // visits 3, 4, 0, 1, 2.
        sIndex = Array.IndexOf(ourTableSeats, start);
        
        int assumeind = sIndex;
        GameObject key = null;
        string realkey=string.Empty;

        do
        {
            key = ourTableSeats[assumeind];
            // Each miss resets realkey, so after the loop it holds the key of the matching seat,
            // or is empty when none matches.
            foreach (KeyValuePair<string, GameObject> kvp in occupied_seats)
            {
                if (kvp.Value == key)
                {
                    realkey = kvp.Key;
                    break;
                }
                realkey=string.Empty;
            }
            
            if (realkey != string.Empty)
            {
                foreach (RoomPlayer p in GameData.roomPlayers)
                {
                    // The test is strict: with a blind of 20, exactly 20 chips leaves the player
                    // out.
                    if (p.id == realkey && p.chips>blindamount)
                    {
                        GameData.roomPlayers_Playing.Add(p);
                        break;
                    }
                }
            }

            // The index wraps from the last seat back to 0.
            assumeind++;
            if (assumeind > ourTableSeats.Length - 1)
                assumeind = 0;
        } while (assumeind != sIndex);
        isAccesingSeats = false;
    }
    
    /// <summary>
    /// Takes the first non-null seat and clears its slot, so the next call gets the following seat;
    /// it returns null when none is left.
    /// </summary>
    GameObject FindNextSeatArray()
    {
        for (int i = 0; i < seats_array.Length; i++)
        {
            if (seats_array[i] != null)
            {
                GameObject g = seats_array[i];
                seats_array[i] = null;
                return g;
            }
        }
        return null;
    }
    
    /// <summary>
    /// True while any seats_array slot is still non-null.
    /// </summary>
    bool isSeatAvialable()
    {
        for (int i = 0; i < seats_array.Length; i++)
            if (seats_array[i] != null)
                return true;

        return false;
    }
    
    /// <summary>
    /// Reserves the named seat for a player: any old profile there is destroyed and the Sit Button
    /// hidden, and the seat is stored in booked_seats. It returns false when no non-null entry has
    /// that name.
    /// </summary>
    public bool BookPlayerSeat(string seatNo,string id)
    {
        GameObject foundit=null;
        for (int i = 0; i < seats_array.Length; i++)
        {
            if (seats_array[i] != null && seats_array[i].name == seatNo)
            {
                foundit = seats_array[i];
                break;
            }
        }
        
        if (foundit != null)
        {
            //booking
            if (foundit.transform.FindChild("PlayerProfile(Clone)"))
                Destroy(foundit.transform.FindChild("PlayerProfile(Clone)").gameObject);
            foundit.transform.FindChild("Sit Button").gameObject.SetActive(false);
            // An id that already holds a booking makes Dictionary.Add throw, so a player books at
            // most one seat at a time.
            booked_seats.Add(id, foundit);
            return true;
        }else
            return false;
    }

    /// <summary>
    /// Frees a booked seat by showing its Sit Button again; an id without a booking is ignored.
    /// </summary>
    public void RemoveBooking(string id)
    {
        GameObject value = null;
        if (booked_seats.TryGetValue(id, out value))
        {
            GameObject g = value;
            g.transform.FindChild("Sit Button").gameObject.SetActive(true);
            booked_seats.Remove(id);
        }
    }

    /// <summary>
    /// Slides seated players toward the start of the seat array to close empty seats, then turns
    /// the ring back to the local player.
    /// </summary>
    public IEnumerator FillSeatGap()
    {
        yield return new WaitForEndOfFrame();
        
        // One more frame is waited when GetEligiblePlayerList is marked as running.
        if(isAccesingSeats)
            yield return new WaitForEndOfFrame();
        
        Transform targetSeat = GameData.joinedRoomInfo.maxUser == 5 ? usersit_table5 : usersit_table9;
        GameObject[] targetseats = GameData.joinedRoomInfo.maxUser == 5 ? seats_5 : seats_9;

        GameObject blankSeat = null;
        bool changesMade = false;
        do
        {
            changesMade = false;
            blankSeat = null;

            // Passes repeat until nothing moves. With Seat1 empty and Seat2 and Seat3 taken, one
            // pass moves Seat2's player into Seat1 and then Seat3's into Seat2, leaving Seat3
            // empty.
            foreach (GameObject seat in targetseats)
            {
                if (seat.transform.FindChild("PlayerProfile(Clone)") == null)
                {
                    blankSeat = seat;
                }
                else if (blankSeat != null)//we found a blank and an user seat
                {
                    changesMade = true;

                    Transform pp = seat.transform.FindChild("PlayerProfile(Clone)");
                    GameObject user = pp.gameObject;                
                    // The profile is re-parented to the empty seat and centred on it.
                    user.transform.parent = null;//set none as parent
                    user.transform.parent = blankSeat.transform;
                    user.transform.localPosition = Vector3.zero;

                    //get the id from this seat
                    string id = string.Empty;
                    foreach (KeyValuePair<string, GameObject> kvp in occupied_seats)
                    {
                        if (seat == kvp.Value)
                        {
                            id = kvp.Key;
                            break;
                        }
                    }

                    //seat number extract
                    int n = int.Parse("" + seat.name[4]);                          //name[4] is the assumption, as seat+number
                    n--;
                    // The seat number comes from the name, so Seat3 maps to index 2. The emptied
                    // seat goes back into seats_array and the newly filled one is cleared from it.
                    seats_array[n] = seat;
                    n = int.Parse("" + blankSeat.name[4]);                          //name[4] is the assumption, as seat+number
                    n--;
                    seats_array[n] = null;


                    //update the occupied seat list
                    occupied_seats.Remove(id);
                    occupied_seats.Add(id, blankSeat);

                    // The seat just emptied becomes the next gap, which lets one pass close a run
                    // of gaps.
                    blankSeat = seat;
                    
                }
            }
        } while (changesMade);

        //rotate
        RotateSeates();
    }

    /// <summary>
    /// Starts AddPlayerToTable on the singleton.
    /// </summary>
    public void IEAddPlayerToTable(RoomPlayer p)
    {
        StartCoroutine(instance.AddPlayerToTable(p));     
    }

    /// <summary>
    /// Turns a booking into a seated profile. It waits until the table is ready, skips a duplicate
    /// by dropping its booking, builds the profile, and registers the player in occupied_seats and
    /// roomPlayers.
    /// </summary>
    public IEnumerator AddPlayerToTable(RoomPlayer p)
    {
        GameObject value = null;
        GameObject value2 = null;
        // Waits each frame until WorksToDoAfterRoomJoin has built the seats and set isReady.
        while (GameData.isReady == false)
        {
            yield return new WaitForEndOfFrame();
        }

        if (booked_seats.TryGetValue(p.id, out value))
        {
            // A player already seated loses the extra booking and is not seated twice.
            if (occupied_seats.TryGetValue(p.id, out value2))
            {
                RemoveBooking(p.id);
                yield break;
            }
            GameObject seat = value;

            booked_seats.Remove(p.id);
            occupied_seats.Add(p.id, seat);
            
            // The profile is built at the origin and then parented to the seat with an identity
            // pose; the seat's own rotation and scale are reset first.
            GameObject playerTmp = Instantiate(playerTemplate, Vector3.zero, Quaternion.identity) as GameObject;            
            //remove prev connective relations
            
            seat.transform.rotation = Quaternion.identity;
            
            seat.transform.localScale = new Vector3(1f, 1f, 1f);
            playerTmp.transform.parent = seat.transform;
            playerTmp.transform.localPosition = Vector3.zero;                        
            playerTmp.transform.localRotation = Quaternion.identity;
            playerTmp.transform.localScale = new Vector3(1f, 1f, 1f);
            
            // The profile keeps the player id for UserDataViewer.
            playerTmp.GetComponent<UserDataViewer>().userID = p.id;

            p.profileTmp = playerTmp;
            p.seat = seat;

            GameData.roomPlayers.Add(p);
            
            //special init for timer gameobject
            playerTmp.transform.FindChild("Timer").gameObject.SetActive(true);
            // The timer is switched on only long enough to initialise its bar, then hidden until a
            // turn starts.
            playerTmp.transform.FindChild("Timer").FindChild("ProgressBars").GetComponent<RectProgressBar>().Initialize();
            playerTmp.transform.FindChild("Timer").gameObject.SetActive(false);
            
            if (p.name.Length > 8)
            {
                playerTmp.transform.FindChild("N and B").GetComponent<tk2dTextMesh>().text = p.name.Remove(7) + "\n" + FormatedNumber(p.chips);
            }
            else
                playerTmp.transform.FindChild("N and B").GetComponent<tk2dTextMesh>().text = p.name + "\n" + FormatedNumber(p.chips);


            playerTmp.transform.FindChild("N and B").GetComponent<tk2dTextMesh>().Commit();


            
            //pro pic stuff
            if (p.proPic == null)
            {
                // A picture is downloaded only for FB players with no cached picture; others keep
                // the template's picture.
                if (p.fblog == true)
                {
                    StartCoroutine(DownloadProfilePicture(p.url, playerTmp.transform.FindChild("Picture").gameObject));
                }
                
            }else
            {
                playerTmp.transform.FindChild("Picture").GetComponent<Renderer>().material.mainTexture = p.proPic;
            }
            //info update
            
            if (p.id==GameData.user_id)
            {
                // Seating the local player turns the ring so they sit on their spot, changes the
                // seat buttons, and, between hands, tells them to wait.
                GameData.isSitting=true;
                GameData.user_profileTmp = playerTmp;
                
                // The profile's own card children are hidden, since the local hand is shown in
                // cardGroup.
                GameData.user_profileTmp.transform.FindChild("c1").gameObject.SetActive(false);
                GameData.user_profileTmp.transform.FindChild("c2").gameObject.SetActive(false);

                RotateSeates();
                ChangeSitButtongTexture();
                
                if (!GameData.isPlaying)
                {
                    gameTableMsg.text = "Wait for the next game to start";
                    gameTableMsg.Commit();
                }
            }
            
            // Bet stacks are re-placed because the rotation above may have moved seats.
            RepositionC2P();
        }
        // Every arriving player is recorded in the info database, even one who had no booking.
        ActiveUserInfoDatabase.AddUserInfoOnDatabase(p.id);
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Seat button sprites switch between two ids by whether the local player is sitting.
    /// </summary>
    public void ChangeSitButtongTexture()
    {
        int imgId = 0;
        imgId = GameData.isSitting ? 44 : 35;

        for (int i = 0; i < sitButtonTexture.Length; i++)
        {
            sitButtonTexture[i].spriteId = imgId;
        }
    }
    #endregion


    /// <summary>
    /// Keeps the best hand the local player has won in GameData.user_bestCard. The first hand seen
    /// is stored as it is; later ones replace it only when stronger.
    /// </summary>
    void CompareForBestHand(string thisHand)
    {
        if (GameData.user_bestCard == string.Empty)
        {
            GameData.user_bestCard = thisHand;
        }
        else
        {
            string[] d1cards = GameData.user_bestCard.Split(' ');
            string[] lucard=thisHand.Split(' ');

            // bestH is split into two hole cards and three board cards to build each Hand, after
            // its empty first piece; a larger HandValue means a better hand.
            string handx = d1cards[1] + " " + d1cards[2];
            string handy = lucard[1] + " " + lucard[2];
            string boardx = d1cards[3] + " " + d1cards[4] + " " + d1cards[5];
            string boardy = lucard[3] + " " + lucard[4] + " " + lucard[5];
            Hand h1 = new Hand(handx, boardx);
            Hand h2 = new Hand(handy, boardy);
            if (h1.HandValue < h2.HandValue)
            {
                GameData.user_bestCard = thisHand;
            }
        }
    }
    
    #region WON HAND SHOW
    

    /// <summary>
    /// Shows a hand's winner: it reads the winner id, description, best hand and amount, lifts the
    /// board cards in the best hand, shows the description in the pot label, animates the winner,
    /// and posts a result line to the chat.
    /// </summary>
    public void AnimateWinningHand(string msg)
    {
        AudioManager.instance.PlayClapSound();
        Debug.LogWarning(msg);
        JObject j = JSON.Parse(msg);
        // Each field is read as the text between its first pair of quotes.
        string id = j["id"].ToString().Split('"')[1];
        string winningmsg = j["descrip"].ToString().Split('"')[1];
        string bestH = j["bestH"].ToString().Split('"')[1];
        string wonamount = j["amount"].ToString().Split('"')[1];
        
        // Only this player's own winning hands count for his best hand.
        if (id == GameData.user_id)
            CompareForBestHand(bestH);
        // bestH begins with an empty piece, so cards[1] onward become up to five sprite ids;
        // unused slots stay -1 and match no board card.
        string[] cards = bestH.Split(' ');
        int[] allcards = new int[]{-1,-1,-1,-1,-1};
        for (int i = 1; i < cards.Length; i++)
            allcards[i - 1] = Card.GetIndex(cards[i]);
        
        // All board cards are lowered first, so only this hand's cards end up raised.
        foreach(GameObject g in flopCards)
        {
            Vector3 vvv = g.transform.localPosition;
            vvv.y = 0f;
            g.transform.localPosition = vvv;
        }
        // "null" as a description means no showdown hand, so nothing is lifted and the pot label
        // is blanked.
        if (winningmsg != "null")
        {            
            foreach (GameObject g in flopCards)
            {
                foreach (int gg in allcards)
                {
                    if (g.GetComponent<tk2dSprite>().spriteId == gg)
                    {
                        g.transform.Translate(Vector3.up * 0.06f);    
                    }
                }    
            }
            
            UpdateTotalPotText(winningmsg);            
        }else
        {
            UpdateTotalPotText(string.Empty);
        }

        //make que
        foreach (RoomPlayer p in GameData.roomPlayers)
        {
            if (p.id == id)
            {
                AnimatePlayer(p.profileTmp.gameObject);

                string tt = p.name + " won " + wonamount + "$";
                if (winningmsg != "null")
                    tt = tt + " with " + winningmsg;

                // The result goes through ShowMessage as a GameOver line, e.g. "name won 500$ with
                // Two Pair".
                JSONClass jc=new JSONClass();
                jc.Add("mtype",MessageType.GameOver.ToString());
                jc.Add("chat",tt);
                GUIManager.instance.ShowMessage(JSON.Parse(jc.ToString()));
            }
        }
    }

    /// <summary>
    /// The pot's chips fly to the winner over 0.8 s, then the 3 s celebration runs with the pulse
    /// count and scale set in the fields.
    /// </summary>
    void AnimatePlayer(GameObject g)
    {
        Sequence main=DOTween.Sequence();

        main.Append(AnimManiac.ChipGotoWinner(g.transform, 0.8f));
        main.Append(AnimManiac.WinnerCelebrationAnimations(winnerPack, g.transform, 3f, winnerTitlePulseCount, scaleUpMult));
        
        main.Play();
    }

    #endregion

    /// <summary>
    /// Names are matched by text against the mtype field, so renaming a member breaks incoming
    /// messages with the old name.
    /// </summary>
    public enum MessageType { Chat, Turn, JoinRomm, LeftRoom, GameOver ,Newhand,LogMsg}
    /// <summary>
    /// Formats one chat message by type and puts it at the top of the log. Each line gets an
    /// [HH:MM] prefix such as [09:05] and a colour by type; chat lines also show the sender in
    /// bold.
    /// </summary>
    public void ShowMessage(JObject msg)
    {
        string theMsg = string.Empty;
        string theFormattedValue = msg["mtype"].ToString().Split('"')[1];
        // Enum.Parse throws on an mtype that names no member.
        GUIManager.MessageType mType = (GUIManager.MessageType)Enum.Parse(typeof(GUIManager.MessageType), theFormattedValue);
        string cTime = "[" + DateTime.Now.Hour.ToString("00") + ":" + DateTime.Now.Minute.ToString("00") + "] ";
        switch (mType)
        {
            case MessageType.Chat:
                string from, chat;
                from = msg["from"].ToString().Split('"')[1];
                chat = msg["chat"].ToString().Split('"')[1];
                theMsg = cTime + string.Format("<b><color=red>{0}</color></b> : {1}", from, chat);
                chatBoxMsg = theMsg + "\n" + chatBoxMsg;
                break;
            case MessageType.Turn:
                chat = msg["chat"].ToString().Split('"')[1];
                theMsg = cTime + string.Format("<color=blue>{0}</color>", chat);
                chatBoxMsg = theMsg + "\n" + chatBoxMsg;
                break;
            case MessageType.GameOver:
                chat = msg["chat"].ToString().Split('"')[1];
                theMsg = cTime + string.Format("<color=green>{0}</color>", chat);
                chatBoxMsg = theMsg + "\n" + chatBoxMsg;
                break;
            case MessageType.Newhand:
                chat = msg["chat"].ToString().Split('"')[1];
                theMsg = cTime + string.Format("<color=black>{0}</color>", chat);
                chatBoxMsg = theMsg + "\n" + chatBoxMsg;
                break;
            case MessageType.LeftRoom:
                chat = msg["chat"].ToString().Split('"')[1];
                theMsg = cTime + string.Format("<color=black>{0}</color>", chat);
                chatBoxMsg = theMsg + "\n" + chatBoxMsg;
                break;
            case MessageType.JoinRomm:
                chat = msg["chat"].ToString().Split('"')[1];
                theMsg = cTime + string.Format("<color=black>{0}</color>", chat);
                chatBoxMsg = theMsg + "\n" + chatBoxMsg;
                break;
            case MessageType.LogMsg:
                chat = msg["chat"].ToString().Split('"')[1];
                theMsg = cTime + string.Format("<color=red>{0}</color>", chat);
                chatBoxMsg = theMsg + "\n" + chatBoxMsg;
                break;
        }
    }
    
    public void ShowLogMessage(string theMsg)
    {
        JSONClass jc=new JSONClass();
        jc.Add("mtype",MessageType.LogMsg.ToString());
        jc.Add("chat",theMsg);
        JObject j = JSON.Parse(jc.ToString());
        
    }
    
    #region GUI RELATED
    /// <summary>
    /// Draws the admin tag and, at a table, the chat window with id 0 when it is open; pressing
    /// Return at the table also opens it.
    /// </summary>
    void OnGUI()
    {
        
        GUI.skin = chatGUISkin;
        GUI.contentColor = Color.white;
        GUI.skin.label.fontSize = 22;

        if (GameData.isUserAdmin)
        {
            GUI.Label(new Rect(10f, 60f, 100f, 50f), "ADMIN");
        }

        if (currWindow == WindowGameTable)
        {
            if (Input.GetKeyDown(KeyCode.Return))
            {
                chatInputShowing = true;
            }

            if (chatInputShowing)
            {
                GUI.Window(0, chatInputBox, ChatWindow, string.Empty);
            }
        }
        
    }
    #endregion

    #region CHAT ADDITION
    Vector2 scrollPosition = Vector2.zero;
    void ChatDisplayWindow(int ID)
    {
        GUI.skin = chatGUISkin;
        GUI.contentColor = Color.white;
        GUI.skin.label.fontSize = 22;
        GUIStyle scrollGUIStyle = GUIStyle.none;
        scrollGUIStyle.fontSize = 22;      

        Rect contactHolder = new Rect(10f, 10f, chatBox.width - 20f, chatBox.height - 20f);
        Rect viewPosition = GUILayoutUtility.GetRect(new GUIContent(chatBoxMsg), scrollGUIStyle);

        scrollPosition = GUI.BeginScrollView(contactHolder, scrollPosition, viewPosition, false, false);
        GUI.Label(viewPosition, chatBoxMsg);
        GUI.EndScrollView();
    }

    /// <summary>
    /// Draws the chat log above a text field and a send button inside the window.
    /// </summary>
    void ChatWindow(int ID)
    {
        GUI.skin = chatGUISkin;
        GUI.contentColor = Color.white;
        GUI.skin.label.fontSize = 22;
        GUIStyle scrollGUIStyle = GUIStyle.none;
        scrollGUIStyle.fontSize = 22;

        Rect contactHolder = new Rect(10f, 10f, chatInputBox.width - 20f, chatInputBox.height - 90f);
        Rect inputRect = new Rect(10f, chatInputBox.height - 60f, chatInputBox.width - 70f, 50f);
        Rect viewPosition = GUILayoutUtility.GetRect(new GUIContent(chatBoxMsg), scrollGUIStyle);

        scrollPosition = GUI.BeginScrollView(contactHolder, scrollPosition, viewPosition, false, false);
        GUI.Label(viewPosition, chatBoxMsg);
        GUI.EndScrollView();
        theChatText = GUI.TextField(inputRect, theChatText);

        Event e = Event.current;

        // Return sends only text of 2 or more characters; the button sends any non-empty text
        // through SendChat's own check.
        if (e.keyCode == KeyCode.Return && chatInputShowing == true)
        {            
            if (theChatText.Length > 1)
            SendChat();                       
        }

        if (GUI.Button(new Rect(chatInputBox.width - 60, chatInputBox.height - 60, 50, 50), string.Empty))
        {
            SendChat();
        }
    }

    /// <summary>
    /// Empty text is not sent. The message is sent as a Chat JSON with the display name, and the
    /// field is cleared.
    /// </summary>
    void SendChat()
    {
        if (theChatText.Length < 1)
            return;

        JSONClass chat = new JSONClass();
        chat.Add("mtype", MessageType.Chat.ToString());
        chat.Add("from", GameData.user_displayName);
        chat.Add("chat", theChatText);

        AppWarpManager.instance.SendMessage(chat);
        theChatText = string.Empty;
    }
    #endregion

    #region SIDE HELPER
    /// <summary>
    /// Loads the picture from the url and applies it only if the frame still exists when the
    /// download ends.
    /// </summary>
    IEnumerator DownloadProfilePicture(string url, GameObject frame)
    {
        WWW www = new WWW(url);
        yield return www;
        if (frame != null)
            frame.GetComponent<Renderer>().material.mainTexture = www.texture;
    }

    public void ReturnToMainMenu()
    {
        // The reset below runs away from the main menu and the login window, and after a logout.
        if (logoutHit || (!ReferenceEquals(currWindow, WindowMainMenu) && !ReferenceEquals(currWindow,WindowLogin)))
        {
            // After a logout the login window is already shown, so no switch is made here.
            if(!logoutHit)
            instance.GoToMainMenu();
            
            // The room and game fields are cleared in both cases; seats, popups and the hand are
            // reset only when no logout is in progress.
            GameData.joinedRoomAdd = string.Empty;
            GameData.joinedRoomInfo = null;           
            //Reset game data
            GameData.roomPlayers.Clear();
            GameData.roomPlayers_Playing.Clear();
            
            GameData.admin_id = string.Empty;
            GameData.isUserAdmin = false;
            GameData.isPlaying = false;
            GameData.hasGameStarted = false;
            GameData.thisPokerPlayerID = -1;
            if (!logoutHit)
            {
                StartCoroutine(instance.ResetSeats());
                DeactivateAllWindow();
                instance.Reset();
                PokerManager.instance.Reset(false);
            }
            
            // The logout flag is used once and cleared.
            logoutHit=false;
        }
        
        // A reconnect is started from any window but login, so after a logout no reconnect is
        // made.
        if(!ReferenceEquals(currWindow,WindowLogin))
            AppWarpManager.instance.FireRetryConnection();
        
    }
    
    /// <summary>
    /// Only switches to the main menu; unlike to_lobbyBtnF it leaves the room and balances alone.
    /// </summary>
    public void ToLobbyWindow()
    {
        if (currWindow != WindowMainMenu)
        {
            AnimateHideWindow(currWindow.transform);
            AnimateShowWindow(WindowMainMenu.transform);
            currWindow = WindowMainMenu;
        }
    }
    #region USER DATA VIEWER
    /// <summary>
    /// Opens the stats window with placeholder text and empty card slots, then fills it from the
    /// info cache once data is there.
    /// </summary>
    public void ShowUserDataWindow(string userID)
    {
        windowUserDataViewr.SetActive(true);
        
        udv_name.text="Updating..";             
        udv_name.Commit();

        udv_winlossRation.text = "Updating..";
        udv_winlossRation.Commit();

        udv_mostWonHand.text = "Updating..";
        udv_mostWonHand.Commit();

        udv_maxBalance.text = "Updating..";
        udv_maxBalance.Commit();

        udv_handWon.text = "Updating..";
        udv_handWon.Commit();

        udv_handPlayed.text = "Updating..";
        udv_handPlayed.Commit();
        
        udv_balance.text = "Updating..";
        udv_balance.Commit();

        udv_startdate.text = "Updating..";
        udv_startdate.Commit();
        
        
        for (int i = 0; i < 5; i++)
        {
            udv_bestCard.transform.FindChild(string.Format("card ({0})", i)).GetComponent<tk2dSlicedSprite>().SetSprite("PlayingCards_113");
        }
        
        StartCoroutine(UpdateUserDataWindowFromCache(userID));
    }

    /// <summary>
    /// An empty string closes the window. Otherwise each field is filled, with defaults where it is
    /// empty, and the win rate is computed.
    /// </summary>
    public void UpdateUserDataWindow(string s)
    {
        if (s == string.Empty)
        {
            windowUserDataViewr.SetActive(false);
        }
        else
        {
            
            JObject o = JSON.Parse(s);
            string fbname = o["fbname"].ToString().Split('"')[1];
            string max_hand_won_amount = o["max_hand_won_amount"].ToString().Split('"')[1];
            string highest_balance = o["highest_balance"].ToString().Split('"')[1];
            string hands_won = o["hands_won"].ToString().Split('"')[1];
            string hands_played = o["hands_played"].ToString().Split('"')[1];
            string best_cards = o["best_cards"].ToString().Split('"')[1];
            string balance = o["balance"].ToString().Split('"')[1];
            string start_date = o["start_date"].ToString().Split('"')[1];
            
            // Missing fields fall back to defaults; hands_played defaults to 1, so a player with
            // no data shows a 0 win rate.
            if (string.IsNullOrEmpty(fbname)) fbname="NO INFO";
            if (string.IsNullOrEmpty(max_hand_won_amount)) max_hand_won_amount="0";
            if (string.IsNullOrEmpty(highest_balance)) highest_balance="10000";
            if (string.IsNullOrEmpty(hands_won)) hands_won="0";
            if (string.IsNullOrEmpty(hands_played)) hands_played="1";
            if (string.IsNullOrEmpty(best_cards)) best_cards=string.Empty;
            if (string.IsNullOrEmpty(start_date)) start_date = "0-0-0";
            
            
            if (!string.IsNullOrEmpty(best_cards))
            {
                // The first of the six pieces is skipped to get the five cards.
                string[] cards = best_cards.Split(' ');
                for (int i = 0; i < 5; i++)
                {
                    udv_bestCard.transform.FindChild(string.Format("card ({0})", i)).GetComponent<tk2dSlicedSprite>().spriteId = Card.GetIndex(cards[i + 1]);
                }
            }else
            {
                for (int i = 0; i < 5; i++)
                {
                    udv_bestCard.transform.FindChild(string.Format("card ({0})", i)).GetComponent<tk2dSlicedSprite>().SetSprite("PlayingCards_113");
                }
            }
            // Both balances are shown in the short $K/$M form.
            highest_balance = FormatedNumber(long.Parse(highest_balance));
            balance = FormatedNumber(long.Parse(balance));
            
            udv_name.text=fbname;
            udv_name.Commit();

            udv_mostWonHand.text = max_hand_won_amount;
            udv_mostWonHand.Commit();

            udv_maxBalance.text = highest_balance;
            udv_maxBalance.Commit();

            udv_handWon.text = hands_won;
            udv_handWon.Commit();

            udv_handPlayed.text = hands_played;
            udv_handPlayed.Commit();
            
            udv_balance.text = balance;
            udv_balance.Commit();

            udv_startdate.text = start_date;
            udv_startdate.Commit();
            
            
            
            
            // The win rate is won / played * 100, so 3 of 12 gives 25.00%; a NaN from 0/0 becomes
            // 0, and "00.00" pads 5.5 to 05.50.
            float played=float.Parse(hands_played);
            float won=float.Parse(hands_won);
            float win_loss = (won/played)*100;
            if(float.IsNaN(win_loss))
                win_loss=0;
            udv_winlossRation.text = win_loss.ToString("00.00")+"%";
            udv_winlossRation.Commit();
            
            // The picture is the texture stored when the stats button was pressed.
            udv_profilePicture.material.mainTexture = savedImageForUserInfo;
        }
    }
    /// <summary>
    /// Profile texture stored by btn_mainmenu_userInfoBtnF for the stats window.
    /// </summary>
    internal Texture savedImageForUserInfo;
    
    /// <summary>
    /// Checks the cache every 2 seconds while it returns the text "null", then fills the window
    /// with the result.
    /// </summary>
    public IEnumerator UpdateUserDataWindowFromCache(string userID)
    {
        string data = ActiveUserInfoDatabase.GetUserInfoFromDatabase(userID);
        while(data=="null")
        {
            yield return new WaitForSeconds(2f);
            data = ActiveUserInfoDatabase.GetUserInfoFromDatabase(userID);
        }
        UpdateUserDataWindow(data);
    }
    #endregion
    #endregion
    
    #endregion Unity Functions

    /// <summary>
    /// Short money text: values below 1 show as they are ($0), below 10000 with separators
    /// ($1,500), and larger ones scaled with one decimal, so 20500 gives $20.5K and 2500000 gives
    /// $2.5M.
    /// </summary>
    public string FormatedNumber(long num)
    {
        if (num < 1)
        {
            return "$"+num.ToString();
        }
        else if (num < 10000)
        {
            return "$" + num.ToString("#,#");
        }
        else if (num < 1000000)
        {
            return "$" + (num / 1000f).ToString("#,#.#")+"K";
        }
        else if (num < 1000000000)
        {
            return "$" + (num / 1000000f).ToString("#,#.#")+"M";
        }
        else 
        {
            return "$" + (num / 1000000000f).ToString("#,#.#")+"B";
        }
    }

    /// <summary>
    /// Long money text for the main menu: whole dollars with separators below a million, e.g.
    /// $999,999, and millions or billions with two decimals, so 1234567 gives $1.23M.
    /// </summary>
    public string FormatedNumberM(long num)
    {
        if (num < 1000000)
        {
            return "$" + num.ToString("#,0");
        }
        else if (num < 1000000000)
        {
            return "$" + (num / 1000000f).ToString("#,#.##")+"M";
        }
        else
        {
            return "$" + (num / 1000000000f).ToString("#,#.##")+"B";
        }
    }
    
    
    
    
    /// <summary>
    /// ChangeButtonState draws these as sprites 1, 2 and 5; Active and Deactive also switch the
    /// collider.
    /// </summary>
    enum ButtonState{Deactive,Active,Pressed}
}
