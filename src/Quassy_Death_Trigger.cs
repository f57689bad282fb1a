/*
 * Cinematic trigger holding two death sequences, one for when the slash unlock is present and one
 * for when it is not. Start records the instance, so ActivateQuassyDeath needs Start to have run
 * first. That method copies the chosen sequence into Sequence, plays it when one is set and
 * CanPlay allows it, and then clears the static reference.
 */
using Sequences;
using UnityEngine;

public class Quassy_Death_Trigger : Cinematic_Trigger {

    private static Quassy_Death_Trigger _instance;

    [SerializeField]
    protected IEventProxy sequenceWithSlash;
    public IEvent SequenceWithSlash
    {
        get
        {
            // Yields null when no proxy is assigned instead of reading through a missing one.
            IEvent eventProxy = (this.sequenceWithSlash != null) ? this.sequenceWithSlash.Result : null;
            IEvent result = eventProxy;
            return result;
        }
        set
        {
            // Creates the proxy lazily so a sequence can be assigned even when none was
            // serialized.
            if (this.sequenceWithSlash == null)
            {
                this.sequenceWithSlash = new IEventProxy();
            }
            this.sequenceWithSlash.Result = value;
        }
    }

    [SerializeField]
    protected IEventProxy sequenceWithoutSlash;
    public IEvent SequenceWithoutSlash
    {
        get
        {
            IEvent eventProxy = (this.sequenceWithoutSlash != null) ? this.sequenceWithoutSlash.Result : null;
            IEvent result = eventProxy;
            return result;
        }
        set
        {
            if (this.sequenceWithoutSlash == null)
            {
                this.sequenceWithoutSlash = new IEventProxy();
            }
            this.sequenceWithoutSlash.Result = value;
        }
    }

    // Use this for initialization
    void Start () {
        _instance = this;

    }

    public static void ActivateQuassyDeath (bool SlashPresent) {
        if (SlashPresent)
        {
            _instance.Sequence = _instance.SequenceWithSlash;
        } else
        {
            _instance.Sequence = _instance.SequenceWithoutSlash;
        }

        if (_instance.Sequence != null && _instance.CanPlay)
        {
            _instance.Play();
        }
        _instance = null;
    }
}
