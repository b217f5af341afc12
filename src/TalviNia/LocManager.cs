using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace TalviNia
{
	// Class: LocManager
	//
	// The game's localised strings. Each language has a text file in Resources
	// ("localization_english", "localization_french" ...), one string a line as
	// "key<TAB>text" or "key=text" ("\n" in the text is a line break; lines
	// starting with # or // are skipped). English is always loaded and answers
	// keys the selected language lacks; a key nobody has comes back as itself.
	//
	public class LocManager : Singleton<LocManager>
	{
		private const string LANGUAGE_PREF_KEY = "TalviNia.LocManager.language";
		private const string FILE_PREFIX = "localization_";

		private readonly Dictionary<string, string> englishStrings = new Dictionary<string, string>();
		private readonly Dictionary<string, string> localStrings = new Dictionary<string, string>();
		private bool ready;

		private LanguageCode languageCode;

		public LanguageCode currentLanguageCode
		{
			get { return languageCode; }
			set { if (value != languageCode) SelectLanguage(value); }
		}

		public static new void ResetStaticVariables()
		{
			SingletonResetStaticVariables();
		}

		public void Initialize()
		{
			string saved = PlayerPrefs.GetString(LANGUAGE_PREF_KEY, DeviceLanguage().ToString());
			LanguageCode code;
			if (!Enum.TryParse(saved, out code))
			{
				code = LanguageCode.EN;
			}
			LoadLanguage(code);
			ready = true;
		}

		public bool isReady()
		{
			return ready;
		}

		public void SelectLanguage(LanguageCode code)
		{
			PlayerPrefs.SetString(LANGUAGE_PREF_KEY, code.ToString());
			PlayerPrefs.Save();
			LoadLanguage(code);
			ready = true;
		}

		private void LoadLanguage(LanguageCode code)
		{
			languageCode = code;
			TextAsset english = Resources.Load<TextAsset>(FILE_PREFIX + GetFileLanguageName(LanguageCode.EN));
			if (english != null)
			{
				ParseInto(english.text, englishStrings);
			}
			localStrings.Clear();
			if (code != LanguageCode.EN)
			{
				TextAsset local = Resources.Load<TextAsset>(FILE_PREFIX + GetFileLanguageName(code));
				if (local != null)
				{
					ParseInto(local.text, localStrings);
				}
			}
		}

		// Reads a localisation file that came from elsewhere (an asset bundle):
		// "mini_localization_english" and the like add to the English strings.
		public void ProcessLocFileOnLoad(string fileName, TextAsset textAsset)
		{
			if (textAsset == null)
			{
				return;
			}
			bool isEnglish = fileName == null || fileName.EndsWith(GetFileLanguageName(LanguageCode.EN), StringComparison.OrdinalIgnoreCase);
			ParseInto(textAsset.text, isEnglish || currentLanguageCode == LanguageCode.EN ? englishStrings : localStrings);
		}

		public void RegisterEnglish(string key, string text, bool overwrite)
		{
			if (string.IsNullOrEmpty(key))
			{
				return;
			}
			if (overwrite || !englishStrings.ContainsKey(key))
			{
				englishStrings[key] = text;
			}
		}

		public bool IsRegistered(string key)
		{
			return key != null && englishStrings.ContainsKey(key);
		}

		public bool HasLocString(string key)
		{
			return key != null && (localStrings.ContainsKey(key) || englishStrings.ContainsKey(key));
		}

		public string GetLocString(string key)
		{
			if (string.IsNullOrEmpty(key))
			{
				return string.Empty;
			}
			string text;
			if (localStrings.TryGetValue(key, out text) || englishStrings.TryGetValue(key, out text))
			{
				return text;
			}
			return key;
		}

		private string GetEnglishString(string key)
		{
			if (string.IsNullOrEmpty(key))
			{
				return string.Empty;
			}
			string text;
			return englishStrings.TryGetValue(key, out text) ? text : key;
		}

		// The string of key with each of keys replaced by the value at the same
		// index: keys are matched as written, or as "{key}" when wrapKeys is set.
		public string GetSubstitutedLocString(string key, string[] keys, object[] values, bool wrapKeys = false)
		{
			return Substitute(GetLocString(key), keys, values, wrapKeys);
		}

		// The string of key with "{0}", "{1}" ... replaced by values in order.
		public string GetSubstitutedLocString(string key, params string[] values)
		{
			string text = GetLocString(key);
			for (int i = 0; values != null && i < values.Length; i++)
			{
				text = text.Replace("{" + i + "}", values[i]);
			}
			return text;
		}

		// The string of key with tokens replaced, given as token, value, token, value ...
		public string GetSubstitutedLocString(string key, params object[] tokensAndValues)
		{
			if (tokensAndValues == null)
			{
				return GetLocString(key);
			}
			string[] keys = new string[tokensAndValues.Length / 2];
			object[] values = new object[keys.Length];
			for (int i = 0; i < keys.Length; i++)
			{
				keys[i] = tokensAndValues[2 * i] != null ? tokensAndValues[2 * i].ToString() : null;
				values[i] = tokensAndValues[2 * i + 1];
			}
			return Substitute(GetLocString(key), keys, values, false);
		}

		public string GetSubstitutedEnglishString(string key, string[] keys, object[] values, bool wrapKeys = false)
		{
			return Substitute(GetEnglishString(key), keys, values, wrapKeys);
		}

		private static string Substitute(string text, string[] keys, object[] values, bool wrapKeys)
		{
			if (keys == null || values == null)
			{
				return text;
			}
			StringBuilder builder = new StringBuilder(text);
			for (int i = 0; i < keys.Length && i < values.Length; i++)
			{
				if (keys[i] == null)
				{
					continue;
				}
				string token = wrapKeys ? "{" + keys[i] + "}" : keys[i];
				if (token.Length == 0)
				{
					continue;
				}
				builder.Replace(token, values[i] != null ? values[i].ToString() : string.Empty);
			}
			return builder.ToString();
		}

		private static void ParseInto(string text, Dictionary<string, string> table)
		{
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			foreach (string rawLine in text.Split('\n'))
			{
				string line = rawLine.TrimEnd('\r');
				if (line.Length == 0 || line.StartsWith("#") || line.StartsWith("//"))
				{
					continue;
				}
				int split = line.IndexOf('\t');
				if (split < 0)
				{
					split = line.IndexOf('=');
				}
				if (split <= 0)
				{
					continue;
				}
				string key = line.Substring(0, split).Trim();
				string value = line.Substring(split + 1).Replace("\\n", "\n");
				table[key] = value;
			}
		}

		// The device's language where the game has a file for it, else English.
		private static LanguageCode DeviceLanguage()
		{
			foreach (LanguageCode code in Enum.GetValues(typeof(LanguageCode)))
			{
				if (GetFileLanguageName(code) == Application.systemLanguage.ToString().ToLowerInvariant()
					&& Resources.Load<TextAsset>(FILE_PREFIX + GetFileLanguageName(code)) != null)
				{
					return code;
				}
			}
			return LanguageCode.EN;
		}

		private static string GetFileLanguageName(LanguageCode code)
		{
			switch (code)
			{
				case LanguageCode.FR: return "french";
				case LanguageCode.IT: return "italian";
				case LanguageCode.DE: return "german";
				case LanguageCode.SP: return "spanish";
				case LanguageCode.PT: return "portuguese";
				case LanguageCode.JA: return "japanese";
				case LanguageCode.RU: return "russian";
				default: return "english";
			}
		}
	}
}
