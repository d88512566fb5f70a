// Stand-in for Lean Localization: a working replacement that reads the game's translations from
// Languages/<Language>.txt beside the program ("Key = Text" a line, "\n" for a line break).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Lean.Localization
{
	public class LeanLocalization : MonoBehaviour
	{
		static readonly Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>> ();
		static string currentLanguage = "English";
		public static event Action OnLocalizationChanged;

		internal static void Reset ()
		{
			currentLanguage = "English";
			OnLocalizationChanged = null;
		}

		/// <summary>Setting it to another language raises OnLocalizationChanged.</summary>
		public static string CurrentLanguage {
			get { return currentLanguage; }
			set {
				if (currentLanguage == value) return;
				currentLanguage = value;
				OnLocalizationChanged?.Invoke ();
			}
		}

		/// <summary>The text of a phrase in the current language, or null when it has none.</summary>
		public static string GetTranslationText (string phraseName)
		{
			if (phraseName == null) return null;
			return Phrases (currentLanguage).TryGetValue (phraseName, out var text) ? text : null;
		}

		static Dictionary<string, string> Phrases (string language)
		{
			if (!languages.TryGetValue (language, out var phrases)) {
				languages [language] = phrases = new Dictionary<string, string> ();
				var file = Path.Combine (AppContext.BaseDirectory, "Languages", language + ".txt");
				if (File.Exists (file)) {
					foreach (var line in File.ReadAllLines (file)) {
						int eq = line.IndexOf (" = ", StringComparison.Ordinal);
						if (eq > 0) phrases [line.Substring (0, eq)] = line.Substring (eq + 3).Replace ("\\n", "\n");
					}
				}
			}
			return phrases;
		}
	}

	/// <summary>Shows a phrase on the Text of its object, again on every language change.</summary>
	public class LeanLocalizedText : MonoBehaviour
	{
		string phraseName;
		public string PhraseName {
			get { return phraseName; }
			set { phraseName = value; UpdateLocalization (); }
		}

		void OnEnable () { LeanLocalization.OnLocalizationChanged += UpdateLocalization; UpdateLocalization (); }
		void OnDisable () { LeanLocalization.OnLocalizationChanged -= UpdateLocalization; }

		void UpdateLocalization ()
		{
			var text = LeanLocalization.GetTranslationText (phraseName);
			var target = GetComponent<Text> ();
			if (text != null && target != null) target.text = text;
		}
	}
}
