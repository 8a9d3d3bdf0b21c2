// Tutorial overlay and bookmark slider: from the start, as the example host plays them, with input fed to the
// host; and the rules they rest on. OverlayTest holds the overlay helpers that DialogTests and CreditsTests share.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public abstract class OverlayTest : GameTest {
    protected static TutorialManager Tutorial {
        get { return Find<TutorialManager>(); }
    }

    // The tutorial fully shown (faded in), or fully hidden.
    protected static bool Shown(TutorialManager tut) {
        // The tutorial must be visible and no longer fading.
        return Scenes.Get<bool>(tut, "m_tutorialVisible") && !Scenes.Get<bool>(tut, "m_fadeActive");
    }

    protected static bool Hidden(TutorialManager tut) {
        return !Scenes.Get<bool>(tut, "m_tutorialVisible") && !Scenes.Get<bool>(tut, "m_fadeActive");
    }

    protected static GUISlider Bookmarks {
        get { return GameObject.FindGameObjectWithTag("BookMarkGUI").GetComponent<GUISlider>(); }
    }

    // The bookmark slider at rest: "out", "aside" or "hidden".
    protected static string Slider(GUISlider slider) {
        // A moving slider is reported first, before its hidden and aside flags are read.
        return slider.IsTransitionActive ? "sliding" : Scenes.Get<bool>(slider, "m_guiHidden") ? "hidden"
            : Scenes.Get<bool>(slider, "m_guiAside") ? "aside" : "out";
    }
}

public class OverlayTests : OverlayTest {
    // Fingers held still on a touch screen for some frames (the input script's gestures have one or two).
    class Hold : InputScript.Gesture {
        public int m_fingers;
        public int m_frames;

        public override bool Apply(int frame, Dictionary<int, Vector2> fingers, HashSet<KeyCode> keys) {
            // Fingers are placed 150 px apart at y 300 and lifted once the frame count is reached.
            for (int i = 0; i < m_fingers && frame < m_frames; i++) {
                fingers[i] = new Vector2(300f + 150f * i, 300f);
            }
            // Returning false ends the gesture.
            return frame < m_frames;
        }
    }

    static int Pref(string tut) {
        // -1 means nothing is stored.
        return PlayerPrefs.GetInt("tutorialOverlay_" + tut, -1);
    }

    // A new player: move (scroll), trigger (an interactor), then the minigame tutorial that unlocks the minigames and
    // is passed by starting a game, not by pinching; each passed flag stored as it goes; the last leaves the stage GUI
    // to the bookmark slider.
    [Fact]
    public void StageTutorialsFollowOneAnotherAsThePlayerLearns() {
        BootToMenu(false, "--platform", "Android");
        Enter();
        TutorialManager tut = Tutorial;
        Assert.True(Until(() => Shown(tut), 2f));
        Assert.Equal(LocaStringProvider.GetLocalizedString("tut_01"), tut.m_textMesh.text);
        Assert.Equal("hidden", Slider(Bookmarks));

        Do("drag 700 400 400 400", 1.5f);
        // Once the scroll is passed, move and pinch are stored as passed, while trigger and
        // miniGame are not.
        Assert.Equal(new int[] { 1, 0, 1, 0 }, new int[] { Pref("move"), Pref("trigger"), Pref("pinch"), Pref("miniGame") });
        Assert.Equal(0, PlayerPrefs.GetInt("tutorialOverlay_current", -1));          // trigger next
        Assert.True(Hidden(tut));
        Assert.True(Until(() => Shown(tut), 7f), "trigger tutorial");             // 5.5 s on
        Assert.Equal(LocaStringProvider.GetLocalizedString("tut_00"), tut.m_textMesh.text);

        Do("click Rooster", 1.5f);
        Assert.Equal(1, Pref("trigger"));
        // Index 3 means the minigame tutorial is next.
        Assert.Equal(3, PlayerPrefs.GetInt("tutorialOverlay_current", -1));
        MiniGameManager games = Find<MiniGameManager>();
        // The minigames unlock only when their tutorial shows.
        Assert.False(Scenes.Get<bool>(games, "m_miniGamesUnlocked"));
        Assert.True(Until(() => Shown(tut), 7f), "minigame tutorial");
        Assert.Equal(LocaStringProvider.GetLocalizedString("tut_03"), tut.m_textMesh.text);
        Assert.True(Scenes.Get<bool>(games, "m_miniGamesUnlocked"));

        Do("pinch 640 400 100 400", 0.8f);                                        // spread, then pinch back: not the sign
        Do("pinch 640 400 400 100", 1.5f);
        Assert.Equal(0, Pref("miniGame"));
        Do("click ClickArea", 2f);                                                // the sign starts a game
        Assert.Equal(1, Pref("miniGame"));
        Assert.True(Hidden(tut));
        Do("click 640 600", 1f);                                                  // its bubble, then close it
        Do("click MiniGameCloseButton", 1f);
        Assert.Null(MiniGameManager.CurrentGame);
        Assert.True(Until(() => Slider(Bookmarks) == "aside", 8f), "stage GUI");
        Assert.True(Hidden(tut));
        Assert.True(TutorialManager.IsScrollTutorialPassed() && TutorialManager.IsInteractTutorialPassed() && TutorialManager.IsMiniGameTutorialPassed());
    }

    // A low-memory device with the LD bundles, its tutorials not shown on all devices: every stage tutorial counts as
    // passed, so the stage comes with its GUI and no tutorial; no tutorial fades as a game starts.
    [Fact]
    public void NoStageTutorialOnALowQualityDevice() {
        Boot(() => {
            string bundles = Path.Combine(m_dataFolder, "assetbundles");
            Directory.CreateDirectory(bundles);
            foreach (string f in Directory.GetFiles(Path.Combine(Application.streamingAssetsPath, "assetbundles"))) {
                // The bundles are renamed to LD so that the low quality level finds them.
                File.Copy(f, Path.Combine(bundles, Path.GetFileName(f).Replace("_HD.", "_LD.")));
            }
            Application.streamingAssetsPath = m_dataFolder;
            // 256 MB of memory makes the device select the LD bundles.
            SystemInfo.systemMemorySize = 256;
            Player.RegisterLevel(1, "Game", () => {
                Scenes.BuildLevel1();
                GameObject.Find("TutorialGUI").GetComponent<TutorialManager>().m_showTutorialOnAllDevices = false;
            });
        }, "--platform", "Android", c_enterStage);
        RunTo(21f);
        Assert.Equal(DeviceSelector.QualityLevel.LD, GameManager.AssetBundleQualityLevel);
        Assert.True(Until(() => Slider(Bookmarks) == "aside", 3f), "stage GUI");
        Assert.True(Hidden(Tutorial));
        Do("click ClickArea", 3f);                                                // a game starts: the tutorial ended
        Assert.NotNull(MiniGameManager.CurrentGame);
        Assert.False(Logged("NullReferenceException"));
    }

    // Reset: the T key in the editor (all PlayerPrefs go), or four fingers held on the screen for six seconds (only
    // the tutorial's keys go); fewer fingers or a shorter hold leave them.
    [Theory]
    [InlineData(true, 0, 0f, true)]
    [InlineData(false, 4, 6.5f, true)]
    [InlineData(false, 4, 5f, false)]
    [InlineData(false, 3, 6.5f, false)]
    public void TutorialResetsByTKeyOrALongFourFingerTouch(bool editor, int fingers, float seconds, bool reset) {
        PlayerPrefs.SetString("other", "kept");
        BootToMenu(true, editor ? new[] { "--editor" } : new[] { "--platform", "Android" });
        Assert.True(TutorialManager.IsScrollTutorialPassed());
        float now = Time.realtimeSinceStartup;
        // The invariant culture keeps the time readable for the script parser in any locale.
        InputScript script = editor ? InputScript.Parse(new string[] { now.ToString(CultureInfo.InvariantCulture) + " key T" }) : new InputScript();
        Hold hold = new Hold();
        hold.m_time = now;
        hold.m_text = "hold";
        hold.m_fingers = fingers;
        // At 30 frames a second, 6.5 s is 195 frames and 5 s is 150.
        hold.m_frames = (int)(seconds * 30f);
        if (!editor) {
            script.Add(hold);
        }
        // Input is fed half a second past the hold.
        Feed(script, seconds + 0.5f);
        Assert.Equal(!reset, TutorialManager.IsScrollTutorialPassed() || TutorialManager.IsInteractTutorialPassed() || TutorialManager.IsZoomTutorialPassed());
        Assert.Equal(reset ? -1 : 1, Pref("move"));
        Assert.Equal(reset ? -1 : 1, Pref("miniGame"));
        // The T key clears every preference, while the touch reset clears only the tutorial's
        // keys.
        Assert.Equal(editor ? "" : "kept", PlayerPrefs.GetString("other", ""));
    }

    // A returning player: the slider comes in aside; the arrow button rolls it out, the Android menu key rolls it back;
    // the GUI area and the arrow's state follow. The other slider (the minigame GUI, out as a minigame shows its
    // progress) gives way when the bookmarks roll out.
    [Fact]
    public void ArrowButtonAndMenuKeySlideTheBookmarks() {
        BootToMenu(true);
        Enter();
        GUISlider bookmarks = Bookmarks;
        UIStateToggleBtn arrow = GameObject.FindGameObjectWithTag("BookmarkArrowButton").GetComponent<UIStateToggleBtn>();
        Stage stage = GameManager.GetInstance.GetCurrentStage;
        // The aside position scales with the GUI scale.
        float aside = 0.36f * DeviceSelector.s_GUIScale;
        Assert.True(Until(() => Slider(bookmarks) == "aside", 3f));
        Near(aside, bookmarks.m_guiScaleGroup.transform.localPosition.x);
        // Aside, only the 60 px arrow strip at the bottom right counts as GUI.
        Assert.Equal(new Rect(Screen.width - 60, Screen.height - 145, 60, 145), stage.m_GUIAreas[0]);
        Assert.Equal(0, arrow.StateNum);

        Do("click BookmarkArrowButton", 1.5f);
        Assert.Equal("out", Slider(bookmarks));
        Near(0f, bookmarks.m_guiScaleGroup.transform.localPosition.x);
        Assert.Equal(new Rect(Screen.width - 300, Screen.height - 145, 300, 145), stage.m_GUIAreas[0]);
        Assert.Equal(1, arrow.StateNum);
        // A point 200 px from the right edge belongs to the GUI only while the slider is out, 300
        // px wide.
        Assert.True(stage.TestForGUI(Screen.width - 200, Screen.height - 50));

        Do("key Menu", 1.5f);
        Assert.Equal("aside", Slider(bookmarks));
        Near(aside, bookmarks.m_guiScaleGroup.transform.localPosition.x);
        Assert.Equal(60f, stage.m_GUIAreas[0].width);
        Assert.Equal(0, arrow.StateNum);
        Assert.False(stage.TestForGUI(Screen.width - 200, Screen.height - 50));

        GUISlider games = MiniGameManager.GUIGroup.m_guiSlider;
        games.ActivateSlider();                                                   // MiniGameGUI.ShowProgress
        games.EnableGUI(true);
        Run(1.5f);
        Assert.Equal("out", Slider(games));
        Do("click BookmarkArrowButton", 1.5f);
        Assert.Equal("out", Slider(bookmarks));
        Assert.Equal("hidden", Slider(games));
    }

    // The slider rolled out hides itself only once its timeout (2 s) has passed and the player drags; the arrow button
    // is ignored while a slider moves.
    [Fact]
    public void BookmarksHideOnADragAfterTheirTimeout() {
        BootToMenu(true);
        Enter();
        GUISlider bookmarks = Bookmarks;
        Assert.True(Until(() => Slider(bookmarks) == "aside", 3f));
        Do("click BookmarkArrowButton", 0.2f);
        // The first press is still sliding, so this one is skipped.
        bookmarks.OnArrowButton();
        Assert.True(Logged("Skipped: Transition Active!"));
        Run(0.5f);
        // The drag comes before the 2 s timeout and leaves the slider out.
        Do("drag 600 400 300 400", 1f);                                           // 1.5 s after rolling out
        Assert.Equal("out", Slider(bookmarks));
        // After the timeout the slider still waits for a drag.
        Run(3f);                                                                  // no drag
        Assert.Equal("out", Slider(bookmarks));
        Do("drag 300 400 600 400", 1.5f);
        Assert.Equal("aside", Slider(bookmarks));
        Assert.Equal(60f, GameManager.GetInstance.GetCurrentStage.m_GUIAreas[0].width);
        Assert.Equal(0, GameObject.FindGameObjectWithTag("BookmarkArrowButton").GetComponent<UIStateToggleBtn>().StateNum);
    }
}
