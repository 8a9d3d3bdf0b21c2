/*
 * Polls the main camera's position every 0.2 seconds and checks it against rectangles in the world
 * XY plane. Only a change between inside and outside counts; the trigger mode maps that change to
 * Activate or Deactivate. These methods fan out play, stop or reset triggers to the receivers
 * through DelayedTrigger coroutines. A positive m_readyAfterDelay then disables the interactor for
 * that many seconds through Reenable.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

/// <summary>
/// This interactor detects if the camera is in the given trigger area.
/// </summary>
[AddComponentMenu("Interaction/-> Camera Position")]
public class InteractorCameraPosition : Interactor
{
    [HideInInspector]
    public InteractableTarget[] m_receiverList;

    /// <summary>
    /// When set, triggers go out only if every non-null receiver reports IsReady.
    /// </summary>
    public bool m_onlyWhenAllReady;

    /// <summary>
    /// Lets play triggers reach receivers that are not ready; stop and reset ignore readiness
    /// anyway.
    /// </summary>
    public bool m_IgnoreReadyFlag = false;

    /// <summary>
    /// Each rectangle is tested on the camera's x and y only; its edges count as outside.
    /// </summary>
    public Rect[] m_triggerArea;



    private bool m_inside = false;
    /// <summary>
    /// Cached once in OnAwake from Camera.main and read on every poll.
    /// </summary>
    private Transform m_camTransform;
    /// <summary>
    /// Cool-down in seconds after each Activate or Deactivate; any value of zero or less turns it
    /// off.
    /// </summary>
    public float m_readyAfterDelay = -1f;


    void CacheComponents()
    {
        m_camTransform = Camera.main.transform;
    }

    protected override void OnAwake()
    {
        // Caches the camera before base.OnAwake runs.
        this.CacheComponents();

        base.OnAwake();
    }


	
	void Start ()
	{
        
        // The polling loop never exits, so it runs as long as this behaviour runs coroutines.
        StartCoroutine(CheckTriggerArea());
		
		
	}



    private System.Collections.IEnumerator CheckTriggerArea()
    {
        while (true)
        {
            // While disabled, m_inside is not updated, so a move made meanwhile shows up as a
            // transition on the first poll after re-enabling.
            if (m_enabled)
            {
                bool inside = false;
                for (int i = 0; i < m_triggerArea.Length; i++)
                {
                    // Strict comparisons: with xMin 0 and xMax 10, x = 10 is outside and x = 9.9
                    // is inside.
                    if (m_camTransform.position.x < m_triggerArea[i].xMax && m_camTransform.position.x > m_triggerArea[i].xMin)
                    {
                        if (m_camTransform.position.y < m_triggerArea[i].yMax && m_camTransform.position.y > m_triggerArea[i].yMin)
                        {
                            inside = true;
                            break;
                        }
                    }
                }

                // Staying inside or staying outside fires nothing; only the edge between the two
                // does.
                if (inside != m_inside)
                {
                    // camera position has been changed

                    m_inside = inside;

                    // "Press" means entering the area and "release" means leaving it.
                    switch (m_triggerMode)
                    {
                        case Interactor.TriggerMode.ActivateOnPress:
                            if (m_inside)
                            {
                                Activate();
                            }
                            break;
                        case Interactor.TriggerMode.ActivateOnRelease:
                            if (!m_inside)
                            {
                                Activate();
                            }
                            break;
                        case Interactor.TriggerMode.DeactivateOnPress:
                            if (m_inside)
                            {
                                Deactivate(true);
                            }
                            break;
                        case Interactor.TriggerMode.DeactivateOnRelease:
                            if (!m_inside)
                            {
                                Deactivate(true);
                            }
                            break;
                        case Interactor.TriggerMode.ToggleOnPress:
                            if (m_inside)
                            {
                                // The current m_isActive picks the call, and then the flag is
                                // flipped, so successive entries alternate between Activate and
                                // Deactivate.
                                if (m_isActive)
                                    Deactivate(true);
                                else
                                    Activate();

                                m_isActive = !m_isActive;
                            }
                            break;
                        case Interactor.TriggerMode.ToggleOnRelease:
                            if (!m_inside)
                            {
                                if (m_isActive)
                                    Deactivate(true);
                                else
                                    Activate();

                                m_isActive = !m_isActive;
                            }
                            break;
                        // Entering activates and leaving deactivates.
                        case Interactor.TriggerMode.WhilePressed:
                            if (m_inside)
                            {
                                Activate();
                            }
                            else
                            {
                                Deactivate(true);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

            // A camera that enters and leaves within one 0.2 s interval produces no transition.
            yield return new WaitForSeconds(0.2f);
        }
    }




    protected override void Activate()
    {
        //_the_ shortest testflight method if you only want to track a customevent in your game.
        if(m_name != null)
            TestFlightSDK.PassCheckpoint( "Aktiviert " + m_name );
		
		bool triggerAll = true;
        // Readiness is gathered only when the flag is set. Null receivers are skipped and do not
        // block the fan-out.
        if (m_onlyWhenAllReady)
        {
            for (int i = 0; i < m_receiverList.Length; i++)
            {
                if (m_receiverList[i].m_receiver != null)
                    triggerAll = triggerAll && m_receiverList[i].m_receiver.IsReady;
            }
        }
		
		// triggerAll stays true when the flag is off, so this passes either when the flag is off
		// or when all receivers are ready.
		if (triggerAll || !m_onlyWhenAllReady)
		{
			for (int i = 0; i < m_receiverList.Length; i++)
			{
				if (m_receiverList[i].m_receiver != null)
				{
					// One receiver can get up to three coroutines, one for each flag, all with the
					// same delay and parameter; the last argument is 0 for play, 1 for stop and 2
					// for reset.
					if (m_receiverList[i].m_Start2Start)
						StartCoroutine(DelayedTrigger(m_receiverList[i].m_receiver, m_receiverList[i].m_delay, m_receiverList[i].m_parameter, 0));

					if (m_receiverList[i].m_Start2Stop)
						StartCoroutine(DelayedTrigger(m_receiverList[i].m_receiver, m_receiverList[i].m_delay, m_receiverList[i].m_parameter, 1));

					if (m_receiverList[i].m_Start2Reset)
						StartCoroutine(DelayedTrigger(m_receiverList[i].m_receiver, m_receiverList[i].m_delay, m_receiverList[i].m_parameter, 2));
				}
			}
		}
        // For example, with 1.5, Disable is called now and Enable is called 1.5 s later by
        // Reenable.
        if (m_readyAfterDelay > 0f)
        {
            Disable();
            StartCoroutine(Reenable(m_readyAfterDelay));
        }
    }

    protected override void Deactivate(bool directHit)
    {
        //_the_ shortest testflight method if you only want to track a customevent in your game.
        if(m_name != null)
            TestFlightSDK.PassCheckpoint( "Deaktiviert " + m_name );
		
		bool triggerAll = true;
        // Readiness is always gathered here, but it gates the fan-out only when m_onlyWhenAllReady
        // is set.
        for (int i = 0; i < m_receiverList.Length; i++)
        {
            if (m_receiverList[i].m_receiver != null)
                triggerAll = triggerAll && m_receiverList[i].m_receiver.IsReady;
        }
        
        if (triggerAll || !m_onlyWhenAllReady)
        {
            for (int i = 0; i < m_receiverList.Length; i++)
            {
                if (m_receiverList[i].m_receiver != null)
                {
                    if (m_receiverList[i].m_Stop2Start)
                        StartCoroutine(DelayedTrigger(m_receiverList[i].m_receiver, m_receiverList[i].m_delay, m_receiverList[i].m_parameter, 0));

                    if (m_receiverList[i].m_Stop2Stop)
                        StartCoroutine(DelayedTrigger(m_receiverList[i].m_receiver, m_receiverList[i].m_delay, m_receiverList[i].m_parameter, 1));

                    if (m_receiverList[i].m_Stop2Reset)
                        StartCoroutine(DelayedTrigger(m_receiverList[i].m_receiver, m_receiverList[i].m_delay, m_receiverList[i].m_parameter, 2));
                }
            }
        }
        if (m_readyAfterDelay > 0f)
        {
            Disable();
            StartCoroutine(Reenable(m_readyAfterDelay));
        }
    }

    /// <summary>
    /// This Interactor will not respond to drag events, but you can overwrite this method.
    /// </summary>
	protected override bool Drag()
	{
        return false;
    }



    private System.Collections.IEnumerator Reenable(float delay)
    {
        yield return new WaitForSeconds(delay);
        Enable();
    }



	/// <summary>
	/// Waits first, so readiness is judged when the trigger is sent rather than when it was
	/// scheduled. Play needs CheckSyncronizedInteractables to pass and the target to be ready or
	/// the ignore flag set. Stop and reset pass anyway, though the sync check is still evaluated
	/// first for them.
	/// </summary>
	private System.Collections.IEnumerator DelayedTrigger(Interactable target, float delay, int param, int startStopReset)
    {
        if (delay > 0f)
            yield return new WaitForSeconds(delay);
        
        if ((target.CheckSyncronizedInteractables() && (target.IsReady || m_IgnoreReadyFlag)) || startStopReset != 0)
        {
            // Send Play
            if (startStopReset == 0)
                target.InteractablePlay(param, 0);
            // Send Stop
            else if (startStopReset == 1)
                target.InteractableStop(0);
            // Send Reset
            else
                target.InteractableReset(0);
        }
    }
}
