namespace Multiplatform
{
    public enum PurchaseMode
    {
        /// <summary>
        /// Call is zero, so an unset PurchaseMode selects the console flow.
        /// </summary>
        Call, // Console
        Web,  // PC
        Menu, // Call from game menu
    }
}
