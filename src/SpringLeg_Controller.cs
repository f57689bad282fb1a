using UnityEngine;

/// <summary>
/// Main part controller for spring leg - moves spring on jump, allows to jump higher.
/// </summary>
public class SpringLeg_Controller : CollectiblePart
{
    /// <summary>
    /// Character state that implements spring jump.
    /// </summary>
    public SpringLeg_SpringJump_State jumpState;

    /// <summary>
    /// Left spring GameObject.
    /// </summary>
    public GameObject springLeft;

    /// <summary>
    /// Right spring GameObject.
    /// </summary>
    public GameObject springRight;

    /// <summary>
    /// Local Y position of the spring GameObject when character is not jumping.
    /// </summary>
    public float springLocalY;

    /// <summary>
    /// Local Y position of the spring GameObject when character is jumping.
    /// </summary>
    public float springLocalYJump;

    /// <summary>
    /// Left foot GameObject.
    /// </summary>
    public GameObject footLeft;

    /// <summary>
    /// Right foot GameObject.
    /// </summary>
    public GameObject footRight;

    /// <summary>
    /// Local Y position of foot GameObject when character is not jumping.
    /// </summary>
    public float footLocalY;

    /// <summary>
    /// Local Y position of foot GameObject when character is jumping.
    /// </summary>
    public float footLocalYJump;

    /// <summary>
    /// Spring timer - how far the spring and foot objects have been moved.
    /// </summary>
    public float springTimer; //< The timer the spring did last move 

    /// <summary>
    /// Time it takes to compress the spring 
    /// </summary>
    public float springTime = 0.3f;

    /// <summary>
    /// Only jumpState.jumpSpeed can be upgraded on this part.
    /// </summary>
    protected override IUpgradableValue[] UpgradeValues
    {
        get
        {
            return new IUpgradableValue[]
			{
                jumpState.jumpSpeed
            };
        }
    }

    /// <summary>
    /// springTimer goes up to springTime while the spring jump state is active and goes back down
    /// to 0 otherwise. Both directions are scaled by the player's speedFactor.
    /// </summary>
    public override void UpdatePart()
    {
        base.UpdatePart();
        //update spring movement only in game mode - spring should not move when UI is shown
        if (!isCollectible)
        {

            //move spring up when jump state is active, should return to default position when jump ends
            Player_CharacterController player = transform.parent.GetComponent<Player_CharacterController>();
            if (player.currentState == gameObject.GetComponent<SpringLeg_SpringJump_State>())
            {

                springTimer += Time.deltaTime * player.speedFactor;
                springTimer = Mathf.Min(springTimer, springTime);
            }
            else
            {
                springTimer -= Time.deltaTime * player.speedFactor;
                springTimer = Mathf.Max(springTimer, 0);
            }
        }
        else
        {
            //if part is not collected, spring should return to default position 
            springTimer -= Time.deltaTime;
            springTimer = Mathf.Max(springTimer, 0);
        }

        //update position of the spring and foot
        if (springTimer >= 0)
        {

            Vector3 tmp = springLeft.transform.localPosition;
            // The value springTimer / springTime is the compression progress. For example, a timer
            // of 0.15 with a springTime of 0.3 puts every piece halfway between its rest and jump
            // positions.
            tmp.y = Mathf.Lerp(springLocalY, springLocalYJump, Mathf.Min(1, springTimer / springTime));
            springLeft.transform.localPosition = tmp;

            tmp = springRight.transform.localPosition;
            tmp.y = Mathf.Lerp(springLocalY, springLocalYJump, Mathf.Min(1, springTimer / springTime));
            springRight.transform.localPosition = tmp;

            //y scale should be scaled down slightly at start
            tmp = springLeft.transform.localScale;
            // The spring's Y scale goes from 0.5 at rest to 1 during the jump.
            tmp.y = Mathf.Lerp(.5f, 1, Mathf.Min(1, springTimer / springTime));
            springLeft.transform.localScale = tmp;

            tmp = springRight.transform.localScale;
            tmp.y = Mathf.Lerp(.5f, 1, Mathf.Min(1, springTimer / springTime));
            springRight.transform.localScale = tmp;

            tmp = footLeft.transform.localPosition;
            tmp.y = Mathf.Lerp(footLocalY, footLocalYJump, Mathf.Min(1, springTimer / springTime));
            footLeft.transform.localPosition = tmp;

            tmp = footRight.transform.localPosition;
            tmp.y = Mathf.Lerp(footLocalY, footLocalYJump, Mathf.Min(1, springTimer / springTime));
            footRight.transform.localPosition = tmp;

        }

    }
}
