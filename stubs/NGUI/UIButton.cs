// Stand-in for the NGUI interface kit: a button; a click calls its onClick delegates, and its state sets the target widget's colour.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public static UIButton current;

    public GameObject tweenTarget;
    public Color defaultColor = Color.white;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.gray;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// <summary>
    /// Enabled with its collider (if it has one) enabled.
    /// </summary>
    public bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider col = GetComponent<Collider>();
            return col == null || col.enabled;
        }
    }

    void SetColor(Color c)
    {
        GameObject target = tweenTarget != null ? tweenTarget : gameObject;
        UIWidget w = target.GetComponent<UIWidget>();
        if (w != null) w.color = c;
    }

    void OnSelect(bool isSelected)
    {
        if (isEnabled) SetColor(isSelected ? hover : defaultColor);
    }

    void OnPress(bool isPressed)
    {
        if (isEnabled) SetColor(isPressed ? pressed : (UICamera.selectedObject == gameObject ? hover : defaultColor));
    }

    void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        try { EventDelegate.Execute(onClick); }
        finally { current = null; }
    }
}
