/*
 * Asks GameManager to go to the named stage through the given transition, and plays the start
 * sound only if that request returns true.
 */
using UnityEngine;

public class StageTarget : MonoBehaviour {
    public string m_stageName;
    public Transition m_transitionObject;
    public AudioClip m_startSound;
    public void GotoStage() {
        if (GameManager.GetInstance.GotoStage(m_stageName, m_transitionObject))
            SoundManager.PlayClip(m_startSound);
    }
}
