using UnityEngine;

public class Dog_Controller : Telly_Controller {

    /// <summary>
    /// Only used for editor utilities, gives character part the possibility to change his character selection prefab back to dog
    /// </summary>
    public GameObject dogCharacterPrefab;

    /// <summary>
    /// Overrides the ground attack state is given to this public variable
    /// </summary>
    public CharacterAttackState attackGroundOverride;

    /// <summary>
    /// Overrides the air attack state is given to this public variable
    /// </summary>
    public CharacterAttackState attackAirOverride;
}
