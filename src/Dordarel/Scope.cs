/*
 * Three range choices, Subtree, Ancestor and Scene, numbered 0 to 2.
 */
namespace Dordarel
{
    public enum Scope
    {
        Subtree,
        Ancestor,
        Scene
    }
}
