/*
 * Keeps a single font holder alive across scene loads: the first instance is kept in a static
 * field and later copies destroy themselves. CheckFont sets CurrentFont to DefaultFont when the
 * stored flag is 1, and to OgreFont otherwise.
 */
using UnityEngine;

public class FontManager : MonoBehaviour {
    public Font OgreFont;
    public Font DefaultFont;
    public Font CurrentFont;

    static GameObject FontManagerGO;

    // Use this for initialization
    void Awake () {
        DontDestroyOnLoad(this.gameObject);
        if (FontManagerGO == null)
            FontManagerGO = this.gameObject;
        else
            DestroyObject(this.gameObject);
    }

    public void CheckFont()
    {
        int ChineseLanguaje = PlayerPrefs.GetInt("CHINISE_LANGUAJE", 0);
        if (ChineseLanguaje == 1)
        {
            CurrentFont = DefaultFont;
        }
        else
        {
            CurrentFont = OgreFont;
        }
    }
}
