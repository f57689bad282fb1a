/*
 * Disable choices, with DisableAfterReverse at -1, DoNotDisable at 0 and DisableAfterForward at
 * +1.
 */
namespace AnimationOrTween
{
    public enum DisableCondition
    {
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1
    }
}
