using UnityEngine;

namespace VirtualFiles {
	/// <summary>
	/// Represents a TextAsset file, as Unity sees them.
	/// </summary>
	public class TextAssetFile : IReadableFile {
		TextAsset textAsset;

		public TextAssetFile(TextAsset asset) {
			this.textAsset = asset;
		}

		/// <summary>
		/// The text is ignored; contents always come from the asset.
		/// </summary>
		public void Initialize(string text) { }

		/// <see cref="IReadableFile.Contents" />
		public string Contents {
			get { return textAsset.text; }
		}

		/// <see cref="IReadableFile.Exists" />
		public bool Exists {
			// A destroyed asset also compares equal to null here.
			get { return textAsset != null; }
		}
	}
}
