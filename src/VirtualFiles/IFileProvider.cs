/*
 * File access keyed by DataFile values or raw file names. Initialize returns commands, and
 * Initialized reports readiness. Readable default files and writable custom files are fetched
 * separately, and file opens and deletes are published as FileMap streams.
 */
using System;
using JobWorker;
using SimpleRx;

namespace VirtualFiles
{
    // Interface for data file handling component.
    public interface IFileProvider
    {
        // --- PROPERTIES ---
        bool Initialized { get; }

        // --- PUBLIC METHODS ---
        ICommand[] Initialize();
        IReadableFile GetFile(DataFile file);
        IReadableFile GetDefaultFile(DataFile file);
        IWritableFile GetCustomFile(DataFile file);
        IWritableFile GetFile(string fileName);
        bool ExistsFile(string fileName);
        bool ExistsCustomFile(DataFile file);
        void DeleteCustomFile(DataFile file);
        string GetCustomPath(DataFile file);
        /// <summary>
        /// SimpleRx.IObservable is fully qualified because both System and SimpleRx are imported,
        /// and each declares an IObservable&lt;T&gt;, so the short name would be ambiguous.
        /// </summary>
        SimpleRx.IObservable<FileMap> OnFileOpened { get; }
        SimpleRx.IObservable<FileMap> OnFileDeleted { get; }
    }
}
