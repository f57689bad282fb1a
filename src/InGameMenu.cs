using UnityEngine;

[RequireComponent(typeof(MenuController))]
public class InGameMenu : MonoBehaviour {

    public UpgradeMenu upgradeMenu;
    public StartMenu startMenu;
    MenuController menuController;

	void Start () {
        menuController = GetComponent<MenuController>();
        upgradeMenu.gameObject.SetActive(false);
        startMenu.gameObject.SetActive(false);
	}
	
	void Update () {
        // Only available if the pause menu is not already visible
        if (!this.menuController.MenuDisplayed)
        {
            // Open the pause menu when the back key is pressed
            if (GameInput.WasPressed(InputButton.MenuBack))
            {
                ShowPauseMenu();
            }
            // Open the upgrades menu when the start key is pressed
            else if (Game_Controller.isInControl && GameInput.WasPressed(InputButton.MenuStart))
            {
                // The object is activated first so that Show runs on an active object.
                upgradeMenu.gameObject.SetActive(true);
                upgradeMenu.Show();
            }
        }
	}
    
    public void ShowPauseMenu()
    {
        this.startMenu.gameObject.SetActive(true);
        this.startMenu.Show();
    }
}
