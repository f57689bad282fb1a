/*
 * Reads a file fetched by name from the given path into a writable file in one Begin call. A
 * missing file and a read failure both leave empty contents, and no backup is tried. Only the
 * failure case logs an error and reports Failure. Status is Running until Begin runs, so Finished
 * is true once it returns.
 */
using JobWorker;

namespace VirtualFiles.Jobs
{
    public class InitializeRawFileCommand : ICommand, IJob
    {
        // fields
        private string path;

        // working fields
        private IWritableFile file = null;

        private bool began = false;
        private bool fileRead = false;

        // constructors
        public InitializeRawFileCommand( string path, IWritableFile file )
        {
            this.path = path;
            this.file = file;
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
            // Checked after the try, so Success is set only when no exception was thrown.
            var error = false;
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
                    file.Initialize( string.Empty );
                }
            }
            catch( System.Exception ex )
            {
                error = true;
                UnityEngine.Debug.LogError( "Error initializing file '" + path + "': " + ex.Message );
                file.Initialize( string.Empty );
            }

            if( !error )
            {
                fileRead = true;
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
