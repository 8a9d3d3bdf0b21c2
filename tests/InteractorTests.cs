// Click interactions (the rooster in the example's Burghof stage, from the start) and the interactor rules: trigger
// modes, ready flags, re-enable delay; drags to a cloud, camera-position triggers, map items.
using System;
using UnityEngine;
using Xunit;
using Mode = Interactor.TriggerMode;

public class InteractorTests : GameTest {
    // From the start into Burghof; a click on the rooster walks it along its path, flaps its wings (all four frames),
    // 0.5 s on crows at full volume, 3 s on stops the wings (Start2Stop); a click while it walks does nothing.
    [Fact]
    public void ClickOnTheRoosterRunsItsChain() {
        Boot(c_enterStage);
        RunTo(12.5f);
        Assert.True(Until(GameManager.GameStates.Stage, 17.5f), "not in the stage");
        float t = Time.realtimeSinceStartup;
        Click(t, "Rooster");
        // The second click falls while the rooster still walks, so RoosterWalk must be logged as
        // played only once at the end.
        Click(t + 1f, "Rooster");
        // Taken before the 0.5 s crow: the rooster is on its way and still silent.
        RunTo(t + 0.4f);
        GameObject rooster = GameObject.Find("Rooster");
        Assert.False(rooster.GetComponent<InteractablePathAnimator>().IsReady);
        Assert.InRange(rooster.transform.position.x, 5.05f, 6f);
        Assert.False(rooster.audio.isPlaying);
        System.Collections.Generic.HashSet<int> frames = new System.Collections.Generic.HashSet<int>();
        // Frames are gathered over the wing flap, and all four must show up in that window.
        while (Time.realtimeSinceStartup < t + 0.8f) {
            Player.Step();
            frames.Add(rooster.GetComponent<PackedSprite>().GetCurFrame());
        }
        Assert.Equal(4, frames.Count);
        Assert.True(rooster.audio.isPlaying);
        Assert.Equal(1f, rooster.audio.volume, 2);
        RunTo(t + 3.5f);
        // The end of its path, reached within the 3.5 s.
        Near(new Vector3(11f, -4f, 19.7f), rooster.transform.position, 0.02f);
        Assert.True(rooster.GetComponent<InteractableSpriteAnimator>().IsReady);
        Assert.False(rooster.audio.isPlaying);
        Assert.True(Logged("trigger RoosterWings: stop"));
        Assert.Single(Player.log.FindAll(l => l.Contains("trigger RoosterWalk: play")));
    }

    // The trigger modes: P press, R release on the object, r release elsewhere; what the receiver gets.
    [Theory]
    [InlineData(Mode.ActivateOnPress, "PRPR", "play, play")]
    [InlineData(Mode.ActivateOnRelease, "PRPr", "play")]
    [InlineData(Mode.ToggleOnPress, "PRPRPR", "play, stop, play")]
    [InlineData(Mode.ToggleOnRelease, "PRPrPR", "play, stop")]
    [InlineData(Mode.WhilePressed, "PRPr", "play, stop, play, stop")]
    [InlineData(Mode.DeactivateOnPress, "PR", "stop")]
    [InlineData(Mode.DeactivateOnRelease, "PrPR", "stop")]
    public void TriggerModesDecideWhatAClickSends(Mode mode, string input, string expected) {
        Ia.Scene();
        Probe p = Ia.New<Probe>("Receiver");
        InteractorClickableObject click = Clickable(mode, Ia.To(p, 0f, 0, "Stop2Stop"));
        Ia.Go();
        foreach (char c in input) {
            // 'r' passes false to InputReleased: the release did not happen over the object.
            if (c == 'P') click.InputPressed(); else click.InputReleased(c == 'R');
        }
        // Calls are listed as "play 0 d0"; the suffixes are cut so that only the kinds are
        // compared.
        Assert.Equal(expected, Ia.Kinds(p).Replace(" 0 d0", "").Replace(" d0", ""));
    }

    // m_onlyWhenAllReady holds the whole click back while a receiver is not ready; else a receiver that is not ready
    // misses its play, unless m_IgnoreReadyFlag.
    [Theory]
    [InlineData(false, false, "", "play")]
    [InlineData(true, false, "", "")]
    [InlineData(false, true, "play", "play")]
    public void ReadyFlagsHoldBackPlays(bool onlyWhenAllReady, bool ignoreReady, string busyGets, string idleGets) {
        Ia.Scene();
        Probe busy = Ia.New<Probe>("Busy"), idle = Ia.New<Probe>("Idle");
        // This receiver reports not ready; idle stays ready.
        busy.SetReady(false);
        InteractorClickableObject click = Clickable(Mode.ActivateOnPress, Ia.To(busy), Ia.To(idle));
        click.m_onlyWhenAllReady = onlyWhenAllReady;
        click.m_IgnoreReadyFlag = ignoreReady;
        Ia.Go();
        click.InputPressed();
        Assert.Equal(busyGets, Ia.Kinds(busy).Replace(" 0 d0", ""));
        Assert.Equal(idleGets, Ia.Kinds(idle).Replace(" 0 d0", ""));
    }

    // m_readyAfterDelay: after a click the interactor is off for that time, then on again; a link's delay defers its play.
    [Fact]
    public void ReadyAfterDelayDisablesTheInteractorForAWhile() {
        Ia.Scene();
        Probe p = Ia.New<Probe>("Receiver");
        InteractorClickableObject click = Clickable(Mode.ActivateOnPress, Ia.To(p, 0.2f));
        click.m_readyAfterDelay = 1f;
        Ia.Go();
        // Presses come 0.5 s and then 0.6 s apart. The second falls inside the second of
        // m_readyAfterDelay after the first press and sends nothing; the first and third arrive
        // 0.2 s late through the link's delay.
        foreach (float t in new float[] { 0.4f, 0.5f, 0.6f }) {
            Run(t);
            click.InputPressed();
        }
        Run(0.5f);
        Assert.Equal("play 0 d0@0.70, play 0 d0@1.83", Ia.Calls(p));
        // The third press switched the interactor off again, and its second has not run out yet.
        Assert.False(click.m_enabled);
    }

    static InteractorClickableObject Clickable(Mode mode, params InteractableTarget[] receivers) {
        return Ia.New<InteractorClickableObject>("Clickable", c => {
            c.m_triggerMode = mode;
            c.m_receiverList = receivers;
        });
    }

    // A drag (through InputManager) on a dragable object speeds its cloud up by |d|^1.4 * 20000, d the move over the
    // screen width; the speed eases back to m_speed by a sixth a frame (5.28 further for 10.24 px), wrapping around.
    [Fact]
    public void DragPushesTheCloudAroundItsLimits() {
        Camera cam = Ia.Scene();
        Ia.New<InputManager>("Input", i => i.m_inputEnabled = true);
        InteractableCloudAnimator plain = Cloud("Plain", -2f), pushed = Cloud("Pushed", 1f);
        // The empty first link must be passed over and must not stop the second.
        Ia.On<InteractorDragableObject>(pushed, d => d.m_receiverList = new InteractableTarget[] { new InteractableTarget(), Ia.To(pushed) });
        Ia.Go();
        Run(0.8f);
        Input.mousePosition = cam.WorldToScreenPoint(pushed.transform.position);
        Input.SetMouseButton(0, true);
        Player.Step();
        // A move of 10.24 px gives d = 0.01 only on a 1024 px wide screen.
        Input.mousePosition += new Vector3(10.24f, 0f, 0f);
        Run(3f);
        // The clouds wrap within -3..3, so the difference is taken modulo that width of 6.
        float extra = Mathf.Repeat(pushed.transform.position.x - plain.transform.position.x, 6f);
        // The boost is 0.01^1.4 * 20000 ≈ 31.7. It loses a sixth each frame at 30 frames a second,
        // so it adds 31.7 * (5/6 + 25/36 + ...) / 30 = 31.7 * 5/30 ≈ 5.28.
        Assert.Equal(Mathf.Pow(0.01f, 1.4f) * 20000f * 5f / 30f, extra, 2);
        Assert.InRange(pushed.transform.position.x, -3f, 3f);
        // A drag moves the cloud along x only.
        Assert.Equal(new Vector2(1f, 5f), new Vector2(pushed.transform.position.y, pushed.transform.position.z));
    }

    static InteractableCloudAnimator Cloud(string name, float y) {
        InteractableCloudAnimator cloud = Ia.New<InteractableCloudAnimator>(name, c => {
            c.m_limitX = -3f;
            c.m_respawnX = 3f;
            // With no sine motion, the unpushed cloud moves by m_speed alone and can serve as the
            // baseline.
            c.m_sineAmplitude = 0f;
        });
        cloud.transform.position = new Vector3(0f, y, 5f);
        Scenes.Add<BoxCollider>(cloud.gameObject);
        return cloud;
    }

    // The camera going in (at 0.6 s and 1.6 s) and out (at 1.1 s) of one of the trigger areas, checked every 0.2 s, acts
    // as press and release; a link without receiver is passed over.
    [Theory]
    [InlineData(Mode.ActivateOnPress, "play@0.63, play@1.73")]
    [InlineData(Mode.ToggleOnPress, "play@0.63, stop@1.73")]
    [InlineData(Mode.ActivateOnRelease, "play@1.27")]
    [InlineData(Mode.DeactivateOnPress, "stop@0.63, stop@1.73")]
    [InlineData(Mode.WhilePressed, "play@0.63, stop@1.27, play@1.73")]
    public void CameraPositionTriggersOnTheAreaItsIn(Mode mode, string expected) {
        Camera cam = Ia.Scene(20f);
        Probe p = Ia.New<Probe>("Receiver");
        Ia.New<InteractorCameraPosition>("Area", c => {
            c.m_triggerMode = mode;
            // The first area never holds the camera; only the second, around x 0, does.
            c.m_triggerArea = new Rect[] { new Rect(30f, 30f, 5f, 5f), new Rect(-5f, -5f, 10f, 10f) };
            c.m_receiverList = new InteractableTarget[] { new InteractableTarget(), Ia.To(p) };
        });
        Ia.Go();
        // x 20 is outside both areas and x 0 is inside; each position is held for 0.5 s.
        foreach (float x in new float[] { 20f, 0f, 20f, 0f }) {
            cam.transform.position = new Vector3(x, 0f, -10f);
            Run(0.5f);
        }
        Assert.Equal(expected, Ia.Calls(p).Replace(" 0 d0", "").Replace(" d0", ""));
        // The empty link must not throw.
        Assert.False(Logged("NullReferenceException"));
    }

    // A map item shows its stage's state from PlayerPrefs (or enters its default there), the pushed texture while
    // pressed and at least 0.2 s; a disabled stage does not push.
    [Theory]
    [InlineData(0, "normal", "pushed")]
    [InlineData(2, "visited", "pushed")]
    [InlineData(3, "disabled", "disabled")]
    public void MapItemTexturesFollowTheStageState(int stored, string state, string pressed) {
        Ia.Scene();
        Ia.New<PlayerManager>("PlayerManager");
        // With nothing stored, the item has to write the default state 1 itself.
        if (stored > 0) {
            PlayerPrefs.SetInt("Burghof_stageState", stored);
        }
        InteractorMapItem item = Ia.New<InteractorMapItem>("MapItem", m => {
            Scenes.Quad(m.gameObject, "Sign");
            m.m_targetObject = m.gameObject;
            m.m_stageName = "Burghof";
            m.m_texNormal = Scenes.Texture("normal");
            m.m_texPushed = Scenes.Texture("pushed");
            m.m_texVisited = Scenes.Texture("visited");
            m.m_texDisabled = Scenes.Texture("disabled");
        });
        Ia.Go();
        Func<string> shown = () => item.renderer.material.mainTexture.name;
        Assert.Equal(state, shown());
        Assert.Equal(stored > 0 ? stored : 1, PlayerPrefs.GetInt("Burghof_stageState", 0));
        item.InputPressed();
        // Released after 0.1 s, the pushed texture still holds until at least 0.2 s have passed.
        Run(0.1f);
        item.InputReleased(true);
        Assert.Equal(pressed, shown());
        Run(0.2f);
        Assert.Equal(state, shown());
    }
}
