/*
 * Keeps a UILabel showing the translation of its key text, or the raw key while ID display is on.
 * On enable it subscribes to the Translator for ID display changes and refreshes. The subscription
 * is released on disable or destroy. Each refresh also applies the Translator's bitmap font if one
 * exists, else its dynamic font.
 */
using UnityEngine;
using LocaleLib;
using Dordarel;

[RequireComponent(typeof(UILabel))]
public class LabelTranslator : MonoBehaviour, ITextReplacer {
	[SerializeField]
	private UILabel label;
	[SerializeField]
	private string text;

	private System.IDisposable showIDsDisposer;
	private bool showID = false;

	public string Text {
		get {
			return text;
		}
		set {
			text = value;
			RefreshText();
		}
	}

	void OnEnable() {
		showIDsDisposer = Translator.SubscribeToEnabledIDs(this);
		RefreshText();
	}

	void OnDisable() {
		if(showIDsDisposer != null) {
			// The null check and reset let disable and destroy both run without disposing twice.
			showIDsDisposer.Dispose();
			showIDsDisposer = null;
		}
	}

	void OnDestroy() {
		if(showIDsDisposer != null) {
			showIDsDisposer.Dispose();
			showIDsDisposer = null;
		}
	}

	public void ShowIDs(bool show) {
		showID = show;
		RefreshText();
	}

	public void RefreshText() {
		// Captures or adds the label on demand, so refreshing works before dependencies were
		// captured.
		if(!label) {
			Reset();
		}
		if(showID) {
			label.text = this.Text;
		} else {
			label.text = Translator.Translate(this.Text);
		}
		UIFont bmFont = Translator.GetBMFont();
		Font dynFont = Translator.GetDynamicFont();
		// The bitmap font is cleared so the dynamic font takes effect. When a bitmap font exists,
		// the dynamic font is left untouched.
		if(bmFont == null) {
			label.bitmapFont = null;
			label.trueTypeFont = dynFont;
		} else {
			label.bitmapFont = bmFont;
		}
	}

	[ContextMenu("Capture dependencies")]
	public void Reset() {
		if(!label) {
			label = this.GetOrAddComponent<UILabel>();
		}
	}

}
