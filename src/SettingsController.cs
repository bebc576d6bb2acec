/*
 * Drives the settings panel. Start loads each toggle from PlayerPrefs, where 0 means on and shows
 * BlueSprite and any other value shows GraySprite. It then picks a language from the saved index
 * or the system language and hides the canvas. Each button method flips one 0/1 value, swaps its
 * sprite and writes PlayerPrefs at once; Music also starts or stops the MusicGame player, SFX
 * tells SoundsManager, and the game-services toggle signs in or out. ShowPanel and Return switch
 * between this panel and the main title.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class SettingsController : MonoBehaviour {

    public GameObject SettingsCanvas;
    public Sprite BlueSprite, GraySprite;
    /// <summary>
    /// GooglePlayGO shows its state on its first child's Image; the other toggles use their own
    /// Image.
    /// </summary>
    public GameObject MusicGO, SFXGO, AdviceGO, TutorialGO, HapticGO, GooglePlayGO, LanguageGO, Empty;
    /// <summary>
    /// Each flag needs a LanguageObject, and its position here is the index saved under Language.
    /// </summary>
    public GameObject[] Flags;
    public Sprite GoogleOn, GoogleOff;
    public Text txt_Idiom;
    public AudioSource Click;
    public GameObject Bnt_Back;

    /// <summary>
    /// Toggle values are 0 for on and 1 for off; _idiomPress indexes Flags, with -1 meaning nothing
    /// has been saved yet.
    /// </summary>
    private int _musicPress, _sfxPress, _advicePress, _tutorialPress, _hapticPress, _googlePlayPress, _idiomPress;
    private Sprite normalSprite;
    GameObject Game;
    GameObject MainTitle;
    GameObject FontManagerGO;
    FontManager fontManager;
    bool AndroidDevice;
    /// <summary>
    /// Three exact width and height pairs checked by CheckIphoneX.
    /// </summary>
    private static float DEPEND_W = 1125;
    private static float DEPEND_H = 2436;
    private static float DEPEND_W2 = 828;
    private static float DEPEND_H2 = 1792;
    private static float DEPEND_W3 = 1242;
    private static float DEPEND_H3 = 2688;

    void Start() {
        HapticGO.SetActive(false);
        Empty.SetActive(true);
        GooglePlayGO.SetActive(true);
        // AndroidDevice enables the Escape-key handling in Update.
        AndroidDevice = true;

        Game = GameObject.Find("Game");

        MainTitle = GameObject.Find("_MainTitleScreenController");

        FontManagerGO = GameObject.Find("_FontManager");
        // fontManager must be found before SetLanguage runs, because every branch there calls
        // CheckFont.
        fontManager = FontManagerGO.GetComponent<FontManager>();

        _musicPress = PlayerPrefs.GetInt("Music", 0);
        _sfxPress = PlayerPrefs.GetInt("SFX", 0);
        _advicePress = PlayerPrefs.GetInt("Advice", 0);
        _tutorialPress = PlayerPrefs.GetInt("Tutorial", 0);
        _hapticPress = PlayerPrefs.GetInt("Haptic", 0);
        _googlePlayPress = PlayerPrefs.GetInt("GooglePlay", 0);
        _idiomPress = PlayerPrefs.GetInt("Language", -1);

        SetImage(MusicGO, _musicPress);
        SetImage(SFXGO, _sfxPress);
        SetImage(AdviceGO, _advicePress);
        SetImage(TutorialGO, _tutorialPress);
        SetImage(HapticGO, _hapticPress);

        SetGoogle(_googlePlayPress);
        SetLanguage(_idiomPress);

        CheckIphoneX();
        // The canvas is hidden only after every sprite is set, so ShowPanel reveals it already up
        // to date.
        SettingsCanvas.SetActive(false);
    }

    void Update() {
        if(AndroidDevice && Input.GetKeyDown(KeyCode.Escape)) {
            // Escape acts only while the panel is open, giving the same click and return as the
            // back button.
            if(SettingsCanvas.activeSelf) {
                Debug.LogWarning("Settings Return");
                ClickSound();
                Return();
            }
        }
    }

    private void CheckIphoneX() {
        int _width = Screen.width;
        int _height = Screen.height;

        // Screen.width and Screen.height must equal one pair exactly; on any other size the back
        // button keeps its scene position.
        if((_width == DEPEND_W && _height == DEPEND_H) || (_width == DEPEND_W2 && _height == DEPEND_H2) ||
            (_width == DEPEND_W3 && _height == DEPEND_H3)) {
            Bnt_Back.transform.localPosition = new Vector3(10.0f, -30.0f, 0.0f);
        }
    }

    private void SetGoogle(int _googlePlayPress) {
        // 0 selects GoogleOn, and any other value selects GoogleOff.
        if(_googlePlayPress == 0) {
            GooglePlayGO.transform.GetChild(0).GetComponent<Image>().sprite = GoogleOn;
        } else {
            GooglePlayGO.transform.GetChild(0).GetComponent<Image>().sprite = GoogleOff;
        }
    }

    private void SetLanguage(int _idiomPress) {
        if(_idiomPress == -1) {
            //Language No Settings
            Dictionary<string, LanguageObject> _languages = new Dictionary<string, LanguageObject>();
            for(int i = 0; i < Flags.Length; i++) {
                LanguageObject _lang = Flags[i].GetComponent<LanguageObject>();
                _languages.Add(_lang.NameLanguage, _lang);

                // A ChineseSimplified flag is also registered under Chinese, so a system reporting
                // the generic Chinese value gets that flag.
                if(_lang.SystemLanguageInt == (int)SystemLanguage.ChineseSimplified) {
                    _languages.Add(SystemLanguage.Chinese.ToString(), _lang);
                }
            }

            if(_languages.ContainsKey(Application.systemLanguage.ToString())) {
                LanguageObject _l = _languages[Application.systemLanguage.ToString()];
                LanguageGO.GetComponent<Image>().sprite = _l.Flag;
                EpicTranslator.SetTargetLanguage((SystemLanguage)_l.SystemLanguageInt);
                // Only the in-memory index is set; this method never writes Language, so it stays
                // -1 in PlayerPrefs until Idioma saves a choice.
                this._idiomPress = _l.Count;
                CheckChinise(_l.SystemLanguageInt);
                fontManager.CheckFont();
            } else { //Default English
                LanguageObject _l = Flags[0].GetComponent<LanguageObject>();
                LanguageGO.GetComponent<Image>().sprite = _l.Flag;
                EpicTranslator.SetTargetLanguage((SystemLanguage)_l.SystemLanguageInt);
                // -1 plus 1 gives 0, which matches Flags[0].
                this._idiomPress += 1;
                fontManager.CheckFont();
            }
        } else {
            //Language Settings
            LanguageObject _l = Flags[_idiomPress].GetComponent<LanguageObject>();
            LanguageGO.GetComponent<Image>().sprite = _l.Flag;
            fontManager.CheckFont();
        }
    }

    private void CheckChinise(int SystemLanguageInt) {
        if((SystemLanguageInt == (int)SystemLanguage.ChineseSimplified) || (SystemLanguageInt == (int)SystemLanguage.ChineseTraditional)) {
            // Either Chinese variant stores 1 under CHINISE_LANGUAJE, and any other language
            // stores 0.
            PlayerPrefs.SetInt("CHINISE_LANGUAJE", 1);
        } else {
            PlayerPrefs.SetInt("CHINISE_LANGUAJE", 0);
        }
    }

    private void SetImage(GameObject _Object, int _state) {

        if(_state == 0) {
            _Object.GetComponent<Image>().sprite = BlueSprite;
        } else {
            _Object.GetComponent<Image>().sprite = GraySprite;

        }
    }

    public void Music() {
        // The persistent music object must be named MusicGame for Find to return it.
        GameObject _music = GameObject.Find("MusicGame");
        MusicGame _MusicGame = _music.GetComponent<MusicGame>();
        if(_musicPress == 0) {
            //Set As Disabled
            _musicPress = 1;
            MusicGO.GetComponent<Image>().sprite = GraySprite;
            // The new state is written immediately, under the same key MusicGame reads in Awake.
            PlayerPrefs.SetInt("Music", 1);
            _MusicGame.SetMusic(false);
        } else {
            //Set As Enabled
            _musicPress = 0;
            MusicGO.GetComponent<Image>().sprite = BlueSprite;
            PlayerPrefs.SetInt("Music", 0);
            _MusicGame.SetMusic(true);
        }
        Debug.Log("Music Button..." + _musicPress);
    }

    public void SFX() {
        if(_sfxPress == 0) {
            _sfxPress = 1;
            SFXGO.GetComponent<Image>().sprite = GraySprite;
            PlayerPrefs.SetInt("SFX", 1);
        } else {
            _sfxPress = 0;
            SFXGO.GetComponent<Image>().sprite = BlueSprite;
            PlayerPrefs.SetInt("SFX", 0);
        }
        // PlayerPrefs is updated before SoundsManager.checkSettings is called.
        SoundsManager.obj.checkSettings();
        Debug.Log("SFX Button...");
    }

    /// <summary>
    /// Advice, Tutorial and Haptic change only their stored value and sprite here.
    /// </summary>
    public void Advice() {
        if(_advicePress == 0) {
            //Disabled
            _advicePress = 1;
            AdviceGO.GetComponent<Image>().sprite = GraySprite;
            PlayerPrefs.SetInt("Advice", 1);
        } else {
            //Enabled
            _advicePress = 0;
            AdviceGO.GetComponent<Image>().sprite = BlueSprite;
            PlayerPrefs.SetInt("Advice", 0);
        }

        Debug.Log("Advice Button...");
    }

    public void Tutorial() {
        if(_tutorialPress == 0) {
            //Disabled
            _tutorialPress = 1;
            TutorialGO.GetComponent<Image>().sprite = GraySprite;
            PlayerPrefs.SetInt("Tutorial", 1);
        } else {
            //Enabled
            _tutorialPress = 0;
            TutorialGO.GetComponent<Image>().sprite = BlueSprite;
            PlayerPrefs.SetInt("Tutorial", 0);
        }

        Debug.Log("Tutorial Button...");
    }

    public void Idioma() {
        _idiomPress++;

        // Wraps around: with 4 flags, index 3 steps to 4 and resets to 0.
        if(_idiomPress >= Flags.Length) {
            _idiomPress = 0;
        }

        LanguageObject _l = Flags[_idiomPress].GetComponent<LanguageObject>();
        LanguageGO.GetComponent<Image>().sprite = _l.Flag;

        EpicTranslator.SetTargetLanguage((SystemLanguage)_l.SystemLanguageInt);
        CheckChinise(_l.SystemLanguageInt);
        fontManager.CheckFont();
        // The index is saved after the translator and fonts switch; the label then previews the
        // new language by translating Hello.
        PlayerPrefs.SetInt("Language", _idiomPress);

        txt_Idiom.text = EpicTranslator.Translate("Hello");
    }

    public void Creditos() {
        Debug.Log("Se Muestran Creditos...");
    }

    public void Restore() {
        Debug.Log("Recuperando Compras...");
    }

    public void Haptic() {
        if(_hapticPress == 0) {
            //Disabled
            _hapticPress = 1;
            HapticGO.GetComponent<Image>().sprite = GraySprite;
            PlayerPrefs.SetInt("Haptic", 1);
        } else {
            //Enabled
            _hapticPress = 0;
            HapticGO.GetComponent<Image>().sprite = BlueSprite;
            PlayerPrefs.SetInt("Haptic", 0);
        }

        Debug.Log("Haptic Button...");
    }

    public void GooglePlay() {
        if(_googlePlayPress == 0) {
            //Disabled
            _googlePlayPress = 1;
            GooglePlayGO.transform.GetChild(0).GetComponent<Image>().sprite = GoogleOff;
            PlayerPrefs.SetInt("GooglePlay", 1);
            // The off state is stored before sign-out is requested, whatever the callback reports.
            SignOut();
        } else {
            //Enabled
            _googlePlayPress = 0;
            GooglePlayGO.transform.GetChild(0).GetComponent<Image>().sprite = GoogleOn;
            PlayerPrefs.SetInt("GooglePlay", 0);
            SignIn();
        }

        Debug.Log("GooglePlay Button...");
    }

    private void SignIn() {
        // Authentication is tried only when game services are available and the user is not yet
        // signed in; the callback only logs the result.
        bool _isAvailable = NPBinding.GameServices.IsAvailable();
        Debug.LogWarning("IsAvailable: " + _isAvailable);
        if(_isAvailable) {
            bool _isAuthenticated = NPBinding.GameServices.LocalUser.IsAuthenticated;
            Debug.LogWarning("IsAuthenticated: " + _isAuthenticated);
            if(!_isAuthenticated) {
                NPBinding.GameServices.LocalUser.Authenticate((bool _success, string _error) => {
                    if(_success) {
                        Debug.Log("Sign-In Successfully");
                        Debug.Log("Local User Details : " + NPBinding.GameServices.LocalUser.ToString());
                    } else {
                        Debug.Log("Sign-In Failed with error " + _error);
                    }
                });
            }
        }
    }

    private void SignOut() {
        NPBinding.GameServices.LocalUser.SignOut((bool _success, string _error) => {
            if(_success) {
                Debug.Log("Local user is signed out successfully!");
            } else {
                Debug.Log("Request to signout local user failed.");
                Debug.Log("SignOut Error= {0}." + _error);
            }
        });
    }

    public void ShowPanel() {
        // Opening hides the coin display; Return shows it again and reopens the main title panel,
        // while HidePanel just hides the canvas.
        Game.GetComponent<Game>().HideCoins();
        SettingsCanvas.SetActive(true);
    }

    public void HidePanel() {
        SettingsCanvas.SetActive(false);
    }

    public void ClickSound() {
        SoundsManager.obj.ClickSound();
    }

    public void Return() {
        Game.GetComponent<Game>().ShowCoins();
        SettingsCanvas.SetActive(false);
        MainTitle.GetComponent<MainTitleScreenController>().ShowPanel();
    }
}
