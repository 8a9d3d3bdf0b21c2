/*
 * Shows and enables every launcher of the assigned placeholder on Play, and hides and disables
 * them on Stop, passing false each time. Null entries are skipped.
 */
using UnityEngine;

public class InteractableMiniGameSetStatus : Interactable
{
    public MiniGamePlaceholder m_placeholder;

	void Start () {
	
	}

    public override void InteractablePlay(int param, int traceDepth)
    {
        if (m_placeholder != null)
        {   
            for (int i = 0; i < m_placeholder.m_launcher.Length; i++)
            {
                if (m_placeholder.m_launcher[i] != null)
                {
                    m_placeholder.m_launcher[i].ShowAndEnable(false);
                }
            }
        }
        else
        {
            // Only Play logs a missing placeholder; Stop skips it without a log. Both still call
            // base.
            Debug.Log("Cannot enable MiniGameLauncher", this);
        }
        base.InteractablePlay(param, traceDepth);
    }

    public override void InteractableStop(int traceDepth)
    {
        if (m_placeholder != null)
        {
            for (int i = 0; i < m_placeholder.m_launcher.Length; i++)
            {
                if (m_placeholder.m_launcher[i] != null)
                {
                    m_placeholder.m_launcher[i].HideAndDisable(false);
                }
            }
        }
        base.InteractableStop(traceDepth);
    }

    public override void InteractableReset(int traceDepth)
    {
        base.InteractableReset(traceDepth);
    }
}
