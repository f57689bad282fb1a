/*
 * Keeps six settings files (system, video, audio, input, keyboard, unlocks) as StandardFile
 * objects under the application's persistent data folder, plus any number of extra files fetched
 * by name. Each typed file is created lazily by its property, announced through NewFileOpened, and
 * cached in a field until DeleteCustomFile clears it. Initialize returns one job per typed file so
 * a worker can load their text from disk in order. Any public accessor called before that runs the
 * same jobs synchronously through InitializeImmediately. The initialized flag is raised before the
 * jobs exist, so jobs that call back into GetCustomFile never start a second initialization.
 */
using System.Collections.Generic;
using JobWorker;
using VirtualFiles.Jobs;
using Multiplatform;

namespace VirtualFiles.Computer
{
    public class ComputerFileProvider : FileProvider
    {
        // fields
        private bool initialized = false;

        // working fields
        private StandardFile customSystemFile = null;
        /// <summary>
        /// Each cached file here stays null until its property first opens it. It goes back to null
        /// when DeleteCustomFile removes that file, so the next access builds a new instance.
        /// </summary>
        private StandardFile customAudioFile = null;
        private StandardFile customVideoFile = null;
        private StandardFile customInputFile = null;
        private StandardFile customKeyboardFile = null;
        private StandardFile customUnlockFile = null;


        // properties

        #region Custom file paths

        private string customPath = "/Settings/";

        /// <summary>
        /// The Settings folder under the base path. For a base of &lt;data&gt; this gives
        /// "&lt;data&gt;/Settings/". The typed names below are appended directly, e.g.
        /// "&lt;data&gt;/Settings/SystemSettings.brw".
        /// </summary>
        private string CustomPath
        {
            get
            {
                return BasePath + this.customPath;
            }
        }

        private readonly string systemFileName = "SystemSettings.brw";
        private readonly string videoFileName = "VideoSettings.brw";
        private readonly string audioFileName = "AudioSettings.brw";
        private readonly string inputFileName = "inputSettings.brw";
        private readonly string keyboardFileName = "inputKeyboard.brw";

        /// <summary>
        /// Unlike the other names, this one carries its own folder and is appended to BasePath
        /// rather than CustomPath, giving "&lt;data&gt;/Unlocks/Unlocks.brw".
        /// </summary>
        private readonly string unlocksFileName = "/Unlocks/Unlocks.brw";

        /// <summary>
        /// Unity's per-user writable data folder, read on every access rather than stored.
        /// </summary>
        private string BasePath
        {
            get
            {
                return UnityEngine.Application.persistentDataPath;
            }
        }

        private string SystemCustomPath
        {
            get
            {
                return CustomPath + this.systemFileName;
            }
        }

        private string VideoCustomPath
        {
            get
            {
                return CustomPath + this.videoFileName;
            }
        }

        private string AudioCustomPath
        {
            get
            {
                return CustomPath + this.audioFileName;
            }
        }

        private string InputCustomPath
        {
            get
            {
                return CustomPath + this.inputFileName;
            }
        }

        private string KeyboardCustomPath
        {
            get
            {
                return CustomPath + this.keyboardFileName;
            }
        }

        private string UnlocksCustomPath
        {
            get
            {
                return BasePath + this.unlocksFileName;
            }
        }

        #endregion

        #region Lazy files

        /// <summary>
        /// Creates the file on first access with empty contents. Its text is filled in only when an
        /// initialization job calls Initialize on it, so until then Exists reports false.
        /// </summary>
        private StandardFile CustomSystemFile
        {
            get
            {
                if( this.customSystemFile == null )
                {
                    this.customSystemFile = OpenFile( DataFile.System, SystemCustomPath );
                }
                return this.customSystemFile;
            }
        }

        private StandardFile CustomAudioFile
        {
            get
            {
                if( this.customAudioFile == null )
                {
                    this.customAudioFile = OpenFile( DataFile.Audio, AudioCustomPath );
                }
                return this.customAudioFile;
            }
        }

        private StandardFile CustomVideoFile
        {
            get
            {
                if( this.customVideoFile == null )
                {
                    this.customVideoFile = OpenFile( DataFile.Video, VideoCustomPath );
                }
                return this.customVideoFile;
            }
        }

        private StandardFile CustomInputFile
        {
            get
            {
                if( this.customInputFile == null )
                {
                    this.customInputFile = OpenFile( DataFile.Input, InputCustomPath );
                }
                return this.customInputFile;
            }
        }

        private StandardFile CustomKeyboardFile
        {
            get
            {
                if( this.customKeyboardFile == null )
                {
                    this.customKeyboardFile = OpenFile( DataFile.Keyboard, KeyboardCustomPath );
                }
                return this.customKeyboardFile;
            }
        }

        private StandardFile CustomUnlockFile
        {
            get
            {
                if( this.customUnlockFile == null )
                {
                    this.customUnlockFile = OpenFile( DataFile.Unlock, UnlocksCustomPath );
                }
                return this.customUnlockFile;
            }
        }

        /// <summary>
        /// Every typed file is built here so that each new instance is announced through
        /// NewFileOpened. This lets subscribers such as FileSupervisor start tracking it for
        /// periodic saves.
        /// </summary>
        private StandardFile OpenFile( DataFile dataFile, string newPath )
        {
            var file = new StandardFile( newPath );
            NewFileOpened( dataFile, file );
            return file;
        }

        #endregion

        #region Open files

        /// <summary>
        /// Files fetched through GetFile(string), keyed by the name given. Nothing in this class
        /// ever removes an entry.
        /// </summary>
        private Dictionary<string, StandardFile> rawFiles = new Dictionary<string, StandardFile>();

        #endregion

        // properties
        public override bool Initialized
        {
            get
            {
                return this.initialized;
            }
        }

        // interface methods
        public override ICommand[] Initialize()
        {
            // A second call logs a warning and returns an empty array, so callers that run the
            // result in a loop do nothing.
            if( this.initialized )
            {
                UnityEngine.Debug.LogWarning( "File provider already initializing." );
                return new ICommand[0];
            }
            // Set before the jobs are built or run. Each InitializeFileCommand calls
            // GetCustomFile, which would otherwise call InitializeImmediately and start the whole
            // sequence again.
            this.initialized = true;
            // Jobs run in array order. The system file is loaded first, and
            // ReadSystemConfigCommand comes directly after it, ahead of the other files.
            return new ICommand[]
                {
                    new InitializeFileCommand( this, DataFile.System ),
                    new ReadSystemConfigCommand(),
                    new InitializeFileCommand( this, DataFile.Video ),
                    new InitializeFileCommand( this, DataFile.Audio ),
                    new InitializeFileCommand( this, DataFile.Input ),
                    new InitializeFileCommand( this, DataFile.Keyboard ),
                    new InitializeFileCommand( this, DataFile.Unlock ),
                };
        }

        /// <summary>
        /// Nothing is held open between calls: reads and writes open and close their streams inside
        /// using blocks.
        /// </summary>
        public override void Dispose()
        {
        }

        // custom file operations
        public override IWritableFile GetCustomFile( DataFile file )
        {
            // just in case someone call it before scenes
            // for such cases, we have to initialize the file immediatly
            if( !this.initialized )
            {
                // Runs every initialization job synchronously here, so the returned file already
                // holds its disk contents.
                InitializeImmediately();
            }

            // already created lazily
            switch( file )
            {
                // Each case goes through the lazy property, so the first request for a type also
                // creates and announces its file. Gamepad, Quests, Tips and Arbitrary have no
                // writable copy and land in the throwing default.
                case DataFile.System:
                    return CustomSystemFile;
                case DataFile.Audio:
                    return CustomAudioFile;
                case DataFile.Video:
                    return this.CustomVideoFile;
                case DataFile.Input:
                    return CustomInputFile;
                case DataFile.Keyboard:
                    return CustomKeyboardFile;
                case DataFile.Unlock:
                    return CustomUnlockFile;
                default:
                    throw new System.InvalidOperationException( "Unknown file type '" + file + "'" );
            }
        }

        /// <summary>
        /// Acts only when the cached file has non-empty contents. For a type with no writable copy,
        /// ExistsCustomFile returns false and nothing happens.
        /// </summary>
        public override void DeleteCustomFile( DataFile file )
        {
            if( this.ExistsCustomFile( file ) )
            {
                if( this.GetCustomFile( file ).HasBackup )
                {
                    this.GetCustomFile( file ).DeleteBackup();
                }
                // Removes the disk file after its backup. The switch below then drops the cached
                // instance, so the next GetCustomFile builds a fresh, empty one.
                System.IO.File.Delete( this.GetCustomPath( file ) );

                IFileWriter writer = null;
                switch( file )
                {
                    case DataFile.Audio:
                        writer = this.customAudioFile;
                        this.customAudioFile = null;
                        break;
                    case DataFile.Video:
                        writer = this.customVideoFile;
                        this.customVideoFile = null;
                        break;
                    case DataFile.Input:
                        writer = this.customInputFile;
                        this.customInputFile = null;
                        break;
                    case DataFile.Keyboard:
                        writer = this.customKeyboardFile;
                        this.customKeyboardFile = null;
                        break;
                    case DataFile.Unlock:
                        writer = this.customUnlockFile;
                        this.customUnlockFile = null;
                        break;
                    case DataFile.System:
                        writer = this.customSystemFile;
                        this.customSystemFile = null;
                        break;
                }
                // Subscribers are told the old instance is gone, so FileSupervisor stops tracking
                // and saving it.
                if( writer != null )
                {
                    this.FileDeleted( file, writer );
                }
            }
        }

        // file operations
        public override IWritableFile GetFile( string fileName )
        {
            // just in case someone call it before scenes
            // for such cases, we have to initialize the file immediatly
            if( !this.initialized )
            {
                InitializeImmediately();
            }

            // Repeated requests for one name return the same instance, so every caller shares one
            // set of contents and one dirty flag.
            if( this.rawFiles.ContainsKey( fileName ) )
            {
                return this.rawFiles[fileName];
            }

            // A new name is read from disk synchronously, cached, and announced as Arbitrary,
            // which FileSupervisor saves on its short delay.
            var writer = InitializeFileImmediately( fileName );
            this.rawFiles.Add( fileName, writer );
            NewFileOpened( DataFile.Arbitrary, writer );
            return writer;
        }

        /// <summary>
        /// Builds the file under the Settings folder and runs InitializeRawFileCommand to
        /// completion on the calling thread; because its Begin is synchronous, the loop exits at
        /// once. A missing or unreadable file leaves empty contents.
        /// </summary>
        private StandardFile InitializeFileImmediately( string fileName )
        {
            var file = new StandardFile( CustomPath + fileName );
            var command = new InitializeRawFileCommand( CustomPath + fileName, file );

            command.Begin();
            while( !command.Finished )
            {
                command.Step();
            }


            return file;
        }

        public override bool ExistsFile( string fileName )
        {
            // Checks the disk directly, unlike ExistsCustomFile, which checks loaded contents. A
            // name requested but never saved returns false.
            return System.IO.File.Exists( CustomPath + fileName );
        }

        // methods
        public override bool ExistsCustomFile( DataFile file )
        {
            // just in case someone call it before scenes
            // for such cases, we have to initialize the file immediatly
            if( !this.initialized )
            {
                InitializeImmediately();
            }

            // True when the loaded text is non-empty, not when the disk file exists, so a file
            // whose text is empty counts as absent. Unsupported types return false instead of
            // throwing, which lets FileProvider.GetFile fall back to defaults.
            switch( file )
            {
                case DataFile.System:
                    return CustomSystemFile.Exists;
                case DataFile.Audio:
                    return CustomAudioFile.Exists;
                case DataFile.Video:
                    return this.CustomVideoFile.Exists;
                case DataFile.Input:
                    return CustomInputFile.Exists;
                case DataFile.Keyboard:
                    return CustomKeyboardFile.Exists;
                case DataFile.Unlock:
                    return CustomUnlockFile.Exists;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only maps a type to its path; it creates no file and does not trigger initialization.
        /// Types without a writable copy throw.
        /// </summary>
        public override string GetCustomPath( DataFile file )
        {
            switch( file )
            {
                case DataFile.System:
                    return SystemCustomPath;
                case DataFile.Audio:
                    return AudioCustomPath;
                case DataFile.Video:
                    return this.VideoCustomPath;
                case DataFile.Input:
                    return InputCustomPath;
                case DataFile.Keyboard:
                    return KeyboardCustomPath;
                case DataFile.Unlock:
                    return UnlocksCustomPath;
                default:
                    throw new System.ArgumentOutOfRangeException( "file", "Unsupported data file '" + file.ToString() + "'" );
            }
        }

        // auxiliary methods
        private void InitializeImmediately()
        {
            // Initialize raises the flag before returning, so the GetCustomFile calls made by
            // these jobs see an initialized provider. Each job is begun and stepped until
            // Finished, all on the calling thread.
            foreach( var command in Initialize() )
            {
                command.Begin();
                while( !command.Finished )
                {
                    command.Step();
                }
            }
        }
    }
}
