// DeviceSelector (device, quality level, GUI scale, camera FOV) and iOSRotation; TestLevel, for the tests that build
// their own scene: a level loaded as Unity loads one (built whole, then Awake), a main camera, and the mouse as the host
// feeds it.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public static class TestLevel {
    /// <summary>
    /// Tests assert right after Load without calling Run, so anything the components did during the
    /// load, such as iOSRotation's orientation or DeviceSelector's choices, must already show.
    /// </summary>
    public static void Load(Action build) {
        Player.RegisterLevel(0, "Test", build);
        Player.Start();
    }

    // A main camera at pos looking along +z (fov 60, near 0.3).
    public static Camera MainCamera(Vector3 pos) {
        GameObject go = Scenes.Obj("Main Camera", null);
        // The MainCamera tag is what lets Camera.main, used by the game code, find this camera.
        go.tag = "MainCamera";
        go.transform.position = pos;
        return Scenes.Add<Camera>(go, c => c.fieldOfView = 60f);
    }

    // Press and release of the left button at a screen point (origin bottom left), one frame each.
    public static void Click(float x, float y) {
        Input.mousePosition = new Vector3(x, y, 0f);
        Input.SetMouseButton(0, true);
        // Press and release fall in separate frames, and callers assert right after, with no Run
        // in between.
        Player.Step();
        Input.SetMouseButton(0, false);
        Player.Step();
    }
}

public class DeviceTests : GameTest {
    Camera m_cam;
    UIManager m_ui;

    /// <summary>
    /// Platform, screen size and dpi are set before the level loads, because DeviceSelector reads
    /// them while the level loads.
    /// </summary>
    void DeviceScene(RuntimePlatform platform, int width, int height, float dpi) {
        Application.platform = platform;
        Screen.width = width;
        Screen.height = height;
        Screen.dpi = dpi;
        TestLevel.Load(() => {
            m_cam = TestLevel.MainCamera(Vector3.zero);
            Scenes.Add<DeviceSelector>(m_cam.gameObject);
            m_ui = Scenes.Add<UIManager>(Scenes.Obj("UI", null));
        });
    }

    [Fact]
    public void AndroidPhoneStartsWithPhoneFovScaleAndNarrowedScrollLimits() {
        Boot("--platform", "Android", "--screen", "1280x720", "--dpi", "320");
        Run(1f);
        Assert.Equal(DeviceSelector.Devices.Phone, DeviceSelector.s_device);
        Assert.Equal(DeviceSelector.QualityLevel.HD, DeviceSelector.s_qualityLevel);   // SD preferred, only _HD bundles shipped
        Assert.Equal(0.73620f, DeviceSelector.s_GUIScale, 4);
        // phone: 54.33 after Init; the menu's load (UpdateCameraFOV) fits the 16:9 screen: 46.07, limits narrowed
        Assert.Equal(46.068f, Camera.main.fieldOfView, 2);
        CameraScrolling cs = Camera.main.GetComponent<CameraScrolling>();
        Assert.Equal(11.9498f, cs.m_limitPosX, 3);
        // The scroll limits are symmetric about the map's center.
        Assert.Equal(-cs.m_limitPosX, cs.m_limitNegX);
        Assert.False(DeviceSelector.IsMuted);   // no device volume call here
    }

    [Theory]
    [InlineData(RuntimePlatform.Android, 1280, 800, 213f, DeviceSelector.Devices.Tablet, 0.98006f, 60f, false)]
    [InlineData(RuntimePlatform.LinuxPlayer, 640, 960, 0f, DeviceSelector.Devices.Phone, 1f, 54.334f, true)]
    [InlineData(RuntimePlatform.LinuxPlayer, 2048, 1536, 264f, DeviceSelector.Devices.Tablet, 0.75920f, 60f, true)]
    public void DeviceAndGuiScaleFromScreenAndDpi(RuntimePlatform platform, int w, int h, float dpi, DeviceSelector.Devices device, float scale, float fov, bool guessed) {
        DeviceScene(platform, w, h, dpi);
        Assert.Equal(device, DeviceSelector.s_device);
        Assert.Equal(scale, DeviceSelector.s_GUIScale, 4);
        // The drag threshold is the 8 px base times the GUI scale: 8 × 0.98006 ≈ 7.84 for the
        // Android tablet.
        Assert.Equal(8f * scale, m_ui.dragThreshold, 3);
        Assert.Equal(fov, m_cam.fieldOfView, 2);
        // Both LinuxPlayer rows expect the "Probably wrong DPI value" log, including the 264 dpi
        // one, and the Android row does not.
        Assert.Equal(guessed, Logged("Probably wrong DPI value"));
    }

    [Theory]
    [InlineData(1024, "SD", DeviceSelector.QualityLevel.SD, 2)]
    [InlineData(256, "LD", DeviceSelector.QualityLevel.LD, 1)]
    [InlineData(256, "HD", DeviceSelector.QualityLevel.HD, 1)]
    [InlineData(1024, "LD", DeviceSelector.QualityLevel.SD, 2)]
    [InlineData(1024, "", DeviceSelector.QualityLevel.SD, 2)]
    [InlineData(256, null, DeviceSelector.QualityLevel.LD, 1)]
    public void QualityLevelFromMemoryAndBundleFileNames(int memory, string shipped, DeviceSelector.QualityLevel quality, int settings) {
        // Only the bundle file names matter: each file is written empty, under
        // Application.streamingAssetsPath redirected into the test's data folder.
        Application.streamingAssetsPath = Path.Combine(m_dataFolder, "StreamingAssets");
        if (shipped != null) {
            Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "assetbundles"));
            if (shipped != "") {
                File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "assetbundles", "Menu_mainBundle_" + shipped + ".assetbundle"), "");
            }
        }
        SystemInfo.systemMemorySize = memory;
        DeviceScene(RuntimePlatform.LinuxPlayer, 1024, 768, 132f);
        Assert.Equal(quality, DeviceSelector.s_qualityLevel);
        Assert.Equal(settings, QualitySettings.GetQualityLevel());
        Assert.Equal(shipped == "", Logged("No assetbundles found"));
        Assert.Equal(shipped == null, Logged("Assetbundle directory does not exist"));
    }

    [Theory]
    [InlineData("PowerVR SGX 543MP2", DeviceSelector.GraphicsDeviceFamily.SGX_PVR, false)]
    [InlineData("PowerVR SGX 540", DeviceSelector.GraphicsDeviceFamily.SGX_PVR, true)]
    [InlineData("NVIDIA Tegra 3", DeviceSelector.GraphicsDeviceFamily.Tegra_DXT, true)]
    [InlineData("Mali-400 MP", DeviceSelector.GraphicsDeviceFamily.Mali_ETC, false)]
    [InlineData("Mali-T760", DeviceSelector.GraphicsDeviceFamily.Mali_ETC, true)]
    [InlineData("Adreno (TM) 320", DeviceSelector.GraphicsDeviceFamily.Adreno_SNAPDRAGON, false)]
    [InlineData("Null Device", DeviceSelector.GraphicsDeviceFamily.Mali_ETC, false)]
    public void GraphicsFamilyAndShaderPrecision(string gpu, DeviceSelector.GraphicsDeviceFamily family, bool fixedPrecision) {
        SystemInfo.graphicsDeviceName = gpu;
        DeviceScene(RuntimePlatform.LinuxPlayer, 1024, 768, 132f);
        Assert.Equal(family, DeviceSelector.s_graphicsDeviceFamily);
        Assert.Equal(fixedPrecision, Shader.IsKeywordEnabled("PREFER_FIXED_PRECISION"));
        Assert.True(Logged("Setting shader to use " + (fixedPrecision ? "FIXED" : "HALF") + " precision and STACKED alpha"));
    }

    [Fact]
    public void IOSRotationFollowsTheDeviceButNotIntoPortraitWhenDisabled() {
        Input.deviceOrientation = DeviceOrientation.LandscapeRight;
        TestLevel.Load(() => Scenes.Add<iOSRotation>(Scenes.Obj("Rotation", null), r => r.m_disablePortrait = true));
        Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);   // at Awake
        Input.deviceOrientation = DeviceOrientation.Portrait;
        // With m_disablePortrait set, a later turn to portrait leaves the orientation at
        // LandscapeRight.
        Run(0.1f);
        Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
    }
}
