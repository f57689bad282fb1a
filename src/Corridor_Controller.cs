/*
 * Links two door controllers across a corridor and decides which side's room the player or an
 * enemy is in, and gives distance-based blend amounts. A throttled FixedUpdate opens the corridor
 * through the level controller when either door allows opening, and closes it when both doors
 * allow closing. Locking closes the corridor and locks both doors. Start reports the corridor as
 * closed, then unlocks it unless Locked was already assigned.
 */
using System;
using UnityEngine;

public class Corridor_Controller : MonoBehaviour
{
    public float spawn_Probability = 1.0f;

    public Door_Controller from;
    public Door_Controller to;

    /// <summary>
    /// Static, so one reach is shared by every corridor; it is used as the cutoff radius and as the
    /// scale of both amount ramps.
    /// </summary>
    public static float distance = 10.0f;

    public Action OnCrossed { get; set; }

    private bool crossed = false;

    /// <summary>
    /// One-way latch: once it is true, later sets are ignored, and OnCrossed fires only on that
    /// first change to true.
    /// </summary>
    public bool Crossed
    {
        get { return crossed; }
        set
        {
            if (!crossed)
            {
                if (value)
                {
                    crossed = value;
                    if(OnCrossed != null) OnCrossed();
                }
            }
        }
    }

    /// <summary>
    /// Returns null when the player is farther than distance along the corridor's right axis
    /// (squared values are compared, which avoids a square root). Otherwise it returns the room
    /// whose right-axis direction makes the smaller angle with the player's offset; a tie goes to
    /// from.
    /// </summary>
    public virtual Room_Controller GetRoom()
    {
        float distanceVector = Vector3.Project(Level_Controller.player.transform.position - transform.position, transform.right).sqrMagnitude;
        if (distanceVector > distance * distance)
        {
            return null;
        }

        Vector3 fromWorldnormal = Vector3.Project(from.room.transform.position - transform.position, transform.right);
        Vector3 toWorldnormal = Vector3.Project(to.room.transform.position - transform.position, transform.right);

        if (Vector3.Angle(Level_Controller.player.transform.position - transform.position, fromWorldnormal)
         <= Vector3.Angle(Level_Controller.player.transform.position - transform.position, toWorldnormal))
        {
            return from.room;
        }
        else
        {
            return to.room;
        }
    }

    public virtual Room_Controller GetRoom(Enemy_CharacterController enemy)
    {
        // Removing the up-axis part compares door directions in the corridor's own plane. Unlike
        // the player overload, there is no distance cutoff, and door positions are used instead of
        // room positions.
        Vector3 fromWorldnormal = from.door.transform.position - transform.position - Vector3.Project(from.door.transform.position - transform.position, transform.up);
        Vector3 toWorldnormal = to.door.transform.position - transform.position - Vector3.Project(to.door.transform.position - transform.position, transform.up);

        if (Vector3.Angle(enemy.transform.position - transform.position, fromWorldnormal)
         <= Vector3.Angle(enemy.transform.position - transform.position, toWorldnormal))
        {
            return from.room;
        }
        else
        {
            return to.room;
        }
    }

    public virtual float GetAmmount()
    {
        // Falls linearly from 0.5 at the corridor centre to 0 at distance; with distance 10 and
        // the player 4 away, (10-4)/10*0.5 = 0.3.
        float ammount = distance - (Level_Controller.player.transform.position - transform.position).magnitude;
        if (ammount < 0)
        {
            ammount = 0;
        }
        return 0.5f * (ammount / distance);
    }

    public virtual float GetDoorAmmount()
    {
        // The same ramp, but measured only along the right axis and over half the distance: 2
        // units off-centre with distance 10 gives (5-2)/5*0.5 = 0.2.
        float ammount = (distance / 2) - Vector3.Project(Level_Controller.player.transform.position - transform.position, transform.right).magnitude;
        if (ammount < 0)
        {
            ammount = 0;
        }
        return 0.5f * (ammount / (distance / 2));
    }

    /// <summary>
    /// Null means never assigned, which lets Start unlock only corridors that nothing has locked
    /// explicitly.
    /// </summary>
    private bool? locked = null;
    private bool opened = false;

    public bool Locked
    {
        get { return locked.HasValue ? locked.Value : false; }
        set
        {
            // Only a real change acts. Locking clears the open flag, locks both doors and closes
            // the corridor in the level controller; unlocking only unlocks the doors and leaves
            // opening to FixedUpdate.
            if (locked != value)
            {
                locked = value;
                if (locked.Value)
                {
                    this.opened = false;
                    this.from.Lock();
                    this.to.Lock();
                    Level_Controller._instance.CloseCorridor(this);
                }
                else
                {
                    this.from.Unlock();
                    this.to.Unlock();
                }
            }
        }
    }

    public bool IsOpen
    {
        get { return this.opened; }
    }

    void Start()
    {
        opened = false;
        // Reports the corridor as closed before anything else, even if it will be unlocked on the
        // next line.
        Level_Controller._instance.CloseCorridor(this);

        if (!locked.HasValue)
        {
            this.Locked = false;
        }
    }

    public bool CanOpen
    {
        get
        {
            bool can = this.from.OpeningAllowed;
            bool can2 = this.to.OpeningAllowed;

            return can || can2;
        }
    }

    public bool ShouldClose
    {
        get
        {
            bool should = this.from.ClosingAllowed;
            bool should2 = this.to.ClosingAllowed;

            return should && should2;
        }
    }

    private float openCheckPeriod = 0.5f;
    private float nextOpenCheck = -1.0f;
    /// <summary>
    /// Checks at most every openCheckPeriod seconds. nextOpenCheck starts at -1, below the starting
    /// Time.time, so the first unlocked FixedUpdate checks at once.
    /// </summary>
    void FixedUpdate()
    {
        if (this.Locked)
            return;

        if (this.nextOpenCheck < Time.time)
        {
            this.nextOpenCheck = Time.time + this.openCheckPeriod;
            if (this.opened == false)
            {
                if (this.CanOpen)
                {
                    this.opened = true;
                    Level_Controller._instance.OpenCorridor(this);
                }
            }
            else if (this.ShouldClose)
            {
                this.opened = false;
                Level_Controller._instance.CloseCorridor(this);
            }
        }
    }

    /// <summary>
    /// In play mode only, draws each distance-opening door's open radius in green while closed, or
    /// its close radius in red while open, and restores the previous gizmo colour.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if (!Application.isPlaying)
            return;

        if (!Locked)
        {
            var gizmosColor = Gizmos.color;

            if (!this.opened)
            {
                Gizmos.color = Color.green;
                if (this.from.OpenByDistance)
                {
                    Gizmos.DrawWireSphere(this.from.door.transform.position, this.from.OpenDistance);
                }

                if (this.to.OpenByDistance)
                {
                    Gizmos.DrawWireSphere(this.to.door.transform.position, this.to.OpenDistance);
                }
            }
            else
            {
                Gizmos.color = Color.red;


                if (this.from.OpenByDistance)
                {
                    Gizmos.DrawWireSphere(this.from.door.transform.position, this.from.CloseDistance);
                }

                if (this.to.OpenByDistance)
                {
                    Gizmos.DrawWireSphere(this.to.door.transform.position, this.to.CloseDistance);
                }
            }

            Gizmos.color = gizmosColor;
        }
    }
}
