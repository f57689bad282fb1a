// Stand-in for the NGUI interface kit: the event router; it keeps the selected object and turns key presses into messages to the selection.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static UICamera current;

    static GameObject mSelected;
    static UICamera mProcessor;
    static GameObject mPressed;

    /// <summary>
    /// The object keys go to. Changing it sends OnSelect(false) to the old one and OnSelect(true) to the new one.
    /// </summary>
    public static GameObject selectedObject
    {
        get
        {
            if (mSelected == null) mSelected = null; // a destroyed object reads as none
            return mSelected;
        }
        set
        {
            if (mSelected == value) return;
            GameObject old = mSelected;
            mSelected = value;
            Notify(old, "OnSelect", false);
            if (mSelected == value) Notify(value, "OnSelect", true);
        }
    }

    /// <summary>
    /// Sends the message to an active object; an argument of null calls the method without one.
    /// </summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy) return;
        if (obj == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
        else go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Once a frame, by the first live camera: arrow keys and Escape go to the selection as OnKey;
    /// Return (or pad button 0) presses it (OnPress true, then false when let go, and OnClick if it is still selected).
    /// </summary>
    void Update()
    {
        if (!NGUITools.GetActive(mProcessor)) mProcessor = this;
        if (mProcessor != this) return;
        UICamera before = current;
        current = this;

        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.JoystickButton0))
            Notify(mPressed = selectedObject, "OnPress", true);
        if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter) || Input.GetKeyUp(KeyCode.JoystickButton0))
        {
            GameObject go = mPressed;
            mPressed = null;
            Notify(go, "OnPress", false);
            if (go == selectedObject) Notify(go, "OnClick", null);
        }
        SendKey(KeyCode.UpArrow);
        SendKey(KeyCode.DownArrow);
        SendKey(KeyCode.LeftArrow);
        SendKey(KeyCode.RightArrow);
        SendKey(KeyCode.Escape);

        current = before;
    }

    static void SendKey(KeyCode key)
    {
        if (Input.GetKeyDown(key)) Notify(selectedObject, "OnKey", key);
    }
}
