// Stand-in for SmartLocalization's LanguageManager: reads key=text language files shipped next to the game (Localization/<code>.txt) and switches language.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace SmartLocalization
{
	public class LanguageManager : MonoBehaviour
	{
		static LanguageManager instance;

		// The language loaded first, and the one a key missing from the current language is looked up in.
		public string defaultLanguage = "en";

		Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>();
		string currentLanguage;

		public static LanguageManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
				}
				return instance;
			}
		}

		public static void SetDontDestroyOnLoad()
		{
			DontDestroyOnLoad(Instance.gameObject);
		}

		public string GetTextValue(string key)
		{
			if (currentLanguage == null)
			{
				currentLanguage = defaultLanguage;
			}
			string text;
			if (Texts(currentLanguage).TryGetValue(key, out text) || Texts(defaultLanguage).TryGetValue(key, out text))
			{
				return text;
			}
			Debug.LogWarning("LanguageManager: no text for key " + key + " in " + currentLanguage);
			return null;
		}

		public bool IsLanguageSupported(string languageCode)
		{
			return !string.IsNullOrEmpty(languageCode) && File.Exists(PathOf(languageCode));
		}

		public void ChangeLanguage(string languageCode)
		{
			if (!IsLanguageSupported(languageCode))
			{
				Debug.LogWarning("LanguageManager: language " + languageCode + " is not supported");
				return;
			}
			currentLanguage = languageCode;
		}

		// The device's language code if there is a file for it, otherwise an empty string.
		public string GetSupportedSystemLanguageCode()
		{
			string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
			return IsLanguageSupported(code) ? code : string.Empty;
		}

		static string PathOf(string languageCode)
		{
			return Path.Combine(AppContext.BaseDirectory, "Localization", languageCode + ".txt");
		}

		// The key/text pairs of one language, read from its file once; empty for a language without a file.
		Dictionary<string, string> Texts(string languageCode)
		{
			Dictionary<string, string> texts;
			if (languages.TryGetValue(languageCode, out texts))
			{
				return texts;
			}
			texts = new Dictionary<string, string>();
			if (IsLanguageSupported(languageCode))
			{
				foreach (string line in File.ReadAllLines(PathOf(languageCode)))
				{
					int split = line.IndexOf('=');
					if (split > 0)
					{
						texts[line.Substring(0, split)] = line.Substring(split + 1).Replace("\\n", "\n");
					}
				}
			}
			languages[languageCode] = texts;
			return texts;
		}
	}
}
