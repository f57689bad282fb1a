/*
 * Runs its event delegates when one of its input buttons is pressed. With local off, it listens
 * while its ancestor menu is current; otherwise it listens only while its own active object is
 * selected in NGUI. In both cases the menu must be visible. Start needs a MenuController in the
 * scene and an ancestor Menu.
 */
using System.Collections.Generic;
using AnimationOrTween;
using QuavoVio.Extensions;
using UnityEngine;

[AddComponentMenu("Heart&Slash/NGUI/Interaction/Custom Key Control")]
public class UICustomKeyControl : MonoBehaviour {
	public bool local = true;
	
	[HideInInspector] public InputButton[] controls = new InputButton[0];
	
	[HideInInspector] public List<EventDelegate> onControlPressed = new List<EventDelegate>();
	
	public EnableCondition ifTargetDisabled;
	public bool deactivateWhenExecuted;
	
	Menu ancestorMenu;
	MenuController menuController;
	
	void Start() {
		menuController = FindObjectOfType<MenuController>();
		ancestorMenu = gameObject.GetComponentInAncestor<Menu>();
	}
	void Update() {
		// Either branch is enough: being selected and active works even when local is false.
		if ( ( !local && menuController.IsCurrent( ancestorMenu ) ) || ( UICamera.selectedObject == gameObject && NGUITools.GetActive( this ) ) ) {
			if ( ancestorMenu.Visible && onControlPressed.Count > 0 && GameInput.WasPressed( controls ) ) {
				ExecuteDelegates();
			}
		}
	}
	void ExecuteDelegates() {
		foreach ( var eventDelegate in onControlPressed ) {
			// Under DoNothing, delegates with a disabled component or inactive object are skipped;
			// otherwise those targets are enabled before execution.
			if ( ifTargetDisabled == EnableCondition.DoNothing && ( !eventDelegate.target.enabled || !eventDelegate.target.gameObject.activeSelf ) ) {
				continue;
			}
			if ( !eventDelegate.target.gameObject.activeSelf ) {
				eventDelegate.target.gameObject.SetActive( true );
			}
			if ( !eventDelegate.isEnabled ) {
				eventDelegate.target.enabled = true;
			}
			eventDelegate.Execute();
		}
		
		// Deactivation happens only after all delegates have run.
		if ( deactivateWhenExecuted ) {
			gameObject.SetActive( false );
		}
	}
}
