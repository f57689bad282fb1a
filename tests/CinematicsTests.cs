/*
 * Runs the cinematic, dialog and tutorial event components frame by frame on the stepped engine
 * loop. Each test builds its events as new game objects and fills their private serialized fields
 * through the static Set helper. It then runs them, advances time with Frames or Press, and checks
 * scene objects along with the TerminationState values that Watch records. The constructor resets
 * the engine loop, points persistent data at a fresh temporary folder, clears the file provider's
 * static instance, gives the player control and captures console output. Dispose restores the
 * console and deletes that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Camera_GUI.GUI.HUD;
using Cinematics.Dialog;
using Cinematics.Events;
using Cinematics.Events.Containers;
using Sequences;
using SimpleRx;
using UnityEngine;
using Xunit;
using static Fields;

// Cinematics, dialog and tutorials: event sequences, skipping, the dialog box and tutorial waits.
public class CinematicsTests : IDisposable
{
    /// <summary>
    /// The console writer in place before the constructor redirects output, kept so Dispose can put
    /// it back.
    /// </summary>
    readonly System.IO.TextWriter console = Console.Out;
    readonly StringWriter log = new StringWriter();
    /// <summary>
    /// A GUID in "N" form gives each test instance its own folder name, so files saved by one test
    /// are never seen by another.
    /// </summary>
    readonly string files = Path.Combine(Path.GetTempPath(), "cinematics-tests-" + Guid.NewGuid().ToString("N"));

    public CinematicsTests()
    {
        EngineLoop.Reset();
        Application.persistentDataPath = files;
        // Passing null as the target is how FieldInfo.SetValue writes a static field, so this
        // empties the provider's private static instance before the test's code can use it.
        typeof(VirtualFiles.FileProvider).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // Starts with control on, so the skipping test can see SetCinematicOn take it away and the
        // skip hand it back.
        Game_Controller.isInControl = true;
        // Output written by the code under test goes into log rather than to the runner's console.
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        // Only a test whose code writes into the folder creates it, and Directory.Delete throws
        // for a folder that does not exist.
        if (Directory.Exists(files))
        {
            Directory.Delete(files, true);
        }
    }

    /// <summary>
    /// Every step is 0.05 s of game time, so Frames(20) covers one second.
    /// </summary>
    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.Step(0.05f);
        }
    }

    /// <summary>
    /// A press holds the key for one step and releases it for another, so each press also moves the
    /// game on by 0.1 s.
    /// </summary>
    static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        EngineLoop.Step(0.05f);
        Input.SetKey(key, false);
        EngineLoop.Step(0.05f);
    }

    static T Event<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    static WaitTime Wait(float seconds)
    {
        WaitTime wait = Event<WaitTime>("wait " + seconds);
        // Sets the private duration field the wait counts down from.
        Set(wait, "duration", seconds);
        return wait;
    }

    static ActivateGameObjects Activate(GameObject target)
    {
        ActivateGameObjects activate = Event<ActivateGameObjects>("activate " + target.name);
        Set(activate, "toActivate", new[] { target });
        return activate;
    }

    static PlayParticles Particles()
    {
        PlayParticles play = Event<PlayParticles>("play particles");
        play.particles = new GameObject("particles").AddComponent<ParticleSystem>();
        // With play on awake off, isPlaying turns true only when PlayParticles starts the system.
        play.particles.playOnAwake = false;
        return play;
    }

    static GameObject Inactive(string name)
    {
        GameObject go = new GameObject(name);
        // Starts inactive, so activeSelf turning true shows that an ActivateGameObjects event ran.
        go.SetActive(false);
        return go;
    }

    static EventsSequence Sequence(params IEvent[] events)
    {
        EventsSequence sequence = Event<EventsSequence>("sequence");
        List<IEventProxy> proxies = new List<IEventProxy>();
        foreach (IEvent ev in events)
        {
            // The sequence holds proxies rather than events, so each event is wrapped with its
            // Result set.
            proxies.Add(new IEventProxy { Result = ev });
        }
        Set(sequence, "sequenceEvents", proxies);
        return sequence;
    }

    // A take's entry as a scene holds it: the engine's serializer creates its event container.
    static TakeEvent At(IEvent ev, float start)
    {
        // Built with new as a plain object, then given its event and start time through its
        // private fields.
        TakeEvent takeEvent = new TakeEvent();
        Set(takeEvent, "eventToRun", new IEventProxy { Result = ev });
        Set(takeEvent, "startTime", start);
        return takeEvent;
    }

    static EventSkip SkipOf(ISkippable skippable)
    {
        EventSkip skip = Event<EventSkip>("skip");
        Set(skip, "skippable", new ISkippableProxy { Result = skippable });
        return skip;
    }

    static List<TerminationState> Watch(ITimedEvent ev)
    {
        List<TerminationState> ends = new List<TerminationState>();
        // Subscribes before Run and appends each completion's termination in order, so a one-entry
        // list means the event completed exactly once.
        ev.WhenComplete.Subscribe(c => ends.Add(c.Termination));
        return ends;
    }

    // The game's input: a menu controller, GameInput on its object, and the add-on's manager set up.
    static void StartInput()
    {
        new GameObject("menus").AddComponent<MenuController>();
        new GameObject("input").AddComponent<GameInput>();
        InControl.InputManager.Setup();
        // One step after the input manager's setup lets the new input objects run once before the
        // test presses anything.
        EngineLoop.Step(0.05f);
    }

    // ---- Event sequences ----

    [Fact]
    public void EventsSequenceRunsItsEventsInOrderAsFramesPassAndCompletes()
    {
        GameObject door = Inactive("door");
        PlayParticles particles = Particles();
        // Timeline: a 1 s wait, the particles, a 0.5 s wait, then the door, with about 1.5 s in
        // all.
        EventsSequence sequence = Sequence(Wait(1f), particles, Wait(0.5f), Activate(door));
        List<TerminationState> ends = Watch(sequence);

        sequence.Run();
        // 16 steps take 0.8 s, still inside the first wait, so the particles have not started.
        Frames(16);
        Assert.False(particles.particles.isPlaying);

        // Six more steps bring the time to 1.1 s, past the first wait, while the 0.5 s wait keeps
        // the door shut and the sequence running.
        Frames(6);
        Assert.True(particles.particles.isPlaying);
        Assert.False(door.activeSelf);
        Assert.True(sequence.Running);

        // Twelve more steps bring the time to 1.7 s, past both waits, so the door opens and the
        // sequence completes once with Success.
        Frames(12);
        Assert.True(door.activeSelf);
        Assert.False(sequence.Running);
        Assert.Equal(new[] { TerminationState.Success }, ends);
    }

    [Fact]
    public void EventSkipInATakeSkipsTheSequenceRunningOnlyWhatRunsWhileSkipping()
    {
        GameObject door = Inactive("door");
        PlayParticles particles = Particles();
        // Two 10 s waits make the full sequence take about 20 s, far beyond the steps this test
        // runs.
        EventsSequence sequence = Sequence(Wait(10f), particles, Wait(10f), Activate(door));
        List<TerminationState> sequenceEnds = Watch(sequence);
        Take take = Event<Take>("take");
        Set(take, "events", new List<TakeEvent> { At(sequence, 0f) });
        // The skip is added at 1 s through AddEvent, next to the sequence entry placed at 0 s in
        // the serialized list.
        take.AddEvent(SkipOf(sequence), 1f);
        List<TerminationState> takeEnds = Watch(take);

        take.Run();
        // Ten steps take 0.5 s, before the skip's start, so the sequence is still inside its first
        // wait.
        Frames(10);
        Assert.True(sequence.Running);
        Assert.False(particles.particles.isPlaying);

        // At 1.25 s the skip has run. The sequence ends with Success, and the particles and door
        // events still ran although neither wait ran its course.
        Frames(15);
        Assert.Equal(new[] { TerminationState.Success }, sequenceEnds);
        Assert.True(particles.particles.isPlaying);
        Assert.True(door.activeSelf);
        Assert.Equal(new[] { TerminationState.Success }, takeEnds);
    }

    // The HUD's cinematic bars, whose skip prompt takes the player's presses.
    static HUDCinematic CinematicHUD()
    {
        GUI_HUD hud = new GameObject("hud").AddComponent<GUI_HUD>();
        hud.cinematicHUD = new GameObject("cinematic bars").AddComponent<HUDCinematic>();
        hud.cinematicHUD.skipIcon = new GameObject("skip icon").AddComponent<UISprite>();
        // The skip icon starts hidden so the test can see the first press show it.
        hud.cinematicHUD.skipIcon.gameObject.SetActive(false);
        return hud.cinematicHUD;
    }

    [Fact]
    public void AllowSkippingSkipsTheCinematicAtTheSecondPressOfTheSkipPrompt()
    {
        StartInput();
        HUDCinematic bars = CinematicHUD();
        PlayParticles particles = Particles();
        EventsSequence cinematic = Sequence(Event<SetCinematicOn>("bars in"), Wait(10f), particles, Wait(10f), Event<SetCinematicOff>("bars out"));
        List<TerminationState> cinematicEnds = Watch(cinematic);
        AllowSkipping allow = Event<AllowSkipping>("allow skipping");
        // The skip window lasts 3 s, and the take's own completion waits for it.
        Set(allow, "duration", 3f);
        Set(allow, "skippable", new ISkippableProxy { Result = cinematic });
        Take take = Event<Take>("take");
        Set(take, "events", new List<TakeEvent> { At(cinematic, 0f), At(allow, 0f) });
        List<TerminationState> takeEnds = Watch(take);

        take.Run();
        // Four steps (0.2 s) let SetCinematicOn run, which takes control away from the player.
        Frames(4);
        Assert.False(Game_Controller.isInControl);

        // The first press only shows the skip prompt, and the cinematic keeps running.
        Press(KeyCode.Space);
        Assert.True(bars.skipIcon.gameObject.activeSelf);
        Assert.True(cinematic.Running);

        // The second press skips the cinematic, so the particles play, the bars' final event hands
        // control back and the icon hides. The take is still waiting for AllowSkipping's 3 s.
        Press(KeyCode.Space);
        Assert.False(bars.skipIcon.gameObject.activeSelf);
        Assert.Equal(new[] { TerminationState.Success }, cinematicEnds);
        Assert.True(particles.particles.isPlaying);
        Assert.True(Game_Controller.isInControl);
        Assert.Empty(takeEnds);

        // After about 0.6 s so far, 60 more steps (3 s) pass the 3 s window, and the take
        // completes once.
        Frames(60);
        Assert.Equal(new[] { TerminationState.Success }, takeEnds);
    }

    [Fact]
    public void ATakeRunAgainReportsThatRunsResultNotAnEarlierFailure()
    {
        WaitForEquipmentTutorial tutorial = Event<WaitForEquipmentTutorial>("tutorial");
        Take take = Event<Take>("take");
        Set(take, "events", new List<TakeEvent> { At(tutorial, 0f) });
        List<TerminationState> ends = Watch(take);

        // No input has been set up yet, so the tutorial wait ends as Cancelled and so does the
        // take.
        take.Run();
        Frames(5);
        Assert.Equal(new[] { TerminationState.Cancelled }, ends);

        // With input set up, a second run that finishes on Tab appends Success, so the earlier
        // Cancelled entry is not reported again.
        StartInput();
        take.Run();
        Frames(5);
        Press(KeyCode.Tab);
        Frames(2);
        Assert.Equal(new[] { TerminationState.Cancelled, TerminationState.Success }, ends);
    }

    [Fact]
    public void ASkippedForkSkipsItsRunningBranchAndCompletesOnce()
    {
        WaitTime branch = Wait(10f);
        SequenceForkUnlock fork = Event<SequenceForkUnlock>("fork");
        // The fork runs eventNo, the 10 s wait, under this unlock name, so the branch is still
        // running when Skip is called.
        Set(fork, "unlock", "NotUnlocked");
        Set(fork, "eventNo", new IEventProxy { Result = branch });
        Set(fork, "eventYes", new IEventProxy { Result = Wait(1f) });
        List<TerminationState> ends = Watch(fork);

        fork.Run();
        Frames(5);
        // Skip at 0.25 s ends the fork at once with one Success and stops the branch.
        fork.Skip();
        Assert.Equal(new[] { TerminationState.Success }, ends);
        Assert.False(branch.Running);

        // 250 steps (12.5 s) pass both waits' lengths, and still no second completion is recorded.
        Frames(250);
        Assert.Equal(new[] { TerminationState.Success }, ends);
    }

    [Fact]
    public void EventsSequenceStopsAtACancelledEventAndReportsIt()
    {
        GameObject door = Inactive("door");
        // The tutorial wait cancels because no input exists, so the activation after it must not
        // run.
        EventsSequence sequence = Sequence(Event<WaitForEquipmentTutorial>("tutorial without menus"), Activate(door));
        List<TerminationState> ends = Watch(sequence);

        sequence.Run();
        Frames(5);

        Assert.Equal(new[] { TerminationState.Cancelled }, ends);
        Assert.False(door.activeSelf);
    }

    [Fact]
    public void AutoplayStepSequenceRunsItsStepsFromStartAndPassesOverWaitsWhenSkipped()
    {
        GameObject first = Inactive("first");
        GameObject last = Inactive("last");
        GameObject steps = Inactive("steps");
        // Looked up by name from the assembly that holds EventsSequence, then added to the
        // inactive object as a TimedEventBehaviour.
        Type autoplay = typeof(EventsSequence).Assembly.GetType("Cinematics.Events.Containers.AutoplayStepSequence");
        TimedEventBehaviour sequence = (TimedEventBehaviour)steps.AddComponent(autoplay);
        // This container takes ITimedEventProxy entries rather than the IEventProxy list that
        // EventsSequence uses.
        Set(sequence, "sequenceEvents", new List<ITimedEventProxy>
        {
            new ITimedEventProxy { Result = Activate(first) },
            new ITimedEventProxy { Result = Wait(10f) },
            new ITimedEventProxy { Result = Activate(last) },
        });
        List<TerminationState> ends = Watch(sequence);

        // Activating the object starts the sequence without any Run call.
        steps.SetActive(true);
        Frames(5);
        Assert.True(first.activeSelf);
        Assert.True(sequence.Running);

        // Skipped at 0.25 s, inside the 10 s wait, the sequence passes over the rest of the wait,
        // activates the last object within two steps and reports one Success.
        SkipOf(sequence).Run();
        Frames(2);
        Assert.True(last.activeSelf);
        Assert.Equal(new[] { TerminationState.Success }, ends);
    }

    // ---- Dialog ----

    // The scene's speech box: its text writer types into the text label, which holds two lines of
    // fifteen letters; the speaker's name goes into a label inside the box.
    static HeartSlash_SpeechBox SpeechBox(out UILabel nameLabel, out GameObject box, out UILabel text)
    {
        text = new GameObject("text").AddComponent<UILabel>();
        text.width = 120;
        text.height = 32;
        LabelTextArea area = text.gameObject.AddComponent<LabelTextArea>();
        Set(area, "label", text);
        Cinematics.Dialog.TextWriter writer = new GameObject("text writer").AddComponent<Cinematics.Dialog.TextWriter>();
        // At 0.05 s per letter and 0.05 s per step, the writer adds roughly one letter each step.
        Set(writer, "timePerLetter", 0.05f);
        Set(writer, "textArea", new ITextAreaProxy { Result = area });

        HeartSlash_SpeechBox speechBox = new GameObject("speech box").AddComponent<HeartSlash_SpeechBox>();
        box = new GameObject("box");
        box.transform.parent = speechBox.transform;
        // The box starts hidden, and the dialog shows it while speech is on screen.
        box.SetActive(false);
        nameLabel = new GameObject("name").AddComponent<UILabel>();
        nameLabel.transform.parent = box.transform;
        Set(speechBox, "textWriter", new ITextWriterProxy { Result = writer });
        Set(speechBox, "box", box);
        Set(speechBox, "nameLabel", nameLabel);
        return speechBox;
    }

    static SpeechSequence Dialog(string id)
    {
        SpeechSequence dialog = Event<SpeechSequence>("dialog");
        Set(dialog, "dialogID", id);
        // An empty options array means no speech has an associated event.
        Set(dialog, "speechOptions", new SpeechSequence.SpeechConfig[0]);
        return dialog;
    }

    // The first speech is three lines long, so it takes two pages of the two-line label, the second
    // scrolled up by a line.
    [Fact]
    public void DialogIsTypedBlockByBlockIntoTheSpeechBoxAndGoesOnAtTheContinueInput()
    {
        StartInput();
        UILabel nameLabel, text;
        GameObject box;
        SpeechBox(out nameLabel, out box, out text);
        SpeechSequence dialog = Dialog("Test/Test");
        List<TerminationState> ends = Watch(dialog);
        // Steps once after building, so the new components have had a frame before Run.
        EngineLoop.Step(0.05f);

        dialog.Run();
        // After four steps the box is up, the speaker's name is set and three letters are typed.
        Frames(4);
        Assert.True(box.activeSelf);
        Assert.Equal("Speaker A", nameLabel.text);
        Assert.Equal("Fir", text.text);

        // Forty steps finish the first page, and forty more leave it unchanged because the page
        // waits for the continue input.
        Frames(40);
        Assert.Equal("First line of\nthe test", text.text);
        Frames(40);
        Assert.Equal("First line of\nthe test", text.text);

        // Continuing scrolls by one line, so the second line of the first page becomes the top
        // line of the next.
        Press(KeyCode.Space);
        Frames(40);
        Assert.Equal("the test\ndialog.", text.text);

        List<string> pages = new List<string>();
        // Presses continue up to ten times, stopping once the dialog reports an end, and the text
        // is recorded after each press so a middle page can be checked.
        for (int i = 0; i < 10 && ends.Count == 0; i++)
        {
            Press(KeyCode.Space);
            Frames(40);
            pages.Add(text.text);
        }
        Assert.Contains("The same\nspeaker goes", pages);
        // After completion the label keeps the last page and speaker, while the box is hidden.
        Assert.Equal("And starts\nover.", text.text);
        Assert.Equal("Speaker B", nameLabel.text);
        Assert.False(box.activeSelf);
        Assert.Equal(new[] { TerminationState.Success }, ends);
    }

    [Fact]
    public void SkippableDialogShowsTheSkipPromptAtTheFirstStartPressAndEndsAtTheSecond()
    {
        StartInput();
        // Sets up the static fade instance with one sprite widget before a skippable dialog runs.
        HUDFade._instance = new GameObject("fade").AddComponent<HUDFade>();
        HUDFade._instance.widgets = new UIWidget[] { new GameObject("fade sprite").AddComponent<UISprite>() };
        UILabel nameLabel, text;
        GameObject box;
        HeartSlash_SpeechBox speechBox = SpeechBox(out nameLabel, out box, out text);
        GameObject prompt = Inactive("skip prompt");
        Set(speechBox, "skipPrompt", prompt);
        SpeechSequence dialog = Dialog("Test/Test");
        Set(dialog, "skippable", true);
        List<TerminationState> ends = Watch(dialog);
        EngineLoop.Step(0.05f);

        dialog.Run();
        Frames(10);
        // The first start press (Tab) only shows the skip prompt, and the box stays up with no
        // completion yet.
        Press(KeyCode.Tab);
        Assert.True(prompt.activeSelf);
        Assert.True(box.activeSelf);
        Assert.Empty(ends);

        // The second press ends the dialog with Success and hides the prompt and box. The text
        // still begins with the first speech because nothing later was typed.
        Press(KeyCode.Tab);
        Frames(40);
        Assert.False(prompt.activeSelf);
        Assert.False(box.activeSelf);
        Assert.Equal(new[] { TerminationState.Success }, ends);
        Assert.StartsWith("First", text.text);
    }

    [Fact]
    public void SpeechWhoseEventEndsGoesOnWithoutInput()
    {
        StartInput();
        UILabel nameLabel, text;
        GameObject box;
        SpeechBox(out nameLabel, out box, out text);
        SpeechSequence dialog = Dialog("Test/Test");
        SpeechSequence.SpeechConfig option = new SpeechSequence.SpeechConfig();
        Set(option, "associatedEvent", new IEventProxy { Result = Wait(2f) });
        // The first speech is tied to a 2 s wait and continues on its own when that wait ends.
        Set(option, "skipOnEventFinish", true);
        Set(dialog, "speechOptions", new[] { option });
        EngineLoop.Step(0.05f);

        dialog.Run();
        // 30 steps (1.5 s) finish typing the first page before the wait ends.
        Frames(30);
        Assert.Equal("First line of\nthe test", text.text);

        // The second page shows, and the next speech then waits for the continue input.
        List<string> shown = new List<string>();
        // 80 single steps (4 s) record the text every frame, so the page that shows only briefly
        // is still caught.
        for (int i = 0; i < 80; i++)
        {
            Frames(1);
            shown.Add(text.text);
        }
        Assert.Contains("the test\ndialog.", shown);
        Assert.Equal("The same\nspeaker goes", text.text);
    }

    [Fact]
    public void DialogWithAnIdMissingFromItsFileIsRefused()
    {
        SpeechSequence dialog = Dialog("Test/Missing");

        // A dialog id missing from its file makes Run throw InvalidOperationException rather than
        // start.
        Assert.Throws<InvalidOperationException>(() => dialog.Run());
    }

    // ---- Tutorials ----

    [Fact]
    public void EquipmentTutorialCompletesWhenThePlayerPressesStartWithNoMenuOpen()
    {
        StartInput();
        WaitForEquipmentTutorial wait = Event<WaitForEquipmentTutorial>("tutorial");
        List<TerminationState> ends = Watch(wait);

        wait.Run();
        Frames(20);
        // Space is not the start input, so the tutorial keeps waiting.
        Press(KeyCode.Space);
        Assert.Empty(ends);

        // Tab, with no menu open, completes the wait at once.
        Press(KeyCode.Tab);
        Assert.Equal(new[] { TerminationState.Success }, ends);
    }

    [Fact]
    public void ASkippedTutorialCompletesOnceAndNoLongerWaitsForItsInput()
    {
        StartInput();
        WaitForEquipmentTutorial wait = Event<WaitForEquipmentTutorial>("tutorial");
        List<TerminationState> ends = Watch(wait);

        wait.Run();
        Frames(5);
        // After Skip has completed the wait, a later Tab press adds no second entry.
        wait.Skip();
        Press(KeyCode.Tab);
        Assert.Equal(new[] { TerminationState.Success }, ends);
    }
}
