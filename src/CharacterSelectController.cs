/*
 * Runs a character select screen with two sliding strips: one of character collections, and below
 * it one of the characters in the chosen collection. Start finds every build scene whose folder
 * ends in "Collections" and loads them additively in a coroutine. CollectionScenesLoaded then
 * moves each scene's background and character objects into UI panels and restores each character's
 * unlocked and hidden state from per-collection bitmasks in PlayerPrefs. Each frame, Update finds
 * the button nearest the center, eases the strip toward it when not dragging, and while dragging
 * rebuilds the preview whenever that index changes. Codes, purchases and restored receipts set
 * mask bits and open a result panel whose share action pays coins once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using VoxelBusters.NativePlugins;


public class CharacterSelectController : MonoBehaviour
{
    public GameObject Background;
    public GameObject LoadingView;
    public RectTransform panel;
    /// <summary>
    /// Collection buttons, added in scene load order by CollectionScenesLoaded; an index here is
    /// the same index used for characterPanelList, SpriteList, ColorList and BackgroundList.
    /// </summary>
    public List<GameObject> bttn;
    public RectTransform center;
    public GameObject CollectionPreb;
    public Button PlayBtn;
    public GameObject Continue; 
    public GameObject Price;
    public GameObject PixelLogo;
    public Image spt_Share;
    public Image spt_Share2;
    public Sprite spt_IosShare;
    public Sprite spt_AndroidShare;
    public GameObject LogoLoading;
    public Text loadingTxt;
    public GameObject BackBtn;
    public GameObject Pnl_Collections;
    public GameObject Pnl_Character;
    public GameObject Pnl_Settings;
    public Button ContinueButton;

    [Header("Character Panel")]
    public RectTransform characterPanel;
    /// <summary>
    /// Wrapper objects for the characters of the shown collection; CollectionSelected replaces this
    /// list whenever the collection changes.
    /// </summary>
    public List<GameObject> CharacterCollectionList;
    public RectTransform characterCenter;
    public GameObject CharacterSelected;
    public GameObject CharacterColPreb;
    /// <summary>
    /// One hidden panel per collection, parallel to bttn; only the selected one is active.
    /// </summary>
    public List<GameObject> characterPanelList;
     
    [Header("SoundEffects")]
    public AudioSource click;
    public AudioSource characterSound;
    public AudioSource newPrize;

    [Header("Window Result")]
    public Button BtnShare;
    public string lowprice;
    public string MillonariePrice;
    /// <summary>
    /// Local position given to BackBtn on the screen sizes matched by CheckIphoneX.
    /// </summary>
    public float x, y;

    [Header("Open Code")]
    public Button CodeButton;
    public GameObject btnOthers;
    public GameObject resultPanel;
    public GameObject shareCoinsPanel;
    public GameObject PopupCode;
    public InputField inp_code;
    public int coinsShareReward;
    public CharacterSystem _characterSystem;
    public EconomySystem _economySystem;

    [Header("New")]
    public GameObject newCharacter;
    public string collectionPromo;
    public string characterPromo;
    /// <summary>
    /// Sized in CollectionScenesLoaded to bttn.Count; Update indexes it by button, so its length
    /// must keep matching the list.
    /// </summary>
    float[] distance;
    bool dragging;
    /// <summary>
    /// Anchored-x spacing between the first two collection buttons (210 as they are laid out), so
    /// button i is centered at anchored x = -i * bttnDistance.
    /// </summary>
    int bttnDistance;
    int minButtonNum;
    float[] characterDistance;
    bool characterDragging;
    int characterBttnDistance;
    int characterMinButtonNum;
    Animator CharacterAnim;
    public Text nameLabel;
    public Text descriptionLabel;
    public Text numCharacter;
    /// <summary>
    /// Lerp rate per second: at 60 fps each frame covers 20/60, about a third, of the remaining
    /// gap.
    /// </summary>
    public float speed = 20;
    public Color Locked = new Color32(128, 128, 128, 128);
    public Color Hidden = new Color32(0, 0, 0, 255);
    public Color Unlocked = new Color32(255, 255, 255, 255);
    List<Scene> collectionScenes;
    bool firstCollection;
    /// <summary>
    /// Index of the character last drawn in the preview; starting at -1 makes the first
    /// CharacterSelect call always rebuild.
    /// </summary>
    int hcharacterMinButtonNum;
    int hMinButtonNum;
    public string SceneGamePlay = "Gameplay";
    /// <summary>
    /// While true, Update skips the nearest-button search so an index chosen in code holds for the
    /// half second before MoveCollection clears it.
    /// </summary>
    bool CollectionSelectedPrev;
    bool CharacterSelectedPrev;
    List<Sprite> SpriteList;
    List<Color> ColorList;
    /// <summary>
    /// Mask values read from PlayerPrefs; -1 means the key does not exist yet.
    /// </summary>
    int blockflagPos1;
    int hiddenflagPos1;
    int blockflagPos2;
    int hiddenflagPos2;
    GameObject[] CharacterList;
    /// <summary>
    /// Accumulators for default masks when a key is absent; CheckUnlocked and CheckHidden also
    /// reuse them as single-bit test masks.
    /// </summary>
    int auxBlock1, auxHidden1;
    int auxBlock2, auxHidden2;
    /// <summary>
    /// Bias of -1 or +1 added to the center x in the nearest-button search while dragging, so a tie
    /// leans toward the drag direction.
    /// </summary>
    float posDrag;
    float lastButtonPos;
    float resultDrag;
    Text txt_Price;
    List<GameObject> BackgroundList;
    PurchaseManager purchaseManager;
    GameObject PurchaseManagerGO = null;
    string characterScene;
    int characterUnlocked;
    GameObject FontManagerGO = null;
    FontManager fontManager;
    /// <summary>
    /// Product ids passed to the purchase manager; CheckPrice in the select methods uses the same
    /// strings as literals.
    /// </summary>
    public static string DoubleCoins = "doublecoins1";
    public static string RemoveAds = "removeads1";
    public static string UnlockCharacter = "unlockchar1";
    string link;
    /// <summary>
    /// Set only by a successful unlock; FinishedSharing pays coinsShareReward once and clears it,
    /// and BackButton also clears it.
    /// </summary>
    bool shareReward;
    GameObject EconomySystemGO = null;
    EconomySystem economySys;
    bool AndroidDevice;
    int showAnimalsPromo;
    /// <summary>
    /// Three exact width and height pairs that CheckIphoneX compares against Screen.width and
    /// Screen.height.
    /// </summary>
    static float DEPEND_W = 1125;
    static float DEPEND_H = 2436;
    static float DEPEND_W2 = 828;
    static float DEPEND_H2 = 1792;
    static float DEPEND_W3 = 1242;
    static float DEPEND_H3 = 2688;

    void Start()
    {
        // The store link, share icons and the AndroidDevice flag are set the same way on every
        // platform; the flag turns on the Escape-key handling in Update.
        link = "https://play.google.com/store/apps/details?id=com.briberio.pixelstars";
        spt_Share.sprite = spt_AndroidShare;
        spt_Share2.sprite = spt_AndroidShare;
        AndroidDevice = true;

        // Read once here; checkCurrentPlayer uses it to pick the promo collection and character
        // and then resets the stored value to 0.
        showAnimalsPromo = PlayerPrefs.GetInt("SHOW_PROMO_02", 0);
        PixelLogo.SetActive(false);
        shareCoinsPanel.SetActive(false);
        shareReward = false;
        resultDrag = 1;

        hMinButtonNum = 0;
        // -1 cannot equal any list index, so the first call to CharacterSelect always draws the
        // preview.
        hcharacterMinButtonNum = -1;
        firstCollection = true;
        CollectionSelectedPrev = false;
        CharacterSelectedPrev = false;
        // Leaves characterDragging true, so Update keeps calling CharacterSelect instead of easing
        // the strip until checkCurrentPlayer or an end-drag event clears it.
        CharacterStartDrag();
        SpriteList = new List<Sprite>();
        ColorList = new List<Color>();
        BackgroundList = new List<GameObject>();
        txt_Price = Price.transform.GetComponent<Text>();
        CheckIphoneX();

        // GameObject.Find returns null when no object has that name, so these objects must already
        // exist in a loaded scene before this Start runs.
        PurchaseManagerGO = GameObject.Find("_PurchaseManager");
        purchaseManager = PurchaseManagerGO.GetComponent<PurchaseManager>();
        FontManagerGO = GameObject.Find("_FontManager");
        fontManager = FontManagerGO.GetComponent<FontManager>();
        EconomySystemGO = GameObject.Find("_EconomySystem");
        economySys = EconomySystemGO.GetComponent<EconomySystem>();

        // Loading finishes over later frames; until then bttn is empty and Update skips the
        // collection strip logic.
        LoadCollectionScenes();

        // When the receipt exists, the callback writes an unlock bit for character 0 of one fixed
        // collection name.
        purchaseManager.CheckReceipt(DoubleCoins, CheckReceiptCallback);
    }

    void Update()
    {
        if (AndroidDevice)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                ClickSound();
                // Escape closes the result panel if it is open; otherwise it loads the scene named
                // by this literal instead of SceneGamePlay.
                if (resultPanel.activeSelf)
                {
                    Debug.LogWarning("Character Back Button");
                    BackButton();
                }
                else
                {
                    Debug.LogWarning("Character Load");
                    LoadScene("GamePlay");
                }
            }
        }

        if (bttn.Count > 0)
        {
            if (!CollectionSelectedPrev)
            {
                // Nearest-button search: with center x 0, posDrag -1 and buttons at -210, 0, 210,
                // the distances are 209, 1, 211, so index 1 wins; on an exact tie the later index
                // wins because the loop keeps overwriting.
                for (int i = 0; i < bttn.Count; i++)
                {
                    distance[i] = Mathf.Abs(center.transform.position.x + posDrag - bttn[i].transform.position.x); ;
                }
                float minDistance = Mathf.Min(distance);

                for (int a = 0; a < bttn.Count; a++)
                {
                    if (minDistance == distance[a])
                    {
                        minButtonNum = a;
                    }
                }
            }

            // Not dragging: ease the panel toward the selected button, e.g. index 2 with spacing
            // 210 targets anchored x -420.
            if (!dragging)
            {
                LerpToBttn(minButtonNum * -bttnDistance);
            }
            else
            {
                // Compares the first button's current |x| with its value at StartDrag: 0 or more
                // gives posDrag -1, less gives +1. CollectionSelected then redraws only if the
                // nearest index changed.
                resultDrag = lastButtonPos - Mathf.Abs(bttn[0].transform.position.x);
                posDrag = resultDrag >= 0 ? -1 : 1;
                CollectionSelected();
            }
        }

        if (CharacterCollectionList.Count > 0)
        {
            if (!CharacterSelectedPrev)
            {
                for (int b = 0; b < CharacterCollectionList.Count; b++)
                {
                    // Unlike the collection search, no drag bias is added here; ties also go to
                    // the later index.
                    characterDistance[b] = Mathf.Abs(center.transform.position.x - CharacterCollectionList[b].transform.position.x); ;
                }
                float characterMinDistance = Mathf.Min(characterDistance);


                for (int c = 0; c < CharacterCollectionList.Count; c++)
                {
                    if (characterMinDistance == characterDistance[c])
                    {
                        characterMinButtonNum = c;
                    }
                }
            }

            if (!characterDragging)
            {
                // Character wrappers sit 80 apart, so index 3 targets anchored x -240.
                CharacterLerpToBttn(characterMinButtonNum * -characterBttnDistance);
            }
            else
            {
                CharacterSelect();
            }
        }


    }


    /// <summary>
    /// Only an exact match on one of the three size pairs changes the layout: it shrinks the
    /// loading logo to 0.8, moves BackBtn to (x, y) and hides btnOthers.
    /// </summary>
    private void CheckIphoneX()
    {
        int _width = Screen.width;
        int _height = Screen.height;

        if ((DEPEND_W == _width && DEPEND_H == _height) ||
            (DEPEND_W2 == _width && DEPEND_H2 == _height) ||
            (DEPEND_W3 == _width && DEPEND_H3 == _height))
        {
            LogoLoading.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
            BackBtn.transform.localPosition = new Vector3(x, y, 1f);
            btnOthers.SetActive(false);
        }
    }

    /// <summary>
    /// Moves a fraction of the remaining gap each frame: from x -100 toward -420 with dt 0.0167 and
    /// speed 20, t is about 0.333, giving about -206.7. Mathf.Lerp clamps t to 1, so a long frame
    /// jumps straight to the target.
    /// </summary>
    void LerpToBttn(int position)
    {
        float newX = Mathf.Lerp(panel.anchoredPosition.x, position, Time.deltaTime * speed);
        Vector2 newPosition = new Vector2(newX, panel.anchoredPosition.y);
        panel.anchoredPosition = newPosition;
    }

    public void StartDrag()
    {
        dragging = true;
        // Saves the first button's |x| as the reference that Update compares against to get the
        // drag direction; this needs at least one button.
        lastButtonPos = Mathf.Abs(bttn[0].transform.position.x);
    }

    public void EndDrag()
    {
        dragging = false;
    }



    /// <summary>
    /// Hides the character view and counter while the code popup is shown; HideCode reverses each
    /// of these.
    /// </summary>
    public void ShowCode()
    {
        numCharacter.transform.gameObject.SetActive(false);
        CharacterSelected.SetActive(false);
        Pnl_Character.SetActive(false);
        PopupCode.SetActive(true);
    }

    public void HideCode()
    {
        numCharacter.transform.gameObject.SetActive(true);
        Pnl_Character.SetActive(true);
        CharacterSelected.SetActive(true);
        PopupCode.SetActive(false);
    }

    public void CheckReceiptCallback(bool result)
    {
        Debug.LogWarning("CharacterSelected: result:" + result);
        // Only writes PlayerPrefs bits; HeroModel state and tints are left alone, so the unlock
        // shows the next time CollectionScenesLoaded reads the masks.
        if (result)
        {
            UnlockCharacterSelected("Jobs", 0);
        }
    }

    public void CheckCode()
    {
        // Reads the code of the character currently centered in the character strip.
        var heroModel = CharacterCollectionList[characterMinButtonNum].transform.GetChild(0).GetComponent<HeroModel>();
        var code = heroModel.Code;

        // String.Compare is case-sensitive, so only the exact text matches. A match writes the
        // unlock bits and then reuses the purchase-success path to update the visuals and open the
        // result panel; a mismatch does nothing.
        if (String.Compare(code, inp_code.text) == 0)
        {
            Debug.LogWarning("Desbloquear");
            UnlockCharacterSelected(characterPanelList[minButtonNum].transform.gameObject.name, characterMinButtonNum);
            HideCode();
            BuyProductIDCallback(true);
        }
    }


    /// <summary>
    /// Each collection has two masks: characters 0-29 use the _1 keys at bit index, and characters
    /// 30 and up use the _2 keys at bit index-30 (e.g. 33 gives 1 &lt;&lt; 3 = 8). An absent key
    /// (-1) counts as 0. The local mask variables hide the fields with the same names, so those
    /// fields stay unchanged.
    /// </summary>
    void UnlockCharacterSelected(string _collectionName, int _characterInt)
    {
        string selCollName = _collectionName;
        int unblockflagPos1 = PlayerPrefs.GetInt(selCollName +"_UNLOCKED_BLIT_FLAGS_1", -1);
        int blockflagPos2 = PlayerPrefs.GetInt(selCollName +"_UNLOCKED_BLIT_FLAGS_2", -1);
        int hiddenflagPos1 = PlayerPrefs.GetInt(selCollName + "_HIDDEN_BLIT_FLAGS_1", -1);
        int hiddenflagPos2 = PlayerPrefs.GetInt(selCollName + "_HIDDEN_BLIT_FLAGS_2", -1);

        Debug.LogWarning("selCollName CharacterS: "+selCollName);
        Debug.LogWarning("characterMinButtonNum: "+_characterInt);


        auxBlock1 = 0;
        auxBlock2 = 0;
        int check = 0;

        if (_characterInt >= 30)
        { //it means this is the 2nd PlayerPrefs
            if (blockflagPos2 == -1)
            {
                blockflagPos2 = 0;
            }
            if (hiddenflagPos2 == -1)
            {
                hiddenflagPos2 = 0;
            }

            auxBlock2 = 1 << (_characterInt - 30);
            check = auxBlock2 & blockflagPos2;
            // Bit already set: only logs, and neither mask is written.
            if (check == auxBlock2)
            {
                Debug.LogWarning("Repetido");
            }
            else
            {
                check = auxBlock2 | blockflagPos2;
                PlayerPrefs.SetInt(selCollName +"_UNLOCKED_BLIT_FLAGS_2", check);

                // OR and then XOR with the same bit clears it in the hidden mask: hidden 1010 with
                // bit 0010 gives 1010, then 1000.
                check = auxBlock2 | hiddenflagPos2;
                check = check ^ auxBlock2; //para que me obedesca y aparezca desbloqueado
                PlayerPrefs.SetInt(selCollName +"_HIDDEN_BLIT_FLAGS_2", check);
            }

        }
        else
        {
            if (unblockflagPos1 == -1)
            {
                unblockflagPos1 = 0;
            }
            if (hiddenflagPos1 == -1)
            {
                hiddenflagPos1 = 0;
            }

            // Shifting by 30 or more here cannot happen, because such indices go to the first
            // branch.
            auxBlock1 = 1 << _characterInt;
            check = auxBlock1 & unblockflagPos1;
            if (check == auxBlock1)
            {
                Debug.LogWarning("Repetido");
            }
            else
            {
                check = auxBlock1 | unblockflagPos1;
                PlayerPrefs.SetInt(selCollName +"_UNLOCKED_BLIT_FLAGS_1", check);

                check = auxBlock1 | hiddenflagPos1;
                check = check ^ auxBlock1;
                PlayerPrefs.SetInt(selCollName +"_HIDDEN_BLIT_FLAGS_1", check);
            }
        }

    }



    void CharacterLerpToBttn(int position)
    {
        float newX = Mathf.Lerp(characterPanel.anchoredPosition.x, position, Time.deltaTime * speed);
        Vector2 newPosition = new Vector2(newX, characterPanel.anchoredPosition.y);
        characterPanel.anchoredPosition = newPosition;
    }

    /// <summary>
    /// Redraws only when the nearest index differs from hMinButtonNum. Because that starts at 0,
    /// choosing collection 0 does nothing here; its first display comes from the firstCollection
    /// branch of CollectionScenesLoaded.
    /// </summary>
    void CollectionSelected()
    {
        descriptionLabel.font = fontManager.CurrentFont;

        if (hMinButtonNum != minButtonNum)
        {
            hMinButtonNum = minButtonNum;
            CharacterSound();
            // Resets buttons to their unlocked defaults before the first character's state
            // overrides them below.
            CodeButton.interactable = true;
            Continue.SetActive(true);
            Price.SetActive(false);
            // The index lines up with bttn only if every collection scene added exactly one
            // _Background root.
            Background.GetComponent<Image>().sprite = SpriteList[hMinButtonNum];
            Background.GetComponent<Image>().color = ColorList[hMinButtonNum];

            for (int i = 0; i < BackgroundList.Count; i++)
            {
                if (i == hMinButtonNum)
                {
                    BackgroundList[i].transform.localPosition = new Vector3(0, 0, 0);
                    BackgroundList[i].SetActive(true);
                }
                else
                {
                    BackgroundList[i].SetActive(false);
                }
            }

            // Shows only the chosen collection's panel and rebuilds CharacterCollectionList from
            // its children, playing Idle on the animator of each wrapper's first child.
            foreach (GameObject panel in characterPanelList)
            {
                panel.SetActive(false);
            }
            characterPanelList[minButtonNum].SetActive(true);
            CharacterCollectionList = new List<GameObject>();
            foreach (Transform secondLevel in characterPanelList[minButtonNum].transform)
            {
                secondLevel.gameObject.SetActive(true);
                CharacterAnim = secondLevel.transform.GetChild(0).GetComponent<Animator>();
                CharacterAnim.Play("Idle");
                CharacterCollectionList.Add(secondLevel.gameObject);
            }

            int characterBttnCount = CharacterCollectionList.Count;
            // Resized to the new collection so Update's character search indexes it safely.
            characterDistance = new float[characterBttnCount];


            // Destroy runs at the end of the frame, so the old preview is still present while the
            // new one is added.
            foreach (Transform child in CharacterSelected.transform)
            {
                Destroy(child.gameObject);
            }

            // Putting the character strip at x 0 centers character 0, which matches the preview
            // built next.
            Vector2 newPosition = new Vector2(0f, characterPanel.anchoredPosition.y);
            characterPanel.anchoredPosition = newPosition;

            GameObject newCharacterPrefab;
            RectTransform newCharacterRect;

            // The preview is a clone of character 0 at scale 125 with raycasts off so it cannot
            // take drag input, and the original in the strip is hidden while it is shown.
            newCharacterPrefab = Instantiate(CharacterCollectionList[0], transform.position, transform.rotation);
            newCharacterRect = newCharacterPrefab.GetComponent<RectTransform>();
            newCharacterRect.GetComponent<Image>().raycastTarget = false;

            newCharacterRect.SetParent(CharacterSelected.transform);
            newCharacterRect.localPosition = new Vector3(0f, 0f, 0f);
            newCharacterRect.localScale = new Vector3(125f, 125f, 1f);
            newCharacterRect.gameObject.SetActive(true);
            CharacterCollectionList[0].gameObject.SetActive(false);

            var gHeroModel = newCharacterPrefab.transform.GetChild(0).GetComponent<HeroModel>();
            bool gUnlocked = gHeroModel.IsUnlocked;
            bool gHidden = gHeroModel.IsHidden;
            bool gIsNew = gHeroModel.IsNew;
            var gCode = gHeroModel.Code;

            if (gIsNew)
            {
                newCharacter.SetActive(true);
            }
            else
            {
                newCharacter.SetActive(false);
            }

            // Locked: priceLevel 1 shows the unlockchar1 price and 3 shows the doublecoins1 price.
            // Any other level leaves Price hidden and Play disabled, and the price text keeps its
            // last value.
            if (!gUnlocked)
            {
                nameLabel.text = gHeroModel.Name;
                CheckDescription(gHeroModel.Descrip);
                newCharacterPrefab.transform.GetChild(0).GetComponent<SpriteRenderer>().color = Locked;
                PlayBtn.interactable = false;
                BtnShare.interactable = false;
                if (gHeroModel.priceLevel == 1)
                {
                    PlayBtn.interactable = true;
                    Continue.SetActive(false);
                    Price.SetActive(true);
                    txt_Price.text = purchaseManager.CheckPrice("unlockchar1");
                }
                else if (gHeroModel.priceLevel == 3)
                {
                    PlayBtn.interactable = true;
                    Continue.SetActive(false);
                    Price.SetActive(true);
                    txt_Price.text = purchaseManager.CheckPrice("doublecoins1");
                }


                // An empty price string from the purchase manager shows "-" and disables the
                // continue button.
                if (string.IsNullOrEmpty(txt_Price.text))
                {
                    txt_Price.text = "-";
                    ContinueButton.interactable = false;
                }
                    
            }

            // Runs after the locked block, so a character that is both locked and hidden ends up
            // named "???" with the Hidden tint.
            if (gHidden)
            {
                nameLabel.text = "???";
                CheckDescription(gHeroModel.Descrip);
                newCharacterPrefab.transform.GetChild(0).GetComponent<SpriteRenderer>().color = Hidden;
                PlayBtn.interactable = false;
                BtnShare.interactable = false;
                if (gHeroModel.priceLevel == 1)
                {
                    PlayBtn.interactable = true;
                    Continue.SetActive(false);
                    Price.SetActive(true);
                    txt_Price.text = purchaseManager.CheckPrice("unlockchar1");
                }
                else if (gHeroModel.priceLevel == 3)
                {
                    PlayBtn.interactable = true;
                    Continue.SetActive(false);
                    Price.SetActive(true);
                    txt_Price.text = purchaseManager.CheckPrice("doublecoins1");
                }

                if (string.IsNullOrEmpty(txt_Price.text))
                {
                    txt_Price.text = "-";
                    ContinueButton.interactable = false;
                }
            }


            // CodeButton was enabled above; it is turned off for characters without a code, and
            // again below for visible unlocked ones.
            if (string.IsNullOrEmpty(gCode))
            {
                CodeButton.interactable = false;
            }


            if (gUnlocked && !gHidden)
            {
                nameLabel.text = gHeroModel.Name;
                CheckDescription(gHeroModel.Descrip);
                PlayBtn.interactable = true;
                BtnShare.interactable = true;
                ContinueButton.interactable = true;
                Continue.SetActive(true);
                Price.SetActive(false);
                CodeButton.interactable = false;
            }

            // Counter is 1-based; setting hcharacterMinButtonNum to 0 means CharacterSelect
            // redraws only once the strip settles on another character.
            numCharacter.text = "1/" + CharacterCollectionList.Count;
            hcharacterMinButtonNum = 0;
            CharacterAnim = newCharacterPrefab.transform.GetChild(0).GetComponent<Animator>();
            CharacterAnim.Play("GUIScaleUp");
        }
    }

    private void CheckDescription(string desc)
    {
        // Null or empty descriptions give a blank label instead of being sent to the translator.
        if (string.IsNullOrEmpty(desc))
            descriptionLabel.text = string.Empty;
        else
            descriptionLabel.text = EpicTranslator.Translate(desc);
    }

    void CharacterSelect()
    {
        descriptionLabel.font = fontManager.CurrentFont;

        // Same change gate as CollectionSelected, keyed on the character index.
        if (hcharacterMinButtonNum != characterMinButtonNum)
        {
            hcharacterMinButtonNum = characterMinButtonNum;
            CharacterSound();
            GameObject newCharacterPrefab;
            RectTransform newCharacterRect;

            foreach (Transform child in CharacterSelected.transform)
            {
                Destroy(child.gameObject);
            }

            // The selected index gets a fresh preview clone and its strip entry is hidden; every
            // other entry is shown again and retinted.
            for (int j = 0; j < CharacterCollectionList.Count; j++)
            {

                if (characterMinButtonNum == j)
                {
                    CodeButton.interactable = true;
                    Continue.SetActive(true);
                    Price.SetActive(false);
                    // The clone copies the original's current tint, which the else branch set when
                    // this character was last not selected.
                    newCharacterPrefab = Instantiate(CharacterCollectionList[j], transform.position, transform.rotation);
                    newCharacterRect = newCharacterPrefab.GetComponent<RectTransform>();
                    newCharacterRect.GetComponent<Image>().raycastTarget = false;

                    newCharacterRect.SetParent(CharacterSelected.transform);
                    newCharacterRect.localPosition = new Vector3(0f, 0f, 0f);
                    newCharacterRect.localScale = new Vector3(125f, 125f, 1f);
                    newCharacterRect.gameObject.SetActive(true);
                    CharacterCollectionList[j].gameObject.SetActive(false);

                    var cHeroModel = newCharacterPrefab.transform.GetChild(0).GetComponent<HeroModel>();
                    bool cUnlocked = cHeroModel.IsUnlocked;
                    bool cHidden = cHeroModel.IsHidden;
                    bool cIsNew = cHeroModel.IsNew;
                    var cCode = cHeroModel.Code;

                    if (cIsNew)
                    {
                        newCharacter.SetActive(true);
                    }
                    else
                    {
                        newCharacter.SetActive(false);
                    }

                    // Same locked, hidden and price rules as in CollectionSelected, but the
                    // preview is not retinted here.
                    if (!cUnlocked)
                    {
                        nameLabel.text = cHeroModel.Name;
                        CheckDescription(cHeroModel.Descrip);
                        PlayBtn.interactable = false;
                        BtnShare.interactable = false;

                        if (cHeroModel.priceLevel == 1)
                        {
                            PlayBtn.interactable = true;
                            Continue.SetActive(false);
                            Price.SetActive(true);
                            txt_Price.text = purchaseManager.CheckPrice("unlockchar1");
                        }
                        else if (cHeroModel.priceLevel == 3)
                        {
                            PlayBtn.interactable = true;
                            Continue.SetActive(false);
                            Price.SetActive(true);
                            txt_Price.text = purchaseManager.CheckPrice("doublecoins1");
                        }

                        if (string.IsNullOrEmpty(txt_Price.text))
                        {
                            txt_Price.text = "-";
                            ContinueButton.interactable = false;
                        }
                            
                    }

                    if (cHidden)
                    {
                        nameLabel.text = "???";
                        CheckDescription(cHeroModel.Descrip);
                        PlayBtn.interactable = false;
                        BtnShare.interactable = false;

                        if (cHeroModel.priceLevel == 1)
                        {
                            PlayBtn.interactable = true;
                            Continue.SetActive(false);
                            Price.SetActive(true);
                            txt_Price.text = purchaseManager.CheckPrice("unlockchar1");
                        }
                        else if (cHeroModel.priceLevel == 3)
                        {
                            PlayBtn.interactable = true;
                            Continue.SetActive(false);
                            Price.SetActive(true);
                            txt_Price.text = purchaseManager.CheckPrice("doublecoins1");
                        }

                        if (string.IsNullOrEmpty(txt_Price.text))
                        {
                            txt_Price.text = "-";
                            ContinueButton.interactable = false;
                        }
                    }


                    if (string.IsNullOrEmpty(cCode))
                    {
                        CodeButton.interactable = false;
                    }


                    if (cUnlocked && !cHidden)
                    {
                        nameLabel.text = cHeroModel.Name;
                        CheckDescription(cHeroModel.Descrip);
                        PlayBtn.interactable = true;
                        ContinueButton.interactable = true;
                        BtnShare.interactable = true;
                        Continue.SetActive(true);
                        Price.SetActive(false);
                        CodeButton.interactable = false;
                    }

                    // 1-based position, e.g. j = 2 of 7 shows "3/7".
                    numCharacter.text = (j + 1) + "/" + CharacterCollectionList.Count;
                    CharacterAnim = newCharacterPrefab.transform.GetChild(0).GetComponent<Animator>();
                    CharacterAnim.Play("GUIScaleUp");
                }
                else
                {
                    // Tint order is Unlocked, then Locked if not unlocked, then Hidden if hidden,
                    // so the last true condition decides the color.
                    CharacterCollectionList[j].transform.GetChild(0).GetComponent<SpriteRenderer>().color = Unlocked;
                    CharacterCollectionList[j].gameObject.SetActive(true);
                    CharacterAnim = CharacterCollectionList[j].transform.GetChild(0).GetComponent<Animator>();
                    bool gUnlocked = CharacterCollectionList[j].transform.GetChild(0).GetComponent<HeroModel>().IsUnlocked;
                    bool gHidden = CharacterCollectionList[j].transform.GetChild(0).GetComponent<HeroModel>().IsHidden;

                    if (!gUnlocked)
                    {
                        CharacterCollectionList[j].transform.GetChild(0).GetComponent<SpriteRenderer>().color = Locked;
                    }

                    if (gHidden)
                    {
                        CharacterCollectionList[j].transform.GetChild(0).GetComponent<SpriteRenderer>().color = Hidden;
                    }

                    CharacterAnim.Play("Idle");
                }
            }
        }
    }

    /// <summary>
    /// Wired to drag events: while true, Update redraws through CharacterSelect; while false, it
    /// eases toward the nearest character.
    /// </summary>
    public void CharacterStartDrag()
    {
        characterDragging = true;
    }

    public void CharacterEndDrag()
    {
        characterDragging = false;
    }

    public void LoadCollectionScenes()
    {
        LoadingView.SetActive(true);
        loadingTxt.font = fontManager.CurrentFont;
        // Scenes are taken in build-index order, which becomes the order of the buttons and of
        // every parallel list.
        int sceneCount = SceneManager.sceneCountInBuildSettings;

        List<string> collSceneNames = new List<string>();

        for (int i = 0; i < sceneCount; i++)
        {
            string scenePath = SceneUtility.GetScenePathByBuildIndex(i);
            string dirName = Path.GetDirectoryName(scenePath);
            // Keeps only scenes whose folder path ends in "Collections" and stores each name
            // without its extension.
            if (dirName.EndsWith("Collections"))
                collSceneNames.Add(Path.GetFileNameWithoutExtension(scenePath));
        }

        StartCoroutine(LoadCollectionScenesAsync(collSceneNames));
    }

    /// <summary>
    /// Needs collectionScenes to be filled by LoadCollectionScenesAsync, and at least two
    /// collections, because the spacing is read from bttn[1].
    /// </summary>
    public void CollectionScenesLoaded()
    {
        Debug.Log(string.Format("[CharacterSelectController] All character collections have been loaded ({0})", 
            collectionScenes.Count));

        GameObject newObject;
        GameObject newObject2;

        RectTransform newRect;
        RectTransform newRect2;
        GameObject[] rootGos;

        float collectionPosX = 0f;
        int auxCollectionCount = 0;
        // This start value is overwritten with 0 before any character uses it.
        float auxPanelSizeX = 110f;

        
        foreach (Scene collScene in collectionScenes)
        {
            // All four masks are read per collection; -1 marks a missing key, which makes
            // CheckUnlocked and CheckHidden fall back to the HeroModel defaults.
            blockflagPos1 = PlayerPrefs.GetInt(collScene.name + "_UNLOCKED_BLIT_FLAGS_1", -1);
            hiddenflagPos1 = PlayerPrefs.GetInt(collScene.name + "_HIDDEN_BLIT_FLAGS_1", -1);
            blockflagPos2 = PlayerPrefs.GetInt(collScene.name + "_UNLOCKED_BLIT_FLAGS_2", -1);
            hiddenflagPos2 = PlayerPrefs.GetInt(collScene.name + "_HIDDEN_BLIT_FLAGS_2", -1);

            auxBlock1 = 0;
            auxHidden1 = 0;
            auxBlock2 = 0;
            auxHidden2 = 0;
            auxCollectionCount++;
            
            Vector3 newPosition1 = new Vector3(collectionPosX, 0f, 0f);
            rootGos = collScene.GetRootGameObjects();
            
            newObject = Instantiate(CollectionPreb, transform.position, transform.rotation);
            newRect = newObject.GetComponent<RectTransform>();
            newRect.gameObject.name = collScene.name;
           
            for (int i = 0; i < rootGos.Length; i++)
            {
                // The _ColorSprite root gives the button its colour and the sprite for the
                // button's third child.
                if (String.Compare("_ColorSprite", rootGos[i].name) == 0)
                {
                    newRect.GetComponent<Image>().color = rootGos[i].transform.GetComponent<Image>().color;
                    newRect.transform.GetChild(2).GetComponent<Image>().sprite = rootGos[i].transform.GetComponent<Image>().sprite;
                }
                
                // The _Background root gives the backdrop sprite and colour, and its first child
                // moves under Background on layer 5, Unity's built-in UI layer.
                if (String.Compare("_Background", rootGos[i].name) == 0)
                {
                    SpriteList.Add(rootGos[i].transform.GetComponent<Image>().sprite);
                    ColorList.Add(rootGos[i].transform.GetComponent<Image>().color);
                    BackgroundList.Add(rootGos[i].transform.GetChild(0).gameObject);
                    rootGos[i].transform.GetChild(0).gameObject.layer = 5; //El layer se tiene que cambiar ya que es
                    rootGos[i].transform.GetChild(0).SetParent(Background.transform);
                }
            }
            newRect.transform.GetChild(0).GetComponent<Text>().font = fontManager.CurrentFont;
            newRect.transform.GetChild(0).GetComponent<Text>().text = EpicTranslator.Translate(collScene.name);
            newRect.transform.GetChild(1).GetComponent<Text>().font = fontManager.CurrentFont;
            // Second label reads position over total, e.g. "2/5".
            newRect.transform.GetChild(1).GetComponent<Text>().text = auxCollectionCount + "/" + collectionScenes.Count;
            newRect.SetParent(panel.transform);
            newRect.localScale = new Vector3(1, 1, 1);
            newRect.localPosition = newPosition1;
            bttn.Add(newObject);



            // Collection buttons are laid out 210 apart: x = 0, 210, 420 and so on.
            collectionPosX = collectionPosX + 210;
            auxPanelSizeX = 0;

            // One inactive panel per collection, named after the scene so checkCurrentPlayer and
            // SaveSelections can get the collection name back from it.
            newObject2 = Instantiate(CharacterColPreb, transform.position, transform.rotation);
            newRect2 = newObject2.GetComponent<RectTransform>();
            newRect2.gameObject.name = collScene.name;
            newRect2.SetParent(characterPanel.transform);
            newRect2.localScale = new Vector3(1, 1, 1);
            newRect2.localPosition = new Vector3(0,0,0);
            newRect2.gameObject.SetActive(false);
            characterPanelList.Add(newObject2);


            for (int i = 0; i < rootGos.Length ; i++)
            {
                if (String.Compare("_Characters", rootGos[i].name) == 0)
                {
                    // Children are copied to an array first, because reparenting them below would
                    // change the transform being enumerated.
                    CharacterList = new GameObject[rootGos[i].transform.childCount];
                    int childIndex = 0;
                    foreach (Transform secondLevel in rootGos[i].transform)
                    {
                        CharacterList[childIndex] = secondLevel.gameObject;
                        childIndex++;
                    }
                    
                    for (int j = 0; j < CharacterList.Length; j++)
                    {

                        GameObject newCharacterPrefab;
                        RectTransform newCharacterRect;

                        newCharacterPrefab = Instantiate(CharacterColPreb, transform.position, transform.rotation);
                        newCharacterRect = newCharacterPrefab.GetComponent<RectTransform>();
                        newCharacterRect.gameObject.name = CharacterList[j].name;

                        newCharacterRect.SetParent(newObject2.transform);
                        // Each character gets its own wrapper, 80 apart at scale 80; the character
                        // becomes the wrapper's first child, which is what the GetChild(0) lookups
                        // elsewhere rely on.
                        newCharacterRect.localPosition = new Vector3(0 + auxPanelSizeX, 0f, 0f);
                        newCharacterRect.localScale = new Vector3(80f, 80f, 1f);


                        CharacterList[j].gameObject.SetActive(true);
                        CharacterList[j].gameObject.layer = 5;
                        CharacterList[j].transform.SetParent(newCharacterPrefab.transform);
                        CharacterList[j].transform.localPosition = new Vector3(0, 0, -1f);
                        CharacterList[j].transform.localScale = new Vector3(1f, 1f, 1f);
                        CharacterList[j].transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

                        // Index 30 and up use the second mask pair at bit j-30.
                        if (j < 30)
                        {
                            CheckUnlocked(blockflagPos1, j);
                            CheckHidden(hiddenflagPos1, j);
                        }
                        else
                        {
                            CheckUnlocked(blockflagPos2, j);
                            CheckHidden(hiddenflagPos2, j);
                        }

                        auxPanelSizeX = auxPanelSizeX + 80;

                        //Si es el primero de la primera colección
                        if (firstCollection)
                        {
                            Background.GetComponent<Image>().sprite = SpriteList[0];
                            Background.GetComponent<Image>().color = ColorList[0];
                            BackgroundList[0].transform.localPosition = new Vector3(0, 0, 0);
                            BackgroundList[0].SetActive(true);
                            CharacterCollectionList.Add(newCharacterPrefab);
                            CharacterCollectionList[0].gameObject.SetActive(false);
                            newObject2.gameObject.SetActive(true);
                        }
                    }
                }
            }
            //Crear las flags en caso de que no existan.

            if (blockflagPos1 == -1)
            {

                PlayerPrefs.SetInt(collScene.name + "_UNLOCKED_BLIT_FLAGS_1", auxBlock1);
            }
            if (blockflagPos2 == -1 && auxBlock2 != 0)
            {

                PlayerPrefs.SetInt(collScene.name + "_UNLOCKED_BLIT_FLAGS_2", auxBlock2);
            }
            if (hiddenflagPos1 == -1)
            {

                PlayerPrefs.SetInt(collScene.name + "_HIDDEN_BLIT_FLAGS_1", auxHidden1);
            }
            if (hiddenflagPos2 == -1 && auxHidden2 != 0)
            {

                PlayerPrefs.SetInt(collScene.name + "_HIDDEN_BLIT_FLAGS_2", auxHidden2);
            }
            firstCollection = false;
        }

        var bttnCount = bttn.Count;
        distance = new float[bttnCount];
        // With buttons at x 0 and 210 this is 210; the character spacing below gives 80 the same
        // way.
        bttnDistance = (int)Mathf.Abs(bttn[1].GetComponent<RectTransform>().anchoredPosition.x - bttn[0].GetComponent<RectTransform>().anchoredPosition.x);

        // Runs before the character arrays are sized, because selecting a stored collection
        // replaces CharacterCollectionList.
        checkCurrentPlayer();

        var characterBttnCount = CharacterCollectionList.Count;
        characterDistance = new float[characterBttnCount];
        characterBttnDistance = (int)Mathf.Abs(CharacterCollectionList[1].GetComponent<RectTransform>().anchoredPosition.x - CharacterCollectionList[0].GetComponent<RectTransform>().anchoredPosition.x);
        LoadingView.SetActive(false);
    }

    private void CheckUnlocked(int blockflagPos, int j)
    {
        int auxCharacter = 0;

        // Missing mask: keep the HeroModel's own unlocked value, add its bit to the default mask
        // (e.g. unlocked j = 2 adds 4), and tint it Locked if not unlocked.
        if (blockflagPos == -1)
        {
            bool gUnlocked = CharacterList[j].transform.GetComponent<HeroModel>().IsUnlocked;
            if (gUnlocked)
            {
                if (j < 30)
                {
                    auxBlock1 = auxBlock1 + (1 << j);
                    auxCharacter = auxBlock1;
                }
                else
                {
                    auxBlock2 = auxBlock2 + (1 << (j - 30));
                    auxCharacter = auxBlock2;
                }
                
            }
            else
            {
                CharacterList[j].transform.GetComponent<SpriteRenderer>().color = Locked;
            }
        }
        else
        {
            if (j<30)
            {
                auxBlock1 = 1 << j;
                auxCharacter = auxBlock1;
            }
            else
            {
                auxBlock2 = 1 << (j-30);
                auxCharacter = auxBlock2;
            }
            // Mask present: j = 4 with mask 10000 gives 16 & 16 = 16, so the character is unlocked
            // and shown; a clear bit locks it and tints it Locked.
            int check = auxCharacter & blockflagPos;

            if (check == auxCharacter)
            {
                CharacterList[j].transform.GetComponent<HeroModel>().IsUnlocked = true;
                CharacterList[j].transform.GetComponent<HeroModel>().IsHidden = false;
            }
            else
            {
                CharacterList[j].transform.GetComponent<HeroModel>().IsUnlocked = false;
                CharacterList[j].transform.GetComponent<SpriteRenderer>().color = Locked;
            }
        }
    }

    private void CheckHidden(int hiddenflagPos, int j)
    {
        int auxCharacter = 0;
        // Missing mask only records the default hidden bits and leaves the tint alone; a present
        // mask hides the character on a set bit and leaves it unchanged on a clear bit.
        if (hiddenflagPos == -1)
        {
            bool gHidden = CharacterList[j].transform.GetComponent<HeroModel>().IsHidden;
            if (gHidden)
            {
                if(j < 30)
                {
                    auxHidden1 = auxHidden1 + (1 << j);
                    auxCharacter = auxHidden1;
                }
                else
                {
                    auxHidden2 = auxHidden2 + (1 << (j - 30));
                    auxCharacter = auxHidden2;
                }
                
            }
        }
        else
        {
            if (j < 30)
            {
                auxHidden1 = 1 << j;
                auxCharacter = auxHidden1;
            }
            else
            {
                auxHidden2 = 1 << (j - 30);
                auxCharacter = auxHidden2;
            }
            int check = auxCharacter & hiddenflagPos;

            if (check == auxCharacter)
            {
                CharacterList[j].transform.GetComponent<HeroModel>().IsHidden = true;
                // Runs after CheckUnlocked, so Hidden replaces a Locked tint.
                CharacterList[j].transform.GetComponent<SpriteRenderer>().color = Hidden;
            }
        }
    }

    private void checkCurrentPlayer()
    {
        string collName;
        // The promo flag is cleared at once, so the promo collection and character are preselected
        // only on the first load after it is set.
        if (showAnimalsPromo == 1)
        {
            PlayerPrefs.SetInt("SHOW_PROMO_02", 0);
            collName = collectionPromo;
        }
        else
        {
            collName = _characterSystem.GetSelectedCollectionName();
        }


        // No stored collection falls back to the first button's name.
        if (collName == null)
            collName = bttn[0].gameObject.name;

        for (int i = 0; i < bttn.Count; i++)
        {
            // A match selects the collection, turns off dragging so Update eases the strip to it,
            // and freezes the nearest search for 0.5 s so it is not overridden first. No match
            // keeps the defaults.
            if (String.Compare(bttn[i].gameObject.name, collName) == 0)
            {
                minButtonNum = i;
                CollectionSelectedPrev = true;
                dragging = false;
                CollectionSelected();
                StartCoroutine(MoveCollection());
            }
        }

        string characterName;
        if (showAnimalsPromo == 1)
        {
            characterName = characterPromo;
        }
        else
        {
            characterName = _characterSystem.GetSelectedCharacterName();
        }
        
        // Searches the list that CollectionSelected just rebuilt; a null or unknown name matches
        // nothing, and the character strip stays on index 0.
        for (int i = 0; i < CharacterCollectionList.Count; i++)
        {
            if (String.Compare(CharacterCollectionList[i].gameObject.name, characterName) == 0)
            {
                characterMinButtonNum = i;
                CharacterSelectedPrev = true;
                characterDragging = false;
                CharacterSelect();
                StartCoroutine(MoveCharacter());
            }
        }
    }

    /// <summary>
    /// Clears the freeze set by checkCurrentPlayer after half a second; MoveCharacter does the same
    /// for the character strip.
    /// </summary>
    IEnumerator MoveCollection()
    {
        yield return new WaitForSeconds(.5f);
        CollectionSelectedPrev = false;
    }
    IEnumerator MoveCharacter()
    {
        yield return new WaitForSeconds(.5f);
        CharacterSelectedPrev = false;
    }

    IEnumerator LoadCollectionScenesAsync(List<string> collSceneNames)
    {
        collectionScenes = new List<Scene>();

        // Scenes load one at a time, each polled every frame until isDone, so collectionScenes
        // keeps the order of collSceneNames.
        foreach (string collSceneName in collSceneNames)
        {
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(collSceneName, LoadSceneMode.Additive);
            while (!asyncLoad.isDone)
            {
                yield return null;
            }

            // Scene load operation has finished, let's grab the scene object
            Scene collScene = SceneManager.GetSceneByName(collSceneName);
            collectionScenes.Add(collScene);

            int goCount = collScene.GetRootGameObjects().Length;
            Debug.Log(string.Format("[CharacterSelectController] Scene: {0} GO count: {1}", collSceneName, goCount));
        }
			
        // Runs only after every scene has loaded, so the panel build sees all root objects.
        CollectionScenesLoaded();
    }

    public void SaveSelections()
    {
        // Uses the centered collection and character indices at the time the button is pressed.
        var heroModel = CharacterCollectionList[characterMinButtonNum].transform.GetChild(0).GetComponent<HeroModel>();
        bool unlocked = heroModel.IsUnlocked;
        bool hidden = heroModel.IsHidden;
        int priceLevel = heroModel.priceLevel;

        string collName = characterPanelList[minButtonNum].transform.gameObject.name;
        string charName = CharacterCollectionList[characterMinButtonNum].transform.gameObject.name;


        // Only a character that is unlocked and not hidden is saved and started; otherwise the
        // collection name and index are stored in PlayerPrefs before a purchase starts:
        // doublecoins1 for priceLevel 3 and unlockchar1 for every other level.
        if (unlocked && !hidden)
        {

            _characterSystem.SetSelectedCharacter(collName, charName);
            LoadScene(SceneGamePlay);
        }
        else if (priceLevel == 3)
        {
            PlayerPrefs.SetString("UNLOCKED_SCENE", collName);
            PlayerPrefs.SetInt("UNLOCKED_CHARACTER", characterMinButtonNum);
            purchaseManager.BuyProductID(DoubleCoins, BuyProductIDCallback);
        }
        else
        {
            PlayerPrefs.SetString("UNLOCKED_SCENE", collName);
            PlayerPrefs.SetInt("UNLOCKED_CHARACTER", characterMinButtonNum);
            purchaseManager.BuyProductID(UnlockCharacter, BuyProductIDCallback);
        }
    }


    /// <summary>
    /// Changes only the in-memory model and tints, not the PlayerPrefs masks; CheckCode writes
    /// those before calling this.
    /// </summary>
    public void BuyProductIDCallback(bool result)
    {
        if (result)
        {
            var heroModel = CharacterCollectionList[characterMinButtonNum].transform.GetChild(0).GetComponent<HeroModel>();
            CharacterCollectionList[characterMinButtonNum].transform.GetChild(0).GetComponent<SpriteRenderer>().color = Unlocked;
            // The preview clone is the first child of CharacterSelected, and its own first child
            // holds the SpriteRenderer.
            CharacterSelected.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().color = Unlocked;
            heroModel.IsUnlocked = true;
            heroModel.IsHidden = false;
            numCharacter.transform.gameObject.SetActive(false);
            Pnl_Settings.SetActive(false);
            Pnl_Collections.SetActive(false);
            Pnl_Character.SetActive(false);
            BackBtn.SetActive(false);
            resultPanel.SetActive(true);
            shareCoinsPanel.SetActive(true);
            // Arms the one-time share reward that FinishedSharing pays out.
            shareReward = true;
            PrizeSound();
            nameLabel.text = heroModel.Name;
            BtnShare.interactable = true;
            PlayBtn.interactable = true;
            Continue.SetActive(true);
            Price.SetActive(false);
            Debug.LogWarning("CharacterSelect: Success!");
        }
        else
        {
            resultPanel.SetActive(false);
            shareCoinsPanel.SetActive(false);
            Debug.LogWarning("CharacterSelect: Fail");
        }
    }

    /// <summary>
    /// Restores the panels hidden by a successful unlock; clearing shareReward means closing here
    /// without sharing gives no coins.
    /// </summary>
    public void BackButton()
    {
        numCharacter.transform.gameObject.SetActive(true);
        Pnl_Settings.SetActive(true);
        Pnl_Collections.SetActive(true);
        Pnl_Character.SetActive(true);
        BackBtn.SetActive(true);
        resultPanel.SetActive(false);
        shareCoinsPanel.SetActive(false);
        shareReward = false;
    }

    public void LoadScene(string nextScene)
    {
        StartCoroutine(LoadNextScene(nextScene));
    }

    public void ClickSound()
    {
        // An SFX value of 0, which is also the default when the key is missing, means effects are
        // on; any other value mutes all three sounds.
        int sound = PlayerPrefs.GetInt("SFX", 0);
        if (sound == 0)
        {
            click.Play();
        }
    }

    public void CharacterSound()
    {
        int sound = PlayerPrefs.GetInt("SFX", 0);
        if (sound == 0)
        {
            characterSound.Play();
        }
    }

    public void PrizeSound()
    {
        int sound = PlayerPrefs.GetInt("SFX", 0);
        if (sound == 0)
        {
            newPrize.Play();
        }
    }

    public IEnumerator LoadNextScene(string nextScene)
    {
        // The scene change happens 0.1 s later, not in the same frame as the call.
        yield return new WaitForSeconds(0.1f);
        SceneManager.LoadScene(nextScene);
    }

    public void ButtonShare()
    {
        // The logo is shown and the coin panel hidden before the one-second wait, so the
        // screenshot taken afterward includes the logo but not the panel.
        PixelLogo.SetActive(true);
        shareCoinsPanel.SetActive(false);
        StartCoroutine(Share());
    }

    IEnumerator Share()
    {
        yield return new WaitForSeconds(1f);
        ShareScreenShotUsingShareSheet();
    }

    private void ShareScreenShotUsingShareSheet()
    {

        // The share text is the translated message with the store link added, and the screenshot
        // is attached before the native share view opens.
        ShareSheet _shareSheet = new ShareSheet();
        _shareSheet.Text = EpicTranslator.Translate("Play #PixelStars!") + " " + link;
        _shareSheet.AttachScreenShot();

        // Set popover point 
        NPBinding.UI.SetPopoverPointAtLastTouchPosition();

        // Show sharing view
        NPBinding.Sharing.ShowView(_shareSheet, FinishedSharing);
    }

    void FinishedSharing(eShareResult _result)
    {
        // The coins are paid whatever _result reports, but at most once for each unlock because
        // the flag is cleared first.
        if (shareReward)
        {
            shareReward = false;
            economySys.AddCoins(coinsShareReward);
            Debug.LogWarning("Share gift coins");
        }

        PixelLogo.SetActive(false);
        Debug.Log("Finished sharing");
        Debug.Log("Share Result = " + _result);
    }
}
