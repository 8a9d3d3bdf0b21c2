// Quit dialog, licence dialog, DLC screen: from the start, as the example host plays them, with input fed
// to the host; and the rules they rest on.
using UnityEngine;
using Xunit;

public class DialogTests : OverlayTest {
    // Whether all of a dialog's children (its panel and buttons) are active.
    static bool Up(Component dialog) {
        // With no children, both Up and Down return true.
        foreach (Transform child in dialog.transform) {
            if (!child.gameObject.activeSelf) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Whether all of the dialog's children are inactive; not the opposite of Up while only some
    /// are active.
    /// </summary>
    static bool Down(Component dialog) {
        foreach (Transform child in dialog.transform) {
            if (child.gameObject.activeSelf) {
                return false;
            }
        }
        return true;
    }

    // The back key shows the dialog over the stage: the tutorial fades out and world clicks under the dialog are kept
    // out; cancel restores all; the back key again hides it; quit ends the game.
    [Fact]
    public void BackKeyShowsTheQuitDialogAndQuitEndsTheGame() {
        BootToMenu(false);
        Enter();
        TutorialManager tut = Tutorial;
        // Wait for the tutorial first, so that its hiding below comes from the dialog.
        Assert.True(Until(() => Shown(tut), 2f));
        QuitAppGUI quit = Find<QuitAppGUI>();
        Assert.True(Down(quit));

        Do("key Escape");
        Assert.True(Up(quit));
        Assert.True(Hidden(tut));
        Do("click Rooster");                                                      // under the dialog
        Assert.False(Logged("ClickableObject activated: Rooster"));

        Do("click CancelButton");
        Assert.True(Down(quit));
        Assert.True(Shown(tut));
        Do("click Rooster");
        Assert.True(Logged("ClickableObject activated: Rooster"));

        Do("key Escape");
        Assert.True(Up(quit));
        Do("key Escape");
        Assert.True(Down(quit));
        Assert.True(Shown(tut));

        Do("key Escape", 0.5f);
        Do("click QuitButton", 2f);
        Assert.True(Player.quitRequested);
        Assert.True(Logged("[Application] Quit"));
        Assert.Equal(0f, Time.timeScale);                                          // the player ended mid-sequence
    }

    // Cancel brings back only a tutorial that was up when the dialog came.
    [Fact]
    public void CancelShowsNoTutorialThatWasNotUp() {
        // A returning player: no tutorial is up when the dialog comes.
        BootToMenu(true);
        Enter();
        Do("key Escape");
        Do("key Escape");
        Assert.True(Down(Find<QuitAppGUI>()));
        Assert.True(Hidden(Tutorial));
        Assert.False(Tutorial.m_tutCamera.enabled);
    }

    // The licence stand-in refuses: the refusal is tracked and the dialog shows from the start, keeping a click and a
    // drag out of the world; the back key still reaches the quit dialog, which pauses it and gives it back on cancel.
    [Fact]
    public void LicenceDialogKeepsTheInputOutAndTheQuitDialogPausesIt() {
        BootToLicenceDialog(null);
        Assert.True(Until(GameManager.GameStates.Menu, 12f), "not in the menu");
        CheckAndShowDialog licence = Find<CheckAndShowDialog>();
        Assert.True(licence.IsVisible);
        Assert.True(Up(licence));
        Assert.True(Logged("License check: not licensed (1)"));
        Assert.True(Logged("Flurry: event LicenseVerfication {Status=No License}"));

        // The camera must not move: the drag is kept out as well.
        Vector3 camera = Camera.main.transform.position;
        Do("click StageTarget_Burghof");
        Do("drag 700 400 200 400");
        Assert.Equal(GameManager.GameStates.Menu, GameManager.GetInstance.GameState);
        Assert.Equal(camera, Camera.main.transform.position);

        Do("key Escape");
        Assert.True(Up(Find<QuitAppGUI>()));
        // The quit dialog hides the licence dialog while it is up.
        Assert.False(licence.IsVisible);
        Assert.True(Down(licence));
        Do("click CancelButton");
        Assert.True(licence.IsVisible);
        Assert.True(Up(licence));
    }

    // The DLC button on the rolled-out bookmarks: the screen and its close button slide in, the stage GUI goes and
    // input is off, the opening counted; the close button slides them out and gives input and the GUI back.
    [Fact]
    public void DLCScreenSlidesInAndOut() {
        BootToMenu(true);
        Enter();
        Assert.True(Until(() => Slider(Bookmarks) == "aside", 3f));
        DLCManager dlc = Find<DLCManager>();
        Transform screen = dlc.m_DLCScreenGrp.transform;
        Transform close = dlc.m_closeButtonZeroGrp.transform;
        // The close button's rest position scales with the GUI scale.
        float closeAway = 0.3f * DeviceSelector.s_GUIScale;
        Assert.False(screen.gameObject.activeSelf);
        Near(closeAway, close.localPosition.x);

        dlc.m_Stage = null;                                                   // its Start ran before the stage registered
        // The arrow rolls the bookmarks out so the DLC button can be clicked.
        Do("click BookmarkArrowButton", 1.5f);
        Do("click DLCButton", 2.5f);
        Assert.False(InputManager.GetInstance().m_inputEnabled);
        Assert.True(screen.gameObject.activeSelf);
        Near(new Vector3(0f, 0f, 20f), screen.localPosition);
        Near(0f, close.localPosition.x);
        Assert.Equal("hidden", Slider(Bookmarks));
        // The opening is counted once in PlayerPrefs.
        Assert.Equal(1, PlayerPrefs.GetInt("LL_trck_dlcMenuOpen", 0));

        Do("click DLCCloseButton", 2f);
        Assert.True(InputManager.GetInstance().m_inputEnabled);
        Assert.False(screen.gameObject.activeSelf);
        Near(new Vector3(-24f, 0f, 20f), screen.localPosition);
        Near(closeAway, close.localPosition.x);
        Assert.Equal("aside", Slider(Bookmarks));
    }

    // The DLC screen stays shut while input is off or a slider is sliding.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DLCScreenStaysShutWhileInputIsOffOrASliderSlides(bool sliding) {
        BootToMenu(true);
        Enter();
        Assert.True(Until(() => Slider(Bookmarks) == "aside", 3f));
        if (sliding) {
            // Starts the bookmarks sliding; ShowDLCScreen follows at once, while they slide.
            Bookmarks.OnArrowButton();
        }
        else {
            InputManager.GetInstance().DisableInput();
        }
        DLCManager dlc = Find<DLCManager>();
        dlc.ShowDLCScreen();
        Run(2.5f);
        Assert.False(dlc.m_DLCScreenGrp.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("LL_trck_dlcMenuOpen", 0));
        // Input stays on only in the sliding case; otherwise the test turned it off itself.
        Assert.Equal(sliding, InputManager.GetInstance().m_inputEnabled);
    }
}
