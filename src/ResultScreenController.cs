/*
 * Runs the results screen shown after a round. It displays the score and best score, builds a
 * column of reward ribbons, and runs the gift flows those ribbons open: a timed coin gift, a prize
 * machine that grants a random character from a randomly chosen collection scene, a rewarded video
 * for coins, and a remove-ads purchase. Initialize stores the scores and starts the ribbons, then
 * CheckInterstitial decides whether an AdMob interstitial plays before ShowPanel reveals the
 * canvas. A ribbon tap goes through BtnYellowColor and ChooseGift, BntGiftAction opens the gift,
 * ActivateGift reveals it, and RefreshRewards rebuilds the ribbons from RewardSystem. Character
 * ownership is kept in PlayerPrefs as two bit masks per collection, and fields such as typeGift,
 * idGift, MessageList, firstInstall and random carry state between these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.Achievement;
using VoxelBusters.NativePlugins.GameServices;

public class ResultScreenController : MonoBehaviour
{
	/// <summary>
	/// MachineSound receives these values as plain ints, so member order fixes their numbers: 0, 1
	/// and 2.
	/// </summary>
	public enum MachineSounds
	{
		MachineLeverPull,
		MachinePreparingPrize,
		MachineCapsuleOut
	}

	public GameObject ResultScreenCanvas;

	public Text txt_coins;

	public Text txt_Place;

	public Text txt_PlaceWorld;

	public GameObject panelGift;

	public GameObject sptGift;

	public GameObject sptMaquina;

	public GameObject BackBtn;

	public GameObject GiftBtn;

	public GameObject CharacterBtn;

	public GameObject Flash;

	public GameObject ExplotionCoins;

	public GameObject GlowCoins;

	public GameObject GlowCharacter;

	public GameObject Coins;

	public GameObject coinsText;

	public GameObject Bnt_GiftAction;

	public GameObject Btn_CharacterAction;

	public GameObject VideoTxt;

	/// <summary>
	/// Copied from rewardSys.videoRewardCoins in Start. It is the payout when a duplicate character
	/// is declined or cannot be swapped again, and the amount shown on a claimed video ribbon.
	/// </summary>
	private int videoRewardR;

	public float posInitial = 90f;

	public float spaceRow = 65f;

	public GameObject RibbonPrefab;

	public GameObject RibbonPrefabGift;

	public GameObject RibbonPrefabGiftCharacter;

	public GameObject RibbonPrefabGiftVideo;

	public GameObject RibbonPrefabPurchase;

	public GameObject Pnl_Ribbon;

	public GameObject Pnl_Character;

	public GameObject popUp;

	public GameObject popUpTime;

	public GameObject popUpPrice;

	private Animator GiftAnim;

	public GameObject HERO1;

	public GameObject HERO2;

	public GameObject normalBackground;

	public GameObject blackBackground;

	public GameObject sptTap;

	public GameObject CoinsPanel;

	public GameObject BlockAds;

	public GameObject PixelLogo;

	public GameObject Pnl_SettingsGO;

	public GameObject btnOthers;

	public Image spt_Share;

	public Image spt_Share2;

	public Sprite spt_IosShare;

	public Sprite spt_AndroidShare;

	public Button BtnShare;

	public Text nameLabel;

	public Text popUpTextTime;

	public Text popUpChange;

	public Text txt_removePrice;

	/// <summary>
	/// Inclusive bounds for how many results may pass between interstitials; CheckInterstitial adds
	/// 1 to the upper bound because the int Random.Range excludes its maximum.
	/// </summary>
	public int interstitialRangeLowLimit;

	public int interstitialRangeHighLimit;

	/// <summary>
	/// Granted by FinishedSharing at most once for each prize revealed, because LoadCharacter arms
	/// shareReward and the first share clears it.
	/// </summary>
	public int coinsShareReward;

	public GameObject shareCoinsPanel;

	public GameObject pnl_Left;

	public GameObject empty;

	public GameObject emptySettings;

	public GameObject pnl_Place;

	public Button btnRemoveAds;

	/// <summary>
	/// With the other five DEPEND values, these form three exact width and height pairs that
	/// CheckIphoneX compares against the integer screen size. Only an exact match of both values
	/// counts.
	/// </summary>
	private static float DEPEND_W = 1125f;

	private static float DEPEND_H = 2436f;

	private static float DEPEND_W2 = 828f;

	private static float DEPEND_H2 = 1792f;

	private static float DEPEND_W3 = 1242f;

	private static float DEPEND_H3 = 2688f;

	/// <summary>
	/// Set to true in Start and never cleared; it is the only gate on the Escape handling in
	/// Update.
	/// </summary>
	private bool AndroidDevice;

	private GameObject charactCol;

	/// <summary>
	/// Holds the ribbon GameObjects under Pnl_Ribbon in creation order. A ribbon's
	/// RibbonGiftController.Id equals its index here, which is how idGift finds the tapped ribbon.
	/// </summary>
	private List<GameObject> MessageList;

	/// <summary>
	/// Index into MessageList of the ribbon last tapped, set by BtnYellowColor.
	/// </summary>
	private int idGift;

	/// <summary>
	/// The int value of a ResultScreenRibbon.TYPE. BntGiftAction and ActivateGift branch on it, so
	/// it must stay unchanged between opening and revealing a gift.
	/// </summary>
	private int typeGift;

	/// <summary>
	/// Reused for three purposes: the interstitial threshold, the collection index and the
	/// character index. LoadCharacter relies on it still holding the character index when it
	/// instantiates the prize.
	/// </summary>
	private int random;

	/// <summary>
	/// Coins of the claimed timed ribbon. BntGiftAction adds it, ActivateGift displays it, and
	/// ActivateVideo adds it a second time.
	/// </summary>
	private int coinsReward;

	private GameObject MainTitleGO;

	private GameObject EconomySystemGO;

	private GameObject RewardSystemGO;

	private GameObject PurchaseManagerGO;

	private GameObject FontManagerGO;

	private FontManager fontManager;

	private EconomySystem economySys;

	private RewardSystem rewardSys;

	private MainTitleScreenController mainTitle;

	private PurchaseManager purchaseManager;

	private string nextRewardStr;

	private DateTime RewardDate;

	/// <summary>
	/// Time left until the next timed gift, set by nextMinute. ActivateGift shows it, and
	/// AceptNotifications uses its hours, minutes and seconds as the notification delay. It stays
	/// zero until nextMinute has run.
	/// </summary>
	private TimeSpan nextTimeReward;

	private bool rewardTimeActivate;

	private string selCollName;

	private string selCharName;

	/// <summary>
	/// True while a nextMinute countdown is running. Both starters check it so that only one
	/// countdown coroutine updates a ribbon at a time.
	/// </summary>
	private bool procesing;

	/// <summary>
	/// These four flag masks are read in LoadCollection. A stored -1 means the key was never
	/// written, and LoadCharacter turns it into 0 before doing any bit tests.
	/// </summary>
	private int blockflagPos1;

	private int blockflagPos2;

	private int hiddenflagPos1;

	private int hiddenflagPos2;

	/// <summary>
	/// 1 until the first machine prize has been revealed. ActivateGift then writes 0 to
	/// FIRST_INSTALL. While it is 1, the loot-box charge and ribbon updates are skipped.
	/// </summary>
	private int firstInstall;

	private List<string> collSceneNames;

	private MusicGame _musicGame;

	private const string BestScore = "Best Score 2";

	private const string NOVICECOLLECTOR = "Novice collector";

	private const string ENTHUSIASTCOLLECTOR = "Enthusiast collector";

	private const string SKILLEDCOLLECTOR = "Skilled collector";

	private const string INTREPIDCOLLECTOR = "Intrepid collector";

	private const string MASTERCOLLECTOR = "Master collector";

	private InterstitialAd myInterstitialAd;

	private int interstitialCounter;

	/// <summary>
	/// True only for the video started from the duplicate popup through VideoReward. False for the
	/// ribbon video in ChooseGift. HandleShowResult branches on it.
	/// </summary>
	private bool changeThisCharacter;

	/// <summary>
	/// Counts duplicate draws since the last Initialize. HandleShowResult allows a redraw while it
	/// is at most 1; after that the video pays coins instead.
	/// </summary>
	private int repetido;

	private string link;

	private Animator Pnl_SettingsAnim;

	/// <summary>
	/// Armed in LoadCharacter when a prize is shown and cleared by FinishedSharing, so each prize
	/// pays the share reward once.
	/// </summary>
	private bool shareReward;

	private int signInPrefabs;

	private HeroModel Char;

	private int score;

	private int bestScore;

	/// <summary>
	/// Set by ButtonShare. A value of 0 shares the score text; any other value shares the generic
	/// invite text.
	/// </summary>
	private int panel;

	/// <summary>
	/// Product IDs passed to PurchaseManager. Only RemoveAds is used in this class.
	/// </summary>
	public static string DoubleCoins = "doublecoins1";

	public static string RemoveAds = "removeads1";

	public static string UnlockCharacter = "unlockchar1";

	public string placementId = "rewardedVideo";

	private string gameId = "YOUR_UNITY_ADS_GAME_ID";

	private string interstitialAdID = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";

	/// <summary>
	/// OnEnable subscribes and OnDisable unsubscribes, so the launch callback only fires while this
	/// component is enabled and is never registered twice.
	/// </summary>
	private void OnEnable()
	{
		NotificationService.DidLaunchWithLocalNotificationEvent += DidLaunchWithLocalNotificationEvent;
		UnityEngine.Debug.LogWarning("LaunchWidhtLocal OnEnable----");
	}

	private void OnDisable()
	{
		NotificationService.DidLaunchWithLocalNotificationEvent -= DidLaunchWithLocalNotificationEvent;
		UnityEngine.Debug.LogWarning("LaunchWidhtLocal OnDisable----");
	}

	private void Start()
	{
		// Store page address appended to the shared text in ShareScreenShotUsingShareSheet.
		link = "https://store.example/apps/details?id=com.example.game";
		spt_Share.sprite = spt_AndroidShare;
		spt_Share2.sprite = spt_AndroidShare;
		AndroidDevice = true;
		PixelLogo.SetActive(value: false);
		// Each system is found by exact GameObject name. If any of them is missing, Find returns
		// null and the GetComponent call that follows throws.
		MainTitleGO = GameObject.Find("_MainTitleScreenController");
		mainTitle = MainTitleGO.GetComponent<MainTitleScreenController>();
		EconomySystemGO = GameObject.Find("_EconomySystem");
		economySys = EconomySystemGO.GetComponent<EconomySystem>();
		RewardSystemGO = GameObject.Find("_RewardSystem");
		rewardSys = RewardSystemGO.GetComponent<RewardSystem>();
		PurchaseManagerGO = GameObject.Find("_PurchaseManager");
		purchaseManager = PurchaseManagerGO.GetComponent<PurchaseManager>();
		FontManagerGO = GameObject.Find("_FontManager");
		fontManager = FontManagerGO.GetComponent<FontManager>();
		videoRewardR = rewardSys.videoRewardCoins;
		BlockAds.SetActive(value: false);
		btnRemoveAds.interactable = true;
		repetido = 0;
		shareReward = false;
		shareCoinsPanel.SetActive(value: false);
		BtnShare.interactable = true;
		// ResetGift must run before SetupFirstStall. It turns panelGift off, and SetupFirstStall
		// turns it back on for the first-install prize.
		ResetGift();
		SetupFirstStall();
		procesing = false;
		if (Advertisement.isSupported)
		{
			Advertisement.Initialize(gameId, testMode: true);
		}
		// The interstitial is requested only here, once per Start. showInterstitialAd checks
		// IsLoaded before showing it.
		myInterstitialAd = new InterstitialAd(interstitialAdID);
		AdRequest request = new AdRequest.Builder().Build();
		myInterstitialAd.LoadAd(request);
		changeThisCharacter = false;
	}

	/// <summary>
	/// Escape closes the top dialog in a fixed priority: the notification popup, then the duplicate
	/// popup (declining the swap, which pays coins), then the price popup. The gift panel closes
	/// only while its back button is visible, so the machine cannot be dismissed mid-prize.
	/// </summary>
	private void Update()
	{
		if (AndroidDevice && Input.GetKeyDown(KeyCode.Escape) && ResultScreenCanvas.activeSelf)
		{
			if (popUpTime.activeSelf)
			{
				ClickSound();
				UnityEngine.Debug.LogWarning("Result Cancel Notifications");
				CancelNotifications();
			}
			else if (popUp.activeSelf)
			{
				ClickSound();
				UnityEngine.Debug.LogWarning("Result Popup");
				CancelChangeCharacter();
			}
			else if (popUpPrice.activeSelf)
			{
				ClickSound();
				UnityEngine.Debug.LogWarning("Result Price");
				HideGift();
			}
			else if (panelGift.activeSelf && BackBtn.activeSelf)
			{
				ClickSound();
				HideGift();
			}
		}
	}

	/// <summary>
	/// The left panel shows only when the GooglePlay pref is 0, game services are available and the
	/// local user is authenticated. In every other case the empty placeholder is shown.
	/// </summary>
	private void CheckSing()
	{
		signInPrefabs = PlayerPrefs.GetInt("GooglePlay", 0);
		pnl_Left.SetActive(value: false);
		empty.SetActive(value: true);
		if (signInPrefabs == 0)
		{
			bool isAvailable = NPBinding.GameServices.IsAvailable();
			UnityEngine.Debug.LogWarning("IsAvailable: " + isAvailable);
			if (isAvailable)
			{
				bool isAuthenticated = NPBinding.GameServices.LocalUser.IsAuthenticated;
				UnityEngine.Debug.LogWarning("IsAuthenticated: " + isAuthenticated);
				if (isAuthenticated)
				{
					pnl_Left.SetActive(value: true);
					empty.SetActive(value: false);
				}
			}
		}
	}

	/// <summary>
	/// Runs on every ShowPanel call. It writes absolute positions and scales, so repeated calls
	/// give the same layout.
	/// </summary>
	private void CheckIphoneX()
	{
		Pnl_SettingsAnim = Pnl_SettingsGO.GetComponent<Animator>();
		int width = Screen.width;
		int height = Screen.height;
		if ((width == DEPEND_W && height == DEPEND_H) || (width == DEPEND_W2 && height == DEPEND_H2) || (width == DEPEND_W3 && height == DEPEND_H3))
		{
			Pnl_SettingsAnim.SetBool("IdleX", value: true);
			PixelLogo.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
			PixelLogo.transform.localPosition = new Vector3(28f, 45f, 1f);
			popUp.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
			popUpTime.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
			popUpPrice.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
			GiftBtn.transform.localPosition = new Vector3(0f, -210f, 0f);
			CharacterBtn.transform.localPosition = new Vector3(0f, -210f, 0f);
			BackBtn.transform.localPosition = new Vector3(-100f, 210f, 0f);
			CoinsPanel.transform.localPosition = new Vector3(100f, 215f, 0f);
			Bnt_GiftAction.transform.localPosition = new Vector3(0f, -210f, 0f);
			Btn_CharacterAction.transform.localPosition = new Vector3(0f, -210f, 0f);
			btnOthers.SetActive(value: false);
			emptySettings.SetActive(value: true);
		}
	}

	/// <summary>
	/// On first install, both rating timestamps are set two days ahead in the yyyyMMddHHmmss
	/// format. The screen then opens straight on the prize machine with typeGift CHARACTER and
	/// idGift left at 0, before any ribbon exists.
	/// </summary>
	private void SetupFirstStall()
	{
		firstInstall = PlayerPrefs.GetInt("FIRST_INSTALL", 1);
		if (firstInstall == 1)
		{
			DateTime now = DateTime.Now;
			now = now.AddDays(2.0);
			PlayerPrefs.SetString("TIMED_RATE_NEXT", now.ToString("yyyyMMddHHmmss"));
			PlayerPrefs.SetString("TIMED_RATE_ONETIME", now.ToString("yyyyMMddHHmmss"));
			// _musicGame is assigned only here. ActivateGift uses it only when firstInstall is 1,
			// which is the same condition.
			_musicGame = GameObject.Find("MusicGame").GetComponent<MusicGame>();
			mainTitle.HidePanel();
			typeGift = (int)ResultScreenRibbon.TYPE.CHARACTER;
			ShowPanel();
			panelGift.SetActive(value: true);
			normalBackground.SetActive(value: false);
			blackBackground.SetActive(value: true);
			sptTap.SetActive(value: true);
			sptMaquina.SetActive(value: true);
		}
		else
		{
			normalBackground.SetActive(value: true);
			blackBackground.SetActive(value: false);
			sptTap.SetActive(value: false);
			HidePanel();
			panelGift.SetActive(value: false);
		}
	}

	/// <summary>
	/// Requires that Start has already run, because fontManager and the systems are used.
	/// MessageList is recreated before the coroutine starts adding to it, and ribbon Ids start
	/// again at 0.
	/// </summary>
	public void Initialize(List<ResultScreenRibbon> RSRibbonList, int score, int bestScore, int coins)
	{
		this.score = score;
		this.bestScore = bestScore;
		CheckSing();
		BtnShare.interactable = true;
		BlockAds.SetActive(value: false);
		repetido = 0;
		ChangeScore(coins);
		MessageList = new List<GameObject>();
		StartCoroutine(InstantiateMessage(RSRibbonList, 0));
		CheckInterstitial();
	}

	/// <summary>
	/// The counter is stored in PlayerPrefs and a new threshold is drawn on every call. Example:
	/// with limits 3 and 5 and a stored 2, the counter becomes 3; if Range returns 3, the ad plays
	/// and 0 is saved, otherwise 3 is saved. When ads are off, the counter is left untouched.
	/// </summary>
	private void CheckInterstitial()
	{
		int activeAds = PlayerPrefs.GetInt("ACTIVE_ADS", 1);
		if (activeAds == 1)
		{
			interstitialCounter = PlayerPrefs.GetInt("INTERSTITIALAD");
			interstitialCounter++;
			random = UnityEngine.Random.Range(interstitialRangeLowLimit, interstitialRangeHighLimit + 1);
			if (interstitialCounter >= random)
			{
				BlockAds.SetActive(value: true);
				interstitialCounter = 0;
				StartCoroutine(showInterstitialAd());
			}
			else
			{
				ShowPanel();
			}
			PlayerPrefs.SetInt("INTERSTITIALAD", interstitialCounter);
		}
		else
		{
			ShowPanel();
		}
	}

	/// <summary>
	/// BlockAds covers the UI until this coroutine ends. If no ad is loaded, it only waits one
	/// frame and then shows the panel. After an ad is shown, the ribbons are rebuilt one second
	/// later.
	/// </summary>
	private IEnumerator showInterstitialAd()
	{
		if (myInterstitialAd.IsLoaded())
		{
			myInterstitialAd.Show();
			yield return new WaitForSeconds(1f);
			RefreshRewards();
		}
		yield return null;
		BlockAds.SetActive(value: false);
		ShowPanel();
	}

	/// <summary>
	/// Updates the local coin label and also forwards the value to Game.obj.
	/// </summary>
	public void ChangeScore(int _coins)
	{
		txt_coins.text = _coins.ToString();
		Game.obj.ChangeScore(_coins);
	}

	public void ChangePlace(int Place)
	{
		txt_Place.text = Place.ToString();
	}

	/// <summary>
	/// The font is set before the text so that the translated label renders in the current
	/// language's font.
	/// </summary>
	public void ChangePlaceWorld(int PlaceWorld)
	{
		txt_PlaceWorld.font = fontManager.CurrentFont;
		txt_PlaceWorld.text = EpicTranslator.Translate("Best 136") + " " + PlaceWorld;
	}

	/// <summary>
	/// _id is the ribbon's index in MessageList and _gift is its TYPE as an int. ResetGift clears
	/// any prize left from a previous gift before the new one opens.
	/// </summary>
	public void BtnYellowColor(int _id, int _gift)
	{
		ClickSound();
		idGift = _id;
		typeGift = _gift;
		ResetGift();
		ChooseGift(_gift);
	}

	public void BntCianColor()
	{
		UnityEngine.Debug.Log("[ResultScreenController] BntCianColor Here...");
	}

	public void BtnBrownColor()
	{
		UnityEngine.Debug.Log("[ResultScreenController] BtnBrownColor Here...");
		NPBinding.GameServices.ShowAchievementsUI(delegate(string _error)
		{
			UnityEngine.Debug.Log("Achievements view dismissed.");
			if (!string.IsNullOrEmpty(_error))
			{
				UnityEngine.Debug.Log("BtnBrownColor Achievement Error= {0}." + _error);
			}
		});
	}

	public void BntBlueColor()
	{
		UnityEngine.Debug.Log("[ResultScreenController] BntBlueColor Here...");
		// Uses the leaderboard whose global ID is the BestScore constant, for the all-time scope.
		NPBinding.GameServices.ShowLeaderboardUIWithGlobalID(BestScore, eLeaderboardTimeScope.ALL_TIME, delegate(string _error)
		{
			UnityEngine.Debug.Log("Leaderboard view dismissed.");
			UnityEngine.Debug.Log(string.Format("Error= {0}.", _error));
		});
	}

	public void BtnPinkColor()
	{
		UnityEngine.Debug.Log("[ResultScreenController] BtnPinkColor Here...");
	}

	public void BntGreenColor()
	{
		UnityEngine.Debug.Log("[ResultScreenController] BntGreenColor Here...");
	}

	/// <summary>
	/// Closes all gift dialogs and shows the in-game coin counter again, which ChooseGift hid.
	/// </summary>
	public void HideGift()
	{
		popUp.SetActive(value: false);
		popUpTime.SetActive(value: false);
		panelGift.SetActive(value: false);
		popUpPrice.SetActive(value: false);
		CoinsPanel.SetActive(value: false);
		ShowGameCoins();
	}

	/// <summary>
	/// Both gift sprites are locked until ChooseGift unlocks them again, so a second tap cannot
	/// open the same gift twice.
	/// </summary>
	public void BntGiftAction()
	{
		BlockButtons();
		sptTap.SetActive(value: false);
		if (typeGift == (int)ResultScreenRibbon.TYPE.TIMED)
		{
			rewardSys.NextTimeReward();
			// Turns off the claim button at child path 0/1/0 of the timed ribbon. Its coins are
			// credited now, before the open animation plays.
			MessageList[idGift].transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Button>().interactable = false;
			coinsReward = MessageList[idGift].transform.GetChild(0).GetComponent<RibbonGiftController>().ResultSR.Coins;
			economySys.AddCoins(coinsReward);
			GiftAnim = sptGift.GetComponent<Animator>();
			GiftAnim.SetBool("Open", value: true);
			BackBtn.SetActive(value: false);
			GiftBtn.SetActive(value: false);
			CharacterBtn.SetActive(value: false);
		}
		else if (typeGift == (int)ResultScreenRibbon.TYPE.CHARACTER)
		{
			// The first-install prize is free. After that, a loot box is bought and the character
			// ribbon's button at 0/2/0 is turned off.
			if (firstInstall == 0)
			{
				economySys.BuyLootBox();
				MessageList[idGift].transform.GetChild(0).GetChild(2).GetChild(0).GetComponent<Button>().interactable = false;
			}
			GiftAnim = sptMaquina.GetComponent<Animator>();
			GiftAnim.SetBool("Open", value: true);
			BackBtn.SetActive(value: false);
			GiftBtn.SetActive(value: false);
			CharacterBtn.SetActive(value: false);
		}
		else if (typeGift == (int)ResultScreenRibbon.TYPE.VIDEO)
		{
			ExplotionCoins.SetActive(value: false);
			Coins.SetActive(value: false);
			coinsText.SetActive(value: false);
			// Credits the ribbon's own coin value. The ribbon text is then rewritten with
			// videoRewardR, and its subtitle and button are hidden.
			economySys.AddCoins(MessageList[idGift].transform.GetChild(0).GetComponent<RibbonGiftController>().ResultSR.Coins);
			MessageList[idGift].transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().font = fontManager.CurrentFont;
			MessageList[idGift].transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = videoRewardR + " " + EpicTranslator.Translate("coins earned");
			MessageList[idGift].transform.GetChild(0).GetChild(0).GetChild(1).gameObject.SetActive(value: false);
			MessageList[idGift].transform.GetChild(0).GetChild(1).gameObject.SetActive(value: false);
			HideGift();
		}
		ChangeScore(economySys.GetTotalCoins());
		// Skipped on first install, when MessageList is empty and the ribbons have not been set
		// up.
		if (firstInstall == 0)
		{
			RefreshRewards();
		}
	}

	/// <summary>
	/// Raises the music volume in steps of 0.1 every 0.1 seconds until the value reaches at least
	/// 1.
	/// </summary>
	private IEnumerator VolumeUp()
	{
		float volume = 0f;
		while (volume < 1f)
		{
			volume += 0.1f;
			_musicGame.SetVolume(volume);
			yield return new WaitForSeconds(0.1f);
		}
		yield return null;
	}

	private void BlockButtons()
	{
		sptMaquina.GetComponent<Button>().interactable = false;
		sptGift.GetComponent<Button>().interactable = false;
	}

	private void ActivateButtons()
	{
		sptMaquina.GetComponent<Button>().interactable = true;
		sptGift.GetComponent<Button>().interactable = true;
	}

	/// <summary>
	/// Builds new ribbons from RewardSystem. A timed reward is listed only when its coins are above
	/// 0. A character reward with negative coins becomes a SIMPLE ribbon; for example, -40 shows
	/// "40 coins left". The existing ribbons that are kept are re-added to MessageList first and
	/// counted, so new ribbon Ids continue from ribbonCount.
	/// </summary>
	private void RefreshRewards()
	{
		UnityEngine.Debug.LogWarning("Rewards");
		int ribbonCount = 0;
		int timedCoins = 0;
		MessageList = new List<GameObject>();
		List<Rewards> updatedRewards = rewardSys.GetUpdatedRewards();
		List<ResultScreenRibbon> ribbonList = new List<ResultScreenRibbon>();
		foreach (Rewards item in updatedRewards)
		{
			ResultScreenRibbon resultScreenRibbon = new ResultScreenRibbon();
			switch (item.type)
			{
			case Rewards.TYPE.TIMED:
				resultScreenRibbon.Type = ResultScreenRibbon.TYPE.TIMED;
				resultScreenRibbon.Message = "Free Gift!";
				resultScreenRibbon.Message2 = string.Empty;
				resultScreenRibbon.Coins = item.coins;
				timedCoins = item.coins;
				if (timedCoins > 0)
				{
					ribbonList.Add(resultScreenRibbon);
				}
				break;
			case Rewards.TYPE.CHARACTER:
				if (item.coins < 0)
				{
					resultScreenRibbon.Type = ResultScreenRibbon.TYPE.SIMPLE;
					resultScreenRibbon.Message = (item.coins * -1).ToString();
					resultScreenRibbon.Message2 = "coins left";
				}
				else
				{
					resultScreenRibbon.Type = ResultScreenRibbon.TYPE.CHARACTER;
					resultScreenRibbon.Message = "Win a prize!";
					resultScreenRibbon.Message2 = string.Empty;
					resultScreenRibbon.Coins = item.coins;
				}
				ribbonList.Add(resultScreenRibbon);
				break;
			}
		}
		// Kept ribbons: every VIDEO ribbon, PURCHASE ribbons while ads are active, and TIMED
		// ribbons when timedCoins is below 0. All other ribbons are destroyed. Destroy takes
		// effect after the current frame, so removing ribbons during this loop does not break the
		// iteration.
		foreach (Transform child in Pnl_Ribbon.transform)
		{
			bool destroyRibbon = true;
			if (child.GetChild(0).GetComponent<RibbonGiftController>().ResultSR.Type == ResultScreenRibbon.TYPE.VIDEO)
			{
				MessageList.Add(child.gameObject);
				ribbonCount++;
				destroyRibbon = false;
			}
			else if (child.GetChild(0).GetComponent<RibbonGiftController>().ResultSR.Type == ResultScreenRibbon.TYPE.PURCHASE)
			{
				int activeAds = PlayerPrefs.GetInt("ACTIVE_ADS", 1);
				if (activeAds == 1)
				{
					MessageList.Add(child.gameObject);
					ribbonCount++;
					destroyRibbon = false;
				}
			}
			else if (child.GetChild(0).GetComponent<RibbonGiftController>().ResultSR.Type == ResultScreenRibbon.TYPE.TIMED && timedCoins < 0)
			{
				if (child.GetChild(0).GetChild(1).GetChild(0).GetComponent<Button>().interactable)
				{
					MessageList.Add(child.gameObject);
					ribbonCount++;
					destroyRibbon = false;
				}
				else
				{
					MessageList.Add(child.gameObject);
					ribbonCount++;
					destroyRibbon = false;
					// A timed ribbon whose claim button is already off gets a countdown, unless
					// one is already running.
					if (!procesing)
					{
						StartCoroutine(nextMinute(child));
					}
				}
			}
			if (destroyRibbon)
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}
		// Passes ribbonCount so that each new ribbon's Id matches its index after the kept ribbons
		// in MessageList.
		StartCoroutine(InstantiateMessage(ribbonList, ribbonCount));
	}

	/// <summary>
	/// Tries the seconds format first, then the minutes format. If neither parses, RewardDate
	/// becomes DateTime.MinValue, the span is negative, the loop is skipped, and the ribbons are
	/// refreshed after one second.
	/// </summary>
	private IEnumerator nextMinute(Transform child)
	{
		nextRewardStr = PlayerPrefs.GetString("TIMED_REWARD_NEXT_UPDATE");
		if (DateTime.TryParseExact(nextRewardStr, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out RewardDate))
		{
		}
		else if (DateTime.TryParseExact(nextRewardStr, "yyyyMMddHHmm", CultureInfo.InvariantCulture, DateTimeStyles.None, out RewardDate))
		{
		}
		nextTimeReward = RewardDate.Subtract(DateTime.Now);
		int hour = nextTimeReward.Hours;
		int minute = nextTimeReward.Minutes;
		int seg = nextTimeReward.Seconds;
		// The countdown is based only on the Hours, Minutes and Seconds of the span. Example: 1h
		// 0m 0s first decrements to 0h 59m 59s and shows "0H 59M". Once hours and minutes are both
		// 0, it shows seconds only, from "59 S" down to "0 S".
		while (hour > 0 || minute > 0 || seg > 0)
		{
			procesing = true;
			seg--;
			if (seg < 0)
			{
				seg = 59;
				minute--;
				if (minute < 0)
				{
					minute = 59;
					hour--;
				}
			}
			if (hour <= 0 && minute <= 0)
			{
				child.GetChild(0).GetChild(0).GetChild(0)
					.GetComponent<Text>()
					.font = fontManager.CurrentFont;
				child.GetChild(0).GetChild(0).GetChild(0)
					.GetComponent<Text>()
					.text = EpicTranslator.Translate("Free Gift in") + " " + seg + " S";
			}
			else
			{
				child.GetChild(0).GetChild(0).GetChild(0)
					.GetComponent<Text>()
					.font = fontManager.CurrentFont;
				child.GetChild(0).GetChild(0).GetChild(0)
					.GetComponent<Text>()
					.text = EpicTranslator.Translate("Free Gift in") + " " + hour + "H " + minute + "M";
			}
			// Each tick turns off the claim button again and hides the subtitle and button
			// container, which keeps the ribbon in its waiting state.
			child.GetChild(0).GetChild(1).GetChild(0).GetComponent<Button>()
				.interactable = false;
			child.GetChild(0).GetChild(0).GetChild(1)
				.gameObject.SetActive(value: false);
			child.GetChild(0).GetChild(1)
				.gameObject.SetActive(value: false);
			yield return new WaitForSeconds(1f);
		}
		// After the wait, the flag is cleared and the ribbons are rebuilt, which brings in the
		// gift that is now available.
		procesing = false;
		yield return new WaitForSeconds(1f);
		RefreshRewards();
	}

	/// <summary>
	/// Advice 0 means ActivateGift keeps offering this popup. The reminder fires after the
	/// remaining time, computed as hours × 3600 + minutes × 60 + seconds, and repeats daily.
	/// </summary>
	public void AceptNotifications()
	{
		PlayerPrefs.SetInt("Advice", 0);
		popUpTime.SetActive(value: false);
		NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Alert);
		CrossPlatformNotification notification = CreateNotification(nextTimeReward.Hours * 3600 + nextTimeReward.Minutes * 60 + nextTimeReward.Seconds, eNotificationRepeatInterval.DAY);
		NPBinding.NotificationService.ScheduleLocalNotification(notification);
	}

	public void DidLaunchWithLocalNotificationEvent(CrossPlatformNotification _notification)
	{
		UnityEngine.Debug.LogWarning("LaunchWidhtLocal Callback----");
		// Opening the app from a reminder cancels every pending local notification, including the
		// daily repeat.
		NPBinding.NotificationService.CancelAllLocalNotification();
	}

	/// <summary>
	/// The translated title is used as the user-info "data" entry, the iOS action label, and the
	/// Android title and ticker. The fire date is taken from the current local time.
	/// </summary>
	private CrossPlatformNotification CreateNotification(long _fireAfterSec, eNotificationRepeatInterval _repeatInterval)
	{
		string title = EpicTranslator.Translate("Gift available!");
		string alertBody = EpicTranslator.Translate("Touch Screen");
		IDictionary userInfo = new Dictionary<string, string> { 
		{
			"data",
			title
		} };
		CrossPlatformNotification.iOSSpecificProperties iOSProperties = new CrossPlatformNotification.iOSSpecificProperties
		{
			HasAction = true,
			AlertAction = title
		};
		CrossPlatformNotification.AndroidSpecificProperties androidProperties = new CrossPlatformNotification.AndroidSpecificProperties
		{
			ContentTitle = title,
			TickerText = title,
			LargeIcon = string.Empty
		};
		CrossPlatformNotification result = new CrossPlatformNotification();
		result.AlertBody = alertBody;
		result.FireDate = DateTime.Now.AddSeconds(_fireAfterSec);
		result.RepeatInterval = _repeatInterval;
		result.UserInfo = userInfo;
		result.SoundName = string.Empty;
		result.iOSProperties = iOSProperties;
		result.AndroidProperties = androidProperties;
		return result;
	}

	/// <summary>
	/// Advice 1 stops ActivateGift from showing the reminder popup after later timed gifts.
	/// </summary>
	public void CancelNotifications()
	{
		PlayerPrefs.SetInt("Advice", 1);
		popUpTime.SetActive(value: false);
	}

	/// <summary>
	/// Destroys any prize instantiated under Pnl_Character and resets its scale to 1, because
	/// LoadCharacter enlarges it to 2.
	/// </summary>
	public void ResetGift()
	{
		foreach (Transform child in Pnl_Character.transform)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
		nameLabel.text = string.Empty;
		Pnl_Character.transform.localScale = new Vector3(1f, 1f, 1f);
		Pnl_Character.SetActive(value: false);
		panelGift.SetActive(value: false);
		Flash.SetActive(value: false);
		GlowCoins.SetActive(value: false);
		GlowCharacter.SetActive(value: false);
		ExplotionCoins.SetActive(value: false);
		Coins.SetActive(value: false);
		coinsText.SetActive(value: false);
		Bnt_GiftAction.SetActive(value: false);
		Btn_CharacterAction.SetActive(value: false);
		VideoTxt.SetActive(value: false);
		BackBtn.SetActive(value: false);
	}

	/// <summary>
	/// Re-enables the gift sprites that BntGiftAction locked. Timed gifts get a back button, while
	/// the machine does not.
	/// </summary>
	private void ChooseGift(int gift)
	{
		ActivateButtons();
		panelGift.SetActive(value: true);
		if (gift == (int)ResultScreenRibbon.TYPE.TIMED)
		{
			HideGameCoins();
			CoinsPanel.SetActive(value: true);
			ChangeScore(economySys.GetTotalCoins());
			sptGift.SetActive(value: true);
			sptMaquina.SetActive(value: false);
			GiftBtn.SetActive(value: true);
			BackBtn.SetActive(value: true);
		}
		else if (gift == (int)ResultScreenRibbon.TYPE.CHARACTER)
		{
			HideGameCoins();
			CoinsPanel.SetActive(value: true);
			ChangeScore(economySys.GetTotalCoins());
			sptGift.SetActive(value: false);
			sptMaquina.SetActive(value: true);
			CharacterBtn.SetActive(value: true);
			BackBtn.SetActive(value: false);
		}
		else if (gift == (int)ResultScreenRibbon.TYPE.VIDEO)
		{
			// A ribbon video. HandleShowResult will pay that ribbon's coins instead of swapping a
			// character.
			changeThisCharacter = false;
			ShowOptions showOptions = new ShowOptions();
			showOptions.resultCallback = HandleShowResult;
			Advertisement.Show(placementId, showOptions);
		}
		else
		{
			popUpPrice.SetActive(value: true);
			txt_removePrice.text = purchaseManager.CheckPrice(RemoveAds);
			if (string.IsNullOrEmpty(txt_removePrice.text))
			{
				txt_removePrice.text = "-";
				btnRemoveAds.interactable = false;
			}
			else
			{
				btnRemoveAds.interactable = true;
			}
		}
	}

	/// <summary>
	/// The purchase result only reaches RemoveAdsCallback, which logs it. BntGiftAction then runs
	/// with whatever typeGift is current, and the gift panel is closed.
	/// </summary>
	public void RemoveAdsAction()
	{
		purchaseManager.BuyProductID(RemoveAds, RemoveAdsCallback);
		BntGiftAction();
		HideGift();
	}

	public void RemoveAdsCallback(bool result)
	{
		if (result)
		{
			UnityEngine.Debug.LogWarning("Result Remove Ads: Success!");
		}
		else
		{
			UnityEngine.Debug.LogWarning("Result Remove Ads: Fail");
		}
	}

	/// <summary>
	/// Finished runs either the swap or the ribbon payout; Skipped and Failed close the panel with
	/// no reward. Example: the first duplicate sets repetido to 1 and the video redraws. A second
	/// duplicate makes it 2, and the video pays videoRewardR after two seconds.
	/// </summary>
	private void HandleShowResult(ShowResult result)
	{
		switch (result)
		{
		case ShowResult.Finished:
			UnityEngine.Debug.Log("Video completed - Offer a reward to the player");
			if (changeThisCharacter)
			{
				if (repetido <= 1)
				{
					changeThisCharacter = false;
					ChangeCharacter();
				}
				else
				{
					popUp.SetActive(value: false);
					Pnl_Character.SetActive(value: false);
					Btn_CharacterAction.SetActive(value: false);
					BackBtn.SetActive(value: false);
					nameLabel.text = string.Empty;
					ExplotionCoins.SetActive(value: true);
					GiftReceivedSound();
					Coins.SetActive(value: true);
					coinsText.SetActive(value: true);
					coinsText.GetComponent<Text>().text = videoRewardR.ToString();
					StartCoroutine(videoRewardRepet());
				}
			}
			else
			{
				ExplotionCoins.SetActive(value: true);
				GiftReceivedSound();
				Coins.SetActive(value: true);
				coinsText.SetActive(value: true);
				// The coins are shown now; videoCoins calls BntGiftAction three seconds later, and
				// that call credits them on the VIDEO path.
				coinsText.GetComponent<Text>().text = MessageList[idGift].transform.GetChild(0).GetComponent<RibbonGiftController>().ResultSR.Coins.ToString();
				StartCoroutine(videoCoins());
			}
			break;
		case ShowResult.Skipped:
			UnityEngine.Debug.LogWarning("Video was skipped - Do NOT reward the player");
			HideGift();
			break;
		case ShowResult.Failed:
			UnityEngine.Debug.LogError("Video failed to show");
			HideGift();
			break;
		}
	}

	private void HideGameCoins()
	{
		Game.obj.HideCoins();
	}

	private void ShowGameCoins()
	{
		Game.obj.ShowCoins();
	}

	private IEnumerator videoCoins()
	{
		yield return new WaitForSeconds(3f);
		BntGiftAction();
	}

	private IEnumerator videoRewardRepet()
	{
		yield return new WaitForSeconds(2f);
		ExplotionCoins.SetActive(value: false);
		Coins.SetActive(value: false);
		coinsText.SetActive(value: false);
		economySys.AddCoins(videoRewardR);
		ChangeScore(economySys.GetTotalCoins());
		HideGift();
	}

	/// <summary>
	/// The timed gift shows its coins and, unless Advice is 1, offers a reminder using
	/// nextTimeReward. The machine path writes the first-install flag, starts the music, and then
	/// picks a collection.
	/// </summary>
	public void ActivateGift()
	{
		Flash.SetActive(value: true);
		BackBtn.SetActive(value: false);
		GiftBtn.SetActive(value: false);
		CharacterBtn.SetActive(value: false);
		sptGift.SetActive(value: false);
		sptMaquina.SetActive(value: false);
		if (typeGift == (int)ResultScreenRibbon.TYPE.TIMED)
		{
			GiftReceivedSound();
			Coins.SetActive(value: true);
			coinsText.SetActive(value: true);
			coinsText.GetComponent<Text>().text = coinsReward.ToString();
			int advice = PlayerPrefs.GetInt("Advice", 0);
			if (advice == 0)
			{
				popUpTime.SetActive(value: true);
			}
			else
			{
				popUpTime.SetActive(value: false);
			}
			popUpTextTime.font = fontManager.CurrentFont;
			popUpTextTime.text = EpicTranslator.Translate("Free Gift in") + "\n" + nextTimeReward.Hours + "H " + nextTimeReward.Minutes + "M\n" + EpicTranslator.Translate("Rememberme?");
			Bnt_GiftAction.SetActive(value: true);
			GlowCoins.SetActive(value: true);
			ExplotionCoins.SetActive(value: true);
			Bnt_GiftAction.transform.GetChild(0).GetComponent<Button>().interactable = true;
		}
		else if (typeGift == (int)ResultScreenRibbon.TYPE.CHARACTER)
		{
			if (firstInstall == 1)
			{
				PlayerPrefs.SetInt("FIRST_INSTALL", 0);
				_musicGame.SetMusic(activate: true);
				StartCoroutine(VolumeUp());
			}
			popUpChange.font = fontManager.CurrentFont;
			NewPrizeSound();
			Pnl_Character.SetActive(value: true);
			Coins.SetActive(value: false);
			coinsText.SetActive(value: false);
			if (firstInstall == 0)
			{
				BackBtn.SetActive(value: true);
			}
			// Collections are the build scenes whose folder name ends with "Collections". On first
			// install, all four flag keys are seeded with -1 for each one. At least one such scene
			// is needed; with none, reading index 0 throws.
			collSceneNames = new List<string>();
			for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
			{
				string scenePathByBuildIndex = SceneUtility.GetScenePathByBuildIndex(i);
				string directoryName = Path.GetDirectoryName(scenePathByBuildIndex);
				if (directoryName.EndsWith("Collections"))
				{
					collSceneNames.Add(Path.GetFileNameWithoutExtension(scenePathByBuildIndex));
					if (firstInstall == 1)
					{
						PlayerPrefs.SetInt(Path.GetFileNameWithoutExtension(scenePathByBuildIndex) + "_UNLOCKED_BLIT_FLAGS_1", -1);
						PlayerPrefs.SetInt(Path.GetFileNameWithoutExtension(scenePathByBuildIndex) + "_HIDDEN_BLIT_FLAGS_1", -1);
						PlayerPrefs.SetInt(Path.GetFileNameWithoutExtension(scenePathByBuildIndex) + "_UNLOCKED_BLIT_FLAGS_2", -1);
						PlayerPrefs.SetInt(Path.GetFileNameWithoutExtension(scenePathByBuildIndex) + "_HIDDEN_BLIT_FLAGS_2", -1);
					}
				}
			}
			random = UnityEngine.Random.Range(0, collSceneNames.Count);
			selCollName = collSceneNames[random];
			StartCoroutine(LoadCollection());
		}
	}

	/// <summary>
	/// The scene is loaded additively, and the code waits until it is done, because LoadCharacter
	/// reads that scene's root objects.
	/// </summary>
	private IEnumerator LoadCollection()
	{
		AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(selCollName, LoadSceneMode.Additive);
		while (!asyncLoad.isDone)
		{
			yield return null;
		}
		blockflagPos1 = PlayerPrefs.GetInt(selCollName + "_UNLOCKED_BLIT_FLAGS_1", -1);
		blockflagPos2 = PlayerPrefs.GetInt(selCollName + "_UNLOCKED_BLIT_FLAGS_2", -1);
		hiddenflagPos1 = PlayerPrefs.GetInt(selCollName + "_HIDDEN_BLIT_FLAGS_1", -1);
		hiddenflagPos2 = PlayerPrefs.GetInt(selCollName + "_HIDDEN_BLIT_FLAGS_2", -1);
		LoadCharacter();
	}

	/// <summary>
	/// Needs a root object named "_Characters" in the collection scene, and root names must be
	/// unique because Dictionary.Add throws on a repeated key. The draw repeats until it picks a
	/// character with machineObtain set, so the scene needs at least one such character or the loop
	/// never ends.
	/// </summary>
	private void LoadCharacter()
	{
		BtnShare.interactable = true;
		shareReward = true;
		shareCoinsPanel.SetActive(value: true);
		nameLabel.transform.gameObject.SetActive(value: true);
		int bitPos1 = 0;
		int bitPos2 = 0;
		int flags = 0;
		List<GameObject> characterList = new List<GameObject>();
		Dictionary<string, GameObject> rootDic = new Dictionary<string, GameObject>();
		GameObject[] rootGameObjects = SceneManager.GetSceneByName(selCollName).GetRootGameObjects();
		for (int i = 0; i < rootGameObjects.Length; i++)
		{
			rootDic.Add(rootGameObjects[i].transform.gameObject.name, rootGameObjects[i].transform.gameObject);
		}
		GameObject characters = rootDic["_Characters"];
		for (int j = 0; j < characters.transform.childCount; j++)
		{
			characterList.Add(characters.transform.GetChild(j).transform.gameObject);
		}
		do
		{
			random = UnityEngine.Random.Range(0, characterList.Count);
			Char = characterList[random].GetComponent<HeroModel>();
		}
		while (!Char.machineObtain);
		// Indices 0 to 29 use the first mask pair and indices from 30 use the second, at bit index
		// - 30. Shift binds weaker than minus, so the shift is by (random - 30). Example: 33 gives
		// bit 8; if the unlocked mask is 12, then 8 & 12 = 8 and the draw is a duplicate.
		if (random >= 30)
		{
			// A stored -1 has every bit set, so every character would count as a duplicate. That
			// is why it is treated as 0 here.
			if (blockflagPos2 == -1)
			{
				blockflagPos2 = 0;
			}
			if (hiddenflagPos2 == -1)
			{
				hiddenflagPos2 = 0;
			}
			bitPos2 = 1 << random - 30;
			flags = bitPos2 & blockflagPos2;
			if (flags == bitPos2)
			{
				UnityEngine.Debug.LogWarning("Repetido");
				BtnShare.interactable = false;
				shareCoinsPanel.SetActive(value: false);
				repetido++;
				// On a duplicate, the prize is still shown, but sharing is disabled and the
				// swap-or-coins popup opens.
				popUp.SetActive(value: true);
			}
			else
			{
				checkAchivement();
				// Sets the character's bit in the unlocked mask. The OR followed by XOR clears the
				// same bit in the hidden mask. Example: hidden 8 gives (8 | 8) ^ 8 = 0.
				flags = bitPos2 | blockflagPos2;
				PlayerPrefs.SetInt(selCollName + "_UNLOCKED_BLIT_FLAGS_2", flags);
				flags = bitPos2 | hiddenflagPos2;
				flags ^= bitPos2;
				PlayerPrefs.SetInt(selCollName + "_HIDDEN_BLIT_FLAGS_2", flags);
				PlayerPrefs.SetInt("RAITE_APP", 1);
			}
		}
		else
		{
			if (blockflagPos1 == -1)
			{
				blockflagPos1 = 0;
			}
			if (hiddenflagPos1 == -1)
			{
				hiddenflagPos1 = 0;
			}
			bitPos1 = 1 << random;
			flags = bitPos1 & blockflagPos1;
			if (flags == bitPos1)
			{
				UnityEngine.Debug.LogWarning("Repetido");
				BtnShare.interactable = false;
				shareCoinsPanel.SetActive(value: false);
				repetido++;
				popUp.SetActive(value: true);
			}
			else
			{
				checkAchivement();
				flags = bitPos1 | blockflagPos1;
				PlayerPrefs.SetInt(selCollName + "_UNLOCKED_BLIT_FLAGS_1", flags);
				flags = bitPos1 | hiddenflagPos1;
				flags ^= bitPos1;
				PlayerPrefs.SetInt(selCollName + "_HIDDEN_BLIT_FLAGS_1", flags);
				PlayerPrefs.SetInt("RAITE_APP", 1);
			}
		}
		GameObject prizeModel = characterList[random];
		Pnl_Character.transform.localScale = new Vector3(1f, 1f, 1f);
		GameObject prize = UnityEngine.Object.Instantiate(prizeModel, base.transform.position, base.transform.rotation);
		selCharName = prizeModel.name;
		// Layer 5 is Unity's built-in UI layer. The panel is scaled to 2 only after the prize is
		// parented and positioned.
		prize.layer = 5;
		prize.GetComponent<SpriteRenderer>().sortingOrder = 2;
		nameLabel.text = prize.GetComponent<HeroModel>().Name;
		prize.transform.SetParent(Pnl_Character.transform);
		prize.transform.localPosition = new Vector3(0f, 5f, -1f);
		prize.SetActive(value: true);
		Pnl_Character.transform.localScale = new Vector3(2f, 2f, 1f);
		GlowCharacter.SetActive(value: true);
		popUpTime.SetActive(value: false);
		Btn_CharacterAction.SetActive(value: true);
		Bnt_GiftAction.transform.GetChild(0).GetComponent<Button>().interactable = true;
		// On first install, the prize becomes the selected character right away, without
		// UpdateCharacter.
		if (firstInstall == 1)
		{
			PlayerPrefs.SetString("SelectedCollection", selCollName);
			PlayerPrefs.SetString("SelectedCharacter", selCharName);
		}
	}

	/// <summary>
	/// Counts newly unlocked characters across sessions in PlayerPrefs. An achievement is reported
	/// only when the new count is exactly 5, 10, 20, 50 or 100.
	/// </summary>
	private void checkAchivement()
	{
		int achievementCount = PlayerPrefs.GetInt("AchievementCont");
		achievementCount++;
		switch (achievementCount)
		{
		case 5:
			SendAchievemnt(NOVICECOLLECTOR);
			break;
		case 10:
			SendAchievemnt(ENTHUSIASTCOLLECTOR);
			break;
		case 20:
			SendAchievemnt(SKILLEDCOLLECTOR);
			break;
		case 50:
			SendAchievemnt(INTREPIDCOLLECTOR);
			break;
		case 100:
			SendAchievemnt(MASTERCOLLECTOR);
			break;
		}
		PlayerPrefs.SetInt("AchievementCont", achievementCount);
	}

	/// <summary>
	/// Reports 100 percent progress, which completes the achievement with the given global ID.
	/// </summary>
	private void SendAchievemnt(string global_achievemnt_id)
	{
		UnityEngine.Debug.Log("GlobalID: " + global_achievemnt_id);
		double progress = 100.0;
		UnityEngine.Debug.Log("Double: " + progress);
		NPBinding.GameServices.ReportProgressWithGlobalID(global_achievemnt_id, progress, delegate(bool _status, string _error)
		{
			if (_status)
			{
				UnityEngine.Debug.Log("Request to report progress of achievement with GID= {0} finished successfully.");
				UnityEngine.Debug.Log(string.Format("Percentage completed= {0}.", 1));
			}
			else
			{
				UnityEngine.Debug.Log("Request to report progress of achievement with GID= {0} failed.");
				UnityEngine.Debug.Log(string.Format("Error= {0}.", _error));
			}
		});
	}

	/// <summary>
	/// Started from the duplicate popup. Setting the flag sends HandleShowResult to the swap
	/// branch.
	/// </summary>
	public void VideoReward()
	{
		changeThisCharacter = true;
		ShowOptions showOptions = new ShowOptions();
		showOptions.resultCallback = HandleShowResult;
		Advertisement.Show(placementId, showOptions);
	}

	/// <summary>
	/// Unloads the current collection and draws a collection again, which may be the same one.
	/// Flash is turned off and then on so that its effect plays again.
	/// </summary>
	private void ChangeCharacter()
	{
		popUp.SetActive(value: false);
		Flash.SetActive(value: false);
		Flash.SetActive(value: true);
		VideoTxt.SetActive(value: false);
		foreach (Transform child in Pnl_Character.transform)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
		nameLabel.text = string.Empty;
		SceneManager.UnloadSceneAsync(selCollName);
		random = UnityEngine.Random.Range(0, collSceneNames.Count);
		selCollName = collSceneNames[random];
		NewPrizeSound();
		StartCoroutine(LoadCollection());
	}

	/// <summary>
	/// Declining the swap pays videoRewardR without a video and closes the gift panel after three
	/// seconds.
	/// </summary>
	public void CancelChangeCharacter()
	{
		economySys.AddCoins(videoRewardR);
		ChangeScore(economySys.GetTotalCoins());
		Coins.SetActive(value: true);
		coinsText.SetActive(value: true);
		coinsText.GetComponent<Text>().text = videoRewardR.ToString();
		popUp.SetActive(value: false);
		GiftReceivedSound();
		Flash.SetActive(value: false);
		Flash.SetActive(value: true);
		GlowCoins.SetActive(value: true);
		ExplotionCoins.SetActive(value: true);
		GlowCharacter.SetActive(value: false);
		Pnl_Character.SetActive(value: false);
		Btn_CharacterAction.SetActive(value: false);
		nameLabel.transform.gameObject.SetActive(value: false);
		StartCoroutine(ReturnResultPanel());
	}

	private IEnumerator ReturnResultPanel()
	{
		yield return new WaitForSeconds(3f);
		panelGift.SetActive(value: false);
	}

	/// <summary>
	/// Adds coinsReward again on top of the amount BntGiftAction credited, so the label shows twice
	/// that value.
	/// </summary>
	public void ActivateVideo()
	{
		GiftReceivedSound();
		economySys.AddCoins(coinsReward);
		Flash.SetActive(value: false);
		Flash.SetActive(value: true);
		coinsText.GetComponent<Text>().text = (coinsReward * 2).ToString();
		Bnt_GiftAction.transform.GetChild(0).GetComponent<Button>().interactable = false;
		RefreshRewards();
	}

	/// <summary>
	/// cont is the Id given to the first new ribbon, and each ribbon gets a fresh
	/// ResultScreenRibbon copy. Ribbons appear 0.2 seconds apart, each with a sound.
	/// </summary>
	private IEnumerator InstantiateMessage(List<ResultScreenRibbon> RSRibbonList, int cont)
	{
		if (RSRibbonList.Count > 0)
		{
			foreach (ResultScreenRibbon RSRibbon in RSRibbonList)
			{
				ResultScreenRibbon RSR = new ResultScreenRibbon();
				SoundsManager.obj.ResultBannerSound();
				RectTransform characterRectTransform;
				if (RSRibbon.Type == ResultScreenRibbon.TYPE.SIMPLE)
				{
					RSR.Type = ResultScreenRibbon.TYPE.SIMPLE;
					charactCol = UnityEngine.Object.Instantiate(RibbonPrefab, base.transform.position, base.transform.rotation);
					characterRectTransform = charactCol.GetComponent<RectTransform>();
					characterRectTransform.GetChild(0).GetComponent<RibbonGiftController>().ResultSR = RSR;
					characterRectTransform.GetChild(0).GetChild(0).GetComponent<Text>().font = fontManager.CurrentFont;
					characterRectTransform.GetChild(0).GetChild(0).GetComponent<Text>()
						.text = RSRibbon.Message + " " + EpicTranslator.Translate(RSRibbon.Message2);
					characterRectTransform.GetChild(0).GetChild(1).GetComponent<Text>().text = string.Empty;
				}
				else if (RSRibbon.Type == ResultScreenRibbon.TYPE.TIMED)
				{
					RSR.Type = ResultScreenRibbon.TYPE.TIMED;
					RSR.Coins = RSRibbon.Coins;
					charactCol = UnityEngine.Object.Instantiate(RibbonPrefabGift, base.transform.position, base.transform.rotation);
					characterRectTransform = charactCol.GetComponent<RectTransform>();
					characterRectTransform.GetChild(0).GetComponent<RibbonGiftController>().Id = cont;
					characterRectTransform.GetChild(0).GetComponent<RibbonGiftController>().ResultSR = RSR;
					// A timed ribbon with negative coins is still waiting, so nextMinute fills in
					// its text instead of the messages.
					if (RSRibbon.Coins < 0)
					{
						if (!procesing)
						{
							StartCoroutine(nextMinute(characterRectTransform));
						}
					}
					else
					{
						characterRectTransform.GetChild(0).GetChild(0).GetChild(0)
							.GetComponent<Text>()
							.font = fontManager.CurrentFont;
						characterRectTransform.GetChild(0).GetChild(0).GetChild(0)
							.GetComponent<Text>()
							.text = EpicTranslator.Translate(RSRibbon.Message);
						characterRectTransform.GetChild(0).GetChild(0).GetChild(1)
							.GetComponent<Text>()
							.font = fontManager.CurrentFont;
						characterRectTransform.GetChild(0).GetChild(0).GetChild(1)
							.GetComponent<Text>()
							.text = EpicTranslator.Translate(RSRibbon.Message2);
					}
				}
				else if (RSRibbon.Type == ResultScreenRibbon.TYPE.CHARACTER)
				{
					RSR.Type = ResultScreenRibbon.TYPE.CHARACTER;
					RSR.Coins = RSRibbon.Coins;
					charactCol = UnityEngine.Object.Instantiate(RibbonPrefabGiftCharacter, base.transform.position, base.transform.rotation);
					characterRectTransform = charactCol.GetComponent<RectTransform>();
					characterRectTransform.GetChild(0).GetComponent<RibbonGiftController>().Id = cont;
					characterRectTransform.GetChild(0).GetComponent<RibbonGiftController>().ResultSR = RSR;
					characterRectTransform.GetChild(0).GetChild(0).GetComponent<Text>().font = fontManager.CurrentFont;
					characterRectTransform.GetChild(0).GetChild(0).GetComponent<Text>()
						.text = EpicTranslator.Translate(RSRibbon.Message);
					characterRectTransform.GetChild(0).GetChild(1).GetComponent<Text>().font = fontManager.CurrentFont;
					characterRectTransform.GetChild(0).GetChild(1).GetComponent<Text>()
						.text = EpicTranslator.Translate(RSRibbon.Message2);
				}
				else if (RSRibbon.Type == ResultScreenRibbon.TYPE.VIDEO)
				{
					RSR.Type = ResultScreenRibbon.TYPE.VIDEO;
					RSR.Coins = RSRibbon.Coins;
					charactCol = UnityEngine.Object.Instantiate(RibbonPrefabGiftVideo, base.transform.position, base.transform.rotation);
					characterRectTransform = charactCol.GetComponent<RectTransform>();
					characterRectTransform.GetChild(0).GetComponent<RibbonGiftController>().Id = cont;
					characterRectTransform.GetChild(0).GetComponent<RibbonGiftController>().ResultSR = RSR;
					characterRectTransform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>()
						.font = fontManager.CurrentFont;
					characterRectTransform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>()
						.text = EpicTranslator.Translate(RSRibbon.Message);
					characterRectTransform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Text>()
						.font = fontManager.CurrentFont;
					characterRectTransform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Text>()
						.text = EpicTranslator.Translate(RSRibbon.Message2);
				}
				else
				{
					RSR.Type = ResultScreenRibbon.TYPE.PURCHASE;
					RSR.Coins = 0;
					charactCol = UnityEngine.Object.Instantiate(RibbonPrefabPurchase, base.transform.position, base.transform.rotation);
					characterRectTransform = charactCol.GetComponent<RectTransform>();
					characterRectTransform.GetChild(0).GetComponent<RibbonGiftController>().Id = cont;
					characterRectTransform.GetChild(0).GetComponent<RibbonGiftController>().ResultSR = RSR;
					characterRectTransform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>()
						.font = fontManager.CurrentFont;
					characterRectTransform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>()
						.text = EpicTranslator.Translate(RSRibbon.Message);
					characterRectTransform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Text>()
						.font = fontManager.CurrentFont;
					characterRectTransform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Text>()
						.text = EpicTranslator.Translate(RSRibbon.Message2);
					characterRectTransform.GetChild(0).GetChild(0).GetChild(1)
						.gameObject.SetActive(value: false);
				}
				characterRectTransform.SetParent(Pnl_Ribbon.transform);
				characterRectTransform.localPosition = new Vector3(0f, 0f, 0f);
				characterRectTransform.localScale = new Vector3(1f, 1f, 1f);
				cont++;
				MessageList.Add(charactCol);
				yield return new WaitForSeconds(0.2f);
			}
		}
		// Sets Idle on every ribbon in MessageList, including the kept ones, and does so even when
		// the list passed in was empty.
		foreach (GameObject Message in MessageList)
		{
			GiftAnim = Message.transform.GetChild(0).GetComponent<Animator>();
			GiftAnim.SetBool("Idle", value: true);
		}
		yield return null;
	}

	public void HidePopup()
	{
		HideGift();
		popUp.SetActive(value: false);
		popUpTime.SetActive(value: false);
		popUpPrice.SetActive(value: false);
	}

	/// <summary>
	/// Saves the revealed prize as the selected character and then loads the next scene. Because
	/// LoadScene finishes on a later frame, startGame runs before the new scene is active.
	/// </summary>
	public void UpdateCharacter(string nextScene)
	{
		PlayerPrefs.SetString("SelectedCollection", selCollName);
		PlayerPrefs.SetString("SelectedCharacter", selCharName);
		StartCoroutine(LoadNextScene(nextScene));
	}

	public void LoadScene(string nextScene)
	{
		SceneManager.LoadScene(nextScene, LoadSceneMode.Single);
	}

	public IEnumerator LoadNextScene(string nextScene)
	{
		yield return new WaitForSeconds(0.1f);
		SceneManager.LoadScene(nextScene, LoadSceneMode.Single);
		Game.obj.startGame();
	}

	public void GiftReceivedSound()
	{
		SoundsManager.obj.GiftReceivedSound();
	}

	/// <summary>
	/// state is a MachineSounds value as an int. Any other value plays nothing.
	/// </summary>
	public void MachineSound(int state)
	{
		switch (state)
		{
		case (int)MachineSounds.MachineLeverPull:
			SoundsManager.obj.machineLeverPullSound();
			break;
		case (int)MachineSounds.MachinePreparingPrize:
			SoundsManager.obj.machinePreparingPrizeSound();
			break;
		case (int)MachineSounds.MachineCapsuleOut:
			SoundsManager.obj.machineCapsuleOutSound();
			break;
		}
	}

	public void NewPrizeSound()
	{
		SoundsManager.obj.NewPrizeSound();
	}

	public void ClickSound()
	{
		SoundsManager.obj.ClickSound();
	}

	public void HidePanel()
	{
		ResultScreenCanvas.SetActive(value: false);
	}

	/// <summary>
	/// Refreshes both labels from the score and bestScore stored by Initialize; before that, they
	/// show 0.
	/// </summary>
	public void ShowPanel()
	{
		ResultScreenCanvas.SetActive(value: true);
		ChangePlace(score);
		ChangePlaceWorld(bestScore);
		CheckIphoneX();
	}

	/// <summary>
	/// Shows the logo and hides the reward panel before the screenshot. Share waits one second so
	/// that these changes are on screen when it is captured.
	/// </summary>
	public void ButtonShare(int _panel)
	{
		panel = _panel;
		PixelLogo.SetActive(value: true);
		shareCoinsPanel.SetActive(value: false);
		StartCoroutine(Share());
	}

	private IEnumerator Share()
	{
		yield return new WaitForSeconds(1f);
		ShareScreenShotUsingShareSheet();
	}

	private void ShareScreenShotUsingShareSheet()
	{
		ShareSheet shareSheet = new ShareSheet();
		if (panel == 0)
		{
			shareSheet.Text = "I got an Score of " + score + " on #PixelStars " + link;
		}
		else
		{
			shareSheet.Text = EpicTranslator.Translate("Play #PixelStars!") + " " + link;
		}
		shareSheet.AttachScreenShot();
		NPBinding.UI.SetPopoverPointAtLastTouchPosition();
		NPBinding.Sharing.ShowView(shareSheet, FinishedSharing);
	}

	/// <summary>
	/// The share reward is paid whatever the share result is, but only while shareReward is still
	/// armed. The logo is hidden again after sharing.
	/// </summary>
	private void FinishedSharing(eShareResult _result)
	{
		if (shareReward)
		{
			shareReward = false;
			economySys.AddCoins(coinsShareReward);
			ChangeScore(economySys.GetTotalCoins());
			UnityEngine.Debug.LogWarning("Share gift coins");
		}
		PixelLogo.SetActive(value: false);
		UnityEngine.Debug.Log("Finished sharing");
		UnityEngine.Debug.Log("Share Result = " + _result);
	}
}
