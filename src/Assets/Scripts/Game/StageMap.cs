/*
 * Runs the map stage, which has no sliders and no GUI areas, so its GUI hooks are empty.
 * StartIntroAnimation restarts the main camera's animation from the beginning. A coroutine then
 * waits at least one second, and after that until playback stops, before reporting the finished
 * intro to GameManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageMap : Stage {
    enum GUIState {
        Map,
        Credits,
        None
    };
    public float m_flipTime = 3f;
    protected override void EnableGUI(GUISlider excludedSlider) {
    }
    protected override void DisableGUI(GUISlider excludedSlider, bool rollIn) {
    }

    public void StartIntroAnimation() {
        Camera.main.animation.Rewind();
        Camera.main.animation.Play(PlayMode.StopAll);
        StartCoroutine(IntroSequence());
    }

    IEnumerator IntroSequence() {
        // The one-second head start comes before the isPlaying check, so the poll does not see a
        // state from before playback has begun.
        yield return new WaitForSeconds(1.0f);
        // wait until animation has finished
        while (Camera.main.animation.isPlaying) {
            yield return null;
        }
        GameManager.GetInstance.IntroFinishedFeedback();
    }

    /// <summary>
    /// The GUI areas are reset before the base start schedules the delayed update of the sound
    /// buttons.
    /// </summary>
    public override void OnStart() {
        SetGUIAreas();
        base.OnStart();
    }
    /// <summary>
    /// The map has no GUI areas.
    /// </summary>
    protected override void SetGUIAreas() {
        m_GUIAreas = new Rect[0];
        base.SetGUIAreas();
    }
}
