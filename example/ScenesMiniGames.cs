// The example host: the Burghof stage's minigames: the MiniGameManager with its GUI group and on/off
// buttons, one hidden-objects game behind a MiniGamePlaceholder, its game bundle, and the Resources the minigame code
// loads (registered here, while RegisterAll builds the stage after Player.Reset).
//
//   Burghof/MiniGameManager          MiniGameManager (its launch icons are parented here)
//     Placeholder_HiddenObjects      MiniGamePlaceholder "Burghof_HiddenObjects", bundle Burghof_MiniGame_HiddenObjects,
//                                    launch icons at level 0 (-6, -2) and level 1 (-3, -5), in front of the world
//   GUICamera/MiniGameGUI            GUISlider + MiniGameGUIGroupInfo + EZScreenPlacement (top left, its own GUI group);
//                                    child 0 MiniGameScaleGroup: BackgroundFlag, IconSlot0..4 (the icon row; a game
//                                    finds at most as many objects), MiniGameCloseButton (-> MiniGameManager.OnCloseButton)
//   .../BookmarkScaleGroup           MiniGamesOnButton (shown while minigames are on; a tap turns them off) and
//                                    MiniGamesOffButton (shown while off; a tap turns them on), at the free place x = -0.045
//   SceneBundleManager               its game bundle entry Burghof_MiniGame_HiddenObjects
//
// The game bundle (StreamingAssets/assetbundles/Burghof_MiniGame_HiddenObjects_HD.assetbundle, a placeholder file):
//   MiniGame_HiddenObjects (0, 0, 19.5)  HiddenObjectsGame, its Cutscene (intro: speech bubble "speech_01" at BubbleAnchor),
//                                        HiddenObjectsGUI (tutorial text "tut_minigame_hiddenobjects", one icon an object)
//     WinCutscene                        Cutscene (speech bubble "speech_03"), win parameters 1 and 2 (round robin)
//     CancelSound                        InteractableSoundPlayer: m_triggerWhenCancelled
//     HiddenCat / HiddenHat / HiddenKey  clickable quads -> InteractableMiniGameProgress 0, 1, 2
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes {
    public const string c_hiddenObjectsID = "Burghof_HiddenObjects";
    public const string c_hiddenObjectsBundle = "Burghof_MiniGame_HiddenObjects";

    static partial void AddMiniGames(GameObject stage) {
        RegisterMiniGameResources();
        MiniGameManager manager = Add<MiniGameManager>(Obj("MiniGameManager", stage));
        manager.m_guiGroupInfo = BuildMiniGameGUI(stage.transform.Find("GUICamera").gameObject, manager);
        GameObject buttons = BookmarkButtons(stage);
        manager.m_onButton = BookmarkButton(buttons, "MiniGamesOnButton", -0.045f, manager, "OnMiniGameOffButton").gameObject;
        manager.m_offButton = BookmarkButton(buttons, "MiniGamesOffButton", -0.045f, manager, "OnMiniGameOnButton").gameObject;
        manager.m_offButton.SetActive(false);
        Vector3[] icons = { new Vector3(-6f, -2f, 19.4f), new Vector3(-3f, -5f, 19.4f) };
        AddMiniGame(stage, c_hiddenObjectsID, c_hiddenObjectsBundle, BuildHiddenObjectsGame(icons), icons);
    }

    // A minigame of the stage: its placeholder under the MiniGameManager (launch icons at the given places, one an unlock
    // level), its entry in the stage's game bundles and the bundle's prefab registered for its files.
    public static MiniGamePlaceholder AddMiniGame(GameObject stage, string id, string bundleName, GameObject bundlePrefab, params Vector3[] iconPositions) {
        MiniGamePlaceholder placeholder = Add<MiniGamePlaceholder>(Obj("Placeholder_" + id, stage.transform.Find("MiniGameManager").gameObject), p => {
            p.m_minigameID = id;
            p.m_contentAssetBundleName = bundleName;
            p.m_iconPositions = iconPositions;
            p.m_triggerCAPosition = iconPositions;
            p.m_triggerCAScale = Array.ConvertAll(iconPositions, v => new Vector3(1.5f, 1.5f, 1f));
        });
        SceneBundleManager sbm = stage.transform.Find("SceneBundleManager").GetComponent<SceneBundleManager>();
        List<SceneAssetbundle> games = new List<SceneAssetbundle>(sbm.m_gameBundles ?? new SceneAssetbundle[0]);
        games.Add(BundleEntry(bundleName, games.Count));
        sbm.m_gameBundles = games.ToArray();
        RegisterBundle(bundleName, bundlePrefab);
        return placeholder;
    }

    // The minigame GUI: a slider of its own at the top left (aside: slid out to the left), its first child the scale group
    // holding the banner, the row of icon slots and the close button.
    static MiniGameGUIGroupInfo BuildMiniGameGUI(GameObject guiCamera, MiniGameManager manager) {
        GameObject go = Obj("MiniGameGUI", guiCamera);
        go.transform.localPosition = new Vector3(0f, 0f, 1f);
        ScreenPlacement(go, guiCamera.camera, new Vector3(0f, 0f, 1f), EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT,
            EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP);
        GameObject scale = Obj("MiniGameScaleGroup", go);
        GameObject flag = Quad(Obj("BackgroundFlag", scale), "MiniGameBanner");
        flag.transform.localPosition = new Vector3(0.3f, -0.09f, 0.05f);
        flag.transform.localScale = new Vector3(0.6f, 0.18f, 1f);
        GameObject[] slots = new GameObject[5];
        for (int i = 0; i < slots.Length; i++) {
            slots[i] = Obj("IconSlot" + i, scale);
            slots[i].transform.localPosition = new Vector3(0.15f + 0.09f * i, -0.09f, 0f);
        }
        GUIButton(scale, "MiniGameCloseButton", new Vector3(0.05f, -0.09f, 0f), 0.07f, 0.07f, manager, "OnCloseButton", "Normal");
        Slider(go, go, scale, -0.65f, -0.1f);
        return Add<MiniGameGUIGroupInfo>(go, g => {
            g.m_iconSlots = slots;
            g.m_width = 0.45f;
            g.m_height = 0.08f;
            g.m_largeScale = 0.03f;
            g.m_smallScale = 0.02f;
        });
    }

    // The hidden-objects game's bundle prefab (its launch icons at the given places).
    static GameObject BuildHiddenObjectsGame(Vector3[] iconPositions) {
        return Player.Prefab("MiniGame_HiddenObjects", root => {
            root.transform.position = new Vector3(0f, 0f, 19.5f);
            Transform anchor = Obj("BubbleAnchor", root).transform;
            anchor.localPosition = new Vector3(-4f, 4f, -0.2f);
            string[] names = { "HiddenCat", "HiddenHat", "HiddenKey" };
            Vector3[] places = { new Vector3(-9f, 3f, 0f), new Vector3(8f, 5f, 0f), new Vector3(2f, -7f, 0f) };
            InteractableMiniGameProgress[] found = new InteractableMiniGameProgress[names.Length];
            Texture2D[] icons = new Texture2D[names.Length];
            for (int i = 0; i < names.Length; i++) {
                found[i] = MiniGameObject(root, names[i], places[i], c_hiddenObjectsID, i);
                icons[i] = Texture("icon_" + names[i]);
            }
            GameObject winGo = Obj("WinCutscene", root);
            Cutscene win = Add<Cutscene>(winGo, c => c.m_elements.Add(SpeechBubble(winGo, "speech_03", anchor)));
            InteractableSoundPlayer cancel = Add<InteractableSoundPlayer>(Obj("CancelSound", root), s => {
                s.m_name = "CancelSound";
                s.m_audioClip = Clip("minigame_cancel", 1f);
                s.m_3DSound = false;
            });
            HiddenObjectsGame game = Add<HiddenObjectsGame>(root, g => {
                g.m_miniGameID = c_hiddenObjectsID;
                g.m_hiddenObjects = found;
                g.m_cutsceneWinParameters = new int[] { 1, 2 };
                g.m_iconPositions = iconPositions;
                g.m_triggerWhenCancelled = cancel;
                g.m_cutsceneWin = win;
            });
            game.m_cutsceneIntro = root.GetComponent<Cutscene>();
            game.m_cutsceneIntro.m_elements.Add(SpeechBubble(root, "speech_01", anchor));
            HiddenObjectsGUI gui = root.GetComponent<HiddenObjectsGUI>();
            gui.m_tutorialStringID = "tut_minigame_hiddenobjects";
            gui.m_tutorialIllustration = Texture("tutorial_minigame_hiddenobjects_illu");
            gui.m_icons = icons;
            gui.m_overrideSliderRange = 0f;
            game.m_gui = gui;
        });
    }

    // An object of a minigame: a clickable quad whose click plays its InteractableMiniGameProgress (event index, icon index).
    public static InteractableMiniGameProgress MiniGameObject(GameObject parent, string name, Vector3 localPos, string gameID, int index) {
        GameObject go = Quad(Obj(name, parent), name);
        go.transform.localPosition = localPos;
        go.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
        InteractableMiniGameProgress progress = Add<InteractableMiniGameProgress>(go, p => {
            p.m_name = name;
            p.m_miniGameID = gameID;
            p.m_progressIndex = index;
            p.m_progressIcon = index;
        });
        Clickable(go, name, Link(progress));
        return progress;
    }

    // A cutscene element showing the speech bubble with a localized string at a place (a component beside the cutscene,
    // as the cutscene editor adds them).
    public static CSE_SpeechBubble SpeechBubble(GameObject cutscene, string stringID, Transform target) {
        return Add<CSE_SpeechBubble>(cutscene, e => {
            e.m_sParam = stringID;
            e.m_trTarget = target;
        });
    }

    // The Resources the minigame code loads: launch icon, GUI icon, speech bubble, the sequence game's note icons (each
    // with its animations) and the blank textures.
    static void RegisterMiniGameResources() {
        Resources.Register("Prefabs/MiniGameClickableIcon", Player.Prefab("MiniGameClickableIcon", go => {
            Add<InteractableMiniGameLauncher>(Quad(Obj("Icon", go), "MiniGameIcon"), l => l.m_name = "MiniGameLauncher");
            GameObject area = Obj("ClickArea", go);
            Add<BoxCollider>(area);
            Clickable(area, "MiniGameLaunchIcon");
        }));
        Resources.Register("Prefabs/MiniGameGUIIcon", Player.Prefab("MiniGameGUIIcon", go => Quad(go, "MiniGameGUIIcon")));
        Resources.Register("Prefabs/MiniGameSpeechBubble", Player.Prefab("MiniGameSpeechBubble", go => {
            Quad(Obj("BubbleBackground", go), "SpeechBubble").transform.localScale = new Vector3(6f, 3f, 1f);
            GameObject text = Obj("BubbleText", go);
            text.transform.localPosition = new Vector3(0f, 0f, -0.05f);
            Add<TextMesh>(text);
            text.GetComponent<MeshRenderer>().sharedMaterial = Material("SpeechBubbleFont");
            Add<TextMeshContentSelector>(text, t => t.m_fontClass = FontManager.FontClass.MiniGamesA);
        }));
        Resources.Register("Prefabs/MiniGame_SequenceGame_NoteDefault", Note("NoteDefault", "sequenceGame_Note_Default_Animation"));
        Resources.Register("Prefabs/MiniGame_SequenceGame_NoteFail", Note("NoteFail", "sequenceGame_Note_Fail_Animation"));
        Resources.Register("Prefabs/MiniGame_SequenceGame_NoteCorrect", Note("NoteCorrect", "sequenceGame_Note_Correct_Animation",
            "sequenceGame_Note_Correct2_Animation", "sequenceGame_Note_Correct3_Animation", "sequenceGame_Note_Correct4_Animation"));
        Resources.Register("Textures/minigameIcon", Texture("minigameIcon"));
        Resources.Register("Textures/minigame_item_background", Texture("minigame_item_background"));
    }

    // A note icon of the sequence game: a quad with an Animation, its first clip played when it shows.
    static GameObject Note(string name, params string[] clips) {
        return Player.Prefab("MiniGame_SequenceGame_" + name, go => {
            Quad(go, name);
            Animation anim = Add<Animation>(go);
            foreach (string clip in clips) {
                anim.AddClip(new AnimationClip(clip, 0.5f), clip);
            }
            anim.clip = anim[clips[0]].clip;
        });
    }
}
