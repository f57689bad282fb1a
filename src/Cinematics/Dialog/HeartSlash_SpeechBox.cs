/*
 * Adapts the generic speech box to this game's input. Start passes three checks to Configure.
 * Speed-up uses IsPressed and return-to-normal uses WerePressed, both on soft attack and menu
 * accept. Continue uses WasPressed on cancel, soft attack or accept, and is blocked while a found
 * MenuController reports a displayed menu.
 */
namespace Cinematics.Dialog
{

    using UnityEngine;

    public class HeartSlash_SpeechBox : SpeechBox
    {

        MenuController menuController;

        private void Start()
        {
            Configure(SpeedUpDialog, ReturnToNormalSpeedDialog, ContinueDialog);
        }

        bool SpeedUpDialog()
        {
            return GameInput.IsPressed(InputButton.AttackSoft, InputButton.MenuAccept);
        }

        bool ReturnToNormalSpeedDialog()
        {
            return GameInput.WerePressed(InputButton.AttackSoft, InputButton.MenuAccept);
        }

        bool ContinueDialog()
        {

            // The controller is found lazily and cached. The search repeats while none exists or
            // after the cached one is destroyed, since a destroyed Unity object also tests false.
            if (!menuController)
            {
                menuController = FindObjectOfType<MenuController>();
            }

            return 
                ( !menuController || !menuController.MenuDisplayed ) &&
                GameInput.WasPressed(InputButton.MenuCancel, InputButton.AttackSoft, InputButton.MenuAccept);

        }

    }

}
