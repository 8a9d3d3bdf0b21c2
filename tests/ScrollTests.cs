// Scroll and zoom, in the Burghof stage reached from the start: a mouse or touch drag moves the camera through
// InputManager and CameraScrolling (speed, drag, speed cap, limits, SmoothDamp back inside, rubber borders), a
// two-finger pinch zooms within the pinch limits, the editor keys O/I zoom and Space runs time at ten times; Tracking
// gets the zoom level.
using System;
using UnityEngine;
using Xunit;

public class ScrollTests : GameTest {
    const float c_z = -6.4f;    // the camera's z in the stage on a tablet (CameraScrolling.m_pinchOffsetIPad)

    // CameraScrolling's right limit at the camera's z: m_limitPosX 13 + tan(half the horizontal fov) * z (fov 60, 4:3).
    static float LimitX(float z) {
        // At z = -6.4 this gives 13 - 0.7698 * 6.4 = 8.07.
        return 13f + Mathf.Tan(30f * Mathf.Deg2Rad) * 4f / 3f * z;
    }

    static Vector3 Cam {
        get { return Camera.main.transform.position; }
    }

    static bool Border(string side) {
        return Camera.main.transform.Find("RubberBorderGradient_" + side).gameObject.activeSelf;
    }

    static float AverageZoom {
        get { return Scenes.Get<float>(Tracking.Instance, "m_averageZoomLevel"); }
    }

    [Fact]
    public void DragMovesTheCameraToItsLimitsAndItReturnsInside() {
        // A leftward drag of 976 px pushes the camera out to the right limit.
        Boot(c_enterStage, "22.0 drag 1000 400 24 400 30", "22.0 key O 30", "22.0 key Space 30");
        RunTo(23f);    // the drag's last frames, the button still down
        // That is 8.07 + 9.5 = 17.57.
        Assert.Equal(LimitX(c_z) + 9.5f, Cam.x, 3);    // held at the limit plus m_maxLimitExtendX
        Assert.True(Border("Right"));
        Assert.False(Border("Left"));
        Assert.Equal(c_z, Cam.z, 3);       // O zooms only in the editor,
        Assert.Equal(1f, Time.timeScale);       // nor does Space run time faster
        RunTo(25f);
        // Once released, it is damped back to within 1 of the limit and never more than 0.001 past
        // it.
        Assert.InRange(Cam.x, LimitX(c_z) - 1f, LimitX(c_z) + 0.001f);
        Assert.Equal(0f, Cam.y);
        Assert.False(Border("Right"));
        // With no zoom, the average zoom level is simply the camera's z.
        Assert.Equal(c_z, AverageZoom, 3);
    }

    // A steady drag of p px a frame: each frame the speed gains a = p / 1024 * (20 - z) / 20 * m_inputSpeed (4500) * dt
    // and keeps 1 - m_drag (5) * dt = 5/6 of itself, settling at 5 a; m_speedCap (30) caps it before that 5/6.
    [Theory]
    [InlineData(4, 45, false)]
    [InlineData(60, 12, true)]
    public void DragSpeedFollowsTheFingerUpToTheCap(int pixels, int frames, bool capped) {
        Boot(c_enterStage, "22.0 drag 700 400 " + (700 - pixels * frames) + " 400 " + frames);
        // By the drag's last frame the speed has settled, since 45 frames at 5/6 leave (5/6)^45,
        // about 0.03%, of the gap.
        RunTo(22f + frames / 30f);
        float x = Cam.x;
        Frame();
        // For 4 px, a = 0.77 and 5a = 3.87 a second. For 60 px, 5a = 58 is over the cap, so the
        // speed is 30 * 5/6 = 25.
        float a = pixels / 1024f * (20f - c_z) / 20f * 4500f / 30f;
        Assert.Equal((capped ? 30f * 5f / 6f : 5f * a) / 30f, Cam.x - x, 3);
    }

    // On Android the touches drive the input (the mouse alone does nothing); spreading two fingers zooms in towards
    // m_pinchInLimit (4) without reaching it, then springs back to m_maxDynPinch (3); zoomed in, the limits are wider.
    // Pinched out as far as it goes, it springs back to m_minDynPinch (-5) and comes to rest inside the limits.
    [Fact]
    public void OnAndroidTouchesDragAndPinchWithinThePinchLimits() {
        Boot("--platform", "Android", c_enterStage, "22.0 drag 900 400 300 400 10", "23.0 pinch 640 400 100 1100 15",
            "28.0 drag 900 400 300 400 10", "32.0 pinch 640 400 1200 20 30", "34.0 pinch 640 400 1200 20 30");
        RunTo(21.9f);
        RunTo(23f, false);
        // The mouse drag at 22 s left the camera where it was.
        Assert.Equal(0f, Cam.x);
        float zMax = c_z;
        while (Time.realtimeSinceStartup < 24f) {
            Frame();
            zMax = Mathf.Max(zMax, Cam.z);
        }
        // The peak lies past m_maxDynPinch (3) but short of m_pinchInLimit (4).
        Assert.InRange(zMax, c_z + 3.1f, c_z + 4f);
        RunTo(27.9f);
        Assert.Equal(c_z + 3f, Cam.z, 2);
        RunTo(31f);
        // Zoomed in to z = -3.4, the right limit is 13 - 0.7698 * 3.4 = 10.38, against 8.07
        // before.
        Assert.InRange(Cam.x, LimitX(c_z) + 0.5f, LimitX(c_z + 3f));
        Assert.InRange(AverageZoom, c_z + 0.1f, zMax);     // a mean over time of the zoom levels it was sent
        RunTo(40f);
        Vector3 rest = Cam;
        Frame();
        // Two frames within 1e-4 of each other show the camera has come to rest.
        Near(rest, Cam, 0.0001f);
        Assert.Equal(c_z - 5f, Cam.z, 2);
        foreach (string side in new string[] { "Left", "Right", "Top", "Bottom" }) {
            Assert.False(Border(side), side);
        }
    }

    // In the editor O and I zoom by 0.333 a second times m_pinchInputScale (12), eased towards the in limit 4: each frame
    // the rest 4 - level shrinks by c = 0.333 / 30 * 12 / 4 under O and grows by c under I. Space runs time at ten times
    // while held. (In the menu: the editor's bundle folder holds the menu bundle only.)
    [Fact]
    public void EditorKeysZoomAndSpaceRunsTimeAtTenTimes() {
        Boot("--editor", "8.0 key O 30", "9.5 key I 15", "10.0 key Space 15");
        // c = 0.0333, and rest = 4 * 0.9667^30, about 1.45, so the offset is -6.4 + 4 - 1.45,
        // about -3.85.
        double c = 0.333 / 30 * 12 / 4, rest = 4 * Math.Pow(1 - c, 30);
        RunTo(9.4f);
        CameraScrolling scroll = Camera.main.GetComponent<CameraScrolling>();
        Assert.Equal(c_z + 4 - rest, scroll.GetPinchOffset(), 3);
        RunTo(10.2f);
        Assert.Equal(c_z + 4 - rest * Math.Pow(1 + c, 15), scroll.GetPinchOffset(), 3);
        // Space has been held since 10.0, so time runs at ten times here.
        Assert.Equal(10f, Time.timeScale);
        RunTo(11f);
        // Space was released after 15 frames, so the scale is back to 1.
        Assert.Equal(1f, Time.timeScale);
    }
}
