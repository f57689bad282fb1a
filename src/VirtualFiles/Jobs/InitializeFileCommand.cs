/*
 * Loads one typed file's text from disk into the provider's writable file in a single Begin call.
 * A missing disk file keeps the file's current contents. A read failure falls back to the .bak
 * copy, or to empty text when there is no backup. Status is Running before Begin, Success after a
 * clean read and Failure after an exception, so Finished is true as soon as Begin returns.
 */
using JobWorker;

namespace VirtualFiles.Jobs
{
    public class InitializeFileCommand : ICommand, IJob
    {
        // fields
        private DataFile dataFile;
        private IFileProvider fileProvider;

        // working fields
        private string path = null;
        private IWritableFile file = null;

        private bool began = false;
        private bool fileRead = false;

        // constructors
        public InitializeFileCommand( IFileProvider fileProvider, DataFile dataFile )
        {
            this.fileProvider = fileProvider;
            this.dataFile = dataFile;
        }

        // interface implementors
        public Status Status
        {
            get
            {
                if( fileRead )
                {
                    return Status.Success;
                }

                if( began )
                {
                    return Status.Failure;
                }

                return Status.Running;
            }
        }

        public void Begin()
        {
            began = true;
            path = fileProvider.GetCustomPath( dataFile );
            file = fileProvider.GetCustomFile( dataFile );
            try
            {
                if( System.IO.File.Exists( path ) )
                {
                    using( System.IO.StreamReader sr = System.IO.File.OpenText( path ) )
                    {
                        file.Initialize( sr.ReadToEnd() );
                    }
                }
                else
                {
                    UnityEngine.Debug.LogWarning( "No file " + dataFile + " at path '" + path + "'" );
                    // Re-initializing with its own contents keeps whatever the file already held,
                    // which is empty for a newly created file. Exists then stays false and readers
                    // get the defaults.
                    file.Initialize( file.Contents );
                }
                fileRead = true;
            }
            catch( System.Exception ex )
            {
                fileRead = false;
                UnityEngine.Debug.LogError( "Error initializing file " + dataFile + " at '" + path + "': " + System.Environment.NewLine + ex.Message );
                // Recovering from the backup still reports Failure, because fileRead stays false.
                if( file.HasBackup )
                {
                    file.Initialize( file.Backup );
                }
                else
                {
                    file.Initialize( string.Empty );
                }
            }
        }

        public bool Step()
        {
            return true;
        }

        public bool Finished
        {
            get
            {
                return this.Status != Status.Running;
            }
        }
    }
}
