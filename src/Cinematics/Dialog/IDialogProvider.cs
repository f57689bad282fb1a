/*
 * Looks up a dialog by its string identifier.
 */
namespace Cinematics.Dialog
{
    public interface IDialogProvider
    {
        IDialog GetDialog(string dialogID);
    }
}
