// Scene streaming: SceneBundleManager loads the Burghof stage's aux bundles (example/ScenesStreaming.cs), tells them
// OnScreen/OffScreen by what the camera sees, fades them, unloads them on leaving; cross-bundle references.
using UnityEngine;
using Xunit;

public class StreamingTests : GameTest {
    // Boots the example as a returning player (tutorials passed: the stage GUI shows) and enters Burghof.
    void EnterBurghof(bool globalUnload = false) {
        // Tutorials passed before the boot, so the stage GUI with the bookmark slider shows on
        // entering.
        SetTutorials(true);
        Boot();
        // Eight seconds reach the menu with input on.
        Run(8f);
        // The flag must be set before the click, since the preload happens during the flight.
        GameManager.GetInstance.m_globalUnloadAssetsWhenDisabled = globalUnload;
        Do("click StageTarget_Burghof", 9f);
        Assert.Equal(GameManager.GameStates.Stage, GameManager.GetInstance.GameState);
    }

    // The camera scrolled to x (within CameraScrolling's limits, where it stays), then a second of frames.
    static void Look(float x) {
        // Only x moves and z keeps the camera's depth, so what is on screen changes without a
        // zoom.
        Camera.main.transform.position = new Vector3(x, 0f, Camera.main.transform.position.z);
        Run(1f);
    }

    static SceneAssetbundle Aux(string name) {
        // Unknown names give null, and the helpers below then throw NullReferenceException.
        return System.Array.Find(SceneBundleManager.GetInstance.m_auxBundles, b => b.m_assetName == "Burghof_aux" + name);
    }

    static bool FlagsOn(string name) {
        // The first SkinnedMeshRenderer's enabled flag is what OnScreen/OffScreen switches.
        return Aux(name).m_instance.GetComponentInChildren<SkinnedMeshRenderer>().enabled;
    }

    static float Volume(string name, string sound) {
        return Aux(name).m_instance.transform.Find(sound).audio.volume;
    }

    static float Alpha(string name) {
        // The alpha comes from the shared material, so every renderer using it shows the same
        // fade.
        return Aux(name).m_instance.transform.GetChild(0).renderer.sharedMaterial.color.a;
    }

    [Fact]
    public void BundlesComingIntoViewAreToldOnScreenAndLeavingOnesOffScreen() {
        EnterBurghof();
        // preloaded in the flight; at the start view only the market is on screen, and all are faded in
        Assert.Equal(4, Scenes.Get<int>(SceneBundleManager.GetInstance, "m_loadedAssets"));
        Assert.All(new[] { "West", "Market", "East", "Castle" }, n => Assert.Equal(SceneAssetbundle.LoadState.loaded, Aux(n).m_loadState));
        Assert.True(FlagsOn("Market"));
        Assert.False(FlagsOn("East"));
        Assert.False(FlagsOn("West"));
        // West is off screen but fully faded in: the fade-in does not depend on the view.
        Assert.Equal(1f, Alpha("West"));

        Look(4.5f);
        Assert.True(FlagsOn("East"));
        Assert.True(Volume("East", "MillWheel") > 0f);
        Look(-4.5f);
        Assert.False(FlagsOn("East"));
        Assert.Equal(0f, Volume("East", "MillWheel"));                 // off screen: silent
        Assert.True(FlagsOn("West"));
        Assert.True(Volume("West", "Fountain") > 0f);

        // the bell rope in the market bundle rings the bell in the castle bundle
        AudioSource bell = Aux("Castle").m_instance.transform.Find("CastleBell").audio;
        Assert.False(bell.isPlaying);
        Do("click BellRope", 0.5f);
        Assert.True(bell.isPlaying);
    }

    // Without the preload (GameManager.m_globalUnloadAssetsWhenDisabled) nothing is loaded in the flight: a bundle is
    // loaded when it comes into view.
    [Fact]
    public void WithoutThePreloadABundleIsLoadedWhenItComesIntoView() {
        EnterBurghof(true);
        Assert.True(Logged("Will skip preloading assets, since 'Unload When Disabled' is enabled!"));
        Assert.Equal(SceneAssetbundle.LoadState.unloaded, Aux("East").m_loadState);
        Look(4.5f);
        Assert.Equal(SceneAssetbundle.LoadState.loaded, Aux("East").m_loadState);
        Assert.Equal(new Vector3(27f, 0f, 20f), Aux("East").m_instance.transform.position);
        Assert.Equal(SceneAssetbundle.LoadState.unloaded, Aux("West").m_loadState);
        // Only the bundle that came into view counts as loaded.
        Assert.Equal(1, Scenes.Get<int>(SceneBundleManager.GetInstance, "m_loadedAssets"));
    }

    // The overview fades the streamed bundles out (not the persistent castle), the return fades them in again, and
    // leaving the stage unloads every bundle and destroys what it instantiated.
    [Fact]
    public void TheOverviewFadesTheBundlesOutAndLeavingUnloadsThem() {
        EnterBurghof();
        // Taken while the castle is in view, so its alpha can be checked in the overview.
        Material castle = Aux("Castle").m_instance.transform.GetChild(0).renderer.sharedMaterial;
        Do("click BookmarkArrowButton", 1f);
        Do("click OverviewButton", 4f);
        Assert.Equal(GameManager.GameStates.Overview, GameManager.GetInstance.GameState);
        Assert.Equal(0f, Alpha("West"));
        Assert.Equal(0f, Alpha("Market"));
        Assert.Equal(1f, castle.color.a);
        Do("click 512 384", 6f);
        Assert.Equal(GameManager.GameStates.Stage, GameManager.GetInstance.GameState);
        Assert.Equal(1f, Alpha("Market"));

        // A shallow copy of the same SceneAssetbundle objects, held whatever the manager does with
        // its own array on leaving.
        SceneAssetbundle[] aux = (SceneAssetbundle[])SceneBundleManager.GetInstance.m_auxBundles.Clone();
        Do("click BookmarkArrowButton", 1f);
        Do("click BackButton", 12f);
        Assert.Equal(GameManager.GameStates.Menu, GameManager.GetInstance.GameState);
        // Unity's == null is also true for destroyed objects, so this covers destroyed instances
        // as well as cleared fields.
        Assert.All(aux, b => Assert.True(b.m_instance == null && b.m_assetbundle == null));
        Assert.Null(GameObject.Find("Burghof_auxCastle(Clone)"));
    }

    // A minigame's bundle loaded after the preload leaves the aux bundles' OnScreen/OffScreen as they are.
    [Fact]
    public void AGameBundleLeavesTheAuxBundlesAsTheyAre() {
        EnterBurghof();
        Look(-4.5f);
        Assert.True(FlagsOn("West"));
        Do("click ClickArea", 2f);
        Assert.NotNull(MiniGameManager.CurrentGame);
        // West is still told OnScreen after the game bundle came in.
        Assert.True(FlagsOn("West"));
        Assert.True(Volume("West", "Fountain") > 0f);
    }

    // InteractableCrossBundleLinker finds its target by interaction ID at SceneBundleManager and passes play to it: an
    // Interactable plays, an Interactor is pressed or released as its trigger mode wants; other modes and unknown IDs
    // are reported.
    [Theory]
    [InlineData("sound", Interactor.TriggerMode.ActivateOnRelease, true, null)]
    [InlineData("rope", Interactor.TriggerMode.ActivateOnPress, true, null)]
    [InlineData("rope", Interactor.TriggerMode.ToggleOnRelease, true, null)]
    [InlineData("rope", Interactor.TriggerMode.WhilePressed, false, "[Warning] Unable to pass message to Interactor, because of its unsupported Trigger mode. (CrossBundleLinker)")]
    [InlineData("none", Interactor.TriggerMode.ActivateOnRelease, false, "[Error] Unable to find cross-asset-bundle reference with ID: Bell")]
    public void TheCrossBundleLinkerPassesPlayToItsTarget(string target, Interactor.TriggerMode mode, bool rings, string logged) {
        Ia.Scene();
        Ia.New<SceneBundleManager>("SceneBundleManager");
        InteractableSoundPlayer bell = Ia.New<InteractableSoundPlayer>("Bell", s => {
            s.m_audioClip = Scenes.Clip("bell", 3f);
            s.m_3DSound = false;
        });
        // With "sound" the bell carries the ID itself, with "rope" a clickable object carrying the
        // ID forwards to the bell, and with "none" nothing carries it.
        if (target == "sound") {
            Scenes.Set(bell, "m_interactionID", "Bell");
        }
        else if (target == "rope") {
            Ia.New<InteractorClickableObject>("Rope", c => {
                Scenes.Quad(c.gameObject, "Rope");
                c.m_triggerMode = mode;
                c.m_receiverList = new InteractableTarget[] { new InteractableTarget { m_receiver = bell } };
                Scenes.Set(c, "m_interactionID", "Bell");
            });
        }
        InteractableCrossBundleLinker link = Ia.New<InteractableCrossBundleLinker>("Link", l => l.m_referenceID = "Bell");
        Ia.Go();
        Run(0.1f);

        link.InteractablePlay(0, 1);
        Run(0.2f);
        // ToggleOnRelease rings like the press and release modes, and WhilePressed does not.
        Assert.Equal(rings, bell.audio.isPlaying);
        if (logged != null) {
            Assert.Contains(logged, Player.log);
        }
    }
}
