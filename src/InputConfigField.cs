/*
 * Shows the current binding of one InputButton on a device and opens the shared input entry menu
 * to rebind it. Refresh stores the device and writes the first name of that control's group into
 * the label. Configure hands that device, the control and this field to the entry menu, so Refresh
 * must run first for the menu to get a device.
 */
using Dordarel;
using PlatformIndependent.Input;
using UnityEngine;
using Multiplatform;

public class InputConfigField : MonoBehaviour
{
	[SerializeField] private UILabel label;
	public InputButton control;
	[SerializeField] private InputConfiguration inputConfiguration;
	[SerializeField] private InputEntryMenu inputEntryMenu;
	private LabelTranslator labelTranslator;

	/// <summary>
	/// Adds a LabelTranslator to the label's object on first use and reuses it afterwards.
	/// </summary>
	private LabelTranslator LabelTranslator
	{
		get
		{
			if(!labelTranslator)
			{
				labelTranslator = label.gameObject.AddComponent<LabelTranslator>();
			}
			return labelTranslator;
		}
	}

	private InputEntryMenuImpl InputEntryMenu
	{
		get
		{
			return inputEntryMenu.Implementation;
		}
	}

	[ContextMenu("Capture Dependencies")]
	private void Reset()
	{
		if(label == null) // Required
		{
			var box = this.GetOrAddChild("Box");
			var key = box.GetOrAddChild("Key");
			label = key.GetOrAddComponent<UILabel>();
		}

		if(inputConfiguration == null)
		{
			inputConfiguration = this.FindClosestComponent<InputConfiguration>(Scope.Ancestor);
			if(inputConfiguration == null)
			{
				Debug.LogError("Missing InputConfiguration component in ancestor");
			}
		}

		if(inputEntryMenu == null)
		{
			inputEntryMenu = this.FindClosestComponent<InputEntryMenu>(Scope.Scene);
			if(inputEntryMenu == null)
			{
				Debug.LogError("Missing InputEntryMenu component in scene");
			}
		}
	}

	private IVirtualInputDevice device;
	public void Refresh(IVirtualInputDevice device)
	{
		this.device = device;
		var group = this.device.GetControl(control);
		// The label is blank when the device reports no names for this control.
		LabelTranslator.Text = group.Names.Length > 0? group.Names[0] : string.Empty;
	}

	public void Configure()
	{
		InputEntryMenu.gameObject.SetActive(true);
		InputEntryMenu.Show();
		InputEntryMenu.device = device;
		InputEntryMenu.gameButton = control;
		InputEntryMenu.field = this;
	}
}
