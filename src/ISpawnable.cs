/// <summary>
/// Spawnable object that exposes an integer danger level.
/// </summary>
public interface ISpawnable
{
    // --- PROPERTIES ---
    int DangerLevel { get; }
}
