using System;
using Assets.IUnified;

namespace Cinematics.Dialog
{
    /// <summary>
    /// Serialized field that holds a text area and gives it as ITextArea through Result.
    /// </summary>
    [Serializable]
    public class ITextAreaProxy : IUnifiedContainer<ITextArea>
    {
    }
}
