/// <summary>
/// The kind the Quassy boss's states share: an advanced enemy state (its own timing, tracking and
/// animation), which each state specialises.
/// </summary>
public class Quassy_State : Enemy_AdvancedState
{
}
