/*
 * Reports a progress step of a mini-game to the running game when played, once only unless
 * m_allowMultiTrigger is set. ResetMiniGameProgress resets the interaction and clears the
 * once-only flag, so the step can be reported again.
 */
using UnityEngine;

[AddComponentMenu("Interaction/MiniGame Progress")]
public class InteractableMiniGameProgress : Interactable
{
    public int m_progressIndex = -1;
    public string m_miniGameID = "defaultMiniGameID";
    public int m_progressIcon;

    public bool m_allowMultiTrigger = false;
    public InteractionBase m_externTrigger;

    public InteractionBase m_auxiliaryTriggerPositive = null;
    public InteractionBase m_auxiliaryTriggerNegative = null;

    private bool m_hasBeenTriggered;

    public bool HasBeenTriggered
    {
        get { return m_hasBeenTriggered; }
    }

    public override void InteractablePlay(int param, int traceDepth)
    {
        // The flag is set only when a game is running, so a Play with no active game does not use
        // up the single report.
        if (!m_hasBeenTriggered || m_allowMultiTrigger)
        {
            if (MiniGameManager.CurrentGame != null)
            {
                MiniGameManager.CurrentGame.TriggerEvent(m_miniGameID, m_progressIndex, m_progressIcon);
                m_hasBeenTriggered = true;
            }
            else
            {
                Debug.LogWarning("MiniGameProgress triggered, but no active MiniGame!", this);
            }
        }
        else
        {
            Debug.LogWarning("Double triggering of a single MiniGameProgress item...", this);
        }
        // base runs whether or not the report went out.
        base.InteractablePlay(param, traceDepth);
    }

    public override void InteractableStop(int traceDepth)
    {
        base.InteractableStop(traceDepth);
    }

    public override void InteractableReset(int traceDepth)
    {
        base.InteractableReset(traceDepth);
    }

    public void ResetMiniGameProgress()
    {
        // The InteractableReset override leaves the flag alone, so it is cleared here.
        InteractableReset(0);
        m_hasBeenTriggered = false;
    }
}
