/*
 * Parses text in which a run is wrapped by a pair of bracketed tags, such as "a[b]cd[/b]e". It
 * produces clean text with the tags removed, plus a record for each pair giving where its run
 * starts in the clean text, how long it is, and both tag strings. Tags are paired by order only,
 * never by name. Substring then cuts any range of the clean text and wraps each overlapping run's
 * portion in its tags again, so a cut carries whole tags.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace QuavoVio.Text {
	public class MarkupString {
		private string cleanText;
		private Markup[] markups;

		private MarkupString(string text, Markup[] markups) {
			this.cleanText = text;
			this.markups = markups;
		}

		public string CleanText {
			get { return cleanText; }
		}

		public string MarkedText {
			get { return Substring(0); }
		}

		public static MarkupString Create(string text) {
			var cleanTextBuilder = new StringBuilder();
			var markups = new List<Markup>();

			int currentIdx = 0;
			bool finished = false;
			while (!finished) {
				if (currentIdx >= text.Length) {
					finished = true;
					continue;
				}

				int currMarkupOpen = text.IndexOf("[", currentIdx);
				if (currMarkupOpen < 0) {
					cleanTextBuilder.Append(text.Substring(currentIdx));
					finished = true;
					continue;
				}

				cleanTextBuilder.Append(text.Substring(currentIdx, currMarkupOpen - currentIdx));
				currentIdx = currMarkupOpen;

				int currMarkupClosing = text.IndexOf("]", currentIdx);
				// An opening bracket with no closing one is kept, together with everything after
				// it, as plain text.
				if (currMarkupClosing < 0) {
					cleanTextBuilder.Append(text.Substring(currentIdx));
					finished = true;
					continue;
				}

				currentIdx = currMarkupClosing + 1;

				int nextMarkupOpen = text.IndexOf("[", currentIdx);
				// A single tag with no later bracket is dropped and only the text after it is
				// kept, so "a[b]cd" gives "acd".
				if (nextMarkupOpen < 0) {
					cleanTextBuilder.Append(text.Substring(currentIdx));
					finished = true;
					continue;
				}

				currentIdx = nextMarkupOpen;

				int nextMarkupClosing = text.IndexOf("]", currentIdx);
				// In this case the first tag and the text after it are not appended; the clean
				// text resumes at the unclosed second bracket.
				if (nextMarkupClosing < 0) {
					cleanTextBuilder.Append(text.Substring(currentIdx));
					finished = true;
					break;
				}

				currentIdx = nextMarkupClosing + 1;

				// For "a[b]cd[/b]e" the tags are "[b]" and "[/b]" and the run is "cd", recorded at
				// clean index 1 with length 2 because the builder holds "a"; the clean text ends
				// as "acde".
				string currentMarkup = text.Substring(currMarkupOpen, currMarkupClosing - currMarkupOpen + 1);
				string nextMarkup = text.Substring(nextMarkupOpen, nextMarkupClosing - nextMarkupOpen + 1);
				string cleanSubstring = text.Substring(currMarkupClosing + 1, nextMarkupOpen - currMarkupClosing - 1);

				var markup = new Markup(cleanTextBuilder.Length, cleanSubstring.Length, currentMarkup, nextMarkup);

				cleanTextBuilder.Append(cleanSubstring);

				markups.Add(markup);
			}

			return new MarkupString(cleanTextBuilder.ToString(), markups.ToArray());
		}

		public string Substring(int startIdx) {
			return Substring(startIdx, CleanText.Length - startIdx);
		}

		public string Substring(int startIdx, int length) {
			if (startIdx + length > CleanText.Length) {
				throw new ArgumentOutOfRangeException("length", "Length of substring exceeds that of the text.");
			}

			// Markups are recorded in clean-text order, so this list is ascending by start, which
			// the loop below relies on.
			var markupsInEffect = GetMarkupsInEffect(startIdx, length);

			if (markupsInEffect.Count == 0) {
				return CleanText.Substring(startIdx, length);
			}

			var resultBuilder = new StringBuilder();

			int endIdx = startIdx + length;

			int idx = startIdx;
			int markupIdx = 0;
			while (idx < endIdx) {
				if (markupIdx >= markupsInEffect.Count) {
					resultBuilder.Append(CleanText.Substring(idx, endIdx - idx));
					idx = endIdx;
					continue;
				}

				var markup = markupsInEffect[markupIdx];

				if (markup.cleanStartIdx > idx) {
					resultBuilder.Append(CleanText.Substring(idx, markup.cleanStartIdx - idx));
					idx = markup.cleanStartIdx;
					continue;
				}

				// The run reaches the end of the range, so what remains is wrapped and the loop
				// stops; for example, Substring(0, 2) on "acde" gives "a[b]c[/b]".
				if (markup.cleanStartIdx + markup.length >= endIdx) {
					resultBuilder.Append(markup.opening);
					resultBuilder.Append(CleanText.Substring(idx, endIdx - idx));
					resultBuilder.Append(markup.ending);
					idx = endIdx; // done with substring
					markupIdx++;
					continue;
				}

				// The range may begin inside a run: Substring(2, 2) starts one character into
				// "cd", so length2 is 1 and the result is "[b]d[/b]e".
				int substrMarkupStart = idx - markup.cleanStartIdx;
				int length2 = markup.length - substrMarkupStart;
				resultBuilder.Append(markup.opening);
				resultBuilder.Append(CleanText.Substring(idx, length2));
				resultBuilder.Append(markup.ending);
				idx += length2;
				markupIdx++;
			}

			return resultBuilder.ToString();
		}

		private List<Markup> GetMarkupsInEffect(int startIdx, int length) {
			var markupsInEffect = new List<Markup>();

			foreach (var markup in markups) {
				// Takes runs that contain startIdx or start inside the range, with the end
				// inclusive; a run starting exactly at the end adds no tags because the loop stops
				// first.
				if ((markup.cleanStartIdx <= startIdx && markup.cleanStartIdx + markup.length > startIdx) ||
					(markup.cleanStartIdx >= startIdx && markup.cleanStartIdx <= startIdx + length)) {
					markupsInEffect.Add(markup);
				}
			}

			return markupsInEffect;
		}

		private struct Markup {
			public int cleanStartIdx;
			public int length;
			public string opening;
			public string ending;

			public Markup(int startAt, int length, string opening, string ending) {
				this.cleanStartIdx = startAt;
				this.length = length;
				this.opening = !String.IsNullOrEmpty(opening) ? opening : String.Empty;
				this.ending = !String.IsNullOrEmpty(ending) ? ending : String.Empty;
			}
		}
	}
}
