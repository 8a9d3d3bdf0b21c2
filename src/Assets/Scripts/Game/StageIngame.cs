using System.Collections.Generic;
using UnityEngine;

public class StageIngame : Stage {
    public float m_cameraAnimationTime = 3.5f;
    static StageIngame s_instance;
    [SerializeField]
    string m_stageName = string.Empty;
    static List<GUISlider> s_guiSlider;
    public GameObject m_blendElement;
    public Camera m_GUICamera;

    bool m_guiHidden = false;

    public static void RegisterGUISlider(GUISlider slider) {
        if (s_guiSlider == null) {
            s_guiSlider = new List<GUISlider>();
        }
        s_guiSlider.Add(slider);
        while (s_guiSlider.Contains(null))
            s_guiSlider.Remove(null);
    }
    /// <summary>
    /// True while any registered slider is in transition. Destroyed sliders are skipped.
    /// </summary>
    public static bool IsAnyGUISliderActive {
        get {
            bool result = false;
            for (int i = 0; i < s_guiSlider.Count; ++i)
                if (s_guiSlider[i] != null)
                    result = result || s_guiSlider[i].IsTransitionActive;
            return result;
        }
    }
    public static Camera GUICamera {
        get { return s_instance.m_GUICamera; }
    }
    public static void UpdatetGUIAreas(bool guiHidden) {
        s_instance.m_guiHidden = guiHidden;
        s_instance.SetGUIAreas();
    }
    public void SetStageName(string newName) {
        m_stageName = newName;
    }
    public string GetStageName {
        get { return m_stageName; }
    }
    /// <summary>
    /// Initializes the ingame stage once. Called from Stage.Awake.
    /// </summary>
    protected override void Initialize() {
        // we are using a flag since this method is only to be called once
        if (m_initialized)
            return;
        s_instance = this;
        if (m_stageName == string.Empty) {
            Debug.LogError("Stage name not defined!", this);
        }

        // set the camera to its ingame start position in menu to avoid pop at game start
        iTweenCameraAnimator.GetInstance.SetToPathStart("Menu", "MenuLookAt", gameObject);

        SetGUIAreas();
        base.Initialize();
    }
    public override void OnStart() {
        foreach (GUISlider slider in s_guiSlider) {
            // calls Initialize() of sliders to make sure the values are set
            slider.Initialize();
        }
        base.OnStart();
    }
    /// <summary>
    /// Clears the slider list, which might contain references to destroyed objects.
    /// </summary>
    void OnDisable() {
        s_guiSlider.Clear();
    }
    public void OnBackButton() {
        if (!IsAnyGUISliderActive && !m_guiHidden && InputManager.GetInstance().m_inputEnabled) {
            SoundManager.PlayClickSound(SoundManager.ClickSound.Ingame);
            if (GameManager.GetInstance.GameState == GameManager.GameStates.Overview) {
                // return from overview with ingame animations
                GameManager.GetInstance.ReturnToMenu(m_stageName, true);
            }
            if (GameManager.GetInstance.GameState == GameManager.GameStates.Stage) {
                // return from current stage with stage animations
                GameManager.GetInstance.ReturnToMenu(m_stageName, false);
            }
        }
    }
    public void OnOverviewButton() {
        if (!IsAnyGUISliderActive && !m_guiHidden && InputManager.GetInstance().m_inputEnabled) {
            SoundManager.PlayClickSound(SoundManager.ClickSound.Ingame);

            if (GameManager.GetInstance.GameState == GameManager.GameStates.Overview) {
                GameManager.GetInstance.ReturnFromOverview();
            }
            if (GameManager.GetInstance.GameState == GameManager.GameStates.Stage) {
                GameManager.GetInstance.GotoOverview();
            }
        }
    }
    public void EnableOverview() {
        if (m_blendElement != null) {
            m_blendElement.SetActive(false);
        }
    }
    public void DisableOverview() {
        if (m_blendElement != null) {
            m_blendElement.SetActive(true);
        }
    }
    /// <summary>
    /// Only one area in the top right corner is used for the GUI.
    /// </summary>
    protected override void SetGUIAreas() {
        m_GUIAreas = new Rect[1];
        if (m_guiHidden) {
            m_GUIAreas[0] = new Rect(Screen.width - 60, 0, 60, 145); ;
        }
        else {
            m_GUIAreas[0] = new Rect(Screen.width - 300, 0, 300, 145); ;
        }
        base.SetGUIAreas();
    }
    protected override void EnableGUI(GUISlider excludedSlider) {
        foreach (GUISlider slider in s_guiSlider) {
            if (slider != excludedSlider) {
                slider.EnableGUI(false);
            }
            else {
                Debug.Log("Enable - Excluding slider: " + excludedSlider.gameObject.name, excludedSlider);
            }
        }
    }
    protected override void DisableGUI(GUISlider excludedSlider, bool rollIn) {
        foreach (GUISlider slider in s_guiSlider) {
            if (slider != excludedSlider) {
                slider.DisableGUI(rollIn);
            }
            else {
                Debug.Log("Disable - Excluding slider: " + excludedSlider.gameObject.name, excludedSlider);
            }
        }
    }
}
