/*
 * Runs the title screen. Start fetches animators, adapts the layout to three fixed resolutions and
 * handles the first launch. WaitForHero then polls until the Hero has stayed grounded for WaitTime
 * seconds, and only after that does it finish setup: coins, score, the rating prompt and the promo
 * pop-up. The UI actions hide this canvas and hand over to the credits or settings controllers,
 * and ShowPanel brings it back. StartGame fades the title out and either opens the tutorial or
 * starts the game. PlayerPrefs flags carry first-run, tutorial, promo and rating state between
 * sessions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class MainTitleScreenController : MonoBehaviour {
    public GameObject MainTitleCanvas;
    public Text txt_Score;
    public GameObject LogoGO, TapGO, Pnl_SettingsGO, Pnl_ProfileGO, BackgroundGO, CoinsGO,
                FirstRunPrefab;
    public GameObject Tutorial;
    public Text txt_How;
    public GameObject txt_Ogre;
    public float WaitTime;
    public GameObject loadingPanel;
    public GameObject loadingLogo;
    public GameObject PromoNewCharacter;
    [TextArea(5,10)]
    public string characterScene;

    GameObject FirstRunGO;
    Animator LogoAnim, TapAnim, Pnl_SettingsAnim, Pnl_ProfileAnim, BackgroundAnim, LoadingAnim;
    int signInPrefabs;

    DateTime timedRaiteDate, oneTimeDate;
    /// <summary>
    /// fontManager and BackgroundAnim are only assigned once the hero wait ends, so StartGM and
    /// ShowPanel rely on WaitForHero having finished first.
    /// </summary>
    GameObject FontManagerGO;
    FontManager fontManager;
    bool done;
    float deltaWait;
    int sfxPress;
    bool AndroidDevice;

    /// <summary>
    /// Exact pixel sizes; a screen matching any pair gets the 90% panel scale and the "IdleX"
    /// animation variants.
    /// </summary>
    private const float DEPEND_W = 1125, DEPEND_H = 2436;
    private const float DEPEND_W2 = 828, DEPEND_H2 = 1792;
    private const float DEPEND_W3 = 1242, DEPEND_H3 = 2688;

    #region UNITY CALLBACKS
    void Start() {
        AndroidDevice = true;
        Tutorial.SetActive(false);
        LogoAnim = LogoGO.GetComponent<Animator>();
        TapAnim = TapGO.GetComponent<Animator>();
        LoadingAnim = loadingPanel.GetComponent<Animator>();
        Pnl_SettingsAnim = Pnl_SettingsGO.GetComponent<Animator>();
        Pnl_ProfileAnim = Pnl_ProfileGO.GetComponent<Animator>();
        PromoNewCharacter.SetActive(false);
        CheckIphoneX();
        CheckFirstRun();
        deltaWait = 0f;
        done = false;
        StartCoroutine(WaitForHero());
    }

    private void Update() {

        #region BACK KEY
        // Escape only acts while the title canvas is active. If the tutorial is open it starts the
        // game; if the promo is open it closes it and sets SHOW_PROMO_02 to 0 so the promo does
        // not reopen on later runs; otherwise the app quits.
        if (AndroidDevice && 
            Input.GetKeyDown(KeyCode.Escape) &&
            MainTitleCanvas.activeSelf)
        {
            if (Tutorial.activeSelf)
            {
                Debug.LogWarning("Main Tutorial");
                ClickSound();
                GoGame();
            }

            else if (PromoNewCharacter.activeSelf)
            {
                ClickSound();
                PlayerPrefs.SetInt("SHOW_PROMO_02", 0);
                PromoNewCharacter.SetActive(false);
            }

            else
            {
                Debug.LogWarning("Main Quit");
                Application.Quit();
            }
        }
        #endregion
    }

    #endregion

    IEnumerator WaitForHero() {
        // When the stored SFX value is 0, sound effects are switched off for the duration of the
        // wait and switched back on once it ends.
        sfxPress = PlayerPrefs.GetInt("SFX", 0);
        if (sfxPress == 0) ActivateSounds(false);

        // Requires WaitTime seconds of continuous grounding. For example, WaitTime 1 at 60 fps
        // needs about 60 consecutive grounded frames, and a single airborne frame resets deltaWait
        // to 0 so the count starts over; the check runs once per frame.
        while (!done) {
            if (Hero.obj.isGrounded) {
                deltaWait += Time.deltaTime;
                if (deltaWait >= WaitTime) {
                    done = true;
                }
            } else {
                deltaWait = 0f;
            }
            yield return null;
        }

        BackgroundAnim = BackgroundGO.GetComponent<Animator>();
        FontManagerGO = GameObject.Find("_FontManager");
        fontManager = FontManagerGO.GetComponent<FontManager>();
        signInPrefabs = 0;
        Game.obj.ShowCoins();

        // Shows the saved coin total, or 0 when none is stored.
        int _totcoins = PlayerPrefs.GetInt("TOTAL_COINS", 0);
        Game.obj.ChangeScore(_totcoins);

        if (sfxPress == 0) ActivateSounds(true);
        LoadingAnim.SetBool("Idle", true);
        ShowTheRatingPopUp();
        StartCoroutine(ShowPromoNewCharacterPopUp());
        yield return null;
    }

    public void DesActivateLoading()
    {
        loadingPanel.SetActive(false);
    }

    IEnumerator ShowPromoNewCharacterPopUp()
    {
        // Waits 0.9 s before deciding only when the loading panel is still visible.
        if (loadingPanel.activeSelf) yield return new WaitForSeconds(0.9f);

        // The promo is skipped while FIRST_INSTALL is missing or 1. It appears when that flag is 0
        // and SHOW_PROMO_02 is missing or 1, and writing 1 makes the key exist explicitly.
        int firstInstall = PlayerPrefs.GetInt("FIRST_INSTALL", 1);
        if (firstInstall == 0)
        {
            int _PromoEnable = PlayerPrefs.GetInt("SHOW_PROMO_02", 1);
            if (_PromoEnable == 1)
            {
                PlayerPrefs.SetInt("SHOW_PROMO_02", 1);
                PromoNewCharacter.SetActive(true);
            }
        }
        yield return null;
    }

    public void ShowPromo()
    {
        LoadScene(characterScene);
    }

        void ActivateSounds(bool activate) {
        SoundsManager.obj.isSFXActive = activate;
    }

    void CheckIphoneX()
    {
        // Runs in Start after the animators are fetched, because it sets their parameters. Matched
        // screens shrink both side panels to 90%, select "IdleX" and move txt_Ogre; other screens
        // reset the logo scales to 1 and select "Idle".
        int Width = Screen.width;
        int Height = Screen.height;

        // iPhone X o iPhone XS/XS max, mover el boton de sonido y perfil
        if ((DEPEND_W == Width && DEPEND_H == Height) ||
            (DEPEND_W2 == Width && DEPEND_H2 == Height) ||
            (DEPEND_W3 == Width && DEPEND_H3 == Height))
        {
            Pnl_SettingsGO.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
            Pnl_ProfileGO.transform.localScale = new Vector3(0.9f, 0.9f, 1f);

            Pnl_SettingsAnim.SetBool("IdleX", true);
            Pnl_ProfileAnim.SetBool("IdleX", true);

            txt_Ogre.transform.localPosition = new Vector3(-2, -220f, 0);
        }
        else
        {
            LogoGO.transform.localScale = new Vector3(1f, 1f, 1f);
            loadingLogo.transform.localScale = new Vector3(1f, 1f, 1f);
            Pnl_SettingsAnim.SetBool("Idle", true);
            Pnl_ProfileAnim.SetBool("Idle", true);
        }
    }

    void CheckFirstRun()
    {
        // A FirstRun object is only absent on the first pass. Renaming the new instance drops the
        // "(Clone)" suffix Unity appends, so a later Find by this name can locate it. The first
        // pass also sets FirstRun to 1, which StartGM reads to decide on the tutorial.
        FirstRunGO = GameObject.Find("FirstRun");

        if (FirstRunGO == null)
        {
            PlayerPrefs.SetInt("FirstRun", 1);
            // -------------------------> ESTO CARGA LA PANTALLA DE TUTORIAL EN EL PRIMER RUN
            GameObject FirstRun = Instantiate(FirstRunPrefab, transform.position, transform.rotation);
            FirstRun.name = FirstRunPrefab.name;
            loadingPanel.SetActive(true);
            SignIn();
        } else
        {
           loadingPanel.SetActive(false);
        }
    }

    public void ShowTheRatingPopUp()
    {
        int _Raite      = PlayerPrefs.GetInt("RAITE_APP", 0);
        string OT_Date  = PlayerPrefs.GetString("TIMED_RATE_ONETIME");    // pasaremos 1 dia despues de cerrar el popUp la primera vez que se muestre
        string NX_Date  = PlayerPrefs.GetString("TIMED_RATE_NEXT");       // almacenamos el dia en que le notificamos el popUp como si o no.

        // Every condition must hold: both stored dates parse as yyyyMMddHHmmss and are not in the
        // future, RAITE_APP is 1, and the plugin's rate feature is enabled. A missing or malformed
        // date makes TryParseExact fail, and the prompt is skipped.
        if (DateTime.TryParseExact(NX_Date, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out timedRaiteDate) && DateTime.Now >= timedRaiteDate &&
            DateTime.TryParseExact(OT_Date, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out oneTimeDate) && DateTime.Now >= oneTimeDate &&
                _Raite == 1 && NPSettings.Utility.RateMyApp.IsEnabled)
        {
            // Pushes the one-time date to now plus one day, so a call within the next 24 hours
            // fails the second date check even if RAITE_APP is 1 again.
            DateTime onetimeDate = DateTime.Now;
            onetimeDate = onetimeDate.AddDays(1);
            PlayerPrefs.SetString("TIMED_RATE_ONETIME", onetimeDate.ToString("yyyyMMddHHmmss"));

            // Clearing the flag means the prompt cannot show again until RAITE_APP is set back to
            // 1.
            PlayerPrefs.SetInt("RAITE_APP", 0);
            string _title   = EpicTranslator.Translate("RateTitle");
            string _yes     = EpicTranslator.Translate("RateNow");
            string _later   = EpicTranslator.Translate("RateLater");
            string _no      = EpicTranslator.Translate("RateNot");
            NPBinding.Utility.RateMyApp.AskForReviewNow(_title, _yes, _later, _no);
        }
    }

    #region AUTHENTICATION SERVICES

    private void SignIn() {
        // Sign-in is attempted only when the GooglePlay preference is 0 (the default), the game
        // service is available and the local user is not yet authenticated; the callback's outcome
        // is only logged.
        signInPrefabs = PlayerPrefs.GetInt("GooglePlay", 0);
        if (signInPrefabs == 0) {
            bool _isAvailadble = NPBinding.GameServices.IsAvailable();
            Debug.LogWarning("IsAvailable: " + _isAvailadble);
            if (_isAvailadble) {
                bool _isAuthenticated = NPBinding.GameServices.LocalUser.IsAuthenticated;
                Debug.LogWarning("IsAuthenticated: " + _isAuthenticated);
                if (!_isAuthenticated) {
                    NPBinding.GameServices.LocalUser.Authenticate((bool _success, string _error) =>
                    {
                        if (_success) {
                            Debug.Log("Sign-In Successfully");
                            Debug.Log("Local User Details : " + NPBinding.GameServices.LocalUser.ToString());
                        } else {
                            Debug.Log("Sign-In Failed with error " + _error);
                        }
                    });
                }
            }
        }
    }

    #endregion

    public void ChangeScore(int Score) {
        txt_Score.text = Score.ToString();
    }
    #region UI ACTiONS
    public void Credits() {
        Debug.Log("[MainTitleScreenController] Credits...");
        // Hides this canvas before the credits controller shows its own; CreditsController.Return
        // later calls ShowPanel to restore it.
        HidePanel();
        GameObject _credits = GameObject.Find("_CreditsController");
        _credits.GetComponent<CreditsController>().ShowPanel();
    }

    public void Settings() {
        Debug.Log("[MainTitleScreenController] Settings...");
        HidePanel();
        GameObject _settings = GameObject.Find("_SettingsController");
        _settings.GetComponent<SettingsController>().ShowPanel();
    }

    public void Profile() {
        Debug.Log("[MainTitleScreenController] Profile Here...");
    }

    public void LoadAdditiveScene(string nextScene) {
        StartCoroutine(LoadNextAdditiveScene(nextScene));
    }

    /// <summary>
    /// Loads after 0.1 s. Additive keeps the current scene loaded alongside the new one, while
    /// LoadNextScene uses Single mode and replaces it.
    /// </summary>
    public IEnumerator LoadNextAdditiveScene(string nextScene) {
        yield return new WaitForSeconds(0.1f);
        SceneManager.LoadScene(nextScene, LoadSceneMode.Additive);
    }

    public void LoadScene(string nextScene) {
        StartCoroutine(LoadNextScene(nextScene));
    }

    public IEnumerator LoadNextScene(string nextScene) {
        yield return new WaitForSeconds(0.1f);
        SceneManager.LoadScene(nextScene, LoadSceneMode.Single);
    }

    public void HidePanel() {
        MainTitleCanvas.SetActive(false);
    }

    public void ShowPanel() {
        MainTitleCanvas.SetActive(true);
        // Each idle state is played explicitly after the canvas is reactivated, using the same
        // resolution test as CheckIphoneX so the panels keep the matching X or normal variant.
        LogoAnim.Play("LogoIdle");
        BackgroundAnim.Play("BackgroundIdle");

        int Width = Screen.width;
        int Height = Screen.height;

        if ((DEPEND_W == Width && DEPEND_H == Height) ||
            (DEPEND_W2 == Width && DEPEND_H2 == Height) ||
            (DEPEND_W3 == Width && DEPEND_H3 == Height))
        {
            Pnl_SettingsAnim.Play("SettingsIdleX");
            Pnl_ProfileAnim.Play("ProfileIdleX");
        }
        else
        {
            Pnl_SettingsAnim.Play("SettingsIdle");
            Pnl_ProfileAnim.Play("ProfileIdle");
        }

        TapAnim.Play("TapMainTitle");
    }

    public void StartGame() {

        PromoNewCharacter.SetActive(false);
        // The FadeOut flags start the exit animations on all four animators; StartGM waits 0.5 s
        // before acting, which leaves time for the fade.
        LogoAnim.SetBool("FadeOut", true);
        TapAnim.SetBool("FadeOut", true);
        Pnl_SettingsAnim.SetBool("FadeOut", true);
        Pnl_ProfileAnim.SetBool("FadeOut", true);
        StartCoroutine(StartGM());
    }

    public void ClickSound() {
        SoundsManager.obj.ClickSound();
    }

    IEnumerator StartGM() {
        yield return new WaitForSeconds(0.5f);
        int tutorial    = PlayerPrefs.GetInt("Tutorial", 0);
        int firstTime   = PlayerPrefs.GetInt("FirstRun", 1);
        // The tutorial shows only when FirstRun is 1 (set by CheckFirstRun, default 1) and
        // Tutorial is 0. FirstRun is then cleared, so later taps go straight to GoGame, which the
        // tutorial's Escape path also calls.
        if (firstTime == 1 && tutorial == 0) {
            txt_How.font = fontManager.CurrentFont;
            PlayerPrefs.SetInt("FirstRun", 0);
            Tutorial.SetActive(true);
        } else {
            GoGame();
        }
    }

    public void GoGame() {
        // The score is zeroed before startGame so that a new run begins from 0.
        Game.obj.score = 0;
        Game.obj.startGame();
        HidePanel();
    }
    #endregion
}
