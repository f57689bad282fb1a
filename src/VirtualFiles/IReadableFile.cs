namespace VirtualFiles
{
    // Used to get files from data component, in this set of interface in order to get writable form of file,
    // you should cast the read-only one into a writable one.
    public interface IReadableFile
    {
        string Contents { get; }
        /// <summary>
        /// Exists reports whether the file is present, separate from reading Contents.
        /// </summary>
        bool Exists { get; }
    }
}
