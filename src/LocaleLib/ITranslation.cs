/*
 * Localization contracts: text lookup by ID through HasText, an indexer, and a Translate that also
 * takes values, plus a switch for showing IDs.
 */
namespace LocaleLib
{
    public interface ITextReplacer
    {
        void ShowIDs(bool show);
    }

    public interface ITranslation
    {
        bool HasText(string textID);

        string this[string textID] { get; }

        string Translate(string textID, params object[] values);
    }

    /// <summary>
    /// Supported languages, numbered in declaration order from English at 0.
    /// </summary>
    public enum LanguageName
	{
		English,
		French,
		Italian,
		German,
		Spanish,
		Russian,
		TraditionalChinese,
		Korean,
		Japanese,
		SimplifiedChinese
	}
}
