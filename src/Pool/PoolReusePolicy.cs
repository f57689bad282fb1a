namespace Pool
{
    public enum PoolReusePolicy
    {
        /// <summary>
        /// None is the zero default; Resize and RecycleOldest must be chosen explicitly.
        /// </summary>
        None,       // Do Not touch if not find free object
        Resize,     // Double if cannot find a free object
        RecycleOldest // Recycle the oldest object to get a new one
    }
}
