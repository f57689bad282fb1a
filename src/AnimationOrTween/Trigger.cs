namespace AnimationOrTween
{
    #region Enums

    public enum Trigger
    {
        /// <summary>
        /// Trailing comments mark each trigger as MonoBehaviour- or Collider-based, and member
        /// order fixes the integers.
        /// </summary>
        OnClick, //	MonoBehaviour
        OnHover, //	Collider
        OnPress, //	Collider
        OnHoverTrue, //	MonoBehaviour
        OnHoverFalse, //	Collider
        OnPressTrue, //	Collider
        OnPressFalse, //	Collider
        OnActivate, //	MonoBehaviour
        OnActivateTrue, //	MonoBehaviour
        OnActivateFalse, //	MonoBehaviour
        OnDoubleClick, //	MonoBehaviour
        OnSelect, //	Collider
        OnSelectTrue, //	Collider
        OnSelectFalse //	Collider
    }

    #endregion
}
