// The example host: the overlays over the game: the quit dialog and the licence dialog of
// level 1, the Burghof stage's DLC screen and the menu's credits on the back of the map. (The tutorial overlay is
// BuildTutorial's, the bookmark slider BuildStageGUI's.)
//
// Level 1 (top level):
//   DialogCamera          Camera (depth 20) at (0, 2000, 0) looking along +z, out of the world's sight, and the UIManager
//                         that taps the dialogs' buttons
//     LicenseDialog       CheckAndShowDialog (its child LicenseDialogPanel is the dialog), 5 units in front, with its
//                         RegisterGUICollider (a box over the whole screen that keeps the game's input out while it shows)
//     QuitAppGUI          QuitAppGUI (tag QuitAppGUI; the Escape/back key shows it), 4 units in front, with its
//                         RegisterGUICollider (a box over the dialog that keeps world clicks out while it shows) and the
//                         dialog: QuitDialogPanel, QuitButton (-> QuitApp), CancelButton (-> CancelQuitDialog)
// Burghof (the stage bundle):
//   GUICamera/DLCScreen           the DLC screen (EZScreenPlacement; DLCManager slides it in from the left at z = 20)
//   GUICamera/DLCCloseGroup       EZScreenPlacement at the right screen edge; DLCCloseZero slides the DLCCloseButton
//                                 (-> HideDLCScreen) in from the right
//   GUICamera/DLCManager          DLCManager
//   .../BookmarkScaleGroup/DLCButton   on the bookmark slider, below its right end (x = -0.045, y = -0.2) -> ShowDLCScreen
// Menu (the menu bundle):
//   MapBoard              the map's board just behind the map (z = 20.5): clicks on the map's empty places stop there
//   CreditsButton         a clickable sign on the map (bottom right) -> CreditsAnimator.StartCredits
//   Credits               behind the map, facing the camera at the FlipMap path's end (0, 0, 40): CreditsBack (a
//                         click on it -> EndCredits), CreditsRoll (CreditsAnimator, scrolling along y) with CreditsText
//                         and CreditsTextShadow (TextMesh and SetCreditsText)
using UnityEngine;

public static partial class Scenes {
    //------------ level 1: the quit and licence dialogs -------------

    static partial void AddLevelOverlays(GameObject root) {
        // Depth 20 against the stage GUI camera's 5 (BuildStageGUI): cameras with the larger depth
        // draw later, so the dialogs stay over the stage's GUI.
        Camera cam = GUICamera(root, "DialogCamera", new Vector3(0f, 2000f, 0f), 20f);
        GameObject camGo = cam.gameObject;

        GameObject lvl = Obj("LicenseDialog", camGo);
        lvl.transform.localPosition = new Vector3(0f, 0f, 5f);
        Quad(Obj("LicenseDialogPanel", lvl), "LicenseDialogPanel").transform.localScale = new Vector3(3f, 2f, 1f);
        // The box (20 x 12) is far larger than the 3 x 2 panel, so it catches a click anywhere on
        // the screen while the licence shows, not only on the panel.
        Add<BoxCollider>(lvl).size = new Vector3(20f, 12f, 0.01f);
        RegisterGUICollider lvlReg = Add<RegisterGUICollider>(lvl, r => {
            r.m_guiCamera = cam;
            // The quit dialog's registration is set the same way; each dialog gets its own
            // RegisterGUICollider through m_regGUICollider.
            r.m_autoEnable = false;
        });
        CheckAndShowDialog licence = Add<CheckAndShowDialog>(lvl, l => Set(l, "m_regGUICollider", lvlReg));

        // The licence dialog has to exist first: the quit dialog's m_lvlGUI points at its
        // CheckAndShowDialog.
        GameObject quit = Obj("QuitAppGUI", camGo);
        quit.tag = "QuitAppGUI";
        // At z = 4 the quit dialog is nearer the camera than the licence dialog at z = 5, so it
        // draws in front of it and its box is hit first when both show.
        quit.transform.localPosition = new Vector3(0f, 0f, 4f);
        // Same size as the 3.2 x 2 panel below, so it keeps out only the clicks on the dialog.
        Add<BoxCollider>(quit).size = new Vector3(3.2f, 2f, 0.01f);
        RegisterGUICollider reg = Add<RegisterGUICollider>(quit, r => {
            r.m_guiCamera = cam;
            r.m_autoEnable = false;
        });
        Quad(Obj("QuitDialogPanel", quit), "QuitDialogPanel").transform.localScale = new Vector3(3.2f, 2f, 1f);
        QuitAppGUI gui = Add<QuitAppGUI>(quit, q => {
            Set(q, "m_regGUICollider", reg);
            Set(q, "m_lvlGUI", licence);
        });
        // the dialog's buttons in the lower half of the panel, in front of it
        GUIButton(quit, "QuitButton", new Vector3(-0.8f, -0.5f, -0.05f), 1.2f, 0.5f, gui, "QuitApp", "Normal");
        // Each button is 1.2 wide: x -1.4..-0.2 and 0.2..1.4, inside the panel's half width of 1.6
        // with a 0.4 gap. At y -0.75..-0.25 both stay in the panel's lower half (-1..1).
        GUIButton(quit, "CancelButton", new Vector3(0.8f, -0.5f, -0.05f), 1.2f, 0.5f, gui, "CancelQuitDialog", "Normal");
    }

    //------------ the Burghof stage: the DLC screen -------------

    static partial void AddStageOverlays(GameObject stage) {
        // Relies on BuildStageGUI having made the GUICamera; BuildBurghof calls this after it.
        // Without it, Find gives null and the next line throws.
        Transform guiCam = stage.transform.Find("GUICamera");
        Camera cam = guiCam.GetComponent<Camera>();

        GameObject screen = Obj("DLCScreen", guiCam.gameObject);
        screen.transform.localPosition = new Vector3(0f, 0f, 20f);
        ScreenPlacement(screen, cam, Vector3.forward, EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_CENTER, EZScreenPlacement.VERTICAL_ALIGN.SCREEN_CENTER);
        Quad(Obj("DLCScreenPanel", screen), "DLCScreenPanel").transform.localScale = new Vector3(16f, 11f, 1f);

        GameObject closeGroup = Obj("DLCCloseGroup", guiCam.gameObject);
        // At z = 1, far nearer than the screen at z = 20, so the close button draws over the DLC
        // screen and is hit before it.
        closeGroup.transform.localPosition = new Vector3(0f, 0f, 1f);
        ScreenPlacement(closeGroup, cam, Vector3.forward, EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_RIGHT, EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP);
        GameObject closeZero = Obj("DLCCloseZero", closeGroup);

        DLCManager dlc = Add<DLCManager>(Obj("DLCManager", guiCam.gameObject), d => {
            d.m_closeButtonGrp = closeGroup;
            d.m_closeButtonZeroGrp = closeZero;
            // The In curves fall from 1 to 0 and the Out curves rise from 0 to 1, so showing and
            // hiding mirror each other, eased at both ends.
            d.m_closeButtonIn = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
            d.m_closeButtonOut = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            d.m_closeButtonRange = 0.3f;
            d.m_DLCScreenGrp = screen;
            d.m_DLCScreenIn = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
            d.m_DLCScreenOut = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            // 24 is more than the panel's width of 16.
            d.m_DLCScreenRange = 24f;
        });
        // Under DLCCloseZero, so it moves with the slide. From the top right corner it spans x
        // -0.10..-0.02 and y -0.10..-0.02, inside the screen's edge.
        GUIButton(closeZero, "DLCCloseButton", new Vector3(-0.06f, -0.06f, 0f), 0.08f, 0.08f, dlc, "HideDLCScreen");
        // x -0.045 is the row's free place; y -0.2 puts it below the row's y -0.11.
        GUIButton(BookmarkButtons(stage), "DLCButton", new Vector3(-0.045f, -0.2f, 0f), 0.08f, 0.08f, dlc, "ShowDLCScreen", "Normal");
    }

    //------------ the menu: the credits on the back of the map -------------

    static partial void AddMenuOverlays(GameObject menu) {
        GameObject board = Obj("MapBoard", menu);
        // World position behind the map's plane z = 20 (the camera looks along +z), 60 x 40 wide,
        // so a click that misses everything on the map ends here.
        board.transform.position = new Vector3(0f, 0f, 20.5f);
        board.transform.localScale = new Vector3(60f, 40f, 1f);
        Add<MeshCollider>(board).sharedMesh = Helper.GetSimpleQuad();

        GameObject credits = Obj("Credits", menu);
        credits.transform.position = new Vector3(0f, 0f, 26f);
        credits.transform.rotation = Quaternion.Euler(0f, 180f, 0f);    // faces the camera at (0, 0, 40)
        GameObject roll = Obj("CreditsRoll", credits);
        // -9 is the same as m_startPos, so the roll waits at the scroll's start until
        // StartCredits. Credits sits at y 0 and is turned only about y, so local y here is world
        // y.
        roll.transform.localPosition = new Vector3(0f, -9f, 0f);
        CreditsAnimator anim = Add<CreditsAnimator>(roll, a => {
            a.m_scrollAxis = CreditsAnimator.Axis.Y;
            a.m_startPos = -9f;             // world y: the text's top at the bottom of the view ...
            a.m_stopPos = 40f;              // ... up and out at the top
            a.m_speed = 0.04f;              // one pass in 25 s
            a.m_fadeSpeed = 1f;
            // Both keys have tangents of 1 on the line from (0, 0) to (1, 1): a straight line, so
            // the roll moves at an even pace.
            a.m_scrollSpeed = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
            a.m_flipTime = 3f;
        });
        // The shadow is built first, shifted 0.05 right and down, and 0.01 along the local z that
        // the 180° turn points away from the camera, so the text draws over it.
        CreditsText(roll, "CreditsTextShadow", true, new Vector3(0.05f, -0.05f, 0.01f));
        CreditsText(roll, "CreditsText", false, Vector3.zero);

        GameObject back = Obj("CreditsBack", credits);
        back.transform.localPosition = new Vector3(0f, 0f, -0.5f);      // behind the text, seen from the camera
        back.transform.localScale = new Vector3(24f, 18f, 1f);
        Add<MeshCollider>(back).sharedMesh = Helper.GetSimpleQuad();
        // A click anywhere on the 24 x 18 back ends the credits on the roll.
        Clickable(back, "CreditsBack", Link(InvokeScript(back, "EndCredits", roll, "EndCredits")));

        // Bottom right at z = 19, mirroring the sound signs at (12, 8.5, 19) in the top right.
        MenuButton(menu, "CreditsButton", new Vector3(12f, -8.5f, 19f), roll, "StartCredits");
    }

    // A credits text: SetCreditsText fills it with the localized credits in the credits font (the shadow black).
    static void CreditsText(GameObject roll, string name, bool shadow, Vector3 offset) {
        GameObject go = Obj(name, roll);
        go.transform.localPosition = offset;
        go.transform.localScale = Vector3.one * 0.1f;
        TextMesh text = Add<TextMesh>(go);
        // The MeshRenderer is the one Unity adds along with the TextMesh. The material is picked
        // by the object's name, so the text and its shadow each get their own.
        go.GetComponent<MeshRenderer>().sharedMaterial = Material(name);
        Add<SetCreditsText>(go, s => s.m_isShadow = shadow);
    }
}
