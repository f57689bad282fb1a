/*
 * Holds one file's text in memory with a dirty flag and writes it to disk on request. Initialize
 * loads text without marking the file dirty, ModifyContents marks it dirty only when the text
 * changes, and SaveContents clears the flag after a successful write. Before overwriting an
 * existing file, it copies the old one to a .bak beside it. Loaders read that copy back through
 * Backup when the main file fails to read.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using LitJson;
using VirtualFiles;

namespace VirtualFiles
{
    public class StandardFile : VirtualFiles.IFileWriter, IReadableFile, IWritableFile
    {
        // fields
        private string filePath;

        // working fields
        private bool dirty;
        private string contents = string.Empty;

        // methods
        public StandardFile( string path )
        {
            filePath = path;
        }

        // properties
        public string Contents
        {
            get
            {
                return this.contents;
            }
        }

        private string BackupPath
        {
            get
            {
                return filePath + ".bak";
            }
        }

        public bool IsDirty
        {
            get
            {
                return dirty;
            }
            private set
            {
                this.dirty = value;
            }
        }

        // interface methods
        public void Initialize( string text )
        {
            this.contents = text;
        }

        public void ModifyContents( string text )
        {
            // Setting the same text again keeps the file clean, so no save is scheduled for it.
            if( this.contents == text )
            {
                return;
            }

            this.IsDirty = true;
            this.contents = text;
        }

        // IExistable
        public bool Exists
        {
            get
            {
                // Existence means loaded non-empty text, not a file on disk, so an empty file
                // counts as absent.
                return !string.IsNullOrEmpty( contents );
            }
        }

        public void SaveContents( Action onComplete, Action onError )
        {
            try
            {
                // A first save creates any missing folders and writes with no backup. Later saves
                // back up the previous file first.
                if( !File.Exists( filePath ) )
                {
                    // create new
                    CreateNew();
                }
                else
                {
                    // keep previous file in a backup
                    SaveBackup();

                    // write current settings to file
                    using( StreamWriter sw = new StreamWriter( filePath, false, Encoding.UTF8 ) )
                    {
                        sw.Write( this.contents );
                    }
                }
                // Reached only when every write step succeeded. On any exception the flag stays
                // set and onError runs, so the file is written again later.
                this.IsDirty = false;
            }
            catch( IOException ex )
            {
                UnityEngine.Debug.LogError( "Error writing to file '" + filePath + "': " + ex.Message );
                onError.Invoke();
                return;
            }
            catch( Exception ex )
            {
                UnityEngine.Debug.LogError( "Error writing to file '" + filePath + "': " + ex.Message );
                onError.Invoke();
                return;
            }

            // onComplete runs outside the try, so an exception it throws reaches the caller
            // instead of being reported as a write error.
            onComplete.Invoke();
        }

        private void CreateNew()
        {
            FileInfo file = new FileInfo( filePath );
            if( !file.Directory.Exists )
            {
                CreateHierarchy( file.Directory );
            }
            using( StreamWriter sw = File.CreateText( filePath ) )
            {
                sw.Write( this.contents );
            }
        }

        private void SaveBackup()
        {
            // Overwrites any earlier backup, so only the version from before this save is kept.
            File.Copy( filePath, BackupPath, true );
        }

        /// <summary>
        /// Creates missing ancestors from the top down by recursing to the first parent that
        /// exists.
        /// </summary>
        private void CreateHierarchy( DirectoryInfo dir )
        {
            var parent = dir.Parent;
            if( !parent.Exists )
            {
                CreateHierarchy( parent );
            }
            dir.Create();
        }

        public bool HasBackup
        {
            get
            {
                return File.Exists( BackupPath );
            }
        }

        public string Backup
        {
            get
            {
                string backup;
                using( StreamReader reader = new StreamReader( File.OpenRead( BackupPath ) ) )
                {
                    backup = reader.ReadToEnd();
                }
                return backup;
            }
        }

        public void DeleteBackup()
        {
            if( this.HasBackup )
            {
                File.Delete( this.BackupPath );
            }
        }
    }
}
