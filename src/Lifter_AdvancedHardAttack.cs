/*
 * Stricter variant of the lifter attack that scores only when all three driven limb ends are at
 * nearly the same height, and that resets the enemy's Lifter_Positioner to its default when its
 * advanced state is set.
 */
using UnityEngine;

public class Lifter_AdvancedHardAttack : Lifter_AdvancedAttack
{
    public override float ValueState()
    {
        //  check if player is near its joints 


        if (!part)
        {
            this.part = GetComponent<EnemyPart>();
        }

        if (enemy && enemy.isInCamera())
        {
            //get if enemy is near player 

            bool nearPlayer = false;

            //check feet height for free state 

            float minHeight = Mathf.Min(part.part_leftFoot.position.y, part.part_rightHand.position.y, part.part_leftHand.position.y);
            float maxHeight = Mathf.Max(part.part_leftFoot.position.y, part.part_rightHand.position.y, part.part_leftHand.position.y);

            // The spread of the three end heights must be under 0.1 world units: heights of 0.00,
            // 0.05 and 0.08 give 0.08 and pass, while 0.00 and 0.20 give 0.20 and score 0.
            if (maxHeight - minHeight < 0.1f)
            {
                foreach (var att in attacks)
                {
                    // The || operator short-circuits here, so attacks after the first one that
                    // finds the player are not checked.
                    nearPlayer = nearPlayer || att.CheckPlayerAtCollision();
                }

                if (nearPlayer)
                {
                    return Random.Range(standardValuation / 2, standardValuation);
                }

                return 0;
            }
            else
            {
                return 0;
            }
        }
        return 0;
    }

    public override void SetAdvancedState()
    {
        enemy.GetComponent<Lifter_Positioner>().SetDefault();
    }
}
