/*
 * Runs one round of a tile-hopping game in Unity: it tracks score and coins, reacts to step
 * progress, death, revive and pause, and drives the HUD. Awake loads four more scenes additively
 * and hides the HUD. Start asks the character system for the selected character, and the callback
 * builds the hero and scenario and then calls resetGame. startGame, then gameOver, mark a round's
 * life, and checkIds and heroKilled are its public entry points for progress and death. A death
 * either opens a timed revive offer backed by a rewarded video or ends the round; ending saves a
 * new best, reports it to a leaderboard and hands the results to the result screen after a short
 * delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

using VoxelBusters.NativePlugins;

public class Game : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake, so it is only valid once this object's Awake has run; a second Game would
    /// overwrite it.
    /// </summary>
    public static Game obj;

    /// <summary>
    /// The next step ID that counts as progress; checkIds ignores lower IDs and raises this by one
    /// per accepted step.
    /// </summary>
    public int lookingID = 1;
    public Text coinsTxt, scoreTxt, dataTxt, bestTxt;
    public bool isGameOver;
    public int tileNum;
    public GameObject backPause;

    public int score;
    public int coins, totCoins;
    public int bestScore;
    //
    public float fps;
    /// <summary>
    /// Index 0 takes fps and index 1 the best score, matching the argument order in updateTexts.
    /// </summary>
    string dataText = "Best: {1} - FPS: {0}";
    //
    public bool isGameIdle = true;

    //VIEWS
    public string menuTitleSceneName;
    public string settingsSceneName;
    public string creditsSceneName;
    public string resultsSceneName;
    public GameObject btn_Pause, CoinsGO, pnl_Score, Background;

    //MANAGERS
    public RewardSystem _rewardSystem;
    public EconomySystem _economySystem;
    public CharacterSystem _characterSystem;

    //PLACEMENT
    public GameObject RevivePopUp;
    public Text contTimeTxt;
    public int contTime;
    Animator btn_PauseAnim;

    //ADS
    public string placementId = "rewardedVideo";

    private void Awake () {
        // Additive loading layers these scenes over the current one instead of replacing it.
        SceneManager.LoadScene (menuTitleSceneName, LoadSceneMode.Additive);
        SceneManager.LoadScene (settingsSceneName, LoadSceneMode.Additive);
        SceneManager.LoadScene (creditsSceneName, LoadSceneMode.Additive);
        SceneManager.LoadScene (resultsSceneName, LoadSceneMode.Additive);
        //
        obj = this;
        btn_Pause.SetActive (false);
        pnl_Score.SetActive (false);
        CoinsGO.SetActive (false);
        Background.SetActive (false);
    }

    public bool isGameStarted;
    public bool isGamePaused;
    public bool isGameEnded;
    public bool isHeroKilled;

    Animator CoinsAnim;
    int _totcoins;
    /// <summary>
    /// Leaderboard global ID passed to ReportScoreWithGlobalID.
    /// </summary>
    const string BestScores = "Best Score 2";
    int signInPrefabs;
    GameObject FontManagerGO;
    FontManager fontManager;
    /// <summary>
    /// 1 doubles the round's coins for display and for the result screen; any other value leaves
    /// them unchanged.
    /// </summary>
    int doubleCoinsActivate;

    bool AndroidDevice;
    void Start () {
        // Set true unconditionally, so the Escape-to-pause check in Update runs on every platform.
        AndroidDevice = true;
        //
        doubleCoinsActivate = PlayerPrefs.GetInt ("DOUBLE_COINS", 0);
        // Read once here; after this point the class only reads it, adding the round's coins on
        // top for display.
        _totcoins = PlayerPrefs.GetInt ("TOTAL_COINS", 0);
        //
        FontManagerGO = GameObject.Find ("_FontManager");
        // Requires an object named _FontManager to exist when Start runs.
        fontManager = FontManagerGO.GetComponent<FontManager> ();
        //
        CoinsAnim = CoinsGO.GetComponent<Animator> ();
        coinsTxt.text = _totcoins.ToString ();
        // The callback ends in resetGame, so the round's idle state is set up only once the
        // character arrives.
        _characterSystem.GetSelectedCharacter (GetSelectedCharacterCallback);
        //
        backPause.SetActive (false);
        btn_PauseAnim = btn_Pause.GetComponent<Animator> ();
        //
        CheckIphoneX ();
    }

    void Update () {


        //** JUST FOR ANDROID **
        if (AndroidDevice && Input.GetKeyDown (KeyCode.Escape) && isGameStarted) {
            pauseGame ();
        }
        //**
        //
        fps = 1 / Time.smoothDeltaTime;
        //
        if (isGameStarted) {
            updateTexts ();
        }
    }

    /// <summary>
    /// Three exact screen sizes in pixels that get the alternate layout; width and height are
    /// compared in order, so a rotated 2436x1125 screen does not match.
    /// </summary>
    static float DEPEND_W = 1125;
    static float DEPEND_H = 2436;
    static float DEPEND_W2 = 828;
    static float DEPEND_H2 = 1792;
    static float DEPEND_W3 = 1242;
    static float DEPEND_H3 = 2688;
    void CheckIphoneX () {
        //
        int phoneW = Screen.width;
        int phoneH = Screen.height;
        //
        if ((phoneW == DEPEND_W && phoneH == DEPEND_H) || (phoneW == DEPEND_W2 && phoneH == DEPEND_H2) || (phoneW == DEPEND_W3 && phoneH == DEPEND_H3)) {
            CoinsAnim.SetBool ("IdleX", true);
            // Moves the score panel and pause button to fixed local positions for these sizes
            // only.
            pnl_Score.transform.localPosition = new Vector3 (-370, 770, 0);
            btn_Pause.transform.localPosition = new Vector3 (0, -800, 0);
        }
    }

    void updateTexts () {
        // With doubling on and 7 coins earned, the text shows the saved total plus 14.
        int checkCoins = checkDoubleCoins (coins);
        coinsTxt.text = (_totcoins + checkCoins).ToString ();
        scoreTxt.text = string.Empty + score;
        dataTxt.text = string.Format (dataText, fps, bestScore);
    }

    int checkDoubleCoins (int _coins) {
        int _total = _coins;
        if (doubleCoinsActivate == 1) {
            _total = _total * 2;
        }
        return _total;
    }

    //

    public void checkIds (int _stepID) {

        // Each accepted step raises lookingID by exactly one however far ahead _stepID is, e.g.
        // lookingID 3 and step 5 give lookingID 4, so a later step 4 still counts.
        if (_stepID < lookingID) {
            return;
        }
        //
        lookingID++;

        //Destroyer
        Scenario.obj.removeTilesByLineID (_stepID - 2);

        //Edit
        Scenario.obj.generateScenario ();

        //Increase Speed
        Hero.obj.increaseSpeed ();
        // Every accepted step also calls the speed-up methods on Hero and TileDestroyer, so
        // difficulty rises per step.
        TileDestroyer.obj.decreaseTime ();

    }

    //

    public void ChangeScore (int _coins) {
        // Writes to coinsTxt, not scoreTxt; while a round is started, updateTexts overwrites it on
        // the next frame.
        coinsTxt.text = _coins.ToString ();
    }

    //

    public void placeHeroOverTile (Transform _tile) {
        if (_tile == null) {
            return;
        }
        //
        Tile tileItem = _tile.gameObject.GetComponent<Tile> ();
        //
        Vector3 pos = Hero.obj.transform.position;
        // Only x and y are copied so the hero keeps its own depth; the Scenario offsets are then
        // added in the parent's local space.
        Vector2 tpos = _tile.transform.position;
        pos.x = tpos.x;
        pos.y = tpos.y;
        Hero.obj.transform.position = pos;
        //
        pos = Hero.obj.transform.localPosition;
        pos.x += Scenario.obj.xOffsetEnemy;
        pos.y += Scenario.obj.yOffsetEnemy;
        Hero.obj.transform.localPosition = pos;
        //
        Hero.obj.setSprBlink ();
        Hero.obj.GetComponent<SpriteBlink> ().blink = true;
        //
        if (Hero.obj.cornerLastTile) {
            Scenario.obj.isCorner = true;
            FlipWorld.obj.doFlipWorld ();
        } else if (Hero.obj.runningInverse != tileItem.isInverse) {
            //if has to flip
            Hero.obj.flip ();
        }
    }

    public bool placeHeroOverTile (int _tileNumber) {
        // Returns false when no step tile has that number, which lets heroRevive fall back to
        // gameOver.
        Transform _tile = Scenario.obj.getStepTileByNum (_tileNumber);
        if (_tile == null) {
            return false;
        }
        //
        placeHeroOverTile (_tile);
        return true;
    }

    //

    public void heroRevive () {
        //
        if (!isHeroKilled) {
            return;
        }
        //
        Debug.Log ("HERO REVIVE!");
        isHeroKilled = false;
        //
        if (!placeHeroOverTile (Hero.obj.stepTile + 1)) {
            gameOver ();
            return;
        }
        //
        Hero.obj.revive ();
    }

    //

    public void heroKilled () {
        //
        if (isHeroKilled) {
            return;
        }
        //
        Debug.Log ("HERO KILLED!");
        isHeroKilled = true;
        //
        if (!Hero.obj.allowRevive || Hero.obj.revived) {
            gameOver ();
        } else {
            //revive system
            Debug.Log ("HERO Reviving!");
            Debug.Log ("3!");
            Debug.Log ("2!");
            Debug.Log ("1!");
            ShowRevivePopUp ();
        }
    }

    void ShowRevivePopUp () {
        // Cleared so the countdown can end the round if neither button is pressed.
        pushReviveBtn = false;
        RevivePopUp.SetActive (true);
        StartCoroutine (ReviveCont ());
    }

    bool pushReviveBtn = false;
    /// <summary>
    /// With contTime 3 it shows 3, 2, 1, 0 for a second each, so about contTime + 1 seconds pass
    /// before the timeout check; the buttons do not stop it, only set the flag.
    /// </summary>
    IEnumerator ReviveCont () {
        int cont = contTime;
        while (cont >= 0) {
            contTimeTxt.text = cont.ToString ();
            cont--;
            yield return new WaitForSeconds (1f);
        }
        //
        //Time Over!
        if (!pushReviveBtn) {
            RevivePopUp.SetActive (false);
            gameOver ();
        }
        //
    }

    public void AceptRevive () {
        // Set before anything else so the still-running countdown does not also call gameOver when
        // it finishes.
        pushReviveBtn = true;
        RevivePopUp.SetActive (false);
        VideoReward ();
    }

    public void CancelRevive () {
        pushReviveBtn = true;
        RevivePopUp.SetActive (false);
        gameOver ();
    }

    void VideoReward () {
        // Shows a Unity Ads placement; the outcome arrives in HandleShowResult.
        ShowOptions options = new ShowOptions ();
        options.resultCallback = HandleShowResult;
        Advertisement.Show (placementId, options);
    }

    void HandleShowResult (ShowResult result) {
        // Only a finished video revives; skipped or failed ones end the round.
        if (result == ShowResult.Finished) {
            Debug.Log ("Video completed - Offer a reward to the player");
            heroRevive ();
        } else if (result == ShowResult.Skipped) {
            Debug.LogWarning ("Video was skipped - Do NOT reward the player");
            gameOver ();
        } else if (result == ShowResult.Failed) {
            Debug.LogError ("Video failed to show");
            gameOver ();
        }
    }

    public void gameOver () {
        // The first branch runs once per round because isGameEnded is set; when idle, before a
        // start or after resetGame, the active scene is reloaded instead; otherwise nothing
        // happens.
        if (isGameStarted && !isGameEnded) {
            //
            if (score > bestScore) {
                // Saved under the key that startGame reads back.
                PlayerPrefs.SetInt ("bestScore", score);
                bestScore = score;
                bestTxt.text = EpicTranslator.Translate ("Best 136") + " " + score.ToString ();
                // The leaderboard is only contacted on a new best.
                SignIn ();
            }

            btn_PauseAnim.SetBool ("FadeOut", true);
            StartCoroutine (EndGamePlay ());
            isGameEnded = true;
            isGameIdle = false;

        } else if (isGameIdle) {
            SceneManager.LoadScene (SceneManager.GetActiveScene().name);   
        }
    }

    void SignIn () {
        // A stored 0, also the default when unset, allows reporting; any other value skips it.
        signInPrefabs = PlayerPrefs.GetInt ("GooglePlay", 0);
        if (signInPrefabs == 0) {

            bool isAvailable = NPBinding.GameServices.IsAvailable ();
            Debug.LogWarning ("Best-IsAvailable: " + isAvailable);

            if (isAvailable) {

                bool isAuth = NPBinding.GameServices.LocalUser.IsAuthenticated;
                Debug.LogWarning ("Best-IsAuthenticated: " + isAuth);

                if (isAuth) {
                    ReportedScore ();
                } else { //Authenticate

                    // Authentication is asynchronous: the score is reported from the callback on
                    // success, and failure is only logged.
                    NPBinding.GameServices.LocalUser.Authenticate((bool _success, string _error) => {
                        // Processing result.
                        if (_success) {
                            Debug.Log ("Best-Sign-In Successfully");
                            Debug.Log("Best-Local User Details : " + NPBinding.GameServices.LocalUser.ToString());
                            //
                            ReportedScore ();
                        } else {
                            Debug.Log ("Best-Sign-In Failed with error " + _error);
                        }
                    });

                }

            }

        }
    }

    void ReportedScore () {

        Debug.Log ("Catch Best-5");

        // Widened to long for ReportScoreWithGlobalID, using the score at the moment of the call.
        long _score = score;
        string leaderboardID = BestScores;

        NPBinding.GameServices.ReportScoreWithGlobalID(leaderboardID, _score, (bool _success, string _error) => {
            //Processing Score
            if (_success) {
                Debug.Log ("Best-Request to report score to leaderboard with GID= {0} finished successfully.");
                Debug.Log (string.Format ("Best-New score= {0}.", score));
            } else {
                Debug.Log (string.Format ("Best-Request to report score to leaderboard with GID= {0} failed.", BestScores));
                Debug.Log ("Best-Error= {0}." + _error);
            }
        });
        //
    }

    IEnumerator EndGamePlay () {
        yield return new WaitForSeconds (.5f);
        UnityEngine.Debug.LogWarning ("EndGamePlay");
        //
        isGameStarted = false;
        //
        GameObject ResultScreen = GameObject.Find ("_ResultScreenController");

        // The economy gets the raw round coins, while the total sent to the result screen uses the
        // doubled amount.
        _economySystem.AddCoins (coins);
        List<Rewards> RewardList = _rewardSystem.GetRewards ();
        List<ResultScreenRibbon> RSRibbonList = new List<ResultScreenRibbon> ();
        // One ribbon per reward, in the order GetRewards returns them.
        foreach (var item in RewardList) {
            ResultScreenRibbon RSRibbon = new ResultScreenRibbon ();
            switch (item.type) {
                case Rewards.TYPE.VIDEO:
                    RSRibbon.Type = ResultScreenRibbon.TYPE.VIDEO;
                    RSRibbon.Message = "View clip to";
                    RSRibbon.Message2 = "get coins";
                    RSRibbon.Coins = item.coins;
                    break;
                case Rewards.TYPE.TIMED:
                    RSRibbon.Type = ResultScreenRibbon.TYPE.TIMED;
                    RSRibbon.Message = "Free Gift!";
                    RSRibbon.Message2 = "";
                    RSRibbon.Coins = item.coins;
                    break;
                case Rewards.TYPE.CHARACTER:
                    // A negative value shows the remaining amount, e.g. -40 shows "40" and "coins
                    // left", and Coins stays unset.
                    if (item.coins < 0) {
                        RSRibbon.Type = ResultScreenRibbon.TYPE.SIMPLE;
                        RSRibbon.Message = "" + (item.coins * -1);
                        RSRibbon.Message2 = "coins left";
                    } else {
                        RSRibbon.Type = ResultScreenRibbon.TYPE.CHARACTER;
                        RSRibbon.Message = "Win a prize!";
                        RSRibbon.Message2 = "";
                        RSRibbon.Coins = item.coins;
                    }
                    break;
                case Rewards.TYPE.PURCHASE:
                    RSRibbon.Type = ResultScreenRibbon.TYPE.PURCHASE;
                    RSRibbon.Message = "Remove Ads";
                    RSRibbon.Message2 = "";
                    RSRibbon.Coins = item.coins;
                    break;
                // Any other reward type gets a placeholder ribbon without coins.
                default: //SIMPLE
                    RSRibbon.Type = ResultScreenRibbon.TYPE.SIMPLE;
                    RSRibbon.Message = "Message";
                    RSRibbon.Message2 = "";
                    break;
            }
            RSRibbonList.Add (RSRibbon);
        }

        //hidding
        pnl_Score.SetActive (false);
        // Total shown is the coin count read in Start plus this round's coins after doubling.
        int dobleCoins = checkDoubleCoins (coins);
        ResultScreen.GetComponent<ResultScreenController> ().Initialize (RSRibbonList, score, bestScore, _totcoins + dobleCoins);

    }

    public void HideCoins () {
        CoinsGO.SetActive (false);
    }

    public void ShowCoins () {
        CoinsGO.SetActive (true);
        //
        int phoneW = Screen.width;
        int phoneH = Screen.height;
        //
        if ((phoneW == DEPEND_W && phoneH == DEPEND_H) || (phoneW == DEPEND_W2 && phoneH == DEPEND_H2) || (phoneW == DEPEND_W3 && phoneH == DEPEND_H3)) {
            CoinsAnim.Play ("CoinsPanelX");
        } else {
            CoinsAnim.Play ("CoinsIdle");
        }
    }

    /// <summary>
    /// Restores round flags and clears the HUD but leaves bestScore, which startGame reloads.
    /// </summary>
    public void resetGame () {
        score = 0;
        coins = 0;
        isGameStarted = false;
        isGameEnded = false;
        isHeroKilled = false;
        isGameIdle = true;
        isGamePaused = false;
        scoreTxt.text = string.Empty;
        dataTxt.text = string.Empty;
        btn_Pause.SetActive (false);
        pnl_Score.SetActive (false);
    }

    public void startGame () {
        // Reloaded on every start so it reflects the value gameOver saved.
        bestScore = PlayerPrefs.GetInt ("bestScore", 0);
        //
        bestTxt.font = fontManager.CurrentFont;
        bestTxt.text = EpicTranslator.Translate ("Best 136") + " " + bestScore.ToString ();
        //
        isGameStarted = true;
        isGameEnded = false;
        isHeroKilled = false;
        isGameIdle = false;
        btn_Pause.SetActive (true);
        pnl_Score.SetActive (true);
    }

    public void pauseGame () {
        // Toggles through the static instance; the flag and backPause change together so they stay
        // in sync.
        obj.isGamePaused = !obj.isGamePaused;
        if (obj.isGamePaused) {
            backPause.SetActive (true);
            btn_PauseAnim.Play ("btn_Pause_Inter");
        } else {
            backPause.SetActive (false);
            btn_PauseAnim.Play ("PauseAnim");
        }
    }

    public void ClickSound () {
        SoundsManager.obj.ClickSound ();
    }

    public void GetSelectedCharacterCallback (Dictionary<string, GameObject> ElementsDic, GameObject _selChar) {
        //
        Debug.Log ("[Game] Selected character found: " + _selChar);

        // The clone becomes the first child of the hero, ahead of the existing front sprite, and
        // is reset to local origin and unit scale.
        GameObject hero = Instantiate (_selChar, _selChar.transform.position, _selChar.transform.rotation);
        hero.transform.SetParent (Hero.obj.gameObject.transform);
        hero.transform.SetSiblingIndex (0); //[0] is Front Sprite
        //
        hero.SetActive (true);
        hero.transform.localPosition = new Vector3 (0, 0, 0);
        hero.transform.localScale = new Vector3 (1, 1, 1);
        Hero.obj.updateHeroAnimator ();

        //
        Scenario.obj.generateScenarioAll (ElementsDic);

        //END
        resetGame ();
    }
}
