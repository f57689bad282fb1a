/*
 * Starts either an event sequence or a legacy Cinematic from Start, OnTriggerEnter or
 * OnTriggerStay. A sequence is used when one is assigned or sequencePrefab is set; only otherwise
 * does it fall back to the Cinematic component. For sequences, CanPlay blocks a new run while a
 * completion subscription is live and, with oneShot, after the first play. Legacy cinematics use
 * their own hasPlayed, repeats and isPlaying flags instead.
 */
using UnityEngine;
using Cinematics.Events;
using SimpleRx;
using Sequences;
 
using System;

public class Cinematic_Trigger : MonoBehaviour {

    public Cinematic    cinematic;      // object reference 
    [SerializeField]
    private bool        autoplay;

    [SerializeField]
    private bool restartOnDisable;

    private bool        played;

    [SerializeField]
    protected IEventProxy sequence;

    [SerializeField]
    protected EventBehaviour sequencePrefab;

    IDisposable unsubscriber;
    public bool         activateOnlyOnEnter;

    [SerializeField]
    private bool        oneShot = true;

    public IEvent Sequence 
    {
        get
        {
            // A null proxy means no sequence has been assigned or created yet.
            return sequence == null ? null : sequence.Result;
        }
        set
        {
            if ( sequence == null )
            {
                // The proxy is created on first assignment, so the setter also works on a trigger
                // configured with only a prefab.
                sequence = new IEventProxy();
            }

            sequence.Result = value;
        }
    }

    public bool IsPlaying
    {
        get
        {
            // Only ITimedEvent sequences create this subscription, so other events count as not
            // playing as soon as Run returns.
            return unsubscriber != null;
        }
    }

    public bool CanPlay
    {
        get
        {
            // With oneShot true, one play makes this false for good; with oneShot false, play is
            // allowed again once the completion callback clears the subscription.
            return !IsPlaying && !(oneShot && played);
        }
    }

    public bool activateOnlyOnPlayer = true;

    
	// Use this for initialization
	void Start () { 

        // The legacy cinematic is considered only when neither a sequence nor a prefab is
        // available.
        if ( Sequence != null || sequencePrefab != null )
        {

            if ( autoplay && CanPlay )
            {
                Play();
            }

        }
        else if ( cinematic != null )
        {
           
            Debug.LogWarning("Old cinematic in '" + gameObject.name + "'");

            cinematic.Set();

            if ( cinematic.autoPlay )
            {
                cinematic.Play();
            }
            
        }

	}
	
    
    protected void Play()
    {

        Debug.Log("Playing sequence in '" + gameObject.name + "'");

        played = true;

        // The prefab is instantiated under this trigger at zero local position and rotation, then
        // stored as Sequence, so later plays reuse that instance.
        if (Sequence == null)
        {
            var sequenceInstance = (EventBehaviour) Instantiate(sequencePrefab);
            sequenceInstance.transform.parent = transform;
            sequenceInstance.transform.localPosition = Vector3.zero;
            sequenceInstance.transform.localEulerAngles = Vector3.zero;
            Sequence = sequenceInstance;
        }

        if (Sequence is ITimedEvent )
        {
            // Subscribing before Run lets an event that completes during Run still clear the
            // subscription.
            unsubscriber = ((ITimedEvent)Sequence).WhenComplete.Subscribe( OnSequenceComplete );
        }

        Sequence.Run();
    }
    

	void OnTriggerEnter( Collider coll )
    {

        if ( Sequence != null || sequencePrefab != null )
        {
            
            // A collider that fails the player check falls through to the legacy cinematic branch
            // below.
            if ( !activateOnlyOnPlayer ||
                  coll.GetComponent<Player_CharacterController>()!=null )
            {
                if ( CanPlay )
                {
                    Play();
                }

                // Returning even when CanPlay is false keeps the legacy cinematic from running for
                // a qualifying collider.
                return;
            }

        }

        if ( cinematic != null ) 
        {
            if (!cinematic.hasPlayed || cinematic.repeats) 
            {
                if (!cinematic.isPlaying) 
                {
                    cinematic.Play();
                }
            }
        }
		
	}
	
	void OnTriggerStay( Collider coll )
    {

        // Unless activateOnlyOnEnter is set, the enter logic repeats on every stay, so a player
        // standing inside starts the sequence again as soon as CanPlay becomes true.
        if ( !activateOnlyOnEnter )
        {
            
            if ( Sequence != null || sequencePrefab != null )
            {

                if ( !activateOnlyOnPlayer ||
                     coll.GetComponent<Player_CharacterController>()!=null )
                {
                    if ( CanPlay )
                    {
                        Play();
                    }

                    return;
                }

            }

            if ( cinematic != null )
            {
                if (!cinematic.hasPlayed || cinematic.repeats) 
                {
                    if (!cinematic.isPlaying) 
                    {
                        cinematic.Play();
                    }
                }
            }

        }
		
	}

    public void OnSequenceComplete( TimedEventComplete next )
    {
        // The guard makes a late or repeated completion call harmless.
        if (IsPlaying)
        {
            unsubscriber.Dispose();
            unsubscriber = null;
        }
    }

    void OnDisable()
    {
        // Clearing played and Sequence lets the trigger play again after re-enabling; with a
        // prefab, the next Play instantiates a new instance.
        if ( restartOnDisable )
        {
            played = false;
            Sequence = null;
            if ( IsPlaying )
            {
                unsubscriber.Dispose();
                unsubscriber = null;
            }
        }
    }

    void OnDestroy()
    {
        // Drops the completion subscription so the callback cannot reach a destroyed trigger.
        if (IsPlaying)
        {
            unsubscriber.Dispose();
            unsubscriber = null;
        }
    }

}
