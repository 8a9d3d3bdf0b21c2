// The example host: the "Burghof" stage bundle and the menu's stage target that leads into it.
// Other parts of the host add their objects to the stage, the menu and level 1 through the partial methods below.
using UnityEngine;

public static partial class Scenes {
    /// <summary>
    /// The last of Unity's 32 layers (0..31). OverviewArea goes on it.
    /// </summary>
    public const int c_overviewLayer = 31;

    public static GameObject s_burghofPrefab;

    // Other parts of the host fill the stage, the menu and level 1 (each in its own file).
    static partial void AddInteractions(GameObject stage);
    static partial void AddStreaming(GameObject stage);
    static partial void AddMiniGames(GameObject stage);
    static partial void AddStageOverlays(GameObject stage);
    static partial void AddMenuOverlays(GameObject menu);
    static partial void AddLevelOverlays(GameObject root);

    // Called from RegisterAll: the overview layer's name and the Burghof bundle files.
    static void RegisterStages() {
        // The layer is named before the Burghof prefab is built.
        LayerMask.SetLayerName(c_overviewLayer, "OverviewClickarea");
        s_burghofPrefab = BuildBurghof();
        // The same file name that BundleManager gets as the stage's main bundle; the two have to
        // match.
        RegisterBundle("Burghof_mainBundle", s_burghofPrefab);
    }

    //------------ the "Burghof" stage bundle -------------

    // Burghof                 StageIngame (stage name, GUI camera, blend element; tagged StageGroup by its Awake) and the
    //                         paths of the flight between menu and stage: Menu (first node the overview, last node the
    //                         camera's place in the stage at zoom 0) and MenuLookAt.
    //   World                 the stage's world on the plane z = 20 (the main camera looks along +z): world objects go here
    //     OverviewArea        InteractorOverviewArea (MeshCollider quad, layer 31) behind all of the stage
    //   SceneBundleManager    the stage's bundles (main bundle Burghof_mainBundle; aux/game bundles are added to it)
    //   BlendElement          shown in the stage, hidden in the overview
    //   GUICamera             StageIngame.m_GUICamera and UIManager, at (0, -1000, 0) looking along +z, out of the world's sight
    //     BookmarkSlider      GUISlider (tag BookMarkGUI)
    //       BookmarkGroup     EZScreenPlacement at the top right screen corner, 1 unit in front of the GUI camera
    //         BookmarkScaleGroup   the sliding buttons (EZ GUI UIStateToggleBtn with BoxColliders; local units before the GUI
    //                         scale: 1 = 665 px at 1024x768), from the left: BookmarkArrowButton (tag BookmarkArrowButton,
    //                         left end: all that shows when the slider is aside), BackButton, OverviewButton; free places
    //                         for more buttons at x = -0.135 and -0.045 (y = -0.11)
    public static GameObject BuildBurghof() {
        return Player.Prefab("Burghof", root => {
            // the paths first: StageIngame's Awake puts the camera animator on the Menu path's start
            AddPath(root, "Menu", new Vector3(0f, 0f, -14f), new Vector3(0f, 0.5f, -7f), new Vector3(0f, 0f, 0f));
            // All three nodes lie on the world plane z = 20, so the camera looks at the stage's
            // plane along the whole flight.
            AddPath(root, "MenuLookAt", new Vector3(0f, 0f, 20f), new Vector3(0f, 0.2f, 20f), new Vector3(0f, 0f, 20f));
            StageIngame stage = Add<StageIngame>(root, s => {
                Set(s, "m_stageName", "Burghof");
                s.m_cameraSpeedCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            });

            GameObject world = Obj("World", root);
            world.transform.position = new Vector3(0f, 0f, 20f);
            GameObject area = Quad(Obj("OverviewArea", world), "OverviewArea");
            // World z 20.5, just behind the plane z = 20, so anything on the plane is hit before
            // the overview area. 80 x 50 covers the scrollable view (about x -25..15).
            area.transform.localPosition = new Vector3(0f, 0f, 0.5f);
            area.transform.localScale = new Vector3(80f, 50f, 1f);
            area.layer = c_overviewLayer;
            Add<InteractorOverviewArea>(area, a => a.m_name = "OverviewArea");

            BundleManager(root, "Burghof_mainBundle");
            GameObject blend = Quad(Obj("BlendElement", root), "BlendElement");
            // z = 19, in front of the world plane, so it covers the stage where it shows.
            blend.transform.position = new Vector3(0f, 0f, 19f);
            blend.transform.localScale = new Vector3(40f, 30f, 1f);
            stage.m_blendElement = blend;

            // This has to run before the steps below. AddStageSound and AddStageOverlays find
            // GUICamera and the bookmark row by path, and AddStreaming finds the
            // SceneBundleManager made above.
            stage.m_GUICamera = BuildStageGUI(root, stage);
            AddStageSound(root);

            AddInteractions(root);
            AddStreaming(root);
            AddMiniGames(root);
            AddStageOverlays(root);
        });
    }

    // The stage GUI: its camera with the EZ GUI manager and the bookmark slider with the back and overview buttons.
    static Camera BuildStageGUI(GameObject root, StageIngame stage) {
        // Depth 5: below level 1's dialog camera at 20.
        Camera cam = GUICamera(root, "GUICamera", new Vector3(0f, -1000f, 0f), 5f);

        GameObject sliderGo = Obj("BookmarkSlider", cam.gameObject);
        sliderGo.tag = "BookMarkGUI";
        GameObject group = Obj("BookmarkGroup", sliderGo);
        group.transform.localPosition = new Vector3(0f, 0f, 1f);
        ScreenPlacement(group, cam, new Vector3(0f, 0f, 1f), EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_RIGHT,
            EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP);
        GameObject scale = Obj("BookmarkScaleGroup", group);
        GUISlider slider = Slider(sliderGo, group, scale, 0.36f, 0.1f);
        // The row steps by 0.09 with 0.08 wide buttons: -0.405, -0.315, -0.225, then the free
        // places -0.135 and -0.045, leaving 0.01 between buttons. At 665 px per unit a button is
        // about 53 px wide at 1024x768.
        UIStateToggleBtn arrow = BookmarkButton(scale, "BookmarkArrowButton", -0.405f, slider, "OnArrowButton", "Closed", "Open");
        arrow.gameObject.tag = "BookmarkArrowButton";
        UIStateToggleBtn back = BookmarkButton(scale, "BackButton", -0.315f, stage, "OnBackButton", "Normal");
        UIStateToggleBtn overview = BookmarkButton(scale, "OverviewButton", -0.225f, stage, "OnOverviewButton", "Stage", "Overview");
        // InputManager.EnableInput broadcasts EnableUIControls/DisableUIControls("scrollLocked") to the stage
        Add<EnableDisableControl>(back.gameObject, e => { e.m_control = back; e.m_IDs = new string[] { "scrollLocked" }; });
        Add<EnableDisableControl>(overview.gameObject, e => { e.m_control = overview; e.m_IDs = new string[] { "scrollLocked" }; });
        return cam;
    }

    // A button on the bookmark slider's row (at x; its states when given), calling method on script when tapped.
    public static UIStateToggleBtn BookmarkButton(GameObject scaleGroup, string name, float x, MonoBehaviour script, string method,
            params string[] states) {
        return GUIButton(scaleGroup, name, new Vector3(x, -0.11f, 0f), 0.08f, 0.08f, script, method, states);
    }

    // The row of the stage's bookmark slider buttons.
    static GameObject BookmarkButtons(GameObject stage) {
        // The path must match the names BuildStageGUI gives. If one is renamed, Find gives null
        // and .gameObject throws.
        return stage.transform.Find("GUICamera/BookmarkSlider/BookmarkGroup/BookmarkScaleGroup").gameObject;
    }

    //------------ the menu's stage target -------------

    // On the menu map (the plane z = 20, seen from the camera at the Burghof path's start): StageTarget_Burghof, a clickable
    // object whose InteractableInvokeScript sends GotoStage to its StageTarget, and the stage's Transition in the
    // TransitionGroup, in front of the camera's place at the Burghof path's end; MapItem_Burghof, the stage's sign.
    static void AddStageTargets(GameObject menu) {
        GameObject group = Obj("Transitions", menu);
        group.tag = "TransitionGroup";
        // At z = 10.5, between the menu camera and the map plane, at the same x, y as its target.
        Transition transition = BuildTransition(group, "Transition_Burghof", new Vector3(-6f, 2f, 10.5f));

        GameObject target = Quad(Obj("StageTarget_Burghof", menu), "StageTarget_Burghof");
        target.transform.position = new Vector3(-6f, 2f, 20f);
        target.transform.localScale = new Vector3(4f, 3f, 1f);
        Add<StageTarget>(target, t => {
            t.m_stageName = "Burghof";
            t.m_transitionObject = transition;
            t.m_startSound = Clip("stage_start", 1f);
        });
        // Sends GotoStage to the target itself, whose StageTarget holds the transition and the
        // start sound.
        Clickable(target, "StageTarget_Burghof", Link(InvokeScript(target, "GotoStage_Burghof", target, "GotoStage")));

        // the stage's sign on the map: its map item enters the stage state in PlayerPrefs (normal at first)
        GameObject sign = Quad(Obj("MapItem_Burghof", menu), "MapItem_Burghof");
        // z = 19.9 is just in front of the map plane, so the sign is hit before the board at 20.5.
        sign.transform.position = new Vector3(-3.2f, 3.8f, 19.9f);
        sign.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        Add<MeshCollider>(sign);
        Add<InteractorMapItem>(sign, m => {
            m.m_name = "MapItem_Burghof";
            m.m_targetObject = sign;
            m.m_stageName = "Burghof";
            m.m_transitionObject = transition;
            m.m_defaultStageState = PlayerManager.StageState.normal;
            m.m_texNormal = Texture("mapitem_burghof_normal");
            m.m_texPushed = Texture("mapitem_burghof_pushed");
            m.m_texDisabled = Texture("mapitem_burghof_disabled");
            m.m_texVisited = Texture("mapitem_burghof_visited");
        });
    }

    // A transition: curtain quads and an Animation holding its one clip, the default (Transition plays the default clip
    // and sets its progress): played forwards on the way in, backwards on the way out.
    static Transition BuildTransition(GameObject parent, string name, Vector3 position) {
        GameObject go = Obj(name, parent);
        go.transform.position = position;
        Quad(Obj("CurtainLeft", go), "TransitionCurtain").transform.localPosition = new Vector3(-0.5f, 0f, 0f);
        Quad(Obj("CurtainRight", go), "TransitionCurtain").transform.localPosition = new Vector3(0.5f, 0f, 0f);
        AnimationClip clip = new AnimationClip("TransitionCurtains", 2f);
        Animation anim = Add<Animation>(go);
        anim.clip = clip;
        // Otherwise Unity would play the default clip when the object loads. Transition plays it.
        anim.playAutomatically = false;
        return Add<Transition>(go, t => {
            t.m_enterAnimation = clip;
            t.m_leaveAnimation = clip;
            t.m_reverseLeaveAnimation = true;
            t.m_enterClip = Clip("transition_enter", 2f);
            t.m_leaveClip = Clip("transition_leave", 1.5f);
        });
    }
}
