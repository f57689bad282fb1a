using UnityEngine;

// Interface for objects that can be activated
public interface IActivable
{
    /// <summary>
    /// Activate and Deactivate are paired, and each receives the GameObject involved.
    /// </summary>
    void Activate(GameObject go);

    void Deactivate(GameObject go);
}
