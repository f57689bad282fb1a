/*
 * Shows the current language's name on a label and switches to the next language when
 * CycleLanguage is invoked. When at most one language is available, OnEnable takes the button out
 * of keyboard navigation by pointing its neighbours past it, deactivates its object and asks the
 * enclosing grid to reposition. OnEnable also captures the label's effect settings before any font
 * change, so RefreshLanguageName can restore them after swapping fonts. CycleLanguage advances the
 * translator, then refreshes this label and every LabelTranslator in the scene.
 */
using QuavoVio.Extensions;
using LocaleLib;
using UnityEngine;

namespace Camera_GUI.Menu
{
	public class ToggleLanguage : MonoBehaviour
	{
		#region Fields
		
		[SerializeField] private UILabel languageLabel;
		
		private UILabel.Effect effect; // Used to save local effectStyle
		/// <summary>
		/// These defaults are replaced in OnEnable by the label's own values.
		/// </summary>
		private Color effectColor = Color.white;
		private Vector2 effectDistance = Vector2.one;
		
		#endregion
		
		#region OnEnable

		private void OnEnable()
		{
			var languages = Translator.GetAvailableLanguageNames();
			// With one language, or none, there is nothing to cycle to, so the button is hidden.
			if (languages.Length <= 1)
			{
				var keys = GetComponent<UIButtonKeys>();
				// Each neighbour that points back at this button is redirected to this button's
				// neighbour in the same direction. Example: if A.selectOnDown is this and
				// this.selectOnDown is B, then A.selectOnDown becomes B.
				BypassTarget(keys.selectOnUp, keys);
				BypassTarget(keys.selectOnDown, keys);
				BypassTarget(keys.selectOnLeft, keys);
				BypassTarget(keys.selectOnRight, keys);

				gameObject.SetActive(false);
				// Repositioning lets the remaining grid entries close the gap left by the hidden
				// button.
				var grid = transform.GetComponentInParent<UIFilledGrid>();
				if (grid)
				{
					grid.repositionNow = true;
				}
			}
			
			// These are read before RefreshLanguageName swaps the font.
			effect = languageLabel.effectStyle;
			effectColor = languageLabel.effectColor;
			effectDistance = languageLabel.effectDistance;
			
			RefreshLanguageName(Translator.CurrentLanguageConfig);
		}
		
		/// <summary>
		/// keys is the neighbour to patch and toBypass is the button being removed; a missing
		/// neighbour is skipped.
		/// </summary>
		private void BypassTarget(UIButtonKeys keys, UIButtonKeys toBypass)
		{
			if (!keys)
			{
				return;
			}

			if (keys.selectOnUp == toBypass)
			{
				keys.selectOnUp = toBypass.selectOnUp;
			}
			if (keys.selectOnDown == toBypass)
			{
				keys.selectOnDown = toBypass.selectOnDown;
			}
			if (keys.selectOnLeft == toBypass)
			{
				keys.selectOnLeft = toBypass.selectOnLeft;
			}
			if (keys.selectOnRight == toBypass)
			{
				keys.selectOnRight = toBypass.selectOnRight;
			}
		}
  
		#endregion
		
		#region Toggle Language

		public void CycleLanguage()
		{
			var language = Translator.CycleLanguage();
			RefreshLanguageName(language);
			
			// Every LabelTranslator in the scene re-reads its text, so all visible text switches
			// language at once.
			foreach (var labelTranslator in FindObjectsOfType<LabelTranslator>())
			{
				labelTranslator.RefreshText();
			}
		}
		
		private void RefreshLanguageName(Language language)
		{
			if (!languageLabel)
			{
				return;
			}

			var translatedLanguage =
				Translator.Translate("{Language_Native_Name}").ToUpper();
			var actualLanguage =
				language.EnglishName.ToUpper();
			// Example: if the native name translates to "FRANÇAIS" and EnglishName is "French",
			// the label reads "FRANÇAIS (FRENCH)"; when both match, the name is shown once.
			var actualName =
				(translatedLanguage != actualLanguage) ?
				translatedLanguage + " (" + actualLanguage + ")" : actualLanguage;
			
			languageLabel.text = actualName;
			
			var font = language.BitMapFont;
			var trueFont = language.DynamicFont;
			// A bitmap font takes precedence; the dynamic font is used only when the language has
			// no bitmap font.
			if (font == null)
			{
				languageLabel.bitmapFont = null;
				languageLabel.trueTypeFont = trueFont;
			}
			else
			{
				languageLabel.bitmapFont = font;
			}
			
			// Reassign effect assignment, which is reset when changing font.
			languageLabel.effectStyle = effect;
			languageLabel.effectColor = effectColor;
			languageLabel.effectDistance = effectDistance;
		}
		
		#endregion
	}
}
