/*
 * Plays one of several serialized timed-event sequences, chosen by a static enum value that is set
 * before DoSequence is called. Each sequence sits in an ITimedEventProxy field with a matching
 * property that unwraps it. The getter returns null when the proxy is missing, and the setter
 * creates the proxy on assignment. DoSequence resets the static choice to NONE before running, so
 * a choice does not carry over to the next call.
 */
using UnityEngine;
using Dordarel;
using Sequences;

public class CutsceneSelector : MonoBehaviour
{
    public enum SequenceToPlay
    {
        NONE,
        TUTORIALEND,
        BDSS,
        FRANKIE,
        COPGORE,
        HERBIE,
        GOODENDING,
        BADENDING
    }

    /// <summary>
    /// Static, so a value set in one scene is still there when another scene's selector reads it;
    /// NONE selects the no-interstitial sequence.
    /// </summary>
    public static SequenceToPlay sequenceToPlay = SequenceToPlay.NONE;


    /// <summary>
    /// Each proxy field backs the property of the same stem below; a null field reads as a null
    /// sequence.
    /// </summary>
    [SerializeField]
    ITimedEventProxy sequenceNoInterstitial;

    [SerializeField]
    private ITimedEventProxy sequenceAfterTutorial;

    [SerializeField]
    private ITimedEventProxy sequenceAfterBDSS;

    [SerializeField]
    private ITimedEventProxy sequenceAfterFRANKY;

    [SerializeField]
    private ITimedEventProxy sequenceAfterCOPGORE;

    [SerializeField]
    private ITimedEventProxy sequenceAfterHERBIE;

    [SerializeField]
    private ITimedEventProxy sequenceAfterGOODENDING;

    [SerializeField]
    private ITimedEventProxy sequenceAfterBADENDING;

    /// <summary>
    /// The getter yields null when no proxy is assigned. The setter creates the proxy on demand, so
    /// assigning works even if nothing was set in the inspector. The properties below follow the
    /// same pattern.
    /// </summary>
    public ITimedEvent SequenceNoInterstitial
    {
        get
        {
            return this.sequenceNoInterstitial == null ? null : this.sequenceNoInterstitial.Result;
        }
        set
        {
            if (this.sequenceNoInterstitial == null)
            {
                this.sequenceNoInterstitial = new ITimedEventProxy();
            }
            this.sequenceNoInterstitial.Result = value;
        }
    }

    /// <summary>
    /// Sequence run for TUTORIALEND.
    /// </summary>
    public ITimedEvent SequenceAfterTutorial
    {
        get
        {
            return this.sequenceAfterTutorial == null ? null : this.sequenceAfterTutorial.Result;
        }
        set
        {
            if (this.sequenceAfterTutorial == null)
            {
                this.sequenceAfterTutorial = new ITimedEventProxy();
            }
            this.sequenceAfterTutorial.Result = value;
        }
    }

    /// <summary>
    /// Sequence run for BDSS.
    /// </summary>
    public ITimedEvent SequenceAfterBDSS
    {
        get
        {
            return this.sequenceAfterBDSS == null ? null : this.sequenceAfterBDSS.Result;
        }
        set
        {
            if (this.sequenceAfterBDSS == null)
            {
                this.sequenceAfterBDSS = new ITimedEventProxy();
            }
            this.sequenceAfterBDSS.Result = value;
        }
    }

    /// <summary>
    /// Sequence run for FRANKIE; note the property spells it FRANKY.
    /// </summary>
    public ITimedEvent SequenceAfterFRANKY
    {
        get
        {
            return this.sequenceAfterFRANKY == null ? null : this.sequenceAfterFRANKY.Result;
        }
        set
        {
            if (this.sequenceAfterFRANKY == null)
            {
                this.sequenceAfterFRANKY = new ITimedEventProxy();
            }
            this.sequenceAfterFRANKY.Result = value;
        }
    }

    /// <summary>
    /// Sequence run for COPGORE.
    /// </summary>
    public ITimedEvent SequenceAfterCOPGORE
    {
        get
        {
            return this.sequenceAfterCOPGORE == null ? null : this.sequenceAfterCOPGORE.Result;
        }
        set
        {
            if (this.sequenceAfterCOPGORE == null)
            {
                this.sequenceAfterCOPGORE = new ITimedEventProxy();
            }
            this.sequenceAfterCOPGORE.Result = value;
        }
    }

    /// <summary>
    /// Sequence run for HERBIE.
    /// </summary>
    public ITimedEvent SequenceAfterHERBIE
    {
        get
        {
            return this.sequenceAfterHERBIE == null ? null : this.sequenceAfterHERBIE.Result;
        }
        set
        {
            if (this.sequenceAfterHERBIE == null)
            {
                this.sequenceAfterHERBIE = new ITimedEventProxy();
            }
            this.sequenceAfterHERBIE.Result = value;
        }
    }

    /// <summary>
    /// Sequence run for GOODENDING.
    /// </summary>
    public ITimedEvent SequenceAfterGOODENDING
    {
        get
        {
            return this.sequenceAfterGOODENDING == null ? null : this.sequenceAfterGOODENDING.Result;
        }
        set
        {
            if (this.sequenceAfterGOODENDING == null)
            {
                this.sequenceAfterGOODENDING = new ITimedEventProxy();
            }
            this.sequenceAfterGOODENDING.Result = value;
        }
    }

    /// <summary>
    /// Sequence run for BADENDING.
    /// </summary>
    public ITimedEvent SequenceAfterBADENDING
    {
        get
        {
            return this.sequenceAfterBADENDING == null ? null : this.sequenceAfterBADENDING.Result;
        }
        set
        {
            if (this.sequenceAfterBADENDING == null)
            {
                this.sequenceAfterBADENDING = new ITimedEventProxy();
            }
            this.sequenceAfterBADENDING.Result = value;
        }
    }

    /// <summary>
    /// Each case clears the static choice before calling Run, so a second call with no new choice
    /// falls back to the no-interstitial sequence. The property for the chosen case must be
    /// non-null when this runs.
    /// </summary>
    public void DoSequence()
    {
        switch (sequenceToPlay)
        {
            // NONE still runs a sequence; the reassignment leaves the value unchanged.
            case SequenceToPlay.NONE:
                sequenceToPlay = SequenceToPlay.NONE;
                this.SequenceNoInterstitial.Run();
                break;
            case SequenceToPlay.TUTORIALEND:
                sequenceToPlay = SequenceToPlay.NONE;
                this.SequenceAfterTutorial.Run();
                break;
            case SequenceToPlay.BDSS:
                sequenceToPlay = SequenceToPlay.NONE;
                this.SequenceAfterBDSS.Run();
                break;
            case SequenceToPlay.FRANKIE:
                sequenceToPlay = SequenceToPlay.NONE;
                this.SequenceAfterFRANKY.Run();
                break;
            case SequenceToPlay.COPGORE:
                sequenceToPlay = SequenceToPlay.NONE;
                this.SequenceAfterCOPGORE.Run();
                break;
            case SequenceToPlay.HERBIE:
                sequenceToPlay = SequenceToPlay.NONE;
                this.SequenceAfterHERBIE.Run();
                break;
            case SequenceToPlay.GOODENDING:
                sequenceToPlay = SequenceToPlay.NONE;
                this.SequenceAfterGOODENDING.Run();
                break;
            case SequenceToPlay.BADENDING:
                sequenceToPlay = SequenceToPlay.NONE;
                this.SequenceAfterBADENDING.Run();
                break;
        }
    }
}
