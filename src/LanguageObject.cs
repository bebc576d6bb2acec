/*
 * Language entry on each flag; Count serves as its index into the settings Flags array.
 */
using UnityEngine;

public class LanguageObject : MonoBehaviour {
    public Sprite Flag;
    public int SystemLanguageInt;
    public string NameLanguage;
    public int Count;
}
