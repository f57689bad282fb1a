/*
 * Exposes a serialized UIHybridLabel as a hybrid text area, forwarding display, clearing and
 * appending calls directly to it. Wrap relies on the label's own fit test to split content into
 * blocks that each fit the label.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cinematics.Dialog.Hybrid {
	public class HybridLabelArea : MonoBehaviour, IHybridArea {
		[SerializeField]
		private UIHybridLabel label;

		public void DisplayNoElements() {
			label.DisplayNoElements();
		}

		public void IncrementDisplayed() {
			label.DisplayOneMoreElement();
		}

		public void DisplayAllElements() {
			label.DisplayWhole();
		}

		public bool AllContentsDisplayed {
			get {
				return label.IsFullyDisplayed;
			}
		}

		public HybridContent Content {
			// Setting this replaces rather than adds: the label is cleared before the value is
			// appended.
			set {
				label.Clear();
				label.Append(value);
			}
		}

		public void ClearFirstLine() {
			label.ClearFirstLine();
		}

		public void Append(HybridContent content) {
			label.Append(content);
		}

		public void Clear() {
			label.Clear();
		}

		/// <summary>
		/// A bitmap font, when given, takes precedence; the TrueType font is applied only when the
		/// bitmap font is null, after any bitmap font is cleared.
		/// </summary>
		public void SetFonts(Font ttFont, UIFont bmFont) {
			if (bmFont == null) {
				label.bitmapFont = null;
				label.trueTypeFont = ttFont;
			} else {
				label.bitmapFont = bmFont;
			}
		}

		/// <summary>
		/// Greedy split: while the pending elements don't fit, the last one moves to the front of
		/// carryOver; once they fit, they become a block and carryOver becomes the next pending
		/// content. For example, with elements A, B, C where only A and B fit together, the blocks
		/// are [A B] then [C].
		/// </summary>
		public List<HybridBlock> Wrap(HybridContent unwrappedContent) {
			HybridContent mutableContent = unwrappedContent.Clone();
			List<HybridBlock> wrappedText = new List<HybridBlock>();
			List<HybridContent.Hybrid> carryOver = new List<HybridContent.Hybrid>();
			while (mutableContent.Count > 0) {
				bool currentFit = label.Wrap(mutableContent);
				if (currentFit) {
					wrappedText.Add(new HybridBlock(mutableContent.Lines));
					mutableContent = new HybridContent();
					foreach (HybridContent.Hybrid e in carryOver) {
						mutableContent.Append(e);
					}
					carryOver = new List<HybridContent.Hybrid>();
				} else {
					int current = mutableContent.Count - 1;
					if (current == 0) {
						// A single sentence didn't fit
						wrappedText.Add(new HybridBlock(mutableContent.Lines));
						mutableContent = new HybridContent();
						foreach (HybridContent.Hybrid e in carryOver) {
							mutableContent.Append(e);
						}
						carryOver = new List<HybridContent.Hybrid>();
					} else {
						List<HybridContent.Hybrid> temp = new List<HybridContent.Hybrid>(mutableContent.Contents);
						mutableContent = new HybridContent();
						for (int i = 0; i < current; i++) {
							mutableContent.Append(temp[i]);
						}
						carryOver.Insert(0, temp[current]);
					}
				}
			}
			return wrappedText;
		}
	}
}
