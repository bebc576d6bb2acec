/*
 * Sets the text of a sibling Text or TextMesh once, when the object wakes. The text comes either
 * from this object's own parallel key/value lists, matched by culture name, or from the shared
 * dictionary, using the component's current text as the key. Reset finds the text component and
 * clears the stored target language. Awake then adopts the device language while the target is
 * still Unknown, and translates.
 */
using System.Collections.Generic;
using System.Resources;
using UnityEngine;
using UnityEngine.UI;

namespace EpicTranslateTool
{
    public class EpicTranslate : MonoBehaviour
    {
        public bool UseTranslation = true;

        public string defaultLanguage = "en";

		[HideInInspector]
		public Text textComponent;

		[HideInInspector]
		public TextMesh textComponent3D;

		public bool UseLocalTranslation;

		public List<string> translationKeys;

		public List<string> translationValues;

		/// <summary>
		/// Runs when the component is added or reset in the editor. It puts the shared target
		/// language back to Unknown, both in memory and under the PlayerPrefs key, so that the next
		/// Awake picks up the device language. TextMesh is only looked up when there is no UI Text.
		/// </summary>
		void Reset()
		{
			EpicTranslator.SetTargetLanguage(SystemLanguage.Unknown);

			PlayerPrefs.SetString("#EpicTranslateTargetLanguage#NorraNia#", SystemLanguage.Unknown.ToString());
			
			textComponent = gameObject.GetComponent<Text>();
			if (textComponent == null)
			{
				textComponent3D = gameObject.GetComponent<TextMesh>();
			}

			translationKeys = new List<string>();
			translationValues = new List<string>();
		}

        void Awake()
        {
			// Only an Unknown target is replaced, so a language set earlier through EpicTranslator
			// survives later Awakes.
			if (EpicTranslator.GetTargetLanguage() == SystemLanguage.Unknown)
			{
				EpicTranslator.SetTargetLanguage(Application.systemLanguage);
			}

            Translate(UseLocalTranslation);
        }

		public void TranslateEditorObsolete(string text)
		{
			// Each key is turned into a CultureInfo, so every entry of translationKeys must be a
			// valid culture name. translationValues must be at least as long as translationKeys,
			// or the indexed write throws.
			for (int i = 0; i < translationKeys.Count; i++)
			{
				string translation = EpicTranslationHandler.GetTranslation(new System.Globalization.CultureInfo(translationKeys[i]), text);
				if (translation != "#NOTTRANSLATED")
				{
					translationValues[i] = translation;
				}
			}
		}
		
		void Translate(bool locally)
        {
			if (UseTranslation)
			{
				if (locally)
				{
					// The target language becomes a culture name (Croatian gives "hr-HR") and is
					// searched in translationKeys. The value at the same index is used, so both
					// lists must stay parallel. When there is no match, the text is left
					// unchanged.
					int index = translationKeys.IndexOf(EpicTranslationHandler.TranslateSystemLanguageToCultureInfo(EpicTranslator.GetTargetLanguage()).ToString());
					if (index >= 0)
					{
						if (textComponent != null)
							textComponent.text = translationValues[index];
						else if (textComponent3D != null)
							textComponent3D.text = translationValues[index];
					}

				}
				else
				{
					// In shared mode the text authored in the editor is the dictionary key. It is
					// replaced by its translation, or by "#NOTTRANSLATED" when the key is missing.
					if (textComponent != null)
						textComponent.Translate(textComponent.text);
					else if (textComponent3D != null)
						textComponent3D.Translate(textComponent3D.text);
				}
			}
        }	
    }
}
