// Interactables and the Interactable rules the clicks rest on, each in a scene the test builds: what it computes
// (positions, frames, offsets, volumes, which receivers were triggered and when).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using PathMode = InteractablePathAnimator.PlaybackMode;
using SpriteMode = InteractableSpriteAnimator.PlaybackMode;
using SoundMode = InteractableSoundPlayer.PlaybackMode;
using TexType = InteractableTextureAnimator.PlaybackType;
using TexMode = InteractableTextureAnimator.PlaybackMode;
using RotMode = InteractableSpriteRotation.PlaybackMode;

// A receiver that notes each call ("play 3 d1@0.50": kind, parameter, trace depth, time) and passes it on as an Interactable does.
public class Probe : Interactable {
    public List<string> m_calls = new List<string>();

    /// <summary>
    /// Each override notes the call, then runs the base so the probe's own links still fire.
    /// </summary>
    public override void InteractablePlay(int p, int d) { Note("play " + p + " d" + d); base.InteractablePlay(p, d); }
    public override void InteractableStop(int d) { Note("stop d" + d); base.InteractableStop(d); }
    public override void InteractableReset(int d) { Note("reset d" + d); base.InteractableReset(d); }
    public void SetReady(bool ready) { m_isReady = ready; }
    /// <summary>
    /// Private, so it is reached only by name, as the invoke script's "Ping".
    /// </summary>
    void Ping() { Note("ping"); }
    /// <summary>
    /// Invariant culture keeps the time as "0.50" whatever the machine's locale.
    /// </summary>
    void Note(string what) { m_calls.Add(what + "@" + Time.time.ToString("0.00", CultureInfo.InvariantCulture)); }
}

// The scenes: a main camera 10 before the plane z = 0, Tracking, and objects under a stage root that goes live (Awake,
// OnEnable) at Go(), their fields set, as a loaded scene does; Go() then runs 0.1 s (Start).
public static class Ia {
    static GameObject s_root;

    public static Camera Scene(float camX = 0f) {
        Scenes.Add<Tracking>(Scenes.Obj("Tracking", null));
        s_root = Scenes.Obj("Stage", null);
        // The root stays inactive while fields are set, so Awake and OnEnable see the final values
        // at Go.
        s_root.SetActive(false);
        return TestLevel.MainCamera(new Vector3(camX, 0f, -10f));
    }

    public static void Go() {
        s_root.SetActive(true);
        Player.Run(0.1f);
    }

    public static T New<T>(string name, Action<T> set = null) where T : Component {
        return Scenes.Add<T>(Scenes.Obj(name, s_root), set);
    }

    public static T On<T>(Component c, Action<T> set = null) where T : Component {
        return Scenes.Add<T>(c.gameObject, set);
    }

    // A link to a receiver; flags such as "Start2Stop -Start2Start" set or clear its transition flags.
    public static InteractableTarget To(Interactable r, float delay = 0f, int param = 0, string flags = "") {
        InteractableTarget t = new InteractableTarget { m_receiver = r, m_delay = delay, m_parameter = param };
        // RemoveEmptyEntries lets "" mean no flags and ignores doubled spaces.
        foreach (string f in flags.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) {
            // "-Start2Start" clears m_Start2Start, and "Start2Stop" sets m_Start2Stop.
            Scenes.Set(t, "m_" + f.TrimStart('-'), !f.StartsWith("-"));
        }
        return t;
    }

    public static InteractableTargetGroup Group(Interactable r) {
        return new InteractableTargetGroup { targets = new InteractableTarget[] { To(r) } };
    }

    public static string Calls(Probe p) {
        return string.Join(", ", p.m_calls);
    }

    // The calls without their times.
    public static string Kinds(Probe p) {
        // Strips "@0.50" and the like, leaving "play 3 d1".
        return Regex.Replace(Calls(p), "@[0-9.]+", "");
    }
}

public class InteractableTests : GameTest {
    static Probe P(string name) { return Ia.New<Probe>(name); }

    // Start/Stop/Reset transition flags: the calls a receiver gets for the sender's play, stop or reset.
    [Theory]
    [InlineData("play", "", "play 0 d1")]
    [InlineData("play", "Start2Stop -Start2Start", "stop d1")]
    [InlineData("play", "Start2Reset", "play 0 d1, reset d1")]
    [InlineData("stop", "Stop2Start Stop2Reset", "play 0 d1, stop d1, reset d1")]
    [InlineData("stop", "-Stop2Stop", "")]
    [InlineData("reset", "Reset2Stop -Reset2Reset", "stop d1")]
    public void TransitionFlagsSelectTheReceiversCalls(string call, string flags, string expected) {
        Ia.Scene();
        Probe a = P("A"), b = P("B");
        a.m_linkedReceiverList = new InteractableTarget[] { Ia.To(b, 0f, 0, flags) };
        Ia.Go();
        // The expected calls always come in the order play, stop, reset, whatever flags are set.
        if (call == "play") a.InteractablePlay(0, 0); else if (call == "stop") a.InteractableStop(0); else a.InteractableReset(0);
        Assert.Equal(expected, Ia.Kinds(b));
    }

    // A delayed link fires later with its parameter and the trace depth begun afresh; a receiver whose m_OnlyWhenReady
    // interactable is not ready gets nothing.
    [Fact]
    public void DelayedAndSyncedLinks() {
        Ia.Scene();
        Probe a = P("A"), b = P("B"), c = P("C"), d = P("D"), busy = P("Busy");
        d.m_OnlyWhenReady = new Interactable[] { busy };
        a.m_linkedReceiverList = new InteractableTarget[] { Ia.To(b, 0.5f, 7), Ia.To(c), Ia.To(d) };
        Ia.Go();
        // Busy is made not ready after Go, so d is skipped on this play.
        busy.SetReady(false);
        a.InteractablePlay(0, 9);
        Run(1f);
        Assert.Equal("play 7 d2@0.60", Ia.Calls(b));
        // The direct link carries the sender's depth on: 9 + 1 = 10. The delayed link to b arrives
        // 0.5 s later at depth 2.
        Assert.Equal("play 0 d10@0.10", Ia.Calls(c));
        Assert.Empty(d.m_calls);
    }

    // A ring of links without delay is cut at trace depth 20 (the editor warns); with a delay it runs on. A ring of
    // update receivers is cut there too.
    [Theory]
    [InlineData(0f, true)]
    [InlineData(0.1f, false)]
    public void RingOfLinksIsCutAtTraceDepth20(float delay, bool cut) {
        // The trace-depth warning is checked only in the editor.
        Application.isEditor = true;
        Ia.Scene();
        Probe a = P("A"), b = P("B");
        a.m_linkedReceiverList = new InteractableTarget[] { Ia.To(b, delay) };
        b.m_linkedReceiverList = new InteractableTarget[] { Ia.To(a, delay) };
        a.m_updateReceiver = new Interactable[] { b };
        b.m_updateReceiver = new Interactable[] { a };
        Ia.Go();
        // The update ring is cut too. Probe notes no updates, so it adds nothing to the count
        // below.
        a.InteractableUpdate(0);
        a.InteractablePlay(0, 0);
        Run(3f);
        // Depths 0 to 20 make 21 plays between a and b. With a 0.1 s delay, 3 s yields far more
        // than 21.
        Assert.Equal(cut, a.m_calls.Count + b.m_calls.Count == 21);
        Assert.Equal(cut, Logged("TRACE DEPTH REACHED: 20"));
    }

    // Along the path (0,1)-(2,1)-(4,1) in 1 s (iTween.PointOnPath of the speed curve): where, and whether ready, per
    // mode; ease in-out is at 21.6% of the way after 30% of the time.
    [Theory]
    [InlineData(PathMode.onceStopAtEnd, false, 0.5f, 2f, false)]
    [InlineData(PathMode.onceStopAtEnd, false, 1.5f, 4f, true)]
    [InlineData(PathMode.onceRewind, false, 1.5f, 0f, true)]
    [InlineData(PathMode.loop, false, 1.5f, 2f, true)]
    [InlineData(PathMode.pingPong, false, 1.5f, 2f, true)]
    [InlineData(PathMode.onceStopAtEnd, true, 0.3f, 0.864f, false)]
    public void PathAnimatorFollowsThePath(PathMode mode, bool ease, float t, float x, bool ready) {
        Ia.Scene();
        iTweenPath path = Ia.New<iTweenPath>("Walker", p => {
            p.pathName = "Walk";
            p.nodes = new List<Vector3> { new Vector3(0f, 1f, 0f), new Vector3(2f, 1f, 0f), new Vector3(4f, 1f, 0f) };
        });
        InteractablePathAnimator anim = Ia.On<InteractablePathAnimator>(path, a => {
            a.m_playbackMode = mode;
            a.PathName = "Walk";
            // The ease in-out Hermite curve at 0.3 gives 3·0.09 − 2·0.027 = 0.216, and 0.216 of
            // the 4-unit path is x = 0.864.
            a.m_speedCurve = ease ? AnimationCurve.EaseInOut(0f, 0f, 1f, 1f) : AnimationCurve.Linear(0f, 0f, 1f, 1f);
        });
        Ia.Go();
        anim.InteractablePlay(0, 0);
        Run(t);
        // Loop at 1.5 s is halfway through its second pass. Ping-pong at 1.5 s is halfway back.
        // Both are at x = 2.
        Near(new Vector3(x, 1f, 0f), anim.transform.position, 0.07f);
        Assert.Equal(ready, anim.IsReady);
    }

    // Once plays the 1 s clip through, loop plays on; 3D volume from the camera angle: full in the middle, half at the
    // screen edge (between 0.75 and 1.25 of the half field of view), none beyond, following the camera every 0.15 s;
    // off screen silent; stop silences and disables the source.
    [Theory]
    [InlineData(SoundMode.loop, 0f, 0.8f)]
    [InlineData(SoundMode.once, 1f, 0.4f)]
    [InlineData(SoundMode.loop, 1.6f, 0f)]
    public void SoundPlayerVolumeFollowsTheCameraAngle(SoundMode mode, float edges, float volume) {
        Camera cam = Ia.Scene();
        Ia.New<SoundManager>("SoundManager", m => m.m_soundEnabled = true);
        InteractableSoundPlayer sound = Ia.New<InteractableSoundPlayer>("Rooster", s => {
            s.m_audioClip = Scenes.Clip("crow", 1f);
            s.m_playbackMode = mode;
            s.m_maxVolume = 0.8f;
        });
        // The camera is 10 away and tan 30° times the aspect gives the half screen width at z = 0.
        // Edges 1 is the screen edge (0.4 = half of 0.8); 1.6 is past 1.25, so silent.
        sound.transform.position = new Vector3(edges * 10f * cam.aspect * Mathf.Tan(30f * Mathf.Deg2Rad), 0f, 0f);
        Ia.Go();
        sound.InteractablePlay(0, 0);
        Assert.Equal(volume, sound.audio.volume, 3);
        // At 0.9 s the 1 s clip is still running in both modes.
        Run(0.9f);
        Assert.True(sound.audio.isPlaying);
        cam.transform.position = new Vector3(40f, 0f, -10f);
        // 0.5 s covers several 0.15 s follow steps. By 1.4 s the once clip has ended and only loop
        // still plays.
        Run(0.5f);
        Assert.Equal(0f, sound.audio.volume);
        Assert.Equal(mode == SoundMode.loop, sound.audio.isPlaying);
        cam.transform.position = new Vector3(0f, 0f, -10f);
        // The camera is back in place, so any silence here comes from OffScreen alone.
        sound.OffScreen();
        Run(1f);
        Assert.Equal(0f, sound.audio.volume);
        sound.OnScreen();
        Run(1f);
        Assert.Equal(volume, sound.audio.volume, 3);
        sound.InteractableStop(0);
        Assert.False(sound.audio.isPlaying || sound.audio.enabled);
    }

    static InteractableSpriteAnimator SpriteAnimator(SpriteMode mode, bool hide) {
        PackedSprite sprite = Ia.New<PackedSprite>("Rooster", s => {
            TextureAnim walk = new TextureAnim { name = "walk", framerate = 10f, spriteFrames = new CSpriteFrame[6] };
            for (int i = 0; i < 6; i++) {
                walk.spriteFrames[i] = new CSpriteFrame { uvs = new Rect(i / 6f, 0f, 1f / 6f, 1f) };
            }
            s.textureAnimations = new TextureAnim[] { walk };
        });
        return Ia.On<InteractableSpriteAnimator>(sprite, a => {
            a.m_playbackMode = mode;
            a.m_hideWhenInactive = hide;
        });
    }

    // A 6-frame clip at 10 fps runs at 9.22 frames a second (the 0.922 factor): the frame shown, per mode and time; a
    // clip index past the clips plays it mirrored (CCW winding); m_hideWhenInactive shows the sprite only while it plays;
    // ping-pong runs back from the last frame and on again from the first.
    [Theory]
    [InlineData(SpriteMode.onceStopAtEnd, 0, false, 0.3f, 2, false)]
    [InlineData(SpriteMode.onceStopAtEnd, 1, true, 0.3f, 2, false)]
    [InlineData(SpriteMode.onceStopAtEnd, 1, true, 1f, 5, true)]
    [InlineData(SpriteMode.onceRewind, 0, false, 1f, 0, true)]
    [InlineData(SpriteMode.loop, 0, true, 1f, 3, false)]
    [InlineData(SpriteMode.pingPong, 0, false, 1.25f, 1, false)]
    public void SpriteAnimatorShowsTheFramePerMode(SpriteMode mode, int clip, bool hide, float t, int frame, bool ready) {
        Ia.Scene();
        InteractableSpriteAnimator anim = SpriteAnimator(mode, hide);
        PackedSprite sprite = anim.GetComponent<PackedSprite>();
        Ia.Go();
        // With m_hideWhenInactive the sprite is hidden before any play.
        Assert.Equal(hide, sprite.IsHidden());
        anim.InteractablePlay(clip, 0);
        // 0.3 s makes 2.77 frames, so frame 2 shows. At 1 s, 9.22 frames: once stops at 5, rewind
        // shows 0, loop shows 9 − 6 = 3. Ping-pong at 1.25 s makes 11.5 frames, landing on frame
        // 1.
        Run(t);
        Assert.Equal(frame, sprite.GetCurFrame());
        Assert.Equal(new Rect(frame / 6f, 0f, 1f / 6f, 1f), sprite.GetUVs());
        Assert.Equal(ready, anim.IsReady);
        // Clip index 1 is past the only clip, so it plays mirrored.
        Assert.Equal(clip > 0 ? SpriteRoot.WINDING_ORDER.CCW : SpriteRoot.WINDING_ORDER.CW, sprite.winding);
        // Hidden again only once the play is done.
        Assert.Equal(hide && ready, sprite.IsHidden());
    }

    // A sprite rotation, update receiver of a sprite animator, turns a step of its clip each sprite frame; played once,
    // its stop at the clip's end sets it back to the first step.
    [Fact]
    public void SpriteRotationStepsWithTheSpriteFrames() {
        Ia.Scene();
        InteractableSpriteAnimator anim = SpriteAnimator(SpriteMode.loop, false);
        InteractableSpriteRotation rot = Ia.On<InteractableSpriteRotation>(anim, r => {
            r.m_playbackMode = InteractableSpriteRotation.PlaybackMode.once;
            r.m_frameClips = new InteractableSpriteRotation.frameArray[] { new InteractableSpriteRotation.frameArray { rotation = new float[] { 0f, 30f, 60f, 90f } } };
        });
        anim.m_updateReceiver = new Interactable[] { rot };
        Ia.Go();
        rot.InteractablePlay(0, 0);
        anim.InteractablePlay(0, 0);
        // The animator's play steps the rotation at once, from 0 to 30.
        Assert.Equal(30f, rot.transform.eulerAngles.z, 2);
        Run(0.12f);
        Assert.Equal(60f, rot.transform.eulerAngles.z, 2);
        Run(1f);
        // After four steps the once play stops at the clip's end and goes back to the first step,
        // 0.
        Assert.Equal(0f, rot.transform.eulerAngles.z, 2);
    }

    // Without a sprite the rotation still turns; looped it starts over after its last step, ping-pong turns back; a clip
    // index past its clips is refused.
    [Theory]
    [InlineData(RotMode.loop, "0 30 60 0 30 60")]
    [InlineData(RotMode.pingPong, "0 30 60 30 0 30")]
    public void SpriteRotationLoopsOrTurnsBack(RotMode mode, string steps) {
        Ia.Scene();
        InteractableSpriteRotation rot = Ia.New<InteractableSpriteRotation>("Vane", r => {
            r.m_playbackMode = mode;
            r.m_hideWhenInactive = r.m_playOnStart = true;
            r.m_clipTitle = new string[] { "turn" };
            r.m_frameClips = new InteractableSpriteRotation.frameArray[] { new InteractableSpriteRotation.frameArray { rotation = new float[] { 0f, 30f, 60f } } };
        });
        Ia.Go();
        List<string> seen = new List<string>();
        // The angle is read before each update, so the first entry is the starting step;
        // m_playOnStart has it playing without a play call.
        for (int i = 0; i < 6; i++, rot.InteractableUpdate(1)) {
            seen.Add(rot.transform.eulerAngles.z.ToString("0", CultureInfo.InvariantCulture));
        }
        Assert.Equal(steps, string.Join(" ", seen));
        // Only one clip exists, so index 1 is refused with a log.
        rot.InteractablePlay(1, 0);
        Assert.True(Logged("Cannot play animation subclip 1"));
        rot.InteractableStop(0);
    }

    // UV offsets on a 2x2 sheet (scale 0.5): linear frames at 10 fps (rows first, or columns first when vertical), or
    // nonlinear frames 3, 1, 2 shown 0.2 s, 0.5 s, 0.1 s (ping-pong: back to 1 after 3 again).
    [Theory]
    [InlineData(TexType.linear, true, 0.15f, 0.0f, 0.0f)]
    [InlineData(TexType.linear, false, 0.15f, 0.5f, 0.5f)]
    [InlineData(TexType.nonlinear, false, 0.1f, 0.5f, 0.0f)]
    [InlineData(TexType.nonlinear, false, 0.3f, 0.5f, 0.5f)]
    [InlineData(TexType.nonlinear, false, 1.75f, 0.5f, 0.5f, TexMode.pingPong)]
    public void TextureAnimatorSetsUVOffsets(TexType type, bool vertical, float t, float u, float v, TexMode mode = TexMode.once) {
        Ia.Scene();
        InteractableTextureAnimator anim = Ia.New<InteractableTextureAnimator>("Flag", a => {
            Scenes.Quad(a.gameObject, "Flag");
            a.m_playbackType = type;
            a.m_playbackMode = mode;
            a.m_verticalPlayback = vertical;
            a.m_rows = a.m_columns = 2;
            a.m_fps = 10f;
            a.m_frameClips = new InteractableTextureAnimator.frameArray[] {
                new InteractableTextureAnimator.frameArray { frame = new int[] { 3, 1, 2 }, time = new float[] { 0.2f, 0.5f, 0.1f } } };
        });
        Ia.Go();
        Material m = anim.renderer.sharedMaterial;
        // The scale is 1 / 2 for both the 2 columns and the 2 rows.
        Assert.Equal(new Vector2(0.5f, 0.5f), m.GetTextureScale("_MainTex"));
        anim.InteractablePlay(0, 0);
        // t counts from the play. Nonlinear shows frame 3 until 0.2 s, then frame 1, so 0.1 s and
        // 0.3 s show different offsets.
        Run(t);
        Assert.Equal(new Vector2(u, v), m.GetTextureOffset("_MainTex"));
    }

    // 90 degrees a second about its axis (forward when none is set), in place; stop holds the rotation.
    [Theory]
    [InlineData(0f, 1f, 0f, 0f, 0f, -1f)]
    [InlineData(0f, 0f, 0f, 0f, 1f, 0f)]
    public void ObjectRotationTurnsAboutItsAxis(float ax, float ay, float az, float rx, float ry, float rz) {
        Ia.Scene();
        InteractableObjectRotation rot = Ia.New<InteractableObjectRotation>("Windmill", r => {
            r.m_rotSpeed = 90f;
            // At 90° about y, right (1,0,0) ends at (0,0,−1). A zero axis turns about forward,
            // taking right to (0,1,0).
            r.m_axis = new Vector3(ax, ay, az);
        });
        rot.transform.position = new Vector3(1f, 2f, 3f);
        Ia.Go();
        rot.InteractablePlay(0, 0);
        Run(29f / 30f);     // the first turn comes at once: 30 turns of 3 degrees
        rot.InteractableStop(0);
        // Half a second after the stop the rotation must still be 90°.
        Run(0.5f);
        Near(new Vector3(rx, ry, rz), rot.transform.right, 0.02f);
        Near(new Vector3(1f, 2f, 3f), rot.transform.position, 0.02f);
    }

    // A press on a clickable (InputManager's ray cast) spawns an element at the pressed point plus the fixed offset, for
    // its life time; the spawner disabled and enabled again keeps its elements.
    [Fact]
    public void ElementSpawnerPlacesAnElementAtTheLastClickForItsLifeTime() {
        Camera cam = Ia.Scene();
        // Without enabled input no press reaches the clickable.
        Ia.New<InputManager>("Input", i => i.m_inputEnabled = true);
        InteractableElementSpawner spawner = Ia.New<InteractableElementSpawner>("Feathers", s => {
            s.m_objectList = new GameObject[] { Player.Prefab("Feather", go => Scenes.Quad(go, "Feather")) };
            s.m_maxElements = 3;
            s.m_elementLife = 0.5f;
            s.m_elementScaleVariation = 0f;
            s.m_fixedOffset = new Vector3(0f, 0f, -1f);
        });
        InteractorClickableObject hen = Ia.New<InteractorClickableObject>("Hen", c => {
            c.m_triggerMode = Interactor.TriggerMode.ActivateOnPress;
            c.m_receiverList = new InteractableTarget[] { Ia.To(spawner) };
            // Scaled to 2 so the quad covers the pressed point (0.5, −0.5).
            Scenes.Quad(c.gameObject, "Hen").transform.localScale = new Vector3(2f, 2f, 1f);
        });
        Ia.Go();
        Input.mousePosition = cam.WorldToScreenPoint(new Vector3(0.5f, -0.5f, 0f));
        Input.SetMouseButton(0, true);
        Run(0.1f);
        Transform[] shown = spawner.GetComponentsInChildren<Transform>();   // the spawner and its active elements
        // One element, plus the spawner's own Transform.
        Assert.Equal(2, shown.Length);
        Near(new Vector3(0.5f, -0.5f, -1f), shown[1].position, 0.02f);
        // With zero scale variation the element keeps unit scale.
        Assert.Equal(Vector3.one, shown[1].localScale);
        spawner.enabled = false;
        spawner.enabled = true;
        // 0.6 s outlasts the 0.5 s element life.
        Run(0.6f);
        Assert.Single(spawner.GetComponentsInChildren<Transform>());
        // Three children remain, matching m_maxElements, though none of them is active.
        Assert.Equal(3, spawner.transform.childCount);
    }
}
