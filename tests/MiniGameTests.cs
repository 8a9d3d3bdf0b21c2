// Minigames: the example's Burghof stage on a touch screen with the stage tutorials passed (so the minigames are
// unlocked), its hidden-objects game played from its launch icon to its end; a sequence game the test adds to the stage;
// cancel and retry; the on/off buttons.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class MiniGameTests : GameTest {
    const string c_seqID = "Burghof_Sequence";

    // Boots the host on a touch screen as a returning player, lets the caller add to the stage prefab (objects made
    // inside Player.Prefab are assets, as the stage bundle's own), enters the Burghof stage and runs until 21.5 s (in the
    // stage, launch icons shown).
    void EnterStage(System.Action<GameObject> addToStage = null) {
        // With the tutorials passed, the minigames are unlocked and their launch icons show.
        SetTutorials(true);
        Boot(() => {
            if (addToStage != null) {
                // Player.Prefab makes the additions assets, so the stage gets them as if they came
                // from its own bundle.
                Player.Prefab("StageAdditions", _ => addToStage(Scenes.s_burghofPrefab));
            }
        }, "--platform", "Android", c_enterStage);
        RunTo(21.5f);
    }

    static MiniGamePlaceholder Placeholder(string id) {
        // Gives null when no placeholder has the id; Launchers would then throw.
        foreach (MiniGamePlaceholder p in Object.FindObjectsOfType(typeof(MiniGamePlaceholder))) {
            if (p.m_minigameID == id) {
                return p;
            }
        }
        return null;
    }

    static string Launchers(string id) {
        string s = "";
        foreach (InteractableMiniGameLauncher l in Placeholder(id).m_launcher) {
            // m_state is private and is read by reflection.
            s += Scenes.Get<InteractableMiniGameLauncher.VisibilityState>(l, "m_state") + " ";
        }
        return s.Trim();
    }

    static List<GameObject> GUIIcons(MiniGame game) {
        return Scenes.Get<List<GameObject>>(game.m_gui, "m_iconInstances");
    }

    [Fact]
    public void HiddenObjectsGameFromLaunchToEnd() {
        EnterStage();
        // The second launcher stays hidden until level 1 is unlocked.
        Assert.Equal("Visible Hidden", Launchers(Scenes.c_hiddenObjectsID));   // level 1 still locked

        Click(22f, "ClickArea");
        RunTo(23.9f);
        HiddenObjectsGame game = Assert.IsType<HiddenObjectsGame>(MiniGameManager.CurrentGame);
        Assert.Equal("Hidden Hidden", Launchers(Scenes.c_hiddenObjectsID));
        GameObject bubble = GameObject.Find("MiniGameSpeechBubble(Clone)");
        Assert.Equal(LocaStringProvider.GetLocalizedString("speech_01"), bubble.GetComponentInChildren<TextMesh>().text);
        Assert.Same(game.transform, bubble.transform.parent.parent);           // at the live game's anchor, not the prefab's
        Assert.False(InputManager.GetInstance().m_inputEnabled);               // the intro cutscene holds the input

        Click(24f, new Vector2(640f, 600f));                                   // the bubble goes, the game begins
        Click(25f, "HiddenCat");
        Click(26f, "HiddenHat");
        // The hat is clicked twice. The second click is logged as a double trigger and does not
        // count, so three items give 100.
        Click(26.5f, "HiddenHat");
        Click(27f, "HiddenKey");
        RunTo(27.5f);
        Assert.Equal(100, game.GetProgress);
        List<GameObject> icons = GUIIcons(game);
        Assert.Equal(new string[] { "icon_HiddenCat", "icon_HiddenHat", "icon_HiddenKey" }, icons.ConvertAll(i => i.renderer.material.mainTexture.name).ToArray());
        // Icons take the slots in the order their items were found.
        Assert.Equal(new string[] { "iconSlot0", "iconSlot1", "iconSlot2" }, icons.ConvertAll(i => i.transform.parent.name).ToArray());
        Assert.True(Logged("Double triggering of a single MiniGameProgress item"));
        Assert.Equal(1, PlayerPrefs.GetInt(Scenes.c_hiddenObjectsID + "_unlockLevel", 0));

        Click(30f, new Vector2(640f, 600f));                                   // the win cutscene's bubble
        RunTo(30.6f);
        Assert.Equal(2, game.m_cutsceneWin.m_targetParameter);                 // round robin: index 0 -> 1 of {1, 2}
        Assert.Equal(1, PlayerPrefs.GetInt(Scenes.c_hiddenObjectsID + "_winParamIndex", 0));
        Assert.Null(MiniGameManager.CurrentGame);
        Assert.True(InputManager.GetInstance().m_inputEnabled);
        Assert.Equal("FadeIn FadeIn", Launchers(Scenes.c_hiddenObjectsID));    // level 1 unlocked now
        SceneAssetbundle bundle = SceneBundleManager.GetInstance.m_gameBundles[0];
        // Still loaded at 30.6 s.
        Assert.NotNull(bundle.m_instance);                                     // unloaded 1.5 s after the end
        RunTo(32.2f);
        // Unity's == also reports a destroyed object as null; Assert.Null would not.
        Assert.True(bundle.m_instance == null);                              // destroyed
        Assert.True(bubble == null);                                           // the bubble with it
        Assert.Equal(SceneAssetbundle.LoadState.unloaded, bundle.m_loadState);
        // The game bundle is unloaded, and the aux bundles' assets remain loaded.
        Assert.Equal(4, Scenes.Get<int>(SceneBundleManager.GetInstance, "m_loadedAssets"));   // the aux bundles only
    }

    // A stage with fewer aux bundles (here none) than its game bundles' indices starts its games all the same.
    [Fact]
    public void AStageWithoutAuxBundlesStartsItsGame() {
        // No aux bundles at all, while the game bundle still has its index.
        EnterStage(stage => stage.GetComponentInChildren<SceneBundleManager>().m_auxBundles = new SceneAssetbundle[0]);
        Click(22f, "ClickArea");
        RunTo(23.9f);
        Assert.IsType<HiddenObjectsGame>(MiniGameManager.CurrentGame);
    }

    // The sequence 0, 2, 1 in two steps (0 2, then 1) on three bells; the test adds the game to the stage and its bundle
    // file to a copy of the StreamingAssets. Bare: no win cutscene, no triggers on the bells, the game picks its sequence
    // (this one second).
    static GameObject SequenceBundle(bool bare) {
        return Player.Prefab("MiniGame_Sequence", root => {
            root.transform.position = new Vector3(0f, 0f, 19.5f);
            InteractableCounter wrong = Scenes.Add<InteractableCounter>(Scenes.Obj("Wrong", root));
            InteractableCounter right = Scenes.Add<InteractableCounter>(Scenes.Obj("Right", root));
            InteractableMiniGameProgress[] bells = new InteractableMiniGameProgress[3];
            for (int i = 0; i < 3; i++) {
                // Three bells at x -4, 0 and 4, each progress item bound to the game by its index.
                bells[i] = Scenes.MiniGameObject(root, "Bell" + i, new Vector3(-4f + 4f * i, 3f, 0f), c_seqID, i);
                bells[i].m_allowMultiTrigger = true;
                if (bare) {
                    continue;
                }
                bells[i].m_externTrigger = Scenes.Add<InteractableSoundPlayer>(Scenes.Obj("Note", bells[i].gameObject), s => s.m_audioClip = Scenes.Clip("bell", 0.4f));
                bells[i].m_auxiliaryTriggerPositive = right;
                bells[i].m_auxiliaryTriggerNegative = wrong;
            }
            Cutscene between = Scenes.Add<Cutscene>(Scenes.Obj("IntermediateCutscene", root));
            Cutscene win = Scenes.Add<Cutscene>(Scenes.Obj("WinCutscene", root));
            SequenceGame game = Scenes.Add<SequenceGame>(root, g => {
                g.m_miniGameID = c_seqID;
                g.m_sequenceObjects = bells;
                g.m_iconPositions = new Vector3[] { new Vector3(3f, -2f, 19.4f) };
                g.m_cutsceneIntermediate = between;
                g.m_cutsceneWin = bare ? null : win;
                // Bare games have no extern triggers on the bells, so external selection is turned
                // off with them.
                g.m_externalTriggeredSeletection = !bare;
                g.m_failSound = Scenes.Clip("fail", 0.5f);
                SequenceGame.Sequence s = new SequenceGame.Sequence();
                Scenes.Serialized(s, 0);
                s.m_sequenceIndices = s.m_sequencePlaybackIndices = new int[] { 0, 2, 1 };
                s.m_sequenceLength = s.m_sequencePlaybackLength = new float[] { 0.4f, 0.4f, 0.4f };
                // The first step plays back 0 and 2, and the second adds 1.
                s.m_increaseSteps = new int[] { 2, 1 };
                // The empty first sequence makes the game pick by its stored next-subgame index;
                // index 1 is the real one.
                g.m_sequences = bare ? new SequenceGame.Sequence[] { new SequenceGame.Sequence(), s } : new SequenceGame.Sequence[] { s };
            });
            game.m_cutsceneIntro = root.GetComponent<Cutscene>();
            game.m_gui = root.GetComponent<SequenceGUI>();
            game.m_gui.m_icons = new Texture2D[] { Scenes.Texture("bell0"), Scenes.Texture("bell1"), Scenes.Texture("bell2") };
            game.m_gui.m_overrideSliderRange = 0f;
        });
    }

    // Enters the stage with the sequence game and starts it from its launch icon: 23.2 s, its first step played back.
    SequenceGame StartSequenceGame(bool bare) {
        // The bundle file cannot go into the streaming assets themselves, so they are copied
        // first.
        string assets = Path.Combine(m_dataFolder, "StreamingAssets", "assetbundles");
        EnterStage(stage => Scenes.AddMiniGame(stage, c_seqID, "Burghof_MiniGame_Sequence", SequenceBundle(bare), new Vector3(3f, -2f, 19.4f)));
        Directory.CreateDirectory(assets);
        foreach (string f in Directory.GetFiles(Path.Combine(Application.streamingAssetsPath, "assetbundles"))) {
            File.Copy(f, Path.Combine(assets, Path.GetFileName(f)));
        }
        File.WriteAllText(Path.Combine(assets, "Burghof_MiniGame_Sequence_HD.assetbundle"), "test bundle");
        // The path must be changed after the copy, since the copy reads from the old path.
        Application.streamingAssetsPath = Path.GetDirectoryName(assets);

        // The game starts from its own launch icon, clicked at its collider's centre on screen.
        Click(22f, Camera.main.WorldToScreenPoint(Placeholder(c_seqID).m_iconGO[0].GetComponentInChildren<BoxCollider>().bounds.center));
        RunTo(23.2f);
        return Assert.IsType<SequenceGame>(MiniGameManager.CurrentGame);
    }

    [Fact]
    public void SequenceGameThroughAFailureToCompletion() {
        SequenceGame game = StartSequenceGame(false);
        GameObject[] defaults = Scenes.Get<GameObject[]>(game, "m_iconsDefault");
        // The first step plays back two notes, so only two of the default icons are shown.
        Assert.Equal(new bool[] { true, true, false }, new bool[] { defaults[0].activeSelf, defaults[1].activeSelf, defaults[2].activeSelf });
        // The second icon stands at Bell2, because the playback order is 0, 2.
        Assert.Equal(GameObject.Find("Bell2").transform.position, defaults[1].transform.position);   // played back: 0, 2
        Assert.True(InputManager.GetInstance().m_inputEnabled);
        Assert.False(Camera.main.GetComponent<CameraScrolling>().enabled);    // the sequence game locks the screen

        Click(24f, "Bell0");
        Click(24.4f, "Bell1");                                                // wrong: 2 was next
        RunTo(24.6f);
        GameObject fail = Scenes.Get<GameObject[]>(game, "m_iconsFail")[0];
        Assert.True(fail.activeSelf);
        Assert.Equal(GameObject.Find("Bell1").transform.position, fail.transform.position);
        Animation correct = Scenes.Get<GameObject[]>(game, "m_iconsCorrect")[0].animation;
        Assert.True(correct["sequenceGame_Note_Correct4_Animation"].enabled);  // the right note fades out
        // The wrong bell counts as a retry and fires the negative trigger.
        Assert.Equal(1, game.RetryCount);
        Assert.Equal(1, GameObject.Find("Wrong").GetComponent<InteractableCounter>().GetCurrentCount);
        RunTo(25.3f);
        Assert.False(InputManager.GetInstance().m_inputEnabled);               // replaying 0, 2
        Assert.True(defaults[2].activeSelf && defaults[3].activeSelf);

        Click(26f, "Bell0");
        Click(26.5f, "Bell2");
        RunTo(27.5f);
        Assert.Single(GUIIcons(game));
        Assert.Equal("bell2", GUIIcons(game)[0].renderer.material.mainTexture.name);
        Click(28f, "Bell1");
        RunTo(29f);
        Assert.Equal(SequenceGame.Sequence.Status.Complete, game.m_sequences[0].CurrentStatus);
        Assert.Equal(2, GUIIcons(game).Count);
        Assert.Equal(100, game.GetProgress);
        // The game is still running at 32.5 s and has ended by 33 s.
        RunTo(32.5f);                                                         // 1.5 s outro, 2 s win cutscene, 1.3 s song
        Assert.Same(game, MiniGameManager.CurrentGame);
        RunTo(33f);
        Assert.Null(MiniGameManager.CurrentGame);
    }

    [Fact]
    public void BareSequenceGameIsPlayedToItsEndAndThenPicksTheNextSequence() {
        // Index 1 picks the second of the two sequences.
        PlayerPrefs.SetInt(c_seqID + "_nextSubgame", 1);                      // the first played before
        SequenceGame game = StartSequenceGame(true);
        Assert.NotNull(Scenes.Get<GameObject[]>(game, "m_iconsDefault"));     // initialized
        Click(24f, "Bell0");
        Click(24.5f, "Bell2");
        Click(26f, "Bell1");
        RunTo(27f);
        Assert.False(Logged("NullReferenceException"));
        Assert.Equal(SequenceGame.Sequence.Status.Complete, game.m_sequences[1].CurrentStatus);
        // The index moves on after the game.
        Assert.Equal(2, PlayerPrefs.GetInt(c_seqID + "_nextSubgame", 0));
        Assert.Null(MiniGameManager.CurrentGame);
        Assert.True(InputManager.GetInstance().m_inputEnabled);
    }

    [Theory]
    [InlineData(5f, 1)]
    [InlineData(12f, 0)]
    public void CloseButtonCancelsAndARestartWithin10sIsARetry(float restartAfter, int retries) {
        EnterStage();
        Click(22f, "ClickArea");
        Click(24f, new Vector2(640f, 600f));
        Click(25f, "HiddenCat");
        RunTo(26f);
        MiniGame game = MiniGameManager.CurrentGame;
        AudioSource cancelSound = GameObject.Find("CancelSound").audio;
        Click(26f, "MiniGameCloseButton");
        RunTo(26.3f);
        Assert.True(cancelSound.isPlaying);                                   // m_triggerWhenCancelled
        Assert.Null(MiniGameManager.CurrentGame);
        // One of the three items was found before the cancel.
        Assert.Equal(33, game.GetProgress);
        // A cancelled game unlocks nothing.
        Assert.Equal(0, PlayerPrefs.GetInt(Scenes.c_hiddenObjectsID + "_unlockLevel", 0));
        RunTo(27.5f);
        Assert.Equal("Visible Hidden", Launchers(Scenes.c_hiddenObjectsID));

        Click(26f + restartAfter, "ClickArea");
        RunTo(26.5f + restartAfter);
        Assert.Equal(retries, MiniGameManager.CurrentGame.RetryCount);
    }

    [Fact]
    public void OffButtonCancelsTheGameAndHidesTheLaunchersOnButtonShowsThem() {
        EnterStage();
        Click(22f, "ClickArea");
        Click(24f, new Vector2(640f, 600f));
        // Rolling the bookmarks out makes the minigames' on button reachable while the game runs.
        Click(25.2f, "BookmarkArrowButton");
        RunTo(26f);
        Assert.NotNull(MiniGameManager.CurrentGame);
        AudioSource cancelSound = GameObject.Find("CancelSound").audio;

        Click(26f, "MiniGamesOnButton");                                      // the button showing "on" turns them off
        RunTo(26.5f);
        Assert.False(MiniGameManager.Enabled);
        Assert.Null(MiniGameManager.CurrentGame);
        Assert.True(cancelSound.isPlaying);
        Assert.Null(GameObject.Find("MiniGamesOnButton"));
        RunTo(28f);
        Assert.Equal("Hidden Hidden", Launchers(Scenes.c_hiddenObjectsID));

        Click(28.5f, "MiniGamesOffButton");
        RunTo(29.5f);
        Assert.True(MiniGameManager.Enabled);
        Assert.Equal("Visible Hidden", Launchers(Scenes.c_hiddenObjectsID));
        Assert.NotNull(GameObject.Find("MiniGamesOnButton"));
    }
}
