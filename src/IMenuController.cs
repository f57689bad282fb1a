/// <summary>
/// Shows a given menu, with a flag for hiding the previous one, or hides a menu.
/// </summary>
public interface IMenuController
{
    void ShowMenu(Menu menu, bool hidePrevious);

    void HideMenu();
}
