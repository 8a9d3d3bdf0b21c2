// Enter a stage, back to the menu, overview and back: from the start, as the example host plays them, with
// clicks fed to the host's input; and the rules these journeys rest on. A returning player (BootToMenu(true): tutorials
// passed) sees the stage GUI (bookmark slider) on entering.
using UnityEngine;
using Xunit;

public class StageTests : GameTest {
    /// <summary>
    /// Takes the final waypoint, and throws on an empty path.
    /// </summary>
    static Vector3 Last(Vector3[] path) {
        return path[path.Length - 1];
    }

    static CameraScrolling Scrolling {
        get { return Camera.main.GetComponent<CameraScrolling>(); }
    }

    [Fact]
    public void ClickOnTheStageTargetEntersTheStage() {
        BootToMenu(false);
        Assert.Equal(1, PlayerPrefs.GetInt("Burghof_stageState", 0));    // the map item's "normal"
        Enter();
        StageIngame stage = Assert.IsType<StageIngame>(GameManager.GetInstance.GetCurrentStage);
        Assert.Equal("Burghof", stage.GetStageName);
        Assert.Null(GameObject.Find("Menu(Clone)"));
        // The camera ends on the Menu path's last point, pushed along z by the current pinch
        // offset.
        Near(Last(iTweenPath.GetPath("Menu")) + new Vector3(0f, 0f, Scrolling.GetPinchOffset()), Camera.main.transform.position);
        Assert.Equal(2, PlayerPrefs.GetInt("Burghof_stageState", 0));    // visited
        Assert.True(InputManager.GetInstance().m_inputEnabled, "input");
        // The flag follows whether the stage has a MiniGameManager at all.
        Assert.Equal(Find<MiniGameManager>() != null, MiniGameManager.Enabled);
        Assert.True(Scenes.Get<bool>(GameObject.Find("TutorialGUI").GetComponent<TutorialManager>(), "m_stageTutorialActive"), "tutorial");
        Assert.True(Logged("Buehne besucht: Burghof"), "log");
        Run(1f);
        foreach (Renderer r in GameObject.Find("Transition_Burghof").GetComponentsInChildren<Renderer>()) {
            Assert.False(r.enabled);                                    // hidden at the end of the transition
        }
    }

    [Fact]
    public void BackButtonReturnsToTheMenu() {
        BootToMenu(true);
        Enter();
        Run(1f);                                                        // the slider comes in aside
        Do("click BookmarkArrowButton");                                // rolls the bookmark slider out
        Do("click BackButton", 0.5f);
        Assert.False(InputManager.GetInstance().m_inputEnabled);       // the flight back has begun
        Transition transition = Find<Transition>();
        Assert.True(Until(GameManager.GameStates.Transition, 6f));
        AnimationState leave = transition.animation[transition.m_leaveAnimation.name];
        // The flight back reuses the leave animation at negative speed rather than a separate
        // clip.
        Assert.True(leave.enabled && leave.speed < 0f, "the leave animation plays backwards");
        Assert.True(Until(GameManager.GameStates.Menu, 12f));
        Assert.IsType<StageMap>(GameManager.GetInstance.GetCurrentStage);
        Assert.Null(GameObject.Find("Burghof(Clone)"));
        Near(Last(iTweenPath.GetPathReversed("Burghof")), Camera.main.transform.position);
        Assert.True(InputManager.GetInstance().m_inputEnabled);
        Assert.Equal(2, PlayerPrefs.GetInt("Burghof_stageState", 0));
        Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(Transition)));   // the flight's transition removed
    }

    // The overview, then a click on the overview area returns to the stage at the clicked place, clamped by the
    // camera's scroll limits (CameraScrolling.SetWithinLimits).
    [Fact]
    public void OverviewAndBackAtTheClickedPlace() {
        BootToMenu(true);
        Enter();
        Run(1f);                                                        // the slider comes in aside
        Do("click BookmarkArrowButton");
        Do("click OverviewButton", 0.5f);
        Assert.True(Until(GameManager.GameStates.Overview, 6f), "not in the overview");
        GameObject area = GameObject.Find("OverviewArea");
        Assert.Equal(0, area.layer);                                    // clickable now
        // The ray is cut where it reaches the overview area's z plane, with t = (area z − origin
        // z) / direction z. This needs a ray that is not parallel to that plane.
        Ray ray = Camera.main.ScreenPointToRay(new Vector3(1000f, 80f, 0f));     // right of and below the limits
        Vector3 hit = ray.GetPoint((area.transform.position.z - ray.origin.z) / ray.direction.z);
        CameraScrolling cs = Scrolling;
        // The stage camera goes to the Menu path's end, offset by the hit clamped into the scroll
        // limits. A hit right of m_limitPosX lands on m_limitPosX, and z carries the pinch offset.
        Vector3 expected = Last(iTweenPath.GetPath("Menu")) + new Vector3(Mathf.Clamp(hit.x, cs.m_limitNegX, cs.m_limitPosX),
            Mathf.Clamp(hit.y, cs.m_limitNegY, cs.m_limitPosY), cs.GetPinchOffset());
        // Screen point 1000, 80 is chosen outside the limits, so the clamp is what decides the
        // position.
        Do("click 1000 80", 0.2f);
        Assert.True(Until(GameManager.GameStates.Stage, 6f), "not back in the stage");
        Near(expected, Camera.main.transform.position);
        Assert.Equal(InteractorOverviewArea.GetLayer, area.layer);     // out of the world clicks again
        Assert.Equal(2, PlayerPrefs.GetInt("Burghof_stageState", 0));
    }

    // GotoStage while a transition runs is refused (and StageTarget plays no start sound for it); one in the stage
    // does nothing and leaves the stage target working once back in the menu.
    [Fact]
    public void GotoStageDuringTheTransitionIsBlocked() {
        BootToMenu(false);
        Do("click StageTarget_Burghof", 1f);
        Transition transition = GameObject.Find("StageTarget_Burghof").GetComponent<StageTarget>().m_transitionObject;
        // Refused, with false, while the flight's transition runs.
        Assert.False(GameManager.GetInstance.GotoStage("Burghof", transition));
        Assert.True(Until(GameManager.GameStates.Stage, 12f));
        // A single registration shows the refused call loaded nothing.
        Assert.Single(Player.log.FindAll(l => l.Contains("Stage registered: Burghof")));
        // Inside the stage this call must leave the state at Stage.
        GameManager.GetInstance.GotoStage("Burghof", transition);
        Run(1f);
        Assert.Equal(GameManager.GameStates.Stage, GameManager.GetInstance.GameState);
        GameManager.GetInstance.ReturnToMenu("Burghof", false);
        Assert.True(Until(GameManager.GameStates.Menu, 14f));
        // Entering again proves the stage target still works after the refused calls.
        Enter();
    }

    // The back and overview buttons act only while the bookmark slider is out and input is on.
    [Fact]
    public void StageButtonsNeedTheRolledOutGUIAndInput() {
        BootToMenu(true);
        Enter();
        StageIngame stage = (StageIngame)GameManager.GetInstance.GetCurrentStage;
        Run(1f);
        // These calls come with the slider aside and input on, so a state change here would mean
        // the buttons ignored the slider rule.
        stage.OnOverviewButton();                                       // slider aside: only its arrow shows
        stage.OnBackButton();
        Run(0.5f);
        Assert.Equal(GameManager.GameStates.Stage, GameManager.GetInstance.GameState);
        Do("click BookmarkArrowButton");
        // The slider is out but input is off, so only the input rule blocks the back button.
        InputManager.GetInstance().DisableInput();
        stage.OnBackButton();
        Run(0.5f);
        Assert.Equal(GameManager.GameStates.Stage, GameManager.GetInstance.GameState);
        InputManager.GetInstance().EnableInput(true, true);
        stage.OnOverviewButton();
        Assert.True(Until(GameManager.GameStates.Overview, 6f));
    }

    // A stage bundle that cannot be loaded: the WWW error and GameManager's "Stage load failed"; the menu stays, its
    // input back on.
    [Fact]
    public void MissingStageBundleFailsTheLoad() {
        BootToMenu(false);
        // An empty "assetbundles" folder becomes the streaming path, so the stage bundle file is
        // missing and WWW fails.
        string folder = System.IO.Path.Combine(m_dataFolder, "assets");
        System.IO.Directory.CreateDirectory(System.IO.Path.Combine(folder, "assetbundles"));
        Application.streamingAssetsPath = folder;
        Do("click StageTarget_Burghof", 8f);
        Assert.True(Logged("Error loading assetBundle"));
        Assert.True(Logged("Stage load failed: error"));
        Assert.IsType<StageMap>(GameManager.GetInstance.GetCurrentStage);
        Assert.Equal(GameManager.GameStates.Menu, GameManager.GetInstance.GameState);
        Assert.True(InputManager.GetInstance().m_inputEnabled);
        // The camera never left the menu's origin.
        Assert.Equal(Vector3.zero, Camera.main.transform.position);    // the menu's place
    }

    // A menu bundle that cannot be loaded on the way back: the stage stays, with its input, and no way back is reported.
    [Fact]
    public void MissingMenuBundleKeepsTheStage() {
        BootToMenu(true);
        Enter();
        Run(1f);
        // This is set after the stage is in, so only the menu bundle is missing on the way back.
        Application.streamingAssetsPath = m_dataFolder;
        Do("click BookmarkArrowButton");
        Do("click BackButton", 8f);
        Assert.True(Logged("Stage load failed: error"));
        Assert.IsType<StageIngame>(GameManager.GetInstance.GetCurrentStage);
        Assert.Equal(GameManager.GameStates.Stage, GameManager.GetInstance.GameState);
        Assert.True(InputManager.GetInstance().m_inputEnabled);
        Assert.False(Logged("Zurueck zum Menu"));
    }
}
