/*
 * Holds the target language for the whole app, mirrored in PlayerPrefs, and passes translation
 * requests to EpicTranslationHandler for either that language or an explicit one.
 */
using System;
using UnityEngine;

using EpicTranslateTool;

public static class EpicTranslator
{
    /// <summary>
    /// Read once from PlayerPrefs, defaulting to Unknown. Enum.Parse throws if the stored string is
    /// not a SystemLanguage name.
    /// </summary>
    private static SystemLanguage targetLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), PlayerPrefs.GetString("#EpicTranslateTargetLanguage#NorraNia#", SystemLanguage.Unknown.ToString()));

    #region Target Language

    /// <summary>
    /// Writes the preference before updating memory, so a restart reloads the same language.
    /// </summary>
    public static void SetTargetLanguage(SystemLanguage _targetLanguage)
    {
		PlayerPrefs.SetString("#EpicTranslateTargetLanguage#NorraNia#", _targetLanguage.ToString());

        targetLanguage = _targetLanguage;
    }
    
    public static SystemLanguage GetTargetLanguage()
    {
        return targetLanguage;
    }

    #endregion Target Language

    #region Translations
    
    public static string Translate(string text)
    {
        return EpicTranslationHandler.GetTranslation(targetLanguage, text);
    }
    
    public static string Translate(string text, SystemLanguage desiredLanguage)
    {
        return EpicTranslationHandler.GetTranslation(desiredLanguage, text);
    }
    
    #endregion Translations
}
