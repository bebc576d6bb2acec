/*
 * Extension methods that overwrite a Text or TextMesh's text with the dictionary entry for a key.
 * The entry comes either in the shared target language or in a language passed explicitly. Each
 * call is a one-time assignment, so text already set does not follow a later change of target
 * language.
 */
using UnityEngine;
using UnityEngine.UI;

using EpicTranslateTool;

// Extensions Methods
public static class EpicUITextExtension
{
	/// <summary>
	/// Translate the specified textObject, based on target language.
	/// </summary>
	/// <param name="textObject">Text object.</param>
	/// <param name="text">Key text for translation.</param>
	public static void Translate(this Text textObject, string text)
	{
		// The target language is read at call time, and a missing key writes "#NOTTRANSLATED" into
		// the text.
		textObject.text = EpicTranslationHandler.GetTranslation(EpicTranslator.GetTargetLanguage(), text);
	}

	// Overload Methods

	/// <summary>
	/// Translate the specified textObject and desiredLanguage. 
	/// </summary>
	/// <param name="textObject">Text object.</param>
	/// <param name="text">Key text for translation.</param>
	/// <param name="desiredLanguage">Desired language to translate.</param>
	public static void Translate(this Text textObject, string text, SystemLanguage desiredLanguage)
	{
		// Ignores the shared target, so the shown language can differ from the rest of the UI.
		textObject.text = EpicTranslationHandler.GetTranslation(desiredLanguage, text);
	}

	
	/// <summary>
	/// Translate the specified TextObject, based on target language.
	/// </summary>
	/// <param name="textObject">Text object.</param>
	/// <param name="text">Key text for translation.</param>
	public static void Translate(this TextMesh textObject, string text)
	{
		// Same lookup as the Text version. It also writes the marker when the key is missing.
		textObject.text = EpicTranslationHandler.GetTranslation(EpicTranslator.GetTargetLanguage(), text);
	}
	
	// Overload Methods
	
	/// <summary>
	/// Translate the specified textObject and desiredLanguage.
	/// </summary>
	/// <param name="textObject">Text object.</param>
	/// <param name="text">Key text for translation.</param>
	/// <param name="desiredLanguage">Desired language to translate.</param>
	public static void Translate(this TextMesh textObject, string text, SystemLanguage desiredLanguage)
	{
		// Uses the given language rather than the stored target.
		textObject.text = EpicTranslationHandler.GetTranslation(desiredLanguage, text);
	}
}
