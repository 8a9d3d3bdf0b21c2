using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Do not add this class to a gameobject.
/// It is an abstract class used to define the behaviour and functions of all stages. Each stage is supposed to extend this class.
/// </summary>
public abstract class Stage : MonoBehaviour {
    public float m_cameraEnterAnimDuration = 4.5f;
    public float m_cameraLeaveAnimDuration = 3.5f;
    public AnimationCurve m_cameraSpeedCurve;
    public float m_buttonBlendTime = .25f;
    public Rect[] m_GUIAreas;
    public GameObject m_buttonSoundOn = null;
    public GameObject m_buttonSoundOff = null;

    protected bool m_initialized = false;
    protected void DisableGUI(GUISlider excludeSlider) {
        DisableGUI(excludeSlider, false);
    }
    protected abstract void DisableGUI(GUISlider excludedSlider, bool rollIn);
    protected abstract void EnableGUI(GUISlider excludedSlider);
    public AnimationCurve GetCameraSpeedCurve {
        get { return m_cameraSpeedCurve; }
    }
    /// <summary>
    /// Tests a screen position against the stage's GUI areas.
    /// </summary>
    /// <returns>Returns true if the position falls within one of the stage's GUI areas.</returns>
    public bool TestForGUI(float x, float y) {
        Vector2 pos = new Vector2(x, y);
        foreach (Rect guiArea in m_GUIAreas) {
            if (guiArea.Contains(pos)) {
                if (Application.isEditor) Debug.Log("Click blocked by GUI");
                return true;
            }
        }

        return false;
    }
    protected void Awake() {
        if (GameManager.GetInstance != null) {
            GameManager.GetInstance.RegisterStage(this);
            Debug.Log("Stage registered: " + gameObject.name);
        }
        else {
            Debug.LogWarning("Cannot register stage, GameManager not initialized or null");
        }

        gameObject.tag = "StageGroup";

        SetGUIAreas();
        Initialize();
    }
    /// <summary>
    /// Called once from Awake. Derived stages extend it with their own setup.
    /// </summary>
    protected virtual void Initialize() {
        m_initialized = true;
    }
    public void ToggleGlobalAudio() {
        ToggleGlobalAudio(false);
    }
    int m_AudioToggleFrame = 0;
    private void ToggleGlobalAudio(bool dontPlayClickAudio) {
        if (Time.frameCount == m_AudioToggleFrame)
            return; // Only toggle audio once per frame - otherwise it breaks

        m_AudioToggleFrame = Time.frameCount;
        bool OldState = SoundManager.GlobalAudioState;
        if (!OldState) {
            SoundManager.ToggleGlobalAudioState();
        }
        if (!dontPlayClickAudio) {
            SoundManager.PlayClickSound(SoundManager.ClickSound.Menu);
        }
        if (OldState)
            SoundManager.ToggleGlobalAudioState();
        UpdateAudioGraphics();
    }
    private void UpdateAudioGraphics() {
        if (m_buttonSoundOff != null && m_buttonSoundOn != null) {
            if (SoundManager.GlobalAudioState) {
                m_buttonSoundOn.SetActive(true);
                m_buttonSoundOff.SetActive(false);
            }
            else {
                m_buttonSoundOn.SetActive(false);
                m_buttonSoundOff.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Converts the GUI areas to screen coordinates: a negative x counts from the right screen edge.
    /// </summary>
    protected virtual void SetGUIAreas() {
        for (int i = 0; i < m_GUIAreas.Length; ++i) {
            if (m_GUIAreas[i].x < 0)
                m_GUIAreas[i].x = Screen.width + m_GUIAreas[i].x;
            // convert y pos: origin for cam rect: top left screen corner; origin for gui rect: lower left screen corner
            m_GUIAreas[i].y = Screen.height - m_GUIAreas[i].y - m_GUIAreas[i].height;
        }
    }
    protected bool GUIButton(Rect rect, GUIStyle style) {
        bool b = GUI.Button(rect, string.Empty, style);
        if (b) SoundManager.PlayClickSound(SoundManager.ClickSound.Default);
        return b;
    }
    protected bool GUIButton(Rect rect, string label) {
        bool b = GUI.Button(rect, label);
        if (b) SoundManager.PlayClickSound(SoundManager.ClickSound.Default);
        return b;
    }

    /// <summary>
    /// Shows or hides the stage's GUI.
    /// </summary>
    /// <param name="showGUI">Shows the GUI.</param>
    /// <returns>The button blend time.</returns>
    public float SetGUI(bool showGUI) {
        return SetGUI(showGUI, null);
    }
    // If excludedSlider is passed in, that slider is left untouched while all other sliders are shown or hidden.
    public float SetGUI(bool showGUI, GUISlider excludedSlider) {
        if (showGUI) {
            EnableGUI(excludedSlider);
        }
        else {
            DisableGUI(excludedSlider);
        }
        return m_buttonBlendTime;
    }
    public float SetGUI(bool showGUI, bool rollIn, GUISlider excludedSlider) {
        if (showGUI) {
            EnableGUI(excludedSlider);
        }
        else {
            DisableGUI(excludedSlider, rollIn);
        }
        return m_buttonBlendTime;
    }
    public virtual void OnStart() {
        StartCoroutine(DelayedAudioGfxUpdate());
    }
    void Start() {
        OnStart();
    }
    IEnumerator DelayedAudioGfxUpdate() {
        yield return new WaitForSeconds(1f); // 1 Sec delay to allow SoundManager to init first
        UpdateAudioGraphics();
    }
}
