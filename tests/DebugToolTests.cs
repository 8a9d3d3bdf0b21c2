// Debug tools: each in a scene the test builds (FPSHeatMap in the example's menu, as a debug build has it),
// driven by frames, clicks on their GUI buttons, keys and clicks on the world; what they count, log and load asserted.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class DebugToolTests : GameTest {
    const string c_png64x32 = "iVBORw0KGgoAAAANSUhEUgAAAEAAAAAgCAIAAAAt/+nTAAAANUlEQVR42u3PQQkAAAgEsItucy+DT2GwAstOXouAgICAgICAgICAgICAgICAgICAgICAwFUBBrD4pr+sbe0AAAAASUVORK5CYII=";

    /// <summary>
    /// Used only by the texture-check test, whose expected counts (DXT5 2, plus one each for two
    /// other formats) come from three quads, so the optional _AlphaTex texture on Wall is counted
    /// alongside the main textures.
    /// </summary>
    static Renderer TexturedQuad(string name, TextureFormat main, TextureFormat? alpha = null) {
        Renderer r = Scenes.Quad(Scenes.Obj(name, null), name).renderer;
        r.sharedMaterial.mainTexture = new Texture2D(4, 4, main, false);
        if (alpha != null) {
            r.sharedMaterial.SetTexture("_AlphaTex", new Texture2D(4, 4, alpha.Value, false));
        }
        return r;
    }

    [Fact]
    public void HeatMapRecordsTheCameraCellAgainstEnabledSkinnedMeshes() {
        Boot();
        Run(8f);
        GameManager.GetInstance.m_debugEnabled = true;
        FPSHeatMap map = Scenes.Add<FPSHeatMap>(Scenes.Obj("HeatMap", null));
        Scenes.Add<SkinnedMeshRenderer>(Scenes.Obj("Knight", null));
        Scenes.Add<SkinnedMeshRenderer>(Scenes.Obj("Horse", null));
        // Two of the three skinned mesh renderers are enabled, and the REC log counts 2, so the
        // disabled Dragon is left out of the count.
        Scenes.Add<SkinnedMeshRenderer>(Scenes.Obj("Dragon", null)).enabled = false;
        Run(0.1f);
        Assert.Equal(Vector3.zero, Camera.main.transform.position);   // the menu's camera: the middle cell (16, 8) of 32 x 16
        TestLevel.Click(40f, 15f);   // "Start REC"
        Run(0.5f);
        Assert.True(Logged("Total smr count: 2"));
        TestLevel.Click(40f, 15f);   // "CANCEL Recording": the texture
        // The texture is read from the private field "result" only after the second click ends the
        // recording.
        Texture2D tex = Scenes.Get<Texture2D>(map, "result");
        // One pixel per camera cell, so the grid is 32 x 16 and the menu camera at the origin
        // falls in cell (16, 8).
        Assert.True(tex.width == 32 && tex.height == 16);
        Assert.Equal(new Color(0.7317f, 0f, 0f, 1f), tex.GetPixel(16, 8), new ColorEq());   // red, 8 samples or more
        Assert.Equal(new Color(0f, 0.7317f, 0f, 0f), tex.GetPixel(0, 0), new ColorEq());   // green, no samples
        Assert.True(Logged("Min max: 00.000 - 2.00000"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ShowFPSStaysOnlyInTheEditorOrADebugGame(bool editor) {
        // When not in the editor, the test's fps reference stays set; fps == null then relies on
        // UnityEngine.Object equality treating the destroyed ShowFPS as null.
        Application.isEditor = editor;
        ShowFPS fps = null;
        TestLevel.Load(() => fps = Scenes.Add<ShowFPS>(Scenes.Obj("FPS", null)));
        Run(2f);
        Assert.Equal(!editor, Logged("Removing ShowFPS"));
        Assert.Equal(!editor, fps == null);
        if (editor) {
            Assert.InRange(Scenes.Get<float>(fps, "m_smoothFPS"), 27f, 30.01f);   // towards 30 frames a second
        }
    }

    [Fact]
    public void SceneToolsCountAndReportWhatTheSceneHolds() {
        // The bounds of these three vertices run from (0, 0, 0) to (1, 2, 1), so the center is
        // (0.5, 1.0, 0.5), the value the "MC center" log must show.
        Mesh mesh = new Mesh();
        mesh.vertices = new Vector3[] { new Vector3(0, 0, 0), new Vector3(1, 2, 0), new Vector3(0, 2, 1) };
        mesh.RecalculateBounds();
        RuntimeTextureCheck check = null;
        // Every tool is added inside the level builder, so the assertions right after Load already
        // see what the tools did when the level came up, such as the format counts.
        TestLevel.Load(() => {
            TexturedQuad("Wall", TextureFormat.DXT5, (TextureFormat)13);
            TexturedQuad("Floor", TextureFormat.DXT5);
            TexturedQuad("Sky", TextureFormat.ARGB32);
            GameObject tools = Scenes.Obj("Tools", null);
            Scenes.Add<GenuineCheck>(tools);
            Scenes.Add<AppStatistics>(tools);
            check = Scenes.Add<RuntimeTextureCheck>(tools);
            Scenes.Add<TestBoundsOnSharedMesh>(tools);
            Scenes.Add<MeshCollider>(Scenes.Obj("Hull", tools)).sharedMesh = mesh;
        });
        Dictionary<string, int> formats = Scenes.Get<Dictionary<string, int>>(check, "m_formatCount");
        Assert.Equal(new Dictionary<string, int> { { "DXT5", 2 }, { "RGBA16", 1 }, { "ARGB32", 1 } }, formats);
        // Tower is added after the load, so RuntimeTextureCheck counts its PVRTC_RGBA4 texture
        // only after the "Check" button makes it scan again.
        TexturedQuad("Tower", TextureFormat.PVRTC_RGBA4);
        TestLevel.Click(110f, 738f);   // "Check"
        Assert.Equal(1, Scenes.Get<Dictionary<string, int>>(check, "m_formatCount")["PVRTC_RGBA4"]);
        Assert.True(Logged("Genuine Check available: False"));
        Assert.True(Logged("Genuine Check: False"));
        Assert.True(Logged("MC center: (0.5, 1.0, 0.5)"));
        // After 31 s, each root object has two listings. Tower is in both, so both came after it
        // was added. Hull is a child of Tools, not a root object, so it never appears.
        Run(31f);
        Assert.Equal(2, Player.log.FindAll(l => l == "[Log] Root Object: Wall").Count);   // at once, again 30 s later
        Assert.Equal(2, Player.log.FindAll(l => l == "[Log] Root Object: Tower").Count);
        Assert.Empty(Player.log.FindAll(l => l == "[Log] Root Object: Hull"));
        AppStatistics.PrintStats();   // as GameManager does after a stage change
        // Four quads give 4 materials. Their four main textures and Wall's _AlphaTex give 5
        // Texture2Ds.
        Assert.True(Logged("Materials: 4\nMeshes: 2\nTexture2Ds: 5\n"));
    }

    [Fact]
    public void ClicksReachTheDetectorsCollidersAndTheScreenPointTool() {
        UIStateToggleBtn btn = null;
        TestLevel.Load(() => {
            Camera cam = TestLevel.MainCamera(new Vector3(0f, 0f, -10f));
            Scenes.Add<TestCamScreenPos>(cam.gameObject, t => t.m_cam = cam);
            btn = Scenes.Add<UIStateToggleBtn>(Scenes.Obj("ScrollButton", null));
            GameObject controls = Scenes.Obj("Controls", null);
            // The toggle button is tied to the ID "scrollLocked", the same parameter the sign's
            // detector sends with DisableUIControls.
            Scenes.Add<EnableDisableControl>(controls, e => { e.m_control = btn; e.m_IDs = new string[] { "scrollLocked" }; });
            GameObject lockSign = Scenes.Quad(Scenes.Obj("LockSign", null), "LockSign");
            Scenes.Add<BoxCollider>(lockSign);
            Scenes.Add<SimpleClickDetector>(lockSign, d => { d.target = controls; d.message = "DisableUIControls"; d.param = "scrollLocked"; });
        });
        // The camera is 10 in front of the sign quad at the origin. A click at (768, 576) is three
        // quarters across and up the view, so it misses the sign and the button stays enabled.
        TestLevel.Click(768f, 576f);   // beside the sign
        Assert.True(btn.controlIsEnabled);
        string wp = Player.log.FindLast(l => l.StartsWith("[Log] Clicked wp: ")).Substring("[Log] Clicked wp: ".Length);
        string[] xy = wp.Split(", ");
        // At distance 1 with fov 60, the half height is tan 30° = 0.5774. Half of that is 0.2887
        // for y. For x, 0.2887 times the 4:3 aspect gives 0.3849.
        Assert.Equal(0.3849f, float.Parse(xy[0], CultureInfo.InvariantCulture), 4);   // 1 in front of the camera, at 3/4 of the view
        Assert.Equal(0.2887f, float.Parse(xy[1], CultureInfo.InvariantCulture), 4);
        // The screen center looks straight down the camera axis onto the sign, so its detector
        // disables the button.
        TestLevel.Click(512f, 384f);
        Assert.False(btn.controlIsEnabled);
    }

    [Fact]
    public void AnimTestArrowKeysScrubTheEnterAnimation() {
        AnimTest test = null;
        TestLevel.Load(() => {
            GameObject go = Scenes.Obj("Door", null);
            AnimationClip open = new AnimationClip("Open", 2f), close = new AnimationClip("Close", 2f);
            Animation anim = Scenes.Add<Animation>(go);
            anim.clip = open;
            anim.AddClip(close, "Close");
            test = Scenes.Add<AnimTest>(go, a => { a.m_enterAnimation = open; a.m_leaveAnimation = close; });
        });
        Run(0.1f);
        AnimationState state = test.animation["Open"];
        Input.SetKey(KeyCode.UpArrow, true);
        Run(1f);
        // After 1 s of Up on a 2 s clip, normalizedTime is 0.25, a rate of 0.25 per second. Down
        // moves it back at the same rate: 0.25 − 0.5 × 0.25 = 0.125.
        Assert.Equal(0.25f, state.normalizedTime, 3);
        Input.SetKey(KeyCode.UpArrow, false);
        Input.SetKey(KeyCode.DownArrow, true);
        Run(0.5f);
        Assert.Equal(0.125f, state.normalizedTime, 3);
        Run(2f);
        // After another 2 s of Down, the time stops at 0 instead of going negative. Holding Up for
        // 5 s likewise stops it at 1.
        Assert.Equal(0f, state.normalizedTime);
        Input.SetKey(KeyCode.DownArrow, false);
        Input.SetKey(KeyCode.UpArrow, true);
        Run(5f);
        Assert.Equal(1f, state.normalizedTime);
        // Speed stays 0, so only the keys move the clip's time, not playback.
        Assert.Equal(0f, state.speed);
    }

    [Fact]
    public void AudioOneShotButtonsPlayTheirClips() {
        AudioSource source = null;
        TestLevel.Load(() => {
            AudioOneShot shot = Scenes.Add<AudioOneShot>(Scenes.Obj("Sounds", null), a => { a.c1 = Scenes.Clip("s1", 0.5f); a.c2 = Scenes.Clip("s2", 2f); a.c3 = Scenes.Clip("s3", 1f); });
            source = shot.audio;
        });
        // The mouse origin is bottom left, so 768 − 65 puts the click 65 px below the top, in the
        // GUI's top-left coordinates.
        TestLevel.Click(110f, 768f - 65f);   // "S2"
        Run(1f);
        Assert.True(source.isPlaying);
        // The S2 clip lasts 2 s, so it is still playing at 1 s and has stopped by 2.2 s. S1 lasts
        // 0.5 s and has stopped by 0.6 s.
        Run(1.2f);
        Assert.False(source.isPlaying);
        TestLevel.Click(110f, 768f - 25f);   // "S1"
        Assert.True(source.isPlaying);
        Run(0.6f);
        Assert.False(source.isPlaying);
    }

    [Fact]
    public void WebToolTextureLoaderLoadsImagesOverWWW() {
        // The decoded bytes are written as board.png, which the test expects to load as a 64 x 32
        // texture. The second entry points to a file that is never written.
        File.WriteAllBytes(Path.Combine(m_dataFolder, "board.png"), Convert.FromBase64String(c_png64x32));
        Renderer board = null, poster = null;
        TestLevel.Load(() => {
            board = Scenes.Quad(Scenes.Obj("Board", null), "Board").renderer;
            poster = Scenes.Quad(Scenes.Obj("Poster", null), "Poster").renderer;
            Scenes.Add<WebToolTextureLoader>(Scenes.Obj("Loader", null), l => l.m_webTextures = new WebToolTexture[] {
                new WebToolTexture { m_imageUrl = "file://" + Path.Combine(m_dataFolder, "board.png"), m_material = board.gameObject },
                new WebToolTexture { m_imageUrl = "file://" + Path.Combine(m_dataFolder, "missing.png"), m_material = poster.gameObject } });
        });
        Run(0.2f);
        Texture2D loaded = (Texture2D)board.sharedMaterial.mainTexture;
        Assert.True(loaded.width == 64 && loaded.height == 32 && loaded.format == TextureFormat.DXT5 && loaded.hideFlags == HideFlags.DontSave);
        Assert.Equal(8, poster.sharedMaterial.mainTexture.width);   // Unity's "missing image" texture
        // Both indices report done, the failed poster load included, and nothing is logged as an
        // error.
        Assert.True(Logged("Done (0)") && Logged("Done (1)"));
        Assert.DoesNotContain(Player.log, l => l.StartsWith("[Error]"));   // its OnGUI shows progress and error
    }
}

public class ColorEq : IEqualityComparer<Color> {
    /// <summary>
    /// The four channel differences are summed, so two colors count as equal only if the total is
    /// under 1e-3, for example within the four decimals written in the heat map test.
    /// </summary>
    public bool Equals(Color a, Color b) { return Mathf.Abs(a.r - b.r) + Mathf.Abs(a.g - b.g) + Mathf.Abs(a.b - b.b) + Mathf.Abs(a.a - b.a) < 1e-3f; }
    /// <summary>
    /// Every color returns the same hash, so Equals alone decides equality.
    /// </summary>
    public int GetHashCode(Color c) { return 0; }
}
