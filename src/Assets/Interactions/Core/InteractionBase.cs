using UnityEngine;

/**
 * Every receiver used in Iodine must derive from this class. This is the
 * defines the base for all receivers.
 */
public abstract class InteractionBase : MonoBehaviour 
{
    public string m_name;
    public bool m_enableDebugLog;

    [HideInInspector] 
    public InteractableTarget[] m_linkedReceiverList;

    [HideInInspector] 
    public Interactable[] m_OnlyWhenReady;

    protected bool m_offScreenPaused = false;

    // required ID for the Save- & LoadState Process
    [SerializeField]
    private string m_interactionID;
    public string InteractionID
    {
        set { if (Application.isEditor) { m_interactionID = value; } }
        get { return m_interactionID; }
    }

    /**
     * Predefined Virtual Awake function to work together with the derived Classes
     // */
    void Awake()
    {
        Created();

        OnAwake();

        // Register us at the InteractableDataContainer
        if (InteractionID != null && InteractionID.Length > 1)
            SceneBundleManager.GetInstance.RegisterInteractionID(InteractionID, this);
    }

    /**
   * Trigger interactor, send a trigger signal with undefined parameter
   * 
   * @return void
   */
    public void Trigger()
    {
        Trigger(0);
    }

    /**
     * Trigger interactor, send a trigger signal
     * 
     * @return void
     * @param int p trigger parameter
     */
    public void Trigger(int param)
    {
        if (m_enableDebugLog)
            Debug.Log("InteractionBase triggered!");

        if (this is Interactor)
        {
            Interactor s_this = (Interactor)this;
            switch (s_this.m_triggerMode)
            {
                case Interactor.TriggerMode.ActivateOnPress:
                case Interactor.TriggerMode.ToggleOnPress:
                    {
                        s_this.InputPressed();
                    } break;
                case Interactor.TriggerMode.ActivateOnRelease:
                case Interactor.TriggerMode.ToggleOnRelease:
                    {
                        s_this.InputReleased(true);
                    } break;
                default:
                    {
                        Debug.LogWarning("Unable to pass message to Interactor, because of its unsupported Trigger mode. (InteractableInvokeScript)", this);
                    } break;
            }
        }
        else if (this is Interactable)
        {
            Interactable s_this = (Interactable)this;
            s_this.InteractablePlay(param, 1);
        }
    }

    protected virtual void OnAwake() { }

    /**
   * If this object went off camera, iodine will stop rendering it and send this call
   * to all iodine-scripts
   * 
   * @return void
   */
    public virtual void OffScreen()
    {
        m_offScreenPaused = true;
    }

    /**
    * If this object went off camera, iodine will resume rendering it and send this call
    * to all iodine-scripts
    * 
    * @return void
    */
    public virtual void OnScreen()
    {
        m_offScreenPaused = false;
    }

    /**
    * the NotifyWhenOffscreen allows developers to chose
    * whether a object listens to Offscreen events or ignores them
    * 
    * @return void
    */
    public virtual bool NotifyWhenOffscreen
    {
        get
        {
            return false;
        }
    }

    protected void Used()
    {
        if (Application.isEditor && GameManager.DebugEnabled)
            TrackInteractionUsage.RemoveInteraction(this);
    }

    protected void Created()
    {
        if (Application.isEditor && GameManager.DebugEnabled)
            TrackInteractionUsage.AddInteraction(this);
    }
}
