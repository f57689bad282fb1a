using System;
using Assets.IUnified;

namespace Cinematics.Dialog
{
    /// <summary>
    /// Serialized field that holds a text writer and gives it as ITextWriter through Result.
    /// </summary>
    [Serializable]
    public class ITextWriterProxy : IUnifiedContainer<ITextWriter>
    {
    }
}
