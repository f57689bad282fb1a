/*
 * Defines the shared base for file providers and a lazily built singleton, which is always a
 * ComputerFileProvider. Readers call GetFile(DataFile), which returns the subclass's writable copy
 * when it has content and otherwise a read-only default loaded from Unity Resources under
 * "defaults/". Subclasses supply storage through the abstract members. They report each new or
 * removed writer through NewFileOpened and FileDeleted, which feed the OnFileOpened and
 * OnFileDeleted streams that FileSupervisor watches.
 */
using SimpleRx;
using SimpleRx.Subjects;
using QuavoVio.Rx;
using Multiplatform;

namespace VirtualFiles
{
	/// <summary>
	/// Event payload pairing a file type with its writer instance; Arbitrary marks files fetched by
	/// name.
	/// </summary>
	public struct FileMap
	{
		public FileMap( DataFile type, IFileWriter file )
		{
			Type = type;
			File = file;
		}

		public DataFile Type { get; private set; }
		public IFileWriter File { get; private set; }
	}

	public abstract class FileProvider : System.IDisposable, IFileProvider
	{
		// static fields
		private static IFileProvider instance = null;

		// fields
		private string defaultPath = "defaults/";

		// working fields
		private IReadableFile systemDefaultFile = null;
		/// <summary>
		/// Each default file is built on its first request and then cached for the provider's
		/// lifetime.
		/// </summary>
		private IReadableFile videoDefaultFile = null;
		private IReadableFile audioDefaultFile = null;
		private IReadableFile inputDefaultFile = null;
		private IReadableFile keyboardDefaultFile = null;
		private IReadableFile gamepadDefaultFile = null;
		private IReadableFile unlocksDefaultFile = null;
		private IReadableFile questsDefaultFile = null;
		private IReadableFile tipsFile = null;

		// events
		private DelugeSubject<FileMap> writerAddedSubject = new DelugeSubject<FileMap>();
		private Subject<FileMap> fileDeletedSubject = new Subject<FileMap>();

		// static properties
		public static IFileProvider Instance
		{
			// Built on first access and reused until the base Dispose clears the static field.
			get
			{
				if( instance == null )
				{
					instance = BuildProvider();
				}

				return instance;
			}
		}

		// static methods
		private static IFileProvider BuildProvider()
		{
			return new VirtualFiles.Computer.ComputerFileProvider();
		}

		// properties

		#region Default paths

		private string DefaultPath
		{
			get
			{
				return this.defaultPath;
			}
		}

		/// <summary>
		/// Virtual so a subclass can map a type to another resource name. The resource loaded is
		/// DefaultPath plus this name with no extension, e.g. "defaults/SystemSettings", as
		/// Resources.Load expects.
		/// </summary>
		protected virtual string SystemDefaultFileName
		{
			get
			{
				return "SystemSettings";
			}
		}

		private IReadableFile SystemDefaultFile
		{
			get
			{
				if( this.systemDefaultFile == null )
				{
					this.systemDefaultFile = new TextAssetFile( UnityEngine.Resources.Load( this.DefaultPath + this.SystemDefaultFileName ) as UnityEngine.TextAsset );
				}
				return this.systemDefaultFile;
			}
		}

		protected virtual string VideoDefaultFileName
		{
			get
			{
				return "VideoSettings";
			}
		}

		private IReadableFile VideoDefaultFile
		{
			get
			{
				if( this.videoDefaultFile == null )
				{
					this.videoDefaultFile = new TextAssetFile( UnityEngine.Resources.Load( this.DefaultPath + this.VideoDefaultFileName ) as UnityEngine.TextAsset );
				}
				return this.videoDefaultFile;
			}
		}

		protected virtual string AudioDefaultFileName
		{
			get
			{
				return "AudioSettings";
			}
		}

		private IReadableFile AudioDefaultFile
		{
			get
			{
				if( this.audioDefaultFile == null )
				{
					this.audioDefaultFile = new TextAssetFile( UnityEngine.Resources.Load( this.DefaultPath + this.AudioDefaultFileName ) as UnityEngine.TextAsset );
				}
				return this.audioDefaultFile;
			}
		}

		protected virtual string InputDefaultFileName
		{
			get
			{
				return "inputSettings";
			}
		}

		private IReadableFile InputDefaultFile
		{
			get
			{
				if( this.inputDefaultFile == null )
				{
					this.inputDefaultFile = new TextAssetFile( UnityEngine.Resources.Load( this.DefaultPath + this.InputDefaultFileName ) as UnityEngine.TextAsset );
				}
				return this.inputDefaultFile;
			}
		}

		protected virtual string KeyboardDefaultFileName
		{
			get
			{
				return "inputKeyboard";
			}
		}

		private IReadableFile KeyboardDefaultFile
		{
			get
			{
				if( this.keyboardDefaultFile == null )
				{
					this.keyboardDefaultFile = new TextAssetFile( UnityEngine.Resources.Load( this.DefaultPath + this.KeyboardDefaultFileName ) as UnityEngine.TextAsset );
				}
				return this.keyboardDefaultFile;
			}
		}

		protected virtual string GamepadDefaultFileName
		{
			get
			{
				return "inputGamepad";
			}
		}

		private IReadableFile GamepadDefaultFile
		{
			get
			{
				if( this.gamepadDefaultFile == null )
				{
					this.gamepadDefaultFile = new TextAssetFile( UnityEngine.Resources.Load( this.DefaultPath + this.GamepadDefaultFileName ) as UnityEngine.TextAsset );
				}
				return this.gamepadDefaultFile;
			}
		}

		/// <summary>
		/// Unlocks, Quests and Tips use fixed private names that subclasses cannot change.
		/// </summary>
		private string UnlocksDefaultFileName
		{
			get
			{
				return "Unlocks";
			}
		}

		private IReadableFile UnlocksDefaultFile
		{
			get
			{
				if( this.unlocksDefaultFile == null )
				{
					this.unlocksDefaultFile = new TextAssetFile( UnityEngine.Resources.Load( this.DefaultPath + this.UnlocksDefaultFileName ) as UnityEngine.TextAsset );
				}
				return this.unlocksDefaultFile;
			}
		}

		private string QuestsDefaultFileName
		{
			get
			{
				return "Quests";
			}
		}

		private IReadableFile QuestsDefaultFile
		{
			get
			{
				if( this.questsDefaultFile == null )
				{
					this.questsDefaultFile = new TextAssetFile( UnityEngine.Resources.Load( this.DefaultPath + this.QuestsDefaultFileName ) as UnityEngine.TextAsset );
				}
				return this.questsDefaultFile;
			}
		}

		private string TipsFileName
		{
			get
			{
				return "Tips";
			}
		}

		private IReadableFile TipsFile
		{
			get
			{
				if( this.tipsFile == null )
				{
					this.tipsFile = new TextAssetFile( UnityEngine.Resources.Load( this.DefaultPath + this.TipsFileName ) as UnityEngine.TextAsset );
				}
				return this.tipsFile;
			}
		}

		#endregion

		#region Abstracts

		public abstract bool Initialized { get; }
		public abstract JobWorker.ICommand[] Initialize();
		public abstract IWritableFile GetCustomFile( DataFile file );
		public abstract void DeleteCustomFile( DataFile file );
		public abstract string GetCustomPath( DataFile file );
		public abstract IWritableFile GetFile( string fileName );
		public abstract bool ExistsFile( string fileName );
		public abstract bool ExistsCustomFile( DataFile file );

		#endregion

		// interface methods
		public IReadableFile GetFile( DataFile file )
		{
			// The custom file is chosen only when it holds non-empty text; otherwise the bundled
			// default is returned. With ComputerFileProvider, Gamepad, Quests and Tips always fall
			// through to the default, and Arbitrary reaches the default switch and throws.
			if( ExistsCustomFile( file ) )
			{
				return GetCustomFile( file );
			}
			return GetDefaultFile( file );
		}

		/// <summary>
		/// Covers nine types. Arbitrary has no default and throws.
		/// </summary>
		public IReadableFile GetDefaultFile( DataFile file )
		{
			switch( file )
			{
				case DataFile.System:
					return this.SystemDefaultFile;
				case DataFile.Audio:
					return this.AudioDefaultFile;
				case DataFile.Video:
					return this.VideoDefaultFile;
				case DataFile.Input:
					return this.InputDefaultFile;
				case DataFile.Keyboard:
					return this.KeyboardDefaultFile;
				case DataFile.Gamepad:
					return this.GamepadDefaultFile;
				case DataFile.Unlock:
					return UnlocksDefaultFile;
				case DataFile.Quests:
					return this.QuestsDefaultFile;
				case DataFile.Tips:
					return TipsFile;
				default:
					throw new System.InvalidOperationException( "Unknown file type '" + file + "'" );
			}
		}

		// protected methods
		protected void NewFileOpened( DataFile data, IFileWriter file )
		{
			// Called by subclasses for each newly created writer. FileSupervisor reacts by
			// scheduling the writer for periodic saves.
			this.writerAddedSubject.OnNext( new FileMap( data, file ) );
		}

		protected void FileDeleted( DataFile data, IFileWriter file )
		{
			this.fileDeletedSubject.OnNext( new FileMap( data, file ) );
		}

		// events
		public SimpleRx.IObservable<FileMap> OnFileOpened
		{
			get
			{
				return this.writerAddedSubject;
			}
		}

		public SimpleRx.IObservable<FileMap> OnFileDeleted
		{
			get
			{
				return this.fileDeletedSubject;
			}
		}

		public virtual void Dispose()
		{
			// Clears the shared instance so the next Instance access builds a new provider.
			instance = null;
		}
	}
}
