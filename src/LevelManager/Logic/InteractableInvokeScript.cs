/*
 * Relays Play to whichever targets are set: to a GameObject through SendMessage with m_methodName,
 * and to an InteractionBase through Trigger with the same parameter. Stop and Reset only reach
 * base.
 */
using UnityEngine;

[AddComponentMenu("Interaction/Invoke Script")]
public class InteractableInvokeScript : Interactable
{
    public GameObject m_targetGameObject = null;
    public InteractionBase m_targetInteraction = null;

    public string m_methodName = string.Empty;
    public bool m_playOnStart = false;

    void Start()
    {
        // With neither target set the component is disabled, but the play on start below still
        // runs.
        if ((m_targetGameObject == null) && (m_targetInteraction == null))
        {
            Debug.LogWarning("InvokeScript: Missing target!", this);
            enabled = false;
        }

        if (m_playOnStart)
        {
            InteractablePlay(0,1);
        }
    }

    public override void InteractablePlay(int param, int traceDepth)
    {
        if (m_targetGameObject != null)
        {
            // SendMessage passes no argument, so the named method receives no parameter.
            m_targetGameObject.SendMessage(m_methodName);
        }
        if (m_targetInteraction != null)
        {
            m_targetInteraction.Trigger(param);
        }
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
}
