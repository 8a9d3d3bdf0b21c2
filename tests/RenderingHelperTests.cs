// Rendering helpers: each in a scene the test builds (StartButtonFlash in the example's menu), driven as the game
// drives it (messages, frames, the calls GameManager and StageLoader make), its result asserted.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds its objects inside TestLevel.Load or after Boot, moves time on with Run or
/// Player.Step, and then asserts on transforms, renderers, materials or mesh data produced by the
/// helper under test.
/// </summary>
public class RenderingHelperTests : GameTest {
    [Fact]
    public void StartButtonFlashPlaysItsSpriteOnlyInTheMenu() {
        Boot();
        Run(0.5f);
        // The sprite gets one animation of two frames at 10 fps, so it ends soon and IsAnimating
        // drops back to false between plays, which the start counting below depends on.
        PackedSprite ps = Scenes.Add<PackedSprite>(Scenes.Obj("StartButton", null), p => p.textureAnimations = new TextureAnim[] {
            new TextureAnim { framerate = 10f, spriteFrames = new CSpriteFrame[] { new CSpriteFrame(), new CSpriteFrame() } } });
        Scenes.Add<StartButtonFlash>(ps.gameObject);
        List<float> starts = new List<float>();
        // `was` holds the previous frame's IsAnimating, updated in the loop's increment after the
        // body, so a start is recorded only on an idle-to-animating edge, until Time.time reaches
        // 16 s.
        for (bool was = false; Time.time < 16f; was = ps.IsAnimating()) {
            Player.Step();
            if (ps.IsAnimating() && !was) {
                starts.Add(Time.time);
                // Every recorded start must fall while GameState is Menu, the "only in the menu"
                // half of the test.
                Assert.Equal(GameManager.GameStates.Menu, GameManager.GetInstance.GameState);
            }
        }
        Assert.Equal(2, starts.Count);   // as the menu comes, again after 5..8 s
        // With the first start at menu entry, the second must follow 5 to 8 s later; the 8.1 bound
        // leaves a little slack over 8 s.
        Assert.InRange(starts[1] - starts[0], 5f, 8.1f);
    }

    [Fact]
    public void LoadIconSitsInTheCameraCornerAndSpins() {
        // The references are declared outside the builder lambda so the assertions can reach the
        // objects it creates.
        GameObject icon = null, lone = null;
        Transform a = null, b = null, c = null;
        TestLevel.Load(() => {
            TestLevel.MainCamera(Vector3.zero);
            icon = Scenes.Obj("LoadIcon", null);
            a = Scenes.Quad(Scenes.Obj("RingA", icon), "RingA").transform;
            b = Scenes.Quad(Scenes.Obj("RingB", a.gameObject), "RingB").transform;
            // RingB is a child of RingA, so B's world angle adds its own turn to A's; the
            // assertions below read both in world space.
            Scenes.Add<LoadIcon>(icon, l => { l.m_rotateTargetA = a; l.m_rotateTargetB = b; l.m_rotationPerSecond = 90f; });
            lone = Scenes.Obj("LoneIcon", null);   // the second target is optional
            c = Scenes.Quad(Scenes.Obj("RingC", lone), "RingC").transform;
            Scenes.Add<LoadIcon>(lone, l => { l.m_rotateTargetA = c; l.m_rotationPerSecond = 90f; });
        });
        Run(0.1f);
        // Before EnableIcon both A and C are invisible, so LoadIcon starts hidden.
        Assert.False(a.renderer.enabled || c.renderer.enabled);
        icon.SendMessage("EnableIcon");   // as StageLoader does
        lone.SendMessage("EnableIcon");
        // tablet: 1/6 of the view, as far from the right edge as from the bottom one, just behind the near plane
        Near(new Vector3(0.2371f, -0.1601f, 0.4f), icon.transform.position, 1e-3f);
        Assert.Equal(0.0610f, icon.transform.localScale.x, 3);
        // The icon was created without a parent and stays so: it is placed in the camera's corner
        // by world position, not by parenting.
        Assert.True(icon.transform.parent == null && a.renderer.enabled && b.renderer.enabled);
        Run(1f);   // 90 degrees a second, B against A
        Assert.Equal(90f, a.eulerAngles.y, 1);
        // C turns like A, so a LoadIcon with only m_rotateTargetA set still spins.
        Assert.True(c.renderer.enabled && Mathf.Abs(c.eulerAngles.y - 90f) < 0.1f);
        // DeltaAngle maps B's eulerAngles from 0..360 into -180..180, so a reading near 360
        // compares as 0.
        Assert.Equal(0f, Mathf.DeltaAngle(0f, b.eulerAngles.y), 1);
        icon.SendMessage("DisableIcon");
        Run(1f);
        Assert.False(a.renderer.enabled || b.renderer.enabled);
        Assert.Equal(90f, a.eulerAngles.y, 1);
        // After DisableIcon both renderers are off and A holds at 90, while B is expected to read
        // -90 in world space.
        Assert.Equal(-90f, Mathf.DeltaAngle(0f, b.eulerAngles.y), 1);
    }

    [Fact]
    public void SetRenderQueueSharesOnlyAMatchingMaterialAndQueue() {
        // The queue is captured before any component runs, so the later check can show the shared
        // asset kept it.
        Material leaf = Scenes.Material("Leaf");
        int leafQueue = leaf.renderQueue;
        Renderer[] r = new Renderer[4];
        TestLevel.Load(() => {
            for (int i = 0; i < 4; i++) {
                r[i] = Scenes.Quad(Scenes.Obj("R" + i, null), "R" + i).renderer;
                r[i].sharedMaterial = leaf;
            }
            Scenes.Add<SetRenderQueue>(r[0].gameObject, s => s.m_renderQueue = SetRenderQueue.Queue.Layer2);
            // A second component with the same queue on r0 must reuse the copy made for the first
            // one; the single _RQ suffix checked below proves it.
            Scenes.Add<SetRenderQueue>(r[0].gameObject, s => s.m_renderQueue = SetRenderQueue.Queue.Layer2);
            Scenes.Add<SetRenderQueue>(r[1].gameObject, s => s.m_renderQueue = SetRenderQueue.Queue.Layer1InteractorA);
            Scenes.Add<SetRenderQueue>(r[2].gameObject, s => { s.m_renderQueue = SetRenderQueue.Queue.Layer1InteractorA; s.m_isGUI = true; });
            Scenes.Add<SetRenderQueue>(r[3].gameObject, s => { s.m_renderQueue = SetRenderQueue.Queue.Layer5; s.m_isTransparent = false; });
        });
        Run(0.1f);
        // one asset under three queues and a GUI one: each renderer at its own component's queue, the asset as it was
        Assert.Equal(new int[] { 2890, 3000, 4000, 1830 }, new int[] { r[0].sharedMaterial.renderQueue, r[1].sharedMaterial.renderQueue,
            r[2].sharedMaterial.renderQueue, r[3].sharedMaterial.renderQueue });
        // The asset itself keeps its queue, name and hideFlags: each renderer ends up on a copy,
        // named from "Leaf (Instance)".
        Assert.Equal(new object[] { leafQueue, "Leaf", HideFlags.None }, new object[] { leaf.renderQueue, leaf.name, leaf.hideFlags });
        // r0's second component matched r0's own entry (one suffix)
        Assert.Matches(new Regex(@"^Leaf \(Instance\)_RQ\d{5}$"), r[0].sharedMaterial.name);
        Assert.Equal(HideFlags.HideAndDontSave, r[3].sharedMaterial.hideFlags);
        // After ClearMaterials the new component finds no match and copies r0's current copy
        // again, so the name gains a second suffix.
        SetRenderQueue.ClearMaterials();   // as StageLoader does on unloading a stage: nothing matches any more
        Scenes.Add<SetRenderQueue>(r[0].gameObject, s => s.m_renderQueue = SetRenderQueue.Queue.Layer2);
        Run(0.1f);
        Assert.Matches(new Regex(@"^Leaf \(Instance\)_RQ\d{5}_RQ\d{5}$"), r[0].sharedMaterial.name);
    }

    [Fact]
    public void MeshDepthSortOrdersTrianglesBackToFrontForTheCamera() {
        Camera cam = null;
        Mesh mesh = new Mesh();
        mesh.vertices = new Vector3[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 5), new Vector3(1, 0, 5), new Vector3(0, 1, 5) };
        // Indices 0..2 form the triangle at z = 0 and 3..5 the one at z = 5; the sort rewrites
        // this shared mesh's triangle list, so the asserts read its result directly.
        mesh.triangles = new int[] { 0, 1, 2, 3, 4, 5 };
        TestLevel.Load(() => {
            cam = TestLevel.MainCamera(new Vector3(0f, 0f, -10f));
            GameObject go = Scenes.Obj("Leaves", null);
            go.transform.position = new Vector3(3f, 1f, 2f);
            Scenes.Add<MeshFilter>(go).sharedMesh = mesh;
            // m_UpdateEveryFrame lets the later camera moves re-sort the mesh with no further
            // call.
            Scenes.Add<MeshDepthSort>(go, m => { m.m_viewPosition = cam; m.m_UpdateEveryFrame = true; });
        });
        Run(0.1f);
        // With the object at z = 2 the triangles sit at world z 2 and 7, 12 and 17 from the camera
        // at -10, so the one at 7 comes first.
        Assert.Equal(new int[] { 3, 4, 5, 0, 1, 2 }, mesh.triangles);   // the far one (z = 5) first
        cam.transform.position = new Vector3(0f, 0f, 20f);
        cam.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        Run(0.1f);
        // Turned round at z = 20, the camera is 18 from the triangle at z = 2 and 13 from the one
        // at 7, so the original order returns.
        Assert.Equal(new int[] { 0, 1, 2, 3, 4, 5 }, mesh.triangles);
        // turned a quarter about y, the far one (z = 5) lies at x = 8, for a camera at x = -10 looking along +x
        GameObject.Find("Leaves").transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        cam.transform.position = new Vector3(-10f, 0f, 0f);
        cam.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        Run(0.1f);
        Assert.Equal(new int[] { 3, 4, 5, 0, 1, 2 }, mesh.triangles);
    }

    [Fact]
    public void ProceduralIdleAnimationSwaysAroundItsPoseAndFades() {
        ProceduralIdleAnimation pia = null;
        Transform basket = null;
        TestLevel.Load(() => {
            GameObject go = Scenes.Obj("Balloon", null);
            go.transform.position = new Vector3(1f, 2f, 3f);
            basket = Scenes.Obj("Basket", go).transform;
            pia = Scenes.Add<ProceduralIdleAnimation>(go, p => {
                p.m_translationSinAmplitude = new Vector3[] { new Vector3(0.5f, 0f, 0f) };
                p.m_translationSinFrequency = new Vector3[] { new Vector3(2f, 0f, 0f) };
                p.m_excludeChildObject = new GameObject[] { basket.gameObject };
            });
        });
        // Both extremes start at the rest x of 1, so they can only widen from the pose.
        float min = 1f, max = 1f;
        for (int i = 0; i < 120; i++) {
            Player.Step();
            min = Mathf.Min(min, pia.transform.position.x);
            max = Mathf.Max(max, pia.transform.position.x);
            Near(new Vector3(1f, 2f, 3f), basket.position, 1e-4f);   // excluded: stays put
        }
        // Rest x 1 plus or minus the amplitude 0.5 gives 0.5 and 1.5 with a little float slack;
        // the inner bounds require the 120 frames to reach at least nine tenths of the swing each
        // way.
        Assert.True(min >= 0.4999f && min < 0.6f && max > 1.4f && max <= 1.5001f);   // x sways by 0.5, only x
        pia.FadeOutAnimation(1f);   // as GameManager does on leaving the menu
        Run(2f);
        // Exact equality: after the fade-out the original position is restored fully.
        Assert.Equal(new Vector3(1f, 2f, 3f), pia.transform.position);
        pia.FadeInAnimation(0.5f);
        Run(1f);
        Assert.NotEqual(1f, pia.transform.position.x);
    }

    [Fact]
    public void SimpleAnimationsPlopAndBounceToTheirEndScale() {
        Transform plop = Scenes.Obj("In", null).transform, gone = Scenes.Obj("Out", null).transform, bounce = Scenes.Obj("Bounce", null).transform;
        // PloppIn sets the scale to 0 at once and grows back to the scale the transform had before
        // the call, 2 here, as the final check shows.
        plop.localScale = Vector3.one * 2f;
        SimpleAnimations.PloppIn(plop, 0.5f);
        SimpleAnimations.PloppOut(gone, 0.5f);
        SimpleAnimations.Bounce(bounce, 0.5f, 2f);
        Assert.Equal(0f, plop.localScale.x);
        float plopMax = 0f, bounceMax = 0f;
        for (int i = 0; i < 20; i++) {
            Player.Step();
            plopMax = Mathf.Max(plopMax, plop.localScale.x);
            bounceMax = Mathf.Max(bounceMax, bounce.localScale.x);
        }
        Assert.InRange(plopMax, 2.3f, 2.41f);      // overshoots to 1.2x at 0.8
        Assert.InRange(bounceMax, 1.35f, 1.4f);    // 1 + 0.2 * scale at 0.33
        // After 20 frames: In is back at 2, Out has shrunk to 0, and Bounce has settled at its
        // starting scale of 1; the Bounce argument 2 shapes only the peak.
        Near(new Vector3(2f, 0f, 1f), new Vector3(plop.localScale.x, gone.localScale.x, bounce.localScale.x), 1e-5f);
    }

    [Fact]
    public void TransitionFadesItsRenderersAndSetsProgress() {
        Transition tr = null;
        Renderer r = null;
        TestLevel.Load(() => {
            GameObject go = Scenes.Obj("Transition", null);
            r = Scenes.Quad(Scenes.Obj("Curtain", go), "Curtain").renderer;
            AnimationClip enter = new AnimationClip("Enter", 4f), leave = new AnimationClip("Leave", 2f);
            Scenes.Add<Animation>(go, a => { a.clip = enter; a.AddClip(leave, "Leave"); });
            tr = Scenes.Add<Transition>(go, t => { t.m_enterAnimation = enter; t.m_leaveAnimation = leave; t.m_reverseEnterAnimation = true; });
        });
        Run(0.1f);
        Assert.False(r.enabled);   // Start hides at once
        tr.Unhide(1f);
        Run(0.5f);
        Assert.True(r.enabled);
        // Half of the 1 s fade gives about 0.5 alpha; the upper bound allows for a frame beyond
        // the half.
        Assert.InRange(r.sharedMaterial.color.a, 0.5f, 0.55f);
        Run(0.6f);
        Assert.Equal(1f, r.sharedMaterial.color.a);
        tr.Hide(0.5f);
        Run(0.6f);
        Assert.True(r.sharedMaterial.color.a == 0f && !r.enabled);
        tr.SetProgress(0.25f, true);   // the reversed enter animation
        // For the reversed enter animation, progress 0.25 maps to normalized time 1 - 0.25 = 0.75.
        Assert.Equal(0.75f, tr.animation["Enter"].normalizedTime, 4);
        tr.SetProgress(0.25f, false);  // the leave animation
        Assert.Equal(0.25f, tr.animation["Leave"].normalizedTime, 4);
    }

    [Fact]
    public void SmallHelpersDoTheirPart() {
        Texture2D tex = Scenes.Texture("bark");
        Mesh mesh = new Mesh();
        mesh.vertices = new Vector3[] { new Vector3(-1, 0, 0), new Vector3(2, 3, 1), new Vector3(0, -1, 0) };
        GameObject sparks = null;
        ParticleActivator pa = null;
        EnableDisableControl edc = null;
        Transform intro = null;
        TestLevel.Load(() => {
            GameObject tree = Scenes.Obj("Tree", null);
            Scenes.Quad(Scenes.Obj("Trunk", tree), "Trunk").renderer.sharedMaterial.mainTexture = tex;
            Scenes.Add<SetMipMapBias>(tree);
            Scenes.Add<MeshFilter>(tree).sharedMesh = mesh;
            Scenes.Add<ShowBoundingBox>(tree);
            sparks = Scenes.Obj("Sparks", null);
            sparks.SetActive(false);
            pa = Scenes.Add<ParticleActivator>(Scenes.Obj("Fountain", null), p => p.m_particleObject = sparks);
            Scenes.Add<ParticleSystem>(pa.gameObject, s => { s.playOnAwake = false; s.loop = false; s.duration = 1f; });
            UIStateToggleBtn btn = Scenes.Add<UIStateToggleBtn>(Scenes.Obj("ScrollButton", null));
            edc = Scenes.Add<EnableDisableControl>(Scenes.Obj("Controls", null), e => { e.m_control = btn; e.m_IDs = new string[] { "scrollLocked" }; });
            intro = Scenes.Obj("IntroCamera", null).transform;
            Scenes.Add<IntroCameraAnimation>(intro.gameObject, i => i.m_animCurve = AnimationCurve.Linear(0f, 0f, 2f, 4f));
        });
        // SetMipMapBias on Tree has set the texture reached only through its child Trunk's
        // material.
        Assert.True(tex.mipMapBias == -0.65f && tex.anisoLevel == 2 && tex.filterMode == FilterMode.Trilinear && tex.wrapMode == TextureWrapMode.Clamp);
        // The vertices span x -1..2, y -1..3, z 0..1, giving centre (0.5, 1, 0.5) and size (3, 4,
        // 1).
        Assert.Equal(new Bounds(new Vector3(0.5f, 1f, 0.5f), new Vector3(3f, 4f, 1f)), mesh.bounds);
        Run(1f);
        // 29 frames of 1/30 s make 0.9667 s, and the linear curve's slope of 4/2 = 2 gives y =
        // 1.9333.
        Assert.Equal(1.9333f, intro.position.y, 3);   // the curve 29 frames after Start
        Assert.Equal("'" + (Time.frameCount % 100) + "' ", Helper.GetDebugFrame());
        // Widening 60 degrees vertical by the 1024/768 aspect: 2 atan(tan 30° × 1.3333) = 2
        // atan(0.7698) = 75.18 degrees.
        Assert.Equal(75.18f, Helper.v2hFOV(60f, 1024f, 768f), 2);
        // h2vFOV inverts v2hFOV for the same width and height, returning 60.
        Assert.Equal(60f, Helper.h2vFOV(Helper.v2hFOV(60f, 1024f, 768f), 1024f, 768f), 3);
        Assert.Equal(new Vector3(1f, 1f, 0f), Helper.GetSimpleQuad().bounds.size);

        pa.ActivateParticles();
        pa.OneShotParticles();
        Assert.True(sparks.activeSelf && pa.particleSystem.isPlaying);
        Run(1.1f);
        pa.DeactivateParticles();
        Assert.False(sparks.activeSelf || pa.particleSystem.isPlaying);
        // EnableDisableControl acts only on IDs listed in m_IDs, so "other" leaves the button
        // enabled.
        edc.DisableUIControls("other");
        Assert.True(edc.m_control.controlIsEnabled);
        edc.DisableUIControls("scrollLocked");   // as InputManager broadcasts it
        Assert.False(edc.m_control.controlIsEnabled);
        edc.EnableUIControls("scrollLocked");
        Assert.True(edc.m_control.controlIsEnabled);
    }
}
