using UnityEngine;

namespace Cinematics.Dialog.Hybrid {
	/// <summary>
	/// A label that holds hybrid content (text and button names) and shows it element by element:
	/// the label's text is the processed text of the elements displayed so far.
	/// </summary>
	public class UIHybridLabel : UILabel {
		private HybridContent content = new HybridContent();
		private int displayed;

		public bool IsFullyDisplayed {
			get {
				return displayed >= content.Count;
			}
		}

		public void DisplayNoElements() {
			displayed = 0;
			UpdateText();
		}

		public void DisplayOneMoreElement() {
			if (displayed < content.Count) {
				displayed++;
				UpdateText();
			}
		}

		public void DisplayWhole() {
			displayed = content.Count;
			UpdateText();
		}

		/// <summary>
		/// Appended elements stay hidden until displayed.
		/// </summary>
		public void Append(HybridContent more) {
			foreach (HybridContent.Hybrid e in more.Contents) {
				content.Append(e);
			}
			UpdateText();
		}

		public void Clear() {
			content = new HybridContent();
			displayed = 0;
			UpdateText();
		}

		/// <summary>
		/// Scrolls the content up by one line; the elements of that line no longer count as
		/// displayed.
		/// </summary>
		public void ClearFirstLine() {
			HybridContent[] lines = content.Lines;
			content = new HybridContent();
			for (int i = 1; i < lines.Length; i++) {
				if (i > 1) {
					content.Append("\n");
				}
				foreach (HybridContent.Hybrid e in lines[i].Contents) {
					content.Append(e);
				}
			}
			displayed = Mathf.Clamp(displayed - lines[0].Count, 0, content.Count);
			UpdateText();
		}

		/// <summary>
		/// Whether the content fits in the label once its lines are wrapped to the label's width.
		/// No font is rendered here, so text is measured in cells: a character is half the font
		/// size wide and a row is the font size high.
		/// </summary>
		public bool Wrap(HybridContent unwrapped) {
			int size = Mathf.Max(1, fontSize);
			int charsPerRow = Mathf.Max(1, width * 2 / size);
			int rowsAvailable = height / size;
			int rows = 0;
			foreach (HybridContent line in unwrapped.Lines) {
				int length = line.ProcessedText.Length;
				rows += Mathf.Max(1, (length + charsPerRow - 1) / charsPerRow);
			}
			return rows <= rowsAvailable;
		}

		private void UpdateText() {
			HybridContent shown = new HybridContent();
			int i = 0;
			foreach (HybridContent.Hybrid e in content.Contents) {
				if (i++ >= displayed) {
					break;
				}
				shown.Append(e);
			}
			text = shown.ProcessedText;
		}
	}
}
