using System;

namespace VirtualFiles
{
    // This object represents IO side of file (where all operation are handled when changes should be made to file)
    public interface IFileWriter
    {
        // Function is called by file when modification are made to data, and when
        // contents should be saved on permanent medium.
        void SaveContents(Action onComplete, Action onError);

        // This property is a test property, which lets know if file was modified and set to save again
        // This information is useful in context of when IO operations take place and consequent
        // write calls are made (while previous is till not processed)
        bool IsDirty { get; }
    }
}
