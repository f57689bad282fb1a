namespace PlatformIndependent.Input
{
    /// <summary>
    /// One physical control of a platform (a key, an axis direction, a pad control) as the
    /// platform-independent code passes it around; each platform's devices cast it back to their
    /// own kind (PlatformControlImpl on the PC).
    /// </summary>
    public interface PlatformControl
    {
    }
}
