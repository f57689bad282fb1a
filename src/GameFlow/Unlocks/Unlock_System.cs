using System;
using System.Collections.Generic;
using System.Text;
using Achievement;
using GameFlow.Quests;
using Multiplatform;
using UnityEngine;
using VirtualFiles;

namespace GameFlow.Unlocks
{
    /// <summary>
    /// Named counters of the player's progress; a name never set reads 0. Persistent values are
    /// kept in the unlocks file, one "NAME:value" a line over the start values of the default
    /// file, and the file supervisor writes it; the others last until the game closes.
    /// </summary>
    public static class Unlock_System
    {
        // working fields
        private static Dictionary<string, int> savedValues = null;
        private static Dictionary<string, int> sessionValues = new Dictionary<string, int>();

        // properties
        private static Dictionary<string, int> SavedValues
        {
            get
            {
                // Read lazily, so an unlock asked for before SystemsInitializer runs still sees
                // the saved progress.
                if( savedValues == null )
                {
                    ReadProgression();
                }
                return savedValues;
            }
        }

        // methods
        /// <summary>
        /// A value set for this run only hides the saved one until it is set persistently again.
        /// </summary>
        public static Unlock GetUnlock( string name )
        {
            int value;
            if( !sessionValues.TryGetValue( name, out value ) )
            {
                SavedValues.TryGetValue( name, out value );
            }
            return new Unlock( value );
        }

        public static bool IsUnlockSet( string name )
        {
            return GetUnlock( name ).unlock_value != 0;
        }

        /// <summary>
        /// With synch_to_steam the value goes to the unlocks file (where the platform allows
        /// saving) and the quests it completes to the platform's achievements; without it the
        /// value lasts for this run only.
        /// </summary>
        public static void SetUnlock( string name, int value, bool synch_to_steam = true )
        {
            if( synch_to_steam )
            {
                sessionValues.Remove( name );
                SavedValues[name] = value;
                SaveProgression();
                UploadAchievements( name );
            }
            else
            {
                sessionValues[name] = value;
            }
        }

        public static void IncrementUnlock( string name, bool synch_to_steam = true )
        {
            SetUnlock( name, GetUnlock( name ).unlock_value + 1, synch_to_steam );
        }

        /// <summary>
        /// Reads the start values, then the player's file over them; a file that cannot be read
        /// gives way to its backup, and a bad backup to the start values alone. Values set for
        /// this run only are kept.
        /// </summary>
        public static void ReadProgression()
        {
            var values = ReadDefaultProgression();
            var fileProvider = FileProvider.Instance;

            if( fileProvider.ExistsCustomFile( DataFile.Unlock ) )
            {
                var file = fileProvider.GetCustomFile( DataFile.Unlock );
                if( !ReadProgression( file.Contents, values ) )
                {
                    if( file.HasBackup )
                    {
                        Debug.LogWarning( "Error loading unlocks. Loading backup." );
                        if( !ReadProgression( file.Backup, values ) )
                        {
                            Debug.LogWarning( "Error loading unlocks backup. Loading default values." );
                        }
                    }
                    else
                    {
                        Debug.LogWarning( "Error loading unlocks. No backup present. Loading default values." );
                    }
                }
            }
            else
            {
                Debug.Log( "No saved unlocks found. Loading default values." );
            }

            savedValues = values;
        }

        /// <summary>
        /// Back to the start values: this run's values are dropped, and the unlocks file and its
        /// backup are deleted so no later read can bring the old progress back.
        /// </summary>
        public static void ResetProgression()
        {
            sessionValues.Clear();
            savedValues = ReadDefaultProgression();

            var fileProvider = FileProvider.Instance;
            if( System.IO.File.Exists( fileProvider.GetCustomPath( DataFile.Unlock ) ) )
            {
                fileProvider.DeleteCustomFile( DataFile.Unlock );
            }
            else if( fileProvider.ExistsCustomFile( DataFile.Unlock ) )
            {
                // Never written yet: the contents waiting to be written become the start values.
                SaveProgression();
            }
        }

        // auxiliary methods
        private static void SaveProgression()
        {
            if( !Platform.Current.CanSave )
            {
                return;
            }

            using( new InvariantCulture() )
            {
                StringBuilder sb = new StringBuilder();
                foreach( var pair in SavedValues )
                {
                    sb.AppendLine( pair.Key + ":" + pair.Value );
                }
                // Marks the file dirty only when the text changed; the supervisor writes it later.
                FileProvider.Instance.GetCustomFile( DataFile.Unlock ).ModifyContents( sb.ToString() );
            }
        }

        private static void UploadAchievements( string name )
        {
            // The demo has no achievements.
            if( !Platform.Current.CanUnlockAchievements )
            {
                return;
            }

            var service = new AchievementProvider().GetService();
            foreach( var quest in QuestSystem.GetAllQuests() )
            {
                if( quest.Unlock == name && quest.IsComplete && service.MustBeUploaded( quest ) )
                {
                    service.UploadAchievement( quest );
                }
            }
        }

        private static Dictionary<string, int> ReadDefaultProgression()
        {
            var values = new Dictionary<string, int>();
            var file = FileProvider.Instance.GetDefaultFile( DataFile.Unlock );
            if( !file.Exists || !ReadProgression( file.Contents, values ) )
            {
                Debug.LogError( "Error loading default unlocks. Please, check your installation." );
            }
            return values;
        }

        /// <summary>
        /// Lines are "NAME:value"; blank lines and lines starting with # are skipped. The values
        /// go into values only when every line reads, e.g. "JUMPS:12" sets JUMPS to 12.
        /// </summary>
        private static bool ReadProgression( string text, Dictionary<string, int> values )
        {
            var read = new Dictionary<string, int>();
            using( new InvariantCulture() )
            {
                string[] lines = text.Split( new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries );
                for( int i = 0; i < lines.Length; ++i )
                {
                    var line = lines[i].Trim();
                    if( line.Length == 0 || line.StartsWith( "#" ) )
                    {
                        continue;
                    }

                    // The last colon splits, so a name holding a colon still reads.
                    int separator = line.LastIndexOf( ':' );
                    int value;
                    if( separator <= 0 || !int.TryParse( line.Substring( separator + 1 ).Trim(), out value ) )
                    {
                        Debug.LogError( "Invalid unlock entry '" + line + "'" );
                        return false;
                    }
                    read[line.Substring( 0, separator ).Trim()] = value;
                }
            }

            foreach( var pair in read )
            {
                values[pair.Key] = pair.Value;
            }
            return true;
        }
    }
}
