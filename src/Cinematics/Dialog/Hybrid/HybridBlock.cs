/*
 * Holds a fixed, non-empty run of hybrid text lines, as produced when wrapped content is split
 * into blocks. The constructor and every member that returns an array copy each line with Clone,
 * so arrays passed in or handed out stay separate from the stored ones.
 */
using System;

namespace Cinematics.Dialog.Hybrid {
	public class HybridBlock {
		private HybridContent[] lines;

		public HybridBlock(params HybridContent[] lines) {
			if (lines.Length == 0) {
				throw new ArgumentException("Cannot be an empty array", "lines");
			}
			this.lines = new HybridContent[lines.Length];
			for (int i = 0; i < lines.Length; i++) {
				this.lines[i] = lines[i].Clone();
			}
		}

		public HybridContent[] Lines {
			get {
				HybridContent[] clone = new HybridContent[lines.Length];
				for (int i = 0; i < lines.Length; i++) {
					clone[i] = lines[i].Clone();
				}
				return clone;
			}
		}

		public int Height {
			get {
				return lines.Length;
			}
		}

		/// <summary>
		/// Unlike Lines, this returns the stored element itself without cloning it.
		/// </summary>
		public HybridContent this[int i] {
			get {
				return lines[i];
			}
		}

		public HybridContent[] Skip(int count) {
			if (count >= lines.Length) {
				throw new ArgumentOutOfRangeException("count", "Must be lower than block's line count, in range [0.." + lines.Length + ")");
			}
			HybridContent[] clone = new HybridContent[lines.Length - count];
			for (int i = 0; i < lines.Length - count; i++) {
				clone[i] = lines[i + count].Clone();
			}
			return clone;
		}

		/// <summary>
		/// Copies count lines starting at from; from must name an existing line, and from + count
		/// may equal the height but not pass it, so a 4-line block allows Range(1, 3) but not
		/// Range(1, 4).
		/// </summary>
		public HybridContent[] Range(int from, int count) {
			if (from < 0 || from >= lines.Length) {
				throw new ArgumentOutOfRangeException("from", "Must be a positive integer [0.." + (lines.Length) + ")");
			}
			if (count < 0) {
				throw new ArgumentOutOfRangeException("count", "Must be a positive integer");
			}
			if (from + count > lines.Length) {
				throw new ArgumentOutOfRangeException("count", "Cannot exceed the number of lines. Keep in range [0.." + (lines.Length - from) + "]");
			}
			HybridContent[] clone = new HybridContent[count];
			for (int i = from; i < from + count; i++) {
				clone[i - from] = lines[i].Clone();
			}
			return clone;
		}

		/// <summary>
		/// Scrolls the block by one line: the first line is dropped and newLine goes at the end, so
		/// the height stays the same; a one-line block is replaced by newLine alone.
		/// </summary>
		public HybridBlock InsertLine(HybridContent newLine) {
			if (lines.Length == 1) {
				return new HybridBlock(new HybridContent[] { newLine });
			} else {
				HybridContent[] cpy = new HybridContent[lines.Length];
				for (int i = 1; i < lines.Length; i++) {
					cpy[i - 1] = lines[i].Clone();
				}
				cpy[cpy.Length - 1] = newLine.Clone();
				return new HybridBlock(cpy);
			}
		}
	}
}
