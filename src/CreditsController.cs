/*
 * Shows and hides the credits canvas and hands control back to the main title screen. Start finds
 * the Game, main title and font manager objects by name, so they must exist in the scene before
 * this component starts. ShowPanel applies the current font, hides the coin display and activates
 * the canvas. Return runs from a button or the Escape key and reverses this: it shows coins again,
 * deactivates the canvas and asks the title controller to show its panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsController : MonoBehaviour {

	public Text txt_more, txt_music, txt_translate;
    public GameObject CreditCanvas;
    public GameObject Bnt_Back;

    private GameObject Game, MainTitle;
    private GameObject FontManagerGO;
    private FontManager fontManager;
    /// <summary>
    /// Three exact width and height pairs in pixels; when the screen size equals any pair,
    /// CheckIphoneX moves the back button to a fixed local position.
    /// </summary>
    private const float DEPEND_W = 1125, DEPEND_H = 2436;
    private const float DEPEND_W2 = 828, DEPEND_H2 = 1792;
    private const float DEPEND_W3 = 1242, DEPEND_H3 = 2688;

    bool AndroidDevice;

	void Start () {
        AndroidDevice = true;
        this.Game = GameObject.Find("Game");
        MainTitle = GameObject.Find("_MainTitleScreenController");
        FontManagerGO = GameObject.Find("_FontManager");
        fontManager = FontManagerGO.GetComponent<FontManager>();
        CheckIphoneX();
    }

    void Update() {

        #region BACK KEY
        // Escape only returns while the credits canvas is active, so the key does nothing here
        // when another panel owns the screen; the flag is set true in Start.
        if (AndroidDevice &&
            Input.GetKeyDown(KeyCode.Escape) &&
            CreditCanvas.activeSelf)
        {
            Debug.LogWarning("Credits Return");
            ClickSound();
            Return();
        }
        #endregion
    }

    void CheckIphoneX()
    {
        int Width = Screen.width;
        int Height = Screen.height;

        // iPhone X o iPhone XS/XS max, mover el boton de back
        if ((DEPEND_W == Width && DEPEND_H == Height) ||
            (DEPEND_W2 == Width && DEPEND_H2 == Height) ||
            (DEPEND_W3 == Width && DEPEND_H3 == Height))
        {
            Bnt_Back.transform.localPosition = new Vector3(10f, -30f, 0);
        }
    }

    public void ShowPanel() {
		txt_more.font = fontManager.CurrentFont;
        txt_music.font = fontManager.CurrentFont;
        txt_translate.font = fontManager.CurrentFont;
        this.Game.GetComponent<Game>().HideCoins();
        CreditCanvas.SetActive(true);
        txt_more.text = EpicTranslator.Translate("More games");
	}

    public void Return() {
        this.Game.GetComponent<Game>().ShowCoins();
        CreditCanvas.SetActive(false);
        MainTitle.GetComponent<MainTitleScreenController>().ShowPanel();
    }

    public void ClickSound() {
        SoundsManager.obj.ClickSound();
    }

    public void openMoreGames() {
			Application.OpenURL("https://play.google.com/store/apps/dev?id=0000000000000000000");
	}
}
