/*
 * These tests run the game's code through a simulated engine loop. Each test builds the level
 * interface objects, sets key, mouse-axis or pad-control states, and steps frames of 0.02 seconds.
 * It then checks what GameInput reports, which menu is current, what the UI has selected, what the
 * labels read, and what was saved. The constructor sends console output to a log and resets the
 * engine loop, the persistent data path, the file provider, the unlock statics, the control flag
 * and time, so each test starts from the same state. Dispose undoes this and deletes the temp
 * folder. ActionProbe samples GameInput in its own Update, so assertions see the last stepped
 * frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using VirtualFiles;
using Xunit;
using static Fields;

// Menus, key remapping and input: keys read by GameInput through the keyboard device,
// remapping through the key fields, the in-game menus and their dialogs, and the galleries.
public class MenuInputTests : IDisposable
{
    /// <summary>
    /// A separate folder per test instance, because the GUID's "N" format gives 32 hex digits with
    /// no dashes. It becomes the persistent data path, so key files saved by one test are not read
    /// by another. Dispose deletes it.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "menu-input-" + Guid.NewGuid().ToString("N"));
    GameObject uiRoot;
    StartMenu pauseMenu;
    UIButtonKeys resumeButton, optionsButton;
    /// <summary>
    /// Captured before the constructor redirects output, so Dispose can restore the real console.
    /// </summary>
    readonly TextWriter console = Console.Out;
    readonly StringWriter log = new StringWriter();
    /// <summary>
    /// Set only by AttachPad. Dispose detaches it when present, so the add-on's manager does not
    /// keep a pad from this test.
    /// </summary>
    InControl.InputDevice pad;

    public MenuInputTests()
    {
        // From here on the game's console output goes to log, which AssertNoExceptions searches.
        Console.SetOut(log);
        EngineLoop.Reset();
        Application.persistentDataPath = folder;
        // Cached statics are cleared through reflection, so a provider or saved unlock values from
        // an earlier test are not reused. The session dictionary is emptied in place rather than
        // replaced.
        SetStatic(typeof(FileProvider), "instance", null);
        SetStatic(typeof(GameFlow.Unlocks.Unlock_System), "savedValues", null);
        ((Dictionary<string, int>)GetStatic(typeof(GameFlow.Unlocks.Unlock_System), "sessionValues")).Clear();
        // The control flag starts false. BuildLevelInterface sets it true only after the interface
        // and GameInput exist.
        Game_Controller.isInControl = false;
        TimeWrapper.ResetTime();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        // The same resets as the constructor, so this test's engine objects, pad and time do not
        // outlast it.
        EngineLoop.Reset();
        if (pad != null)
        {
            InControl.InputManager.DetachDevice(pad);
        }
        Game_Controller.isInControl = false;
        TimeWrapper.ResetTime();
        // The folder exists only once something wrote to it, such as the Settings files or a saved
        // key remap. Delete is recursive, so nested files go with it.
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
    }

    // ---- helpers ----

    // What the game logged: no test here expects an exception in a frame.
    void AssertNoExceptions()
    {
        // The whole log is the failure message, so a failing test shows what the game printed.
        Assert.False(log.ToString().Contains("Exception:"), log.ToString());
    }

    /// <summary>
    /// Each step advances 0.02 seconds of game time. With no argument it runs one frame.
    /// </summary>
    static void Frames(int count = 1)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.Step(0.02f);
        }
    }

    // A key pressed for one frame, then let go in the next.
    static void Tap(KeyCode key)
    {
        // The key state is set before the frame, so that frame sees the press. Releasing it and
        // stepping again gives the following frame a release, so a later Tap of the same key is a
        // new press.
        Input.SetKey(key, true);
        Frames();
        Input.SetKey(key, false);
        Frames();
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    static UIButtonKeys Button(GameObject menu, string name, bool startsSelected = false)
    {
        GameObject go = Child(menu, name);
        // The widget is added before the key-navigation component. startsSelected marks the button
        // a menu selects when it opens; the pause menu's Resume button relies on this.
        go.AddComponent<UIWidget>();
        UIButtonKeys keys = go.AddComponent<UIButtonKeys>();
        keys.startsSelected = startsSelected;
        return keys;
    }

    // The level's interface as its scene holds it: the UI root with its camera, the in-game menu
    // (with its MenuController) holding the pause and upgrade menus, then the input.
    void BuildLevelInterface()
    {
        uiRoot = new GameObject("UI Root");
        uiRoot.AddComponent<UIRoot>();
        uiRoot.AddComponent<UICamera>();

        GameObject menus = Child(uiRoot, "InGameMenu");
        InGameMenu inGameMenu = menus.AddComponent<InGameMenu>();

        GameObject pause = Child(menus, "StartMenu");
        pauseMenu = pause.AddComponent<StartMenu>();
        // The level lists and tweens are set to empty arrays rather than left null. StartMenu
        // holds them privately, so Set writes them by reflection.
        Set(pauseMenu, "maximapLevels", new LevelLoader.Level[0]);
        Set(pauseMenu, "progressLevels", new LevelLoader.Level[0]);
        Set(pauseMenu, "maximapTweens", new UITweener[0]);
        resumeButton = Button(pause, "Resume", startsSelected: true);
        optionsButton = Button(pause, "Options");
        // These links let DownArrow move from Resume to Options and UpArrow move back, as the
        // pause-menu test checks.
        resumeButton.selectOnDown = optionsButton;
        optionsButton.selectOnUp = resumeButton;

        inGameMenu.startMenu = pauseMenu;
        inGameMenu.upgradeMenu = Child(menus, "UpgradeMenu").AddComponent<UpgradeMenu>();

        // GameInput is created after the menus. The single frame at the end lets every new
        // component run once before a test sets any keys.
        new GameObject("GameInput").AddComponent<GameInput>();
        Game_Controller.isInControl = true;
        Frames();
    }

    static MenuController Controller
    {
        // The scene is searched on each access, and the first MenuController found is returned.
        // The tests expect the one that goes with InGameMenu.
        get { return UnityEngine.Object.FindObjectOfType<MenuController>(); }
    }

    // Records, in its Update, what the game's code would read from GameInput in that frame.
    class ActionProbe : MonoBehaviour
    {
        public readonly List<InputButton> pressed = new List<InputButton>();
        public Vector2 direction;

        void Update()
        {
            // Cleared on every update, so pressed holds only the buttons reported in the latest
            // frame. Every InputButton value is tested, so any unexpected action would show up.
            pressed.Clear();
            foreach (InputButton button in Enum.GetValues(typeof(InputButton)))
            {
                if (GameInput.WasPressed(button))
                {
                    pressed.Add(button);
                }
            }
            direction = GameInput.Direction;
        }
    }

    // ---- input ----

    [Fact]
    public void KeysReachGameInputAsTheGamesActions()
    {
        BuildLevelInterface();
        ActionProbe probe = new GameObject("probe").AddComponent<ActionProbe>();

        // Space set and one frame stepped: Jump is reported and AttackSoft is not, so keys map to
        // distinct actions.
        Input.SetKey(KeyCode.Space, true);
        Frames();
        Assert.Contains(InputButton.Jump, probe.pressed);
        Assert.DoesNotContain(InputButton.AttackSoft, probe.pressed);
        // Released without stepping a frame. The next Frames call sees the release and the new key
        // in the same frame.
        Input.SetKey(KeyCode.Space, false);

        Input.SetKey(KeyCode.Mouse0, true);
        Frames();
        Assert.Contains(InputButton.AttackSoft, probe.pressed);
        Assert.DoesNotContain(InputButton.Jump, probe.pressed);
        Input.SetKey(KeyCode.Mouse0, false);

        // W and D together give the raw direction (1, 1). Normalised, each component is 1/√2 ≈
        // 0.7071, which is 0.707 when compared to three decimals.
        Input.SetKey(KeyCode.W, true);
        Input.SetKey(KeyCode.D, true);
        Frames();
        Assert.Equal(0.707f, probe.direction.x, 3);
        Assert.Equal(0.707f, probe.direction.y, 3);
        AssertNoExceptions();
    }

    // The prompt that waits for the new key, inactive until a key row opens it.
    InputEntryMenuImpl Prompt()
    {
        GameObject go = Child(uiRoot, "InputEntryMenu");
        // Made inactive before the component is added, so the prompt stays hidden until a row's
        // Configure opens it.
        go.SetActive(false);
        return go.AddComponent<InputEntryMenuImpl>();
    }

    // A key row of the options screen (its label and button), wired to the prompt as the scene wires it.
    static InputConfigField KeyRow(GameObject parent, string name, InputButton control, InputEntryMenuImpl prompt, out UILabel label)
    {
        GameObject row = Child(parent, name);
        label = Child(row, "Key").AddComponent<UILabel>();
        Child(row, "Box").AddComponent<UIButtonKeys>();
        InputConfigField field = row.AddComponent<InputConfigField>();
        field.control = control;
        // The label and prompt fields are private to InputConfigField, so they are set by
        // reflection in the same way the scene links them.
        Set(field, "label", label);
        Set(field, "inputEntryMenu", prompt);
        return field;
    }

    InputConfigField JumpRow(out UILabel label, out InputEntryMenuImpl prompt)
    {
        prompt = Prompt();
        InputConfigField field = KeyRow(uiRoot, "Jump", InputButton.Jump, prompt, out label);
        // Device 0 is the keyboard here, so the label shows its Jump key ("Space" by default). The
        // pad test refreshes with device 1 instead.
        field.Refresh(GameInput.InputCapture.Hub.GetDevice(0));
        return field;
    }

    [Fact]
    public void AKeyRemappedInTheOptionsIsTheOneThatThenJumps()
    {
        BuildLevelInterface();
        ActionProbe probe = new GameObject("probe").AddComponent<ActionProbe>();
        UILabel label;
        InputEntryMenuImpl prompt;
        InputConfigField field = JumpRow(out label, out prompt);
        Assert.Equal("Space", label.text);

        // Configure opens the prompt. One frame later the prompt is the current menu and waits for
        // a key.
        field.Configure();
        Frames();
        Assert.True(prompt.CurrentMenu);

        // Tapping K makes the prompt take it as Jump's key. The label reads K, the prompt closes
        // with no menu left displayed, and the keyboard file now holds the line
        // "Jump:key,K,False".
        Tap(KeyCode.K);
        Assert.Equal("K", label.text);
        Assert.False(prompt.gameObject.activeSelf);
        Assert.False(Controller.MenuDisplayed);
        Assert.Contains("Jump:key,K,False", FileProvider.Instance.GetCustomFile(DataFile.Keyboard).Contents);

        Input.SetKey(KeyCode.K, true);
        Frames();
        Assert.Contains(InputButton.Jump, probe.pressed);
        Input.SetKey(KeyCode.K, false);
        // With K released and only Space held, Jump is no longer reported, so the remap replaced
        // Space rather than adding to it.
        Input.SetKey(KeyCode.Space, true);
        Frames();
        Assert.DoesNotContain(InputButton.Jump, probe.pressed);
        AssertNoExceptions();
    }

    [Fact]
    public void EscapeInTheKeyPromptClosesItAndKeepsTheBinding()
    {
        BuildLevelInterface();
        ActionProbe probe = new GameObject("probe").AddComponent<ActionProbe>();
        UILabel label;
        InputEntryMenuImpl prompt;
        InputConfigField field = JumpRow(out label, out prompt);
        field.Configure();
        Frames();

        // Escape cancels the prompt instead of being taken as the new key. The label stays "Space"
        // and no custom keyboard file is written.
        Tap(KeyCode.Escape);
        Assert.False(prompt.gameObject.activeSelf);
        Assert.False(prompt.CurrentMenu);
        Assert.Equal("Space", label.text);
        Assert.False(FileProvider.Instance.ExistsCustomFile(DataFile.Keyboard));

        Input.SetKey(KeyCode.Space, true);
        Frames();
        Assert.Contains(InputButton.Jump, probe.pressed);
        AssertNoExceptions();
    }

    // The controls screen, shown: a key row per field (only Jump's control matters here), all
    // opening the same prompt.
    InputConfiguration ControlsScreen(out UILabel jumpLabel, out InputConfigField jumpRow)
    {
        InputEntryMenuImpl prompt = Prompt();
        GameObject screen = Child(uiRoot, "Controls");
        // The screen stays inactive while its rows are filled in and is activated only once every
        // row and the device label are set.
        screen.SetActive(false);
        InputConfiguration configuration = screen.AddComponent<InputConfiguration>();
        jumpLabel = null;
        jumpRow = null;
        // Every private InputConfigField field of InputConfiguration gets a row that opens the
        // same prompt. Only the field named "Jump" gets the Jump control; the rest get Forward.
        // The Jump row and its label are handed back through the out parameters.
        foreach (FieldInfo f in typeof(InputConfiguration).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
        {
            if (f.FieldType == typeof(InputConfigField))
            {
                UILabel label;
                InputConfigField row = KeyRow(screen, f.Name, f.Name == "Jump" ? InputButton.Jump : InputButton.Forward, prompt, out label);
                f.SetValue(configuration, row);
                if (f.Name == "Jump")
                {
                    jumpLabel = label;
                    jumpRow = row;
                }
            }
        }
        Set(configuration, "gamepadNameLabel", Child(screen, "Device").AddComponent<UILabel>());
        screen.SetActive(true);
        return configuration;
    }

    [Fact]
    public void ResettingTheControlsBringsBackTheDefaultKeys()
    {
        BuildLevelInterface();
        ActionProbe probe = new GameObject("probe").AddComponent<ActionProbe>();
        UILabel label;
        InputConfigField jumpRow;
        InputConfiguration configuration = ControlsScreen(out label, out jumpRow);
        Assert.Equal("Space", label.text);
        jumpRow.Configure();
        Frames();
        Tap(KeyCode.K);
        Assert.Equal("K", label.text);

        // Reset puts Space back on the label. In the next frames K, which is still held, no longer
        // reports Jump.
        configuration.Reset();
        Assert.Equal("Space", label.text);
        Input.SetKey(KeyCode.K, true);
        Frames();
        Assert.DoesNotContain(InputButton.Jump, probe.pressed);
        // K is not released, so this frame has both keys down, and Jump comes from Space alone.
        Input.SetKey(KeyCode.Space, true);
        Frames();
        Assert.Contains(InputButton.Jump, probe.pressed);
        // The mouse, on by default, still turns the camera.
        Input.SetAxis("mouse x", 1f);
        Frames();
        Assert.True(GameInput.InputCapture.CameraRight);
        AssertNoExceptions();
    }

    // A broken keyboard file gives way to its backup, or to the defaults when it has none.
    [Theory]
    [InlineData(true, KeyCode.J, KeyCode.Space)]
    [InlineData(false, KeyCode.Space, KeyCode.J)]
    public void ABrokenKeyboardFileGivesWayToItsBackupOrTheDefaults(bool backup, KeyCode jump, KeyCode other)
    {
        // The files are written before BuildLevelInterface, so they are already in place when
        // GameInput starts. The main file names a key that does not exist. With a backup, J
        // becomes the jump key and Space does nothing. Without one, the default Space jumps and J
        // does not.
        string settings = Path.Combine(folder, "Settings");
        Directory.CreateDirectory(settings);
        File.WriteAllText(Path.Combine(settings, "inputKeyboard.brw"), "Jump:key,NoSuchKey,False\n");
        if (backup)
        {
            File.WriteAllText(Path.Combine(settings, "inputKeyboard.brw.bak"), "Jump:key,J,False\n");
        }
        BuildLevelInterface();
        ActionProbe probe = new GameObject("probe").AddComponent<ActionProbe>();

        Input.SetKey(jump, true);
        Frames();
        Assert.Contains(InputButton.Jump, probe.pressed);
        Input.SetKey(jump, false);
        Input.SetKey(other, true);
        Frames();
        Assert.DoesNotContain(InputButton.Jump, probe.pressed);
    }

    [Fact]
    public void ABrokenPadFileWithoutABackupGivesWayToTheDefaults()
    {
        string settings = Path.Combine(folder, "Settings");
        Directory.CreateDirectory(settings);
        // The pad file names an unknown control and has no backup, so the default binding applies
        // and Action1 reports Jump.
        File.WriteAllText(Path.Combine(settings, "inputPad.brw"), "Jump:control,NoSuchControl,False,False,0.10\n");
        BuildLevelInterface();
        AttachPad();
        ActionProbe probe = new GameObject("probe").AddComponent<ActionProbe>();

        Push(pad.GetControl(InControl.InputControlType.Action1), 1f);
        Assert.Contains(InputButton.Jump, probe.pressed);
    }

    // A pad with every control, attached before the add-on's manager starts up and reports it.
    void AttachPad()
    {
        pad = new InControl.InputDevice("Pad");
        // One control of every InControl type, each named after its type, so any control the game
        // asks for exists.
        foreach (InControl.InputControlType type in Enum.GetValues(typeof(InControl.InputControlType)))
        {
            pad.AddControl(type, type.ToString());
        }
        InControl.InputManager.AttachDevice(pad);
        // The device is attached before Setup, as the comment above this helper states.
        InControl.InputManager.Setup();
    }

    static void Push(InControl.InputControl control, float value)
    {
        // The value is set and one frame stepped, so an assertion straight after Push sees that
        // frame's result.
        control.SetValue(value);
        Frames();
    }

    [Fact]
    public void InputFollowsTheDeviceUsedLast()
    {
        BuildLevelInterface();
        AttachPad();
        ActionProbe probe = new GameObject("probe").AddComponent<ActionProbe>();
        InControl.InputControl a = pad.GetControl(InControl.InputControlType.Action1);

        Push(a, 1f);
        Assert.Contains(InputButton.Jump, probe.pressed);
        // After the pad was used last, the LEFT_WEAPON placeholder reads as the pad's control
        // name. After Space on the keyboard it reads "Q", so the text follows whichever device was
        // used last.
        Assert.Equal("LeftTrigger", GameInput.ReplaceControllers("LEFT_WEAPON").ProcessedText);
        // The pad button is released first, so the keyboard press is the only input in the next
        // frame.
        Push(a, 0f);

        Input.SetKey(KeyCode.Space, true);
        Frames();
        Assert.Contains(InputButton.Jump, probe.pressed);
        Assert.Equal("Q", GameInput.ReplaceControllers("LEFT_WEAPON").ProcessedText);
        AssertNoExceptions();
    }

    [Fact]
    public void APadUnpluggedWhileInUseLeavesTheKeyboardsButtonNames()
    {
        BuildLevelInterface();
        AttachPad();
        InControl.InputControl a = pad.GetControl(InControl.InputControlType.Action1);
        Push(a, 1f);
        Assert.Equal("LeftTrigger", GameInput.ReplaceControllers("LEFT_WEAPON").ProcessedText);

        // Unplugging the pad with no keyboard input in between still switches the button names
        // back to the keyboard's.
        InControl.InputManager.DetachDevice(pad);
        Frames();
        Assert.Equal("Q", GameInput.ReplaceControllers("LEFT_WEAPON").ProcessedText);
        AssertNoExceptions();
    }

    [Fact]
    public void ThePromptTakesAPadControlOnlyWhenPushedFar()
    {
        BuildLevelInterface();
        AttachPad();
        ActionProbe probe = new GameObject("probe").AddComponent<ActionProbe>();
        UILabel label;
        InputEntryMenuImpl prompt;
        InputConfigField field = JumpRow(out label, out prompt);
        // Refreshing with device 1 shows the pad binding, whose default for Jump is Action1.
        field.Refresh(GameInput.InputCapture.Hub.GetDevice(1));
        Assert.Equal("Action1", label.text);
        field.Configure();
        Frames();
        InControl.InputControl trigger = pad.GetControl(InControl.InputControlType.LeftTrigger);

        // A half push followed by a release leaves the prompt open and the label unchanged. A full
        // push of 1 is then taken as LeftTrigger.
        Push(trigger, 0.5f);
        Push(trigger, 0f);
        Assert.True(prompt.CurrentMenu);
        Assert.Equal("Action1", label.text);

        Push(trigger, 1f);
        Assert.False(prompt.CurrentMenu);
        Assert.Equal("LeftTrigger", label.text);
        // The trigger is released and pushed again so the probe sees a new press, which now
        // reports Jump.
        Push(trigger, 0f);
        Push(trigger, 1f);
        Assert.Contains(InputButton.Jump, probe.pressed);
        AssertNoExceptions();
    }

    // ---- menus ----

    [Fact]
    public void EscapeOpensThePauseMenuWhichTakesKeyNavigation()
    {
        BuildLevelInterface();
        // The pause menu starts inactive. Escape activates it, makes it current, and selects
        // Resume because that button starts selected.
        Assert.False(pauseMenu.gameObject.activeSelf);

        Tap(KeyCode.Escape);
        Assert.True(pauseMenu.gameObject.activeSelf);
        Assert.True(pauseMenu.CurrentMenu);
        Assert.Same(resumeButton.gameObject, UICamera.selectedObject);

        Tap(KeyCode.DownArrow);
        Assert.Same(optionsButton.gameObject, UICamera.selectedObject);
        Tap(KeyCode.UpArrow);
        Assert.Same(resumeButton.gameObject, UICamera.selectedObject);
        AssertNoExceptions();
    }

    [Fact]
    public void GameTimeStandsStillWhileThePauseMenuIsShown()
    {
        BuildLevelInterface();
        UILabel text;
        UIButtonKeys yes, no;
        ConfirmationDialog dialog = Dialog(out text, out yes, out no);
        Tap(KeyCode.Escape);
        // Time is read after pausing and stays the same over five frames. Answering No in the
        // dialog returns to the pause menu with time still frozen. Only Hide lets Time.time move
        // forward again.
        float time = Time.time;
        Frames(5);
        Assert.Equal(time, Time.time);

        dialog.gameObject.SetActive(true);
        // Empty callbacks, since this test checks only time and which menu is current.
        dialog.Show(new ConfirmationDialog.Config("Quit?", () => { }, () => { }));
        Frames();
        Tap(KeyCode.RightArrow);
        Tap(KeyCode.Return);
        Assert.True(pauseMenu.CurrentMenu);
        Assert.Equal(time, Time.time);

        pauseMenu.Hide();
        Frames(5);
        Assert.True(Time.time > time);
        AssertNoExceptions();
    }

    // The dialog box types faster while attack is held and goes back to normal speed once it is let go.
    [Fact]
    public void DialogTypesFasterOnlyWhileAttackIsHeld()
    {
        BuildLevelInterface();
        Cinematics.Dialog.Test.TestTextArea area = new GameObject("text area").AddComponent<Cinematics.Dialog.Test.TestTextArea>();
        Cinematics.Dialog.TextWriter writer = new GameObject("text writer").AddComponent<Cinematics.Dialog.TextWriter>();
        Set(writer, "textArea", new Cinematics.Dialog.ITextAreaProxy { Result = area });
        Cinematics.Dialog.HeartSlash_SpeechBox speechBox = new GameObject("speech box").AddComponent<Cinematics.Dialog.HeartSlash_SpeechBox>();
        Set(speechBox, "textWriter", new Cinematics.Dialog.ITextWriterProxy { Result = writer });
        Set(speechBox, "box", Child(speechBox.gameObject, "box"));
        Set(speechBox, "nameLabel", new GameObject("name").AddComponent<UILabel>());
        Frames();
        // ShowSpeech starts typing a line. The key changes in the following frames show how the
        // attack button affects its speed.
        speechBox.ShowSpeech(new Cinematics.Dialog.Speech("", "A", "A long line of speech to type out slowly.", true, true), true, false, false);

        // Mouse0 is AttackSoft, as the first test shows. Held for three frames, it sets the
        // writer's time multiplier to 4. After it is let go, two frames bring the multiplier back
        // to 1.
        Input.SetKey(KeyCode.Mouse0, true);
        Frames(3);
        Assert.Equal(4f, Get<float>(writer, "timeMultiplier"));
        Input.SetKey(KeyCode.Mouse0, false);
        Frames(2);
        Assert.Equal(1f, Get<float>(writer, "timeMultiplier"));
        AssertNoExceptions();
    }

    static UIButtonKeys ClickButton(GameObject parent, string name, MonoBehaviour target, string method, bool startsSelected = false)
    {
        UIButtonKeys keys = Button(parent, name, startsSelected);
        // Clicking the button calls the named method on the target through an EventDelegate. The
        // dialog tests click with Return on the selected button.
        keys.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
        return keys;
    }

    // The dialog as its prefab holds it: a widget on every object, the text with its translator,
    // and Yes and No buttons wired to Accept and Reject.
    ConfirmationDialog Dialog(out UILabel text, out UIButtonKeys yes, out UIButtonKeys no)
    {
        GameObject go = Child(uiRoot, "ConfirmationDialog");
        go.AddComponent<UIWidget>();
        ConfirmationDialog dialog = go.AddComponent<ConfirmationDialog>();
        text = Child(go, "Text").AddComponent<UILabel>();
        Set(dialog, "labelTranslator", text.gameObject.AddComponent<LabelTranslator>());
        // Yes starts selected, and the right and left links let RightArrow move from Yes to No.
        yes = ClickButton(go, "Yes", dialog, "Accept", startsSelected: true);
        no = ClickButton(go, "No", dialog, "Reject");
        yes.selectOnRight = no;
        no.selectOnLeft = yes;
        // Inactive until a test activates it and calls Show.
        go.SetActive(false);
        return dialog;
    }

    [Fact]
    public void ConfirmationDialogOverThePauseMenuAnswersNoAndYes()
    {
        BuildLevelInterface();
        UILabel text;
        UIButtonKeys yes, no;
        ConfirmationDialog dialog = Dialog(out text, out yes, out no);
        Tap(KeyCode.Escape);
        // Options is selected before the dialog opens, so the test can check that this selection
        // comes back when the dialog closes.
        Tap(KeyCode.DownArrow);
        string answer = null;

        dialog.gameObject.SetActive(true);
        // A null reject callback throws ArgumentNullException, either when Config is built or in
        // Show.
        Assert.Throws<ArgumentNullException>(() => dialog.Show(new ConfirmationDialog.Config("Quit?", () => answer = "yes", null)));
        dialog.Show(new ConfirmationDialog.Config("Quit?", () => answer = "yes", () => answer = "no"));
        Frames();
        Assert.True(dialog.CurrentMenu);
        Assert.Equal("Quit?", text.text);
        // While the dialog is current, the pause menu is hidden and Yes is selected.
        Assert.False(pauseMenu.Visible);
        Assert.Same(yes.gameObject, UICamera.selectedObject);

        Tap(KeyCode.RightArrow);
        Assert.Same(no.gameObject, UICamera.selectedObject);
        // Return on No runs the reject callback and closes the dialog. The pause menu becomes
        // current and visible again, with Options still selected.
        Tap(KeyCode.Return);
        Assert.Equal("no", answer);
        Assert.False(dialog.gameObject.activeSelf);
        Assert.True(pauseMenu.CurrentMenu);
        Assert.True(pauseMenu.Visible);
        Assert.Same(optionsButton.gameObject, UICamera.selectedObject);

        dialog.gameObject.SetActive(true);
        dialog.Show(new ConfirmationDialog.Config("Quit?", () => answer = "yes", () => answer = "no"));
        Frames();
        // No arrow key this time, so Yes is still selected and Return runs the accept callback.
        Tap(KeyCode.Return);
        Assert.Equal("yes", answer);
        Assert.True(pauseMenu.CurrentMenu);
        AssertNoExceptions();
    }

    [Fact]
    public void PurchaseOptionInTheDemoOpensThePurchaseMenu()
    {
        BuildLevelInterface();
        GameObject purchase = Child(uiRoot, "PurchaseMenu");
        Menu purchaseMenu = purchase.AddComponent<Menu>();
        UIButtonKeys buyNow = Button(purchase, "BuyNow", startsSelected: true);
        purchase.SetActive(false);
        // The purchase option sits on the Resume button, and a click runs its Execute. The demo
        // assertion records the platform state this test depends on.
        PurchaseMenuOption option = resumeButton.gameObject.AddComponent<PurchaseMenuOption>();
        Set(option, "purchaseMenu", purchaseMenu);
        resumeButton.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(option, "Execute"));
        Assert.True(Multiplatform.Platform.Current.IsDemo);

        Tap(KeyCode.Escape);
        // Escape opens the pause menu with Resume selected, and Return clicks it. That opens the
        // purchase menu, hides the pause menu and selects Buy Now.
        Tap(KeyCode.Return);
        Assert.True(purchase.activeSelf);
        Assert.True(purchaseMenu.CurrentMenu);
        Assert.False(pauseMenu.Visible);
        Assert.Same(buyNow.gameObject, UICamera.selectedObject);
        AssertNoExceptions();
    }

    // ---- galleries ----

    static EnemyHolder.SelectableEnemy Enemy(string name, string unlock, GameObject model)
    {
        // Each enemy has the locked name "???", one unlock key, an icon named after the enemy plus
        // "Icon", a model component added to the given object, and empty part arrays.
        return new EnemyHolder.SelectableEnemy
        {
            name = name,
            locked_name = "???",
            unlocks = new[] { unlock },
            texture = new Texture2D { name = name + "Icon" },
            model = model.AddComponent<EnemyHolderModel>(),
            parts = new EnemyPart[0],
            instantiatedparts = new GameObject[0],
        };
    }

    [Fact]
    public void EnemyGalleryShowsDefeatedEnemiesAndHidesTheOthers()
    {
        // GRUNT_KILLED is set to 3 and BOSS_KILLED is left unset. The gallery should then show 1
        // of 2 unlocked ("1/2"), the grunt's icon with count "3", and the Locked texture in the
        // boss's cell.
        GameFlow.Unlocks.Unlock_System.SetUnlock("GRUNT_KILLED", 3, false);
        GameObject gallery = new GameObject("EnemyGallery");
        gallery.AddComponent<UICamera>();
        EnemyHolder holder = Child(gallery, "Holder").AddComponent<EnemyHolder>();
        holder.main = Child(gallery, "Stage").transform;
        holder.hiddenPos = Child(gallery, "Hidden").transform;
        holder.showingPos = Child(gallery, "Showing").transform;
        holder.interrogation = Child(gallery, "QuestionMark");
        // A placeholder entry with no parts as the current one, before the grid chooses a real
        // enemy.
        holder.currentlyShowing = new EnemyHolder.SelectableEnemy { instantiatedparts = new GameObject[0] };
        GameObject gruntModel = Child(holder.main.gameObject, "GruntModel");
        gruntModel.AddComponent<Animation>();

        EnemySelectGrid grid = gallery.AddComponent<EnemySelectGrid>();
        grid.enemies = new[] { Enemy("Grunt", "GRUNT_KILLED", gruntModel), Enemy("Boss", "BOSS_KILLED", Child(holder.main.gameObject, "BossModel")) };
        // The grunt's Animation component is linked to its model entry. The grunt model should be
        // active once it is selected and shown.
        grid.enemies[0].model.model_Animation = gruntModel.GetComponent<Animation>();
        // Two columns with two enemies fill one row. grid[0, 0] is the grunt and grid[1, 0] is the
        // boss, to its right.
        grid.columns = 2;
        grid.holder = holder;
        grid.enemyButton = Child(gallery, "ButtonTemplate");
        grid.enemyButton.AddComponent<UIButton>();
        grid.panelUI = Child(gallery, "Panel").AddComponent<UIWidget>();
        grid.panel = grid.panelUI.transform;
        grid.descriptor = Child(gallery, "Description").AddComponent<UILabel>();
        grid.aname = Child(gallery, "Name").AddComponent<UILabel>();
        grid.percentage = Child(gallery, "Percentage").AddComponent<UILabel>();
        grid.camera = Child(gallery, "Camera").AddComponent<Camera>();
        grid.lockedTexture = new Texture2D { name = "Locked" };
        // The holder is shown before Populate fills the grid and selects its first cell.
        holder.Show();
        grid.Populate();
        Frames();

        Assert.Equal("1/2", grid.percentage.text);
        Assert.Equal("GruntIcon", grid.grid[0, 0].GetComponent<UISprite>().spriteName);
        Assert.Equal("Locked", grid.grid[1, 0].GetComponent<UISprite>().spriteName);
        Assert.Equal("3", grid.grid[0, 0].GetComponentInChildren<UILabel>().text);
        Assert.Same(grid.grid[0, 0], UICamera.selectedObject);
        Assert.Equal("Grunt", grid.aname.text);
        Assert.True(gruntModel.activeSelf);

        // RightArrow selects the boss's cell, which shows the locked name "???" and turns on the
        // question mark.
        Tap(KeyCode.RightArrow);
        Assert.Same(grid.grid[1, 0], UICamera.selectedObject);
        Assert.Equal("???", grid.aname.text);
        Assert.True(holder.interrogation.activeSelf);
        AssertNoExceptions();
    }
}
