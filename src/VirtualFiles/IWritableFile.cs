namespace VirtualFiles
{    // Read-write version of file returned from 'data service'
    // Can be obtained from 'GetCustomFile'
    public interface IWritableFile : IReadableFile
    {
        // Initializes this file and creates default content for that file (saves it to disk)
        void Initialize(string text);

        // Replaces the contents of the file and marks it dirty (to be saved)
        void ModifyContents(string text);

        // Test whether backup was made (to verify if file is corrupt)
        bool HasBackup { get; }

        // get cleaned up backup data (if corrupt (you could later make it usable?))
        string Backup { get; }

        // Function to remove a backup from disk
        void DeleteBackup();
    }
}
