/*
 * Forwards Play, Stop and Reset to an interaction looked up by m_referenceID through
 * SceneBundleManager. The lookup is lazy: each call retries it until it returns something, and the
 * result is then kept. Interactable targets get each call with traceDepth one higher. Interactor
 * targets receive only Play, as a simulated press or release.
 */
using UnityEngine;

public class InteractableCrossBundleLinker : Interactable
{
    private Interactable m_targetInteractable;
    private Interactor m_targetInteractor;
    private bool m_initialized = false;

    public string m_referenceID = string.Empty;

	void Start () 
    {
	}

    private void Initialize()
    {
        if (!m_initialized)
        {   
            // A null result leaves m_initialized false, so the next call tries again. A reference
            // that is neither an Interactor nor an Interactable still counts as found, but nothing
            // is forwarded to it.
            InteractionBase reference = SceneBundleManager.GetInstance.GetCrossReference(m_referenceID);
            if (reference != null)
            {
                m_initialized = true;

                if (reference is Interactor)
                {
                    m_targetInteractor = (Interactor)reference;
                }
                else if (reference is Interactable)
                {
                    m_targetInteractable = (Interactable)reference;
                }
            }
        }
    }

    public override void InteractablePlay(int param, int traceDepth)
    {
        Initialize();
        if (m_initialized)
        {
            if (m_targetInteractable != null)
            {
                m_targetInteractable.InteractablePlay(param, traceDepth + 1);
            }
            if (m_targetInteractor != null)
            {
                // Press modes get InputPressed and release modes get InputReleased(true); any
                // other trigger mode is only logged.
                switch (m_targetInteractor.m_triggerMode)
                {
                    case Interactor.TriggerMode.ActivateOnPress:
                    case Interactor.TriggerMode.ToggleOnPress:
                        m_targetInteractor.InputPressed();
                        break;
                    case Interactor.TriggerMode.ActivateOnRelease:
                    case Interactor.TriggerMode.ToggleOnRelease:
                        m_targetInteractor.InputReleased(true);
                        break;
                    default:
                        Debug.LogWarning("Unable to pass message to Interactor, because of its unsupported Trigger mode. (CrossBundleLinker)", this);
                        break;
                }
            }
        }
        // base runs even when no reference has been found yet.
        base.InteractablePlay(param, traceDepth);
    }

    public override void InteractableStop(int traceDepth)
    {
        Initialize();
        if (m_initialized)
        {
            if (m_targetInteractable != null)
            {
                m_targetInteractable.InteractableStop(traceDepth + 1);
            }
            if (m_targetInteractor != null)
            {
                Debug.LogWarning("Stop not implemented on CrossBundleLinker...", this);
            }
        }
        base.InteractableStop(traceDepth);
    }

    public override void InteractableReset(int traceDepth)
    {
        Initialize();
        if (m_initialized)
        {
            if (m_targetInteractable != null)
            {
                m_targetInteractable.InteractableReset(traceDepth + 1);
            }
            if (m_targetInteractor != null)
            {
                Debug.LogWarning("Reset not implemented on CrossBundleLinker...", this);
            }
        }
        base.InteractableReset(traceDepth);
    }
}
