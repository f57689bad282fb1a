/*
 * Takes its entry out of keyboard navigation. On Start it deactivates itself and points each
 * neighbour that led to it past it instead. Each rewiring also asks the parent grid to re-lay out.
 */
using UnityEngine;

public class HelpMenuEntry : MonoBehaviour
{
    UIFilledGrid parentGrid;
    UIFilledGrid ParentGrid
    {
        get
        {
            // The parent's UIFilledGrid is looked up once and then cached.
            if (this.parentGrid == null)
            {
                this.parentGrid = this.transform.parent.GetComponent<UIFilledGrid>();
            }
            return this.parentGrid;
        }
    }

    void Start()
    {
        gameObject.SetActive(false);

        var keyboard = this.GetComponent<UIButtonKeys>();
        BypassTarget(keyboard.selectOnUp, keyboard);
        BypassTarget(keyboard.selectOnDown, keyboard);
        BypassTarget(keyboard.selectOnLeft, keyboard);
        BypassTarget(keyboard.selectOnRight, keyboard);
    }

    void BypassTarget(UIButtonKeys keys, UIButtonKeys toBypass)
    {
        // Missing neighbours are skipped. Unity's bool conversion also treats destroyed ones as
        // missing.
        if (!keys)
            return;

        if (keys.selectOnUp == toBypass)
            keys.selectOnUp = toBypass.selectOnUp;
        if (keys.selectOnDown == toBypass)
            keys.selectOnDown = toBypass.selectOnDown;
        if (keys.selectOnLeft == toBypass)
            keys.selectOnLeft = toBypass.selectOnLeft;
        if (keys.selectOnRight == toBypass)
            keys.selectOnRight = toBypass.selectOnRight;

        this.ParentGrid.repositionNow = true;
    }

    public void ShowHelp()
    {
    }
}
