/*
 * Static front end over one lazily created TranslationDictionary, which maps each culture to a
 * table of key-to-text pairs. Every public call first runs Base, so the first call of any kind
 * loads the bundled resource. SystemLanguage arguments are turned into CultureInfo by
 * TranslateSystemLanguageToCultureInfo before they reach the dictionary. A lookup registers its
 * culture as a side effect, so later calls to GetSupportedLanguages include every language that
 * has been asked for, even one with no entries.
 */
using System.Linq;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

using EpicTranslateTool;

namespace EpicTranslateTool
{
    public static class EpicTranslationHandler
    {
		/// <summary>
		/// Shared by all static calls. It is created only in Base, and its constructor performs the
		/// resource load.
		/// </summary>
		static TranslationDictionary translationDictionary;

        static List<string> usedLanguages;

        public static void SetTranslation(SystemLanguage language, string key, string value)
        {
			CultureInfo language_CI = TranslateSystemLanguageToCultureInfo(language);
			Base();

            translationDictionary.AddTranslation(language_CI, key, value);
        }

		public static void SetTranslation(CultureInfo ciLanguage, string key, string value)
		{
			Base();

			translationDictionary.AddTranslation(ciLanguage, key, value);
		}
        
        public static string GetTranslation(SystemLanguage language, string key)
        {
			CultureInfo language_CI = TranslateSystemLanguageToCultureInfo(language);
			Base();
        	
			return translationDictionary.Translate(language_CI, key);
        }

		public static string GetTranslation(CultureInfo language, string key)
		{
			Base();

			return translationDictionary.Translate(language, key);
		}

        public static void AddSupportedLanguages(SystemLanguage language)
        {
			Base();

            translationDictionary.AddSupportedLanguage(TranslateSystemLanguageToCultureInfo(language));
        }
        
		public static List<string> GetSupportedLanguages()
        {
			Base();

            return translationDictionary.GetSupportedLanguages();
        }

		/// <summary>
		/// Creates the dictionary on first use. Every public method calls this before touching
		/// translationDictionary.
		/// </summary>
		private static void Base()
		{
			if (translationDictionary == null)
				translationDictionary = new TranslationDictionary();
		}

		public static CultureInfo TranslateSystemLanguageToCultureInfo(SystemLanguage language)
		{
			// SystemLanguage to CultureInfo
			// this method also needed because unity and c# systemlanguage naming conventions are different
			if (language == SystemLanguage.Croatian) return new CultureInfo("hr-HR");
			// Unknown maps to the invariant culture, so an unset target reads the invariant table.
			if (language == SystemLanguage.Unknown) return CultureInfo.InvariantCulture;
			if (language == SystemLanguage.ChineseSimplified) return new CultureInfo("zh-CHS");
			if (language == SystemLanguage.ChineseTraditional) return new CultureInfo("zh-CHT");
			
			// Other languages are matched by comparing the enum name with each culture's
			// EnglishName: SystemLanguage.German gives "German", which matches the neutral German
			// culture. When no EnglishName matches, the invariant culture is used, as for Unknown.
			return CultureInfo.GetCultures(CultureTypes.AllCultures).FirstOrDefault(x => x.EnglishName == language.GetType().GetEnumName(language)) ?? CultureInfo.InvariantCulture;
		}
    }

    class TranslationDictionary
    {
        private Dictionary<CultureInfo, Dictionary<string, string>> dict;

        public TranslationDictionary()
        {
            LoadDictionary();
        }

		/// <summary>
		/// True only when the culture already has a table, whether it was loaded or added by a
		/// lookup.
		/// </summary>
		public bool Initialized(CultureInfo ci)
        {
			return dict.ContainsKey(ci);
        }

		/// <summary>
		/// Always starts from an empty map. The map is replaced only when the resource exists, has
		/// bytes and deserialises. Any failure is logged and the empty map is kept.
		/// </summary>
		void LoadDictionary()
        {
        	this.dict = new Dictionary<CultureInfo, Dictionary<string, string>>();

            var data = Resources.Load("EpicTranslateDictionary", typeof(TextAsset)) as TextAsset;
            if (data != null)
            {
                if (data.bytes.Length > 0)
                {
                    var bf = new BinaryFormatter();
                    try
                    {
                        // The asset bytes must be a BinaryFormatter serialisation of exactly this
                        // nested Dictionary type. A wrong type fails the cast, which is caught
                        // along with format errors.
                        var dictionary = (Dictionary<CultureInfo, Dictionary<string, string>>)bf.Deserialize(new MemoryStream(data.bytes));
						dict = dictionary;
                    }
                    catch (Exception exc)
                    {
                        Debug.Log(exc);
                    }
                }
            }
            else
            {
                this.dict = new Dictionary<CultureInfo, Dictionary<string, string>>();
            }
        }
        
		/// <summary>
		/// Registers the culture first so that the indexer below cannot throw KeyNotFoundException.
		/// A missing key returns the "#NOTTRANSLATED" marker rather than null.
		/// </summary>
		public string Translate(CultureInfo ci, string text)
        {
			AddSupportedLanguage(ci);

			if (this.dict[ci].ContainsKey(text))
				return this.dict[ci][text];
			        
			return "#NOTTRANSLATED";
        }
        
		public void AddTranslation(CultureInfo ci, string key, string value)
        {
			AddSupportedLanguage(ci);
			this.dict[ci][key] = value;
        }
        
		/// <summary>
		/// Lists the culture names (CultureInfo.ToString, for example "hr-HR") of every table. This
		/// includes cultures that were only queried.
		/// </summary>
		public List<string> GetSupportedLanguages()
        {
			List<string> returnList = new List<string>();
			foreach (var ciLanguage in this.dict.Keys)
				returnList.Add(ciLanguage.ToString());

            return returnList;
        }
        
		/// <summary>
		/// Idempotent: an existing table for the culture is never replaced.
		/// </summary>
		public void AddSupportedLanguage(CultureInfo ci)
        {
			if (!this.dict.ContainsKey(ci))
				this.dict[ci] = new Dictionary<string, string>();
        }
    }
}
