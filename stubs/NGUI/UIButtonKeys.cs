// Stand-in for the NGUI interface kit: key navigation; an arrow key moves the selection to the linked neighbour.
using UnityEngine;

public class UIButtonKeys : MonoBehaviour
{
    public bool startsSelected;
    public UIButtonKeys selectOnUp;
    public UIButtonKeys selectOnDown;
    public UIButtonKeys selectOnLeft;
    public UIButtonKeys selectOnRight;

    void OnEnable()
    {
        SelectIfFirst();
    }

    void Start()
    {
        SelectIfFirst();
    }

    // Takes the selection when it starts selected and nothing active is selected yet.
    void SelectIfFirst()
    {
        GameObject selected = UICamera.selectedObject;
        if (startsSelected && (selected == null || !NGUITools.GetActive(selected))) UICamera.selectedObject = gameObject;
    }

    void OnKey(KeyCode key)
    {
        if (!enabled || !NGUITools.GetActive(gameObject)) return;
        UIButtonKeys next = null;
        switch (key)
        {
            case KeyCode.UpArrow: next = selectOnUp; break;
            case KeyCode.DownArrow: next = selectOnDown; break;
            case KeyCode.LeftArrow: next = selectOnLeft; break;
            case KeyCode.RightArrow: next = selectOnRight; break;
        }
        if (next != null) UICamera.selectedObject = next.gameObject;
    }
}
