// The example host: what scrolling, zooming and GUI clicks need in level 1: the values the scene gives the
// main camera's CameraScrolling, and the tutorial overlay's GUI collider (RegisterGUICollider with the tutorial camera),
// which InputManager tests presses against so that one on the shown tutorial reaches no world object.
using UnityEngine;

public static partial class Scenes {
    // The main camera's CameraScrolling as the scene sets it (called from BuildLevel1). A drag moves the world about
    // with the finger at the tablet's zoom (world plane 26.4 in front: 40 units across 1024 px); a flick glides for
    // under a second; a spread of 300 px zooms in by about 2 of the 4 units allowed, over-pinching springs back to 3
    // (out: 5 of 6). The limits narrow by tan(half the fov) a unit the camera backs off: at the farthest pinch out
    // (z -12.4 on a tablet) they still hold a place between them, up to a 16:9 screen.
    public static void ScrollValues(CameraScrolling s) {
        s.m_limitNegX = -13f;
        s.m_limitPosX = 13f;
        s.m_limitNegY = -7.5f;
        s.m_limitPosY = 7.5f;
        s.m_inputSpeed = 4500f;
        s.m_drag = 5f;
        s.m_speedCap = 30f;
        s.m_pinchInputScale = 12f;
        s.m_maxDynPinch = 3f;
        s.m_minDynPinch = -5f;
    }

    // The tutorial's GUI collider (TutorialManager.m_regGUICollider, called from BuildTutorial): a box over the
    // illustration and the text panel of the scale group, seen by the tutorial camera; the tutorial enables it while shown.
    public static RegisterGUICollider TutorialGUICollider(GameObject scaleGroup, Camera tutorialCamera) {
        GameObject go = Obj("TutorialGUICollider", scaleGroup);
        BoxCollider box = Add<BoxCollider>(go);
        box.center = new Vector3(-0.25f, 0f, 0f);
        box.size = new Vector3(4.5f, 1.1f, 0.01f);
        return Add<RegisterGUICollider>(go, r => {
            r.m_guiCamera = tutorialCamera;
            r.m_autoEnable = false;
        });
    }
}
