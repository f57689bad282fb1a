using UnityEngine;

/// <summary>
/// One piece of an enemy's build, a direct child of the enemy. Its own object holds the states it
/// brings (EnemyState components, sorted by their type when the enemy sets the part up), and each
/// part_ transform is a visible piece that the enemy moves onto its matching position_ bone.
/// </summary>
public class EnemyPart : MonoBehaviour
{
    /// <summary>
    /// The enemy wearing this part; null while the part is only shown (gallery, pickups).
    /// </summary>
    public Enemy_CharacterController enemy;

    /// <summary>
    /// A unique part appears at most uniqueInstances times among the enemies one spawner creates.
    /// </summary>
    public bool uniquePart;
    public int uniqueInstances = 1;

    /// <summary>
    /// When set, the bone's own visible pieces are hidden before this part's piece takes its place.
    /// </summary>
    public bool disableOthers;

    public Transform part_head;
    public Transform part_upperBody;
    public Transform part_lowerBody;
    public Transform part_rightArm;
    public Transform part_rightForeArm;
    public Transform part_rightHand;
    public Transform part_rightLeg;
    public Transform part_rightForeLeg;
    public Transform part_rightFoot;
    public Transform part_leftArm;
    public Transform part_leftForeArm;
    public Transform part_leftHand;
    public Transform part_leftLeg;
    public Transform part_leftForeLeg;
    public Transform part_leftFoot;

    /// <summary>
    /// Called once the enemy has set the part up: enemy is assigned, the states are registered and
    /// the pieces sit on the enemy's bones.
    /// </summary>
    public virtual void SetPart()
    {
    }

    /// <summary>
    /// Prepares the pieces for display only (the enemy gallery): their colliders and behaviours
    /// are switched off and their bodies made kinematic, so nothing on them acts or collides.
    /// </summary>
    public void SetUpForDictionary()
    {
        foreach (Transform piece in new Transform[] { part_head, part_upperBody, part_lowerBody,
            part_rightArm, part_rightForeArm, part_rightHand, part_rightLeg, part_rightForeLeg, part_rightFoot,
            part_leftArm, part_leftForeArm, part_leftHand, part_leftLeg, part_leftForeLeg, part_leftFoot })
        {
            if (piece)
            {
                foreach (Collider c in piece.GetComponentsInChildren<Collider>(true))
                {
                    c.enabled = false;
                }
                foreach (MonoBehaviour b in piece.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    b.enabled = false;
                }
                foreach (Rigidbody r in piece.GetComponentsInChildren<Rigidbody>(true))
                {
                    r.isKinematic = true;
                }
            }
        }
    }
}
