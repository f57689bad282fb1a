using System;
using System.Collections.Generic;
using Multiplatform;
using SimpleRx.Disposables;
using UnityEngine;

namespace LocaleLib
{
    /// <summary>
    /// The game's texts in the current language. Each language is one text file under
    /// Resources/Languages/, named after its LanguageName (e.g. "Languages/French"); the languages
    /// with a file are the available ones, and English fills in what another language lacks.
    /// Until a language is set, the platform's default language is used.
    /// </summary>
    public static class Translator
    {
        private const string LanguagesPath = "Languages/";

        private static LanguageName? currentLanguage;
        private static LanguageName[] availableLanguages;
        private static readonly Dictionary<LanguageName, Language> languages = new Dictionary<LanguageName, Language>();

        private static bool enabledIDs = false;
        private static readonly List<ITextReplacer> replacers = new List<ITextReplacer>();

        public static LanguageName CurrentLanguage
        {
            get
            {
                if (!currentLanguage.HasValue)
                {
                    currentLanguage = Platform.Current.DefaultLanguage;
                }
                return currentLanguage.Value;
            }
            set
            {
                currentLanguage = value;
            }
        }

        /// <summary>
        /// The current language, or English when the current one has no texts.
        /// </summary>
        public static Language CurrentLanguageConfig
        {
            get
            {
                return GetLanguage(CurrentLanguage) ?? GetLanguage(LanguageName.English) ?? new Language(CurrentLanguage, string.Empty, null);
            }
        }

        /// <summary>
        /// The languages that have a text file, in the order of LanguageName.
        /// </summary>
        public static LanguageName[] GetAvailableLanguageNames()
        {
            if (availableLanguages == null)
            {
                List<LanguageName> found = new List<LanguageName>();
                foreach (LanguageName name in Enum.GetValues(typeof(LanguageName)))
                {
                    if (Resources.Load<TextAsset>(LanguagesPath + name) != null)
                    {
                        found.Add(name);
                    }
                }
                availableLanguages = found.ToArray();
            }
            return availableLanguages;
        }

        /// <summary>
        /// Moves to the next available language, wrapping round, and keeps the choice in the
        /// system settings file. Labels already shown must be refreshed by the caller.
        /// </summary>
        public static Language CycleLanguage()
        {
            LanguageName[] available = GetAvailableLanguageNames();
            if (available.Length == 0)
            {
                return CurrentLanguageConfig;
            }
            int index = Array.IndexOf(available, CurrentLanguageConfig.Name);
            CurrentLanguage = available[(index + 1) % available.Length];
            SystemConfig.Store("language", CurrentLanguage.ToString());
            Debug.Log("Language changed to " + CurrentLanguage);
            return CurrentLanguageConfig;
        }

        /// <summary>
        /// The text with each "{ID}" in it replaced by the current language's text, e.g. " {And} "
        /// gives " and " in English. Unknown IDs stay as written.
        /// </summary>
        public static string Translate(string text)
        {
            return CurrentLanguageConfig.Translate(text);
        }

        public static UIFont GetBMFont()
        {
            return CurrentLanguageConfig.BitMapFont;
        }

        public static Font GetDynamicFont()
        {
            return CurrentLanguageConfig.DynamicFont;
        }

        /// <summary>
        /// While true, text replacers show the raw IDs instead of their translations.
        /// </summary>
        public static bool EnabledIDs
        {
            get
            {
                return enabledIDs;
            }
            set
            {
                if (enabledIDs == value)
                {
                    return;
                }
                enabledIDs = value;
                foreach (ITextReplacer replacer in replacers.ToArray())
                {
                    replacer.ShowIDs(value);
                }
            }
        }

        /// <summary>
        /// The replacer hears the current EnabledIDs at once (it may have missed changes while
        /// unsubscribed) and then each change, until the result is disposed.
        /// </summary>
        public static IDisposable SubscribeToEnabledIDs(ITextReplacer replacer)
        {
            replacers.Add(replacer);
            replacer.ShowIDs(enabledIDs);
            return Disposable.Create(() => replacers.Remove(replacer));
        }

        private static Language GetLanguage(LanguageName name)
        {
            Language language;
            if (!languages.TryGetValue(name, out language))
            {
                TextAsset data = Resources.Load<TextAsset>(LanguagesPath + name);
                if (data == null)
                {
                    Debug.LogWarning("No texts for language " + name);
                }
                else
                {
                    Language fallback = name == LanguageName.English ? null : GetLanguage(LanguageName.English);
                    language = new Language(name, data.text, fallback);
                }
                languages[name] = language;
            }
            return language;
        }
    }
}
