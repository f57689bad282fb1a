using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace LocaleLib
{
    /// <summary>
    /// One language's texts and settings, read from its text file: "ID=text" lines (the text is
    /// taken as written after the first '=', "\n" in it is a line break), "@setting=value" lines
    /// and "#" comment lines. IDs it lacks come from the fallback language when one is given.
    /// </summary>
    public class Language : ITranslation
    {
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();
        private readonly Language fallback;
        private string bitmapFontPath;
        private string dynamicFontPath;

        public Language(LanguageName name, string data, Language fallback)
        {
            this.Name = name;
            this.EnglishName = name.ToString();
            this.UseSpaceSeparator = true;
            this.fallback = fallback;

            string[] lines = data.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                int separator = line.IndexOf('=');
                if (line.StartsWith("#") || separator <= 0)
                {
                    continue;
                }
                string key = line.Substring(0, separator).Trim();
                string value = line.Substring(separator + 1);
                if (key.StartsWith("@"))
                {
                    ReadSetting(key.Substring(1), value.Trim());
                }
                else
                {
                    texts[key] = value.Replace("\\n", "\n");
                }
            }
        }

        public LanguageName Name { get; private set; }

        public string EnglishName { get; private set; }

        /// <summary>
        /// False for languages written without spaces between words, so listed names are joined
        /// without them.
        /// </summary>
        public bool UseSpaceSeparator { get; private set; }

        public UIFont BitMapFont
        {
            get
            {
                return string.IsNullOrEmpty(this.bitmapFontPath) ? null : Resources.Load<UIFont>(this.bitmapFontPath);
            }
        }

        public Font DynamicFont
        {
            get
            {
                return string.IsNullOrEmpty(this.dynamicFontPath) ? null : Resources.Load<Font>(this.dynamicFontPath);
            }
        }

        private void ReadSetting(string setting, string value)
        {
            switch (setting)
            {
            case "englishName":
                this.EnglishName = value;
                break;
            case "spaceSeparator":
                this.UseSpaceSeparator = value != "false";
                break;
            case "bitmapFont":
                this.bitmapFontPath = value;
                break;
            case "dynamicFont":
                this.dynamicFontPath = value;
                break;
            default:
                Debug.LogWarning("Unknown setting '" + setting + "' for language " + this.Name);
                break;
            }
        }

        /// <summary>
        /// The ID may be given bare or in braces, as "Space" or "{Space}".
        /// </summary>
        public bool HasText(string textID)
        {
            return Lookup(Bare(textID)) != null;
        }

        /// <summary>
        /// An unknown ID gives itself back, in braces, so it shows on screen.
        /// </summary>
        public string this[string textID]
        {
            get
            {
                string id = Bare(textID);
                return Lookup(id) ?? "{" + id + "}";
            }
        }

        /// <summary>
        /// Replaces every known "{ID}" in the text by its translation; unknown ones stay as
        /// written. With values, the result is then formatted with them.
        /// </summary>
        public string Translate(string textID, params object[] values)
        {
            if (string.IsNullOrEmpty(textID))
            {
                return textID;
            }

            StringBuilder result = new StringBuilder();
            int start = 0;
            while (true)
            {
                int open = textID.IndexOf('{', start);
                int close = open < 0 ? -1 : textID.IndexOf('}', open + 1);
                if (close < 0)
                {
                    break;
                }
                string text = Lookup(textID.Substring(open + 1, close - open - 1));
                if (text != null)
                {
                    result.Append(textID, start, open - start).Append(text);
                    start = close + 1;
                }
                else
                {
                    result.Append(textID, start, open + 1 - start);
                    start = open + 1;
                }
            }
            result.Append(textID, start, textID.Length - start);

            if (values != null && values.Length > 0)
            {
                return string.Format(result.ToString(), values);
            }
            return result.ToString();
        }

        private string Lookup(string id)
        {
            string text;
            if (this.texts.TryGetValue(id, out text))
            {
                return text;
            }
            return this.fallback != null ? this.fallback.Lookup(id) : null;
        }

        private static string Bare(string textID)
        {
            if (textID.Length > 1 && textID.StartsWith("{") && textID.EndsWith("}"))
            {
                return textID.Substring(1, textID.Length - 2);
            }
            return textID;
        }
    }
}
