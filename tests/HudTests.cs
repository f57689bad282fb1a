/*
 * Builds HUD scenes by hand and checks what the widgets show as frames pass: hearts, the XP gauge
 * and worn parts for the player, the lens panel for a nearby enemy, the dialog box and label, and
 * the alpha wrapper that fades a label and then loads a level. The constructor clears the static
 * singletons and flags the HUD code uses, sets a 1280x720 screen, and creates the NGUI manager
 * with a panel and an atlas, to which elements add their widgets. Components go onto inactive
 * objects, are filled by assignment or reflection, and are then activated. Dispose puts the loader
 * and gameplay statics back for other test classes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Camera_GUI.GUI.HUD;
using UnityEngine;
using Xunit;
using static Fields;

// The HUD: the player's health, XP and parts, the clockwork lens's enemy panel, and the NGUI-driving scripts.
public class HudTests : IDisposable
{
    readonly StringWriter log = new StringWriter();
    GUI_NGUI_Manager ngui;

    public HudTests()
    {
        EngineLoop.Reset();
        Console.SetOut(log);
        Screen.SetResolution(1280, 720, false);
        // Singletons are cleared so nothing left by another test class answers lookups in this
        // one.
        GUI_NGUI_Manager._instance = null;
        SetStatic(typeof(GUI_HUD), "instance", null);
        CameraController._instance = null;
        Level_Controller.player = null;
        Level_Controller.outOfGameplay = true;
        Game_Controller.globalHUDAlpha = 1f;
        MainAudioController.Clear();
        TimeWrapper.ResetTime();
        // Built inactive so the panel and atlas are assigned before it is activated.
        ngui = Inactive<GUI_NGUI_Manager>("NGUI");
        ngui.panel = new GameObject("Panel").AddComponent<UIPanel>();
        ngui.atlas = new GameObject("Atlas").AddComponent<UIAtlas>();
        ngui.gameObject.SetActive(true);
    }

    public void Dispose()
    {
        // The AlphaWrapper test starts a load, so the last level and both load flags are reset for
        // the classes that run next.
        LevelLoader.lastLevelLoaded = LevelLoader.Level.MainMenu;
        SetStatic(typeof(LevelLoader), "isLoadInProgress", false);
        SetStatic(typeof(LevelLoader), "isLoadingSceneBeingPrepared", false);
        Game_Controller.globalHUDAlpha = 0f;
        Level_Controller.outOfGameplay = false;
    }

    [Fact]
    public void HudShowsThePlayersHealthXpAndPartsAndFollowsTheirChanges()
    {
        Player_CharacterController player = Inactive<Player_CharacterController>("Player");
        Level_Controller.player = player;
        // 13 parts show as 1 bucket and 3 parts. With the 9 added later, 22 parts show as 2
        // buckets and 2 parts, which fits ten parts per bucket.
        player.playerXP.AddParts(13);
        HeadPart lens = Part<HeadPart>("lens");
        player.part_head = lens;
        HUDHealth health = Element<HUDHealth>("Health", new Rect(0.02f, 0.02f, 0.3f, 0f));
        health.health_Pic = new Texture2D { name = "heart" };
        health.health_Color = Color.red;
        health.health_Color_Back = Color.gray;
        health.health_Color_Down = Color.yellow;
        HUDElement xp = XpGauge();
        HUDBodyPart head = Element<HUDBodyPart>("Head", new Rect(0.9f, 0.02f, 0.05f, 0f));
        head.nothingEquippedHUD = new Texture2D { name = "nothing", width = 64, height = 64 };
        HUDWeapon centre = Element<HUDWeapon>("Centre weapon", new Rect(0.45f, 0.85f, 0.06f, 0.06f));
        centre.noWeaponTexture = new Texture2D { name = "noWeapon" };
        centre.levelIndicatorTexture = new Texture2D { name = "pip" };
        Hud(health, xp, head, centre);
        CollectibleWeapon sword = Part<CollectibleWeapon>("swordIcon");
        sword.weaponHUDTexture = new Texture2D { name = "sword" };
        player.defaultWeapon = player.current_Weapon = sword;
        sword.PartIsCollected();
        // 150 frames (3 s) give the animated fills time to reach their targets.
        Frames(150);

        // 6 of 8 health: four hearts, three of them full; 1 bucket and 3 parts; the lens on the head; the sword in hand, grown.
        Assert.Equal(4, Shown(health).Length);
        Assert.Equal(3f, Shown(health).Sum(h => h[1].fillAmount), 1);
        Assert.Equal((1, 3), Lit(xp));
        Assert.Equal(1f, Icon(lens).alpha);
        Assert.Equal("lens", ((UISprite)Icon(lens)).spriteName);
        Assert.Equal("sword", ((UISprite)centre.widgets[0]).spriteName);
        Assert.Equal(1f, centre.widgets[0].alpha);
        Assert.Equal(1.5f, centre.Scale);

        // Hurt: the current layer drops at once, the fill drains after it in the "down" colour.
        player.CurrentHealth = 3;
        // After 10 frames the current layer already shows 3 health as 1.5 hearts, while the fill
        // is still between 2 and 2.9 on its way down from 3.
        Frames(10);
        Assert.Equal(1.5f, Shown(health).Where(h => h[2].alpha > 0f).Sum(h => h[2].fillAmount), 3);
        Assert.InRange(Shown(health).Sum(h => h[1].fillAmount), 2f, 2.9f);
        Assert.True(Shown(health)[0][1].color.g > 0.9f, "the fill is drawn in the yellow \"down\" colour");
        // 150 more frames let the fill catch up at 1.5.
        Frames(150);
        Assert.Equal(1.5f, Shown(health).Sum(h => h[1].fillAmount), 1);

        // More health, more parts, another head.
        player.BaseHealth = 12;
        player.playerXP.AddParts(9);
        HeadPart visor = Part<HeadPart>("visor");
        player.part_head = visor;
        // Base health 12, at 2 per heart, gives 6 hearts. The lens icon fades to 0 and the visor
        // icon to 1.
        Frames(25);
        Assert.Equal(6, Shown(health).Length);
        Assert.Equal(0f, Icon(lens).alpha);
        Assert.Equal(1f, Icon(visor).alpha);
        // After 25 frames only one more part is lit. Rolling the row over into a second bucket
        // takes the 300 frames that follow.
        Assert.Equal((1, 4), Lit(xp));
        Frames(300);
        Assert.Equal((2, 2), Lit(xp));

        // Healed: once the fill has risen, every heart shows its current layer again.
        player.CurrentHealth = 12;
        // 400 frames (8 s) let the fill rise back to 12.
        Frames(400);
        Assert.All(Shown(health), h => Assert.True(h[2].alpha > 0f));
        NoErrors();
    }

    [Fact]
    public void SpentBucketsEmptyTheGaugeOnePartAtATime()
    {
        Player_CharacterController player = Inactive<Player_CharacterController>("Player");
        Level_Controller.player = player;
        player.playerXP.AddParts(13);
        HUDElement xp = XpGauge();
        Hud(xp);
        Frames(10);
        Assert.Equal((1, 3), Lit(xp));

        // A bucket spent: the row empties part by part, borrows the bucket as a row one short of full, then empties to 3.
        Assert.True(player.playerXP.SubtractBuckets(1));
        Frames(80);
        Assert.Equal((1, 0), Lit(xp));
        Frames(25);
        Assert.Equal((0, 9), Lit(xp));
        Frames(300);
        Assert.Equal((0, 3), Lit(xp));
        NoErrors();
    }

    [Fact]
    public void LensPanelShowsTheEnemyInViewAndSwitchesToTheWallMarkerWhenItIsHidden()
    {
        Transform view = new GameObject("GameCamera").transform;
        view.position = new Vector3(0f, 2f, -6f);
        CameraController camera = Inactive<CameraController>("Camera");
        Set(camera, "gameCamera", view.gameObject.AddComponent<Camera>());
        Set(camera, "uiCamera", new GameObject("UICamera").AddComponent<Camera>());
        // The game camera sits at z -6, so the wall placed later at z 1 lies between it and the
        // enemy at z 4.
        CameraController._instance = camera;

        ClockWorkLens_Controller lens = Inactive<ClockWorkLens_Controller>("Lens");
        lens.isCollectible = false;
        lens.distanceToHeal = new UpgradeFloat(8f);
        lens.showResistances.ActivateLevel(0);
        lens.seeEnemiesBehindWalls.ActivateLevel(1);
        lens.enemyInfo = InfoPanelPrefab();
        GameObject sphere = new GameObject("LensTrigger");
        SphereCollider range = sphere.AddComponent<SphereCollider>();
        range.isTrigger = true;
        // A trigger sphere of radius 8 at the origin, the same as distanceToHeal, decides which
        // enemies the lens reports.
        range.radius = 8f;
        sphere.AddComponent<ClockworkLensTrigger>().lens = lens;

        Enemy_CharacterController grunt = Enemy(new Vector3(0f, 0f, 20f));
        Frames(2);
        // At z 20 the enemy is outside the radius-8 sphere, so no Grunt_ widgets exist yet.
        Assert.Empty(Widgets("Grunt_"));

        // At z 4 the enemy is inside the sphere. 60 frames (1.2 s) let the bar fade fully in.
        grunt.transform.position = new Vector3(0f, 0f, 4f);
        Frames(60);
        UISprite frame = Widgets("Grunt_healthFrame").Single(), fill = Widgets("Grunt_healthBG").Single();
        UISprite marker = Widgets("Grunt_behindWallIndicator").Single();
        Assert.Equal(1f, frame.alpha);
        Assert.Equal(0f, marker.alpha);
        Assert.Equal(1f, fill.fillAmount);
        // Physical resistance 1 shows green and plasma resistance -1 shows red. Electricity, left
        // unset, stays hidden. WithAlpha1 lets the check compare hue regardless of fade.
        Assert.Equal(Color.green, WithAlpha1(Widgets("Grunt_PHYSICALIndicator").Single()));
        Assert.Equal(Color.red, WithAlpha1(Widgets("Grunt_PLASMAIndicator").Single()));
        Assert.Equal(1f, Widgets("Grunt_PLASMAIndicator").Single().alpha);
        Assert.Equal(0f, Widgets("Grunt_ELECTRICITYIndicator").Single().alpha);

        grunt.currentHealth = 4;
        Frames(1);
        // The test expects 4 health to show as a 0.4 fill.
        Assert.Equal(0.4f, fill.fillAmount, 3);

        // A wall between the camera and the enemy: the bar fades out and the marker in.
        BoxCollider wall = new GameObject("Wall").AddComponent<BoxCollider>();
        // The same layer as the panel's sceneryLayer mask.
        wall.gameObject.layer = LayerMask.NameToLayer("CollidableScenery");
        wall.transform.position = new Vector3(0f, 1.5f, 1f);
        wall.size = new Vector3(4f, 3f, 0.2f);
        Frames(60);
        Assert.Equal(0f, frame.alpha);
        Assert.Equal(1f, marker.alpha);

        // Dead, it shows nothing; destroyed, its widgets leave the HUD.
        grunt.currentState.type = EnemyState.StateType.DEATH;
        Frames(60);
        Assert.Equal(0f, marker.alpha);
        // The object is removed by Destroy. After one frame, both the scene search and the panel's
        // widget list must be free of its sprites.
        UnityEngine.Object.Destroy(grunt.gameObject);
        Frames(1);
        Assert.Empty(Widgets("Grunt_"));
        Assert.DoesNotContain(ngui.panel.widgets, w => w != null && w.name.StartsWith("Grunt_"));
        NoErrors();
    }

    [Fact]
    public void DialogBoxAndLabelCopyTheirColourAndTextIntoTheWidgetsTheyAdd()
    {
        HUDDialogBox box = Element<HUDDialogBox>("DialogBox", new Rect(0.1f, 0.7f, 0.8f, 0.2f));
        box.texture = new Texture2D { name = "box" };
        HUDDialogLabel dialog = Element<HUDDialogLabel>("Dialog", new Rect(0.1f, 0.7f, 0.8f, 0.1f));
        Hud(box, dialog);
        Frames(1);
        // The label is created under the NGUI panel and stays invisible until text and colour are
        // given.
        Assert.NotNull(dialog.label);
        Assert.Same(ngui.panel.transform, dialog.label.transform.parent);
        Assert.Equal(0f, dialog.label.alpha);
        Assert.Equal("box", ((UISprite)box.widgets.Single()).spriteName);

        box.color = new Color(0f, 0f, 0f, 0.5f);
        dialog.text = "Hello there";
        dialog.color = Color.white;
        Frames(1);
        // The box widget's alpha follows the 0.5 alpha of its colour.
        Assert.Equal(0.5f, box.widgets[0].alpha);
        Assert.Equal("Hello there", dialog.label.text);
        Assert.Equal(1f, dialog.label.alpha);
        // The label width is the element's area width rounded down.
        Assert.Equal(Mathf.FloorToInt(dialog.Area.width), dialog.label.width);
        NoErrors();
    }

    [Fact]
    public void AlphaWrapperFadesItsLabelByItsCurveAndAKeySkipsToTheNextLevel()
    {
        GameObject go = new GameObject("Alpha");
        go.SetActive(false);
        AlphaWrapper wrapper = go.AddComponent<AlphaWrapper>();
        wrapper.label = new GameObject("Label").AddComponent<UILabel>();
        // The curve rises from 0 to 1 at 0.5 and falls back to 0 at 1.
        wrapper.alphaCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
        LevelLoader loader = Inactive<LevelLoader>("Loader");
        // The level table holds only Credits.
        Set(loader, "levels", new[] { new LevelLoader.SceneSelector(LevelLoader.Level.Credits, "Credits") });
        // An empty array of the private transition element type, created through the field's own
        // type.
        Set(loader, "loadingTransitions", Array.CreateInstance(Field(typeof(LevelLoader), "loadingTransitions").FieldType.GetElementType(), 0));
        Set(wrapper, "levelLoader", loader);
        Set(wrapper, "nextLevel", LevelLoader.Level.Credits);
        go.SetActive(true);

        // After 125 frames (2.5 s) the label is fully shown.
        Frames(125);
        Assert.Equal(1f, wrapper.label.alpha, 2);
        // Space is held for one frame and then released. The next frame the label drops near 0,
        // and within 15 frames Credits is loaded.
        Input.SetKey(KeyCode.Space, true);
        Frames(1);
        Input.SetKey(KeyCode.Space, false);
        Frames(1);
        Assert.InRange(wrapper.label.alpha, 0f, 0.1f);
        Frames(15);
        Assert.Equal("Credits", Application.loadedLevelName);
        // The test expects the wrapper to still exist after the level change.
        Assert.True(wrapper != null);
        NoErrors();
    }

    // ---- the scene

    static T Inactive<T>(string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        // Left inactive, so the caller can set fields before activation and before the component's
        // frames begin.
        return go.AddComponent<T>();
    }

    static T Element<T>(string name, Rect rect) where T : HUDElement
    {
        T element = new GameObject(name).AddComponent<T>();
        // Each element starts with no widgets and a left-top pivot.
        element.widgets = new UIWidget[0];
        element.rect = rect;
        element.pivot = Pivot.LeftTop;
        return element;
    }

    static GUI_HUD Hud(params HUDElement[] elements)
    {
        GameObject go = new GameObject("HUD");
        go.SetActive(false);
        GUI_HUD hud = go.AddComponent<GUI_HUD>();
        hud.hudElements = elements;
        go.SetActive(true);
        return hud;
    }

    // A part the player wears: as its first frame on the player does, it builds its HUD widgets.
    static P Part<P>(string icon) where P : CollectiblePart
    {
        P part = Inactive<P>(icon);
        // Marked non-collectible and given an upgrade manager with no upgrades. InitializeWidgets
        // then builds its widgets, and Icon reads the first one.
        part.isCollectible = false;
        part.indicatorTexture = new Texture2D { name = icon };
        part.upgradeManager = part.gameObject.AddComponent<UpgradeManager>();
        part.upgradeManager.Upgrades = new UpgradeInfo[0];
        part.InitializeWidgets();
        return part;
    }

    static UIWidget Icon(CollectiblePart part)
    {
        return ((UIWidget[])Get(part, "widgets"))[0];
    }

    // Back, fill and current sprite of each heart shown (its back visible).
    static UISprite[][] Shown(HUDHealth health)
    {
        // Widgets come in threes per heart: back, fill and current. Hearts whose back has alpha 0
        // are skipped, so 8 health gives 4 entries.
        return Enumerable.Range(0, health.widgets.Length / 3).Select(i => new[] { (UISprite)health.widgets[i * 3], (UISprite)health.widgets[i * 3 + 1], (UISprite)health.widgets[i * 3 + 2] }).Where(h => h[0].alpha > 0f).ToArray();
    }

    // The XP gauge: a row of buckets and a row of parts, each cell a sprite with a tween that lights it.
    static HUDElement XpGauge()
    {
        // The gauge type is fetched by name from the assembly that holds HUDElement and added
        // through AddComponent's Type overload.
        Type type = typeof(HUDElement).Assembly.GetType("Camera_GUI.GUI.HUD.HUDXPIndicator");
        GameObject go = new GameObject("XP");
        HUDElement gauge = (HUDElement)go.AddComponent(type);
        gauge.widgets = new UIWidget[] { go.AddComponent<UISprite>() };
        gauge.rect = new Rect(0.02f, 0.1f, 0.3f, 0.05f);
        gauge.pivot = Pivot.LeftTop;
        Set(gauge, "bucketPrefab", Cell("Bucket"));
        Set(gauge, "scrapPrefab", Cell("Scrap"));
        Set(gauge, "bucketContainer", Row("Buckets", go));
        Set(gauge, "scrapContainer", Row("Scraps", go));
        // The only level listed is the one LevelLoader reports as last loaded.
        Set(gauge, "levelsVisible", new[] { LevelLoader.lastLevelLoaded });
        return gauge;
    }

    static GameObject Cell(string name)
    {
        UISprite sprite = Resources.Load<UISprite>("HUD/" + name);
        Glow glow = sprite.gameObject.AddComponent<Glow>();
        // The tween is disabled and lasts 0.1 s. Glow writes its factor into the sprite's alpha,
        // which is what Lit reads for parts.
        glow.duration = 0.1f;
        glow.enabled = false;
        return sprite.gameObject;
    }

    static UIFilledGrid Row(string name, GameObject parent)
    {
        UIFilledGrid row = new GameObject(name).AddComponent<UIFilledGrid>();
        row.transform.parent = parent.transform;
        return row;
    }

    // Lit buckets (enabled widgets) and lit parts (tweened in) of the gauge.
    static (int, int) Lit(HUDElement gauge)
    {
        // The grid components are UIWidgets themselves and are filtered out. Buckets count when
        // enabled; parts count when their alpha is above 0.5, past the middle of the Glow tween.
        UIWidget[] buckets = ((UIFilledGrid)Get(gauge, "bucketContainer")).GetComponentsInChildren<UIWidget>().Where(w => !(w is UIFilledGrid)).ToArray();
        UIWidget[] scraps = ((UIFilledGrid)Get(gauge, "scrapContainer")).GetComponentsInChildren<UIWidget>().Where(w => !(w is UIFilledGrid)).ToArray();
        return (buckets.Count(b => b.enabled), scraps.Count(s => s.alpha > 0.5f));
    }

    sealed class Glow : UITweener
    {
        protected override void OnUpdate(float factor, bool isFinished)
        {
            // The tween factor, from 0 to 1, becomes the alpha directly.
            GetComponent<UIWidget>().alpha = factor;
        }
    }

    // The lens's panel prefab, saved inactive so that the lens can fill it in before it wakes.
    static ClockworkLens_EnemyInfoPanel InfoPanelPrefab()
    {
        ClockworkLens_EnemyInfoPanel panel = Resources.Load<ClockworkLens_EnemyInfoPanel>("HUD/EnemyInfo");
        // Deactivated so the lens can fill it in before it wakes.
        panel.gameObject.SetActive(false);
        panel.sceneryLayer = LayerMask.GetMask("CollidableScenery");
        panel.behindWallTexture = new Texture2D { name = "behindWall" };
        panel.healthMainTexture = new Texture2D { name = "healthFrame" };
        panel.healthBgTexture = new Texture2D { name = "healthFill" };
        Set(panel, "physicalIcon", new Texture2D { name = "physical" });
        Set(panel, "electricityIcon", new Texture2D { name = "electricity" });
        Set(panel, "plasmaIcon", new Texture2D { name = "plasma" });
        return panel;
    }

    static Enemy_CharacterController Enemy(Vector3 position)
    {
        GameObject go = new GameObject("Grunt");
        go.SetActive(false);
        go.transform.position = position;
        CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
        capsule.center = new Vector3(0f, 1f, 0f);
        capsule.height = 2f;
        capsule.radius = 0.5f;
        go.AddComponent<Rigidbody>().isKinematic = true;
        Enemy_CharacterController enemy = go.AddComponent<Enemy_CharacterController>();
        // Disabled, so the controller's own per-frame methods don't run while the test moves the
        // object and sets its health.
        enemy.enabled = false;
        enemy.gravityVector = Level_Controller.basicGravity;
        enemy.position_upperBody = new GameObject("Chest").transform;
        enemy.position_upperBody.parent = go.transform;
        enemy.position_upperBody.localPosition = new Vector3(0f, 1.2f, 0f);
        // Resistance 1 shows as green and -1 as red in the panel's indicators.
        enemy.physicalHitResistance = 1;
        enemy.plasmaHitResistance = -1;
        enemy.currentState = Inactive<EnemyState>("Walk");
        go.SetActive(true);
        return enemy;
    }

    static UISprite[] Widgets(string prefix)
    {
        // Searches the whole scene by name prefix. The panel's sprites carry the enemy's name, for
        // example Grunt_healthFrame.
        return UnityEngine.Object.FindObjectsOfType<UISprite>().Where(s => s.name.StartsWith(prefix)).ToArray();
    }

    static Color WithAlpha1(UIWidget widget)
    {
        Color c = widget.color;
        c.a = 1f;
        return c;
    }

    // ---- frames, log and reflection

    static void Frames(int count, float dt = 0.02f)
    {
        for (int i = 0; i < count; i++) EngineLoop.Step(dt);
    }

    void NoErrors()
    {
        string text = log.ToString();
        int at = text.IndexOf("Exception:", StringComparison.Ordinal);
        // Fails on the first logged "Exception:" and shows up to 1500 characters from that point.
        Assert.True(at < 0, at < 0 ? "" : text.Substring(at, Math.Min(1500, text.Length - at)));
    }
}
