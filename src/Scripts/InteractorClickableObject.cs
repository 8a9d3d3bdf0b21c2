/*
 * A clicked object that forwards the click as play, stop or reset triggers to the receivers in
 * m_receiverList. Activate also reports the interactor name to tracking and can require all
 * receivers to be ready. Each trigger runs in a DelayedTrigger coroutine after the receiver's
 * delay. A positive m_readyAfterDelay disables the interactor after each Activate or Deactivate
 * and re-enables it later through Reenable.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Collections;



[AddComponentMenu("Interaction/-> Clickable Object")]
[RequireComponent( typeof(MeshCollider) )]
/// <summary>
/// This interactor sends triggers to connected interactables whenever it gets clicked by the user.
/// </summary>
public class InteractorClickableObject : Interactor
{
    [HideInInspector]
    public InteractableTarget[] m_receiverList;
    /// <summary>
    /// When set, Activate and Deactivate send nothing unless every non-null receiver is ready.
    /// </summary>
    public bool m_onlyWhenAllReady;
    /// <summary>
    /// Lets play triggers through to receivers that are not ready.
    /// </summary>
    public bool m_IgnoreReadyFlag = false;

    /// <summary>
    /// Cool-down in seconds; any value of zero or less turns it off.
    /// </summary>
    public float m_readyAfterDelay = -1f;
	
	private void Start()
	{
		if( collider == null)
		{
			Debug.LogError("Interactor without collider found... clicks wont be detected!", this);
		}
		// A trigger collider still receives clicks but does not block physics.
		collider.isTrigger = true;
	}
	
    protected override void Activate()
    {
        if (m_enableDebugLog)
            Debug.Log("ClickableObject activated: " + m_name);

        //_the_ shortest testflight method if you only want to track a customevent in your game.
        if (m_name != null)
        {
            TestFlightSDK.PassCheckpoint("Aktiviert " + m_name);

            // The name goes to both the checkpoint call and the interaction tracking, only when a
            // name is set.
            Tracking.Instance.TrackInteractionTriggered(m_name);
        }

        bool triggerAll = true;
        if (m_onlyWhenAllReady)
        {
            for (int i = 0; i < m_receiverList.Length; i++)
            {
                if (m_receiverList[i].m_receiver != null)
                    triggerAll = triggerAll && m_receiverList[i].m_receiver.IsReady;
            }
        }

        // triggerAll is true whenever the flag is off, so this gate acts only under
        // m_onlyWhenAllReady.
        if (triggerAll)
        {
            for (int i = 0; i < m_receiverList.Length; i++)
            {
                if (m_receiverList[i].m_receiver != null)
                {
                    if (m_receiverList[i].m_Start2Start)
                        StartCoroutine(DelayedTrigger(m_receiverList[i].m_receiver, m_receiverList[i].m_delay, m_receiverList[i].m_parameter, 0));

                    if (m_receiverList[i].m_Start2Stop)
                        StartCoroutine(DelayedTrigger(m_receiverList[i].m_receiver, m_receiverList[i].m_delay, m_receiverList[i].m_parameter, 1));

                    if (m_receiverList[i].m_Start2Reset)
                        StartCoroutine(DelayedTrigger(m_receiverList[i].m_receiver, m_receiverList[i].m_delay, m_receiverList[i].m_parameter, 2));
                }
            }
        }
        // For example, 2 means Disable now and Enable two seconds later via Reenable.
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
        // Readiness is gathered even when the flag is off, where the result is then ignored.
        for (int i = 0; i < m_receiverList.Length; i++)
        {
            if (m_receiverList[i].m_receiver != null)
                triggerAll = triggerAll && m_receiverList[i].m_receiver.IsReady;
        }
        
        // Each Stop2 flag sends the matching trigger when the receiver is deactivated, using the
        // same delay and parameter as the Start2 flags.
        if (triggerAll || !m_onlyWhenAllReady )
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
	
	
	protected override bool Drag()
	{
		return false;
	}

    private System.Collections.IEnumerator Reenable(float delay)
    {
        yield return new WaitForSeconds(delay);
        Enable();
    }



	private System.Collections.IEnumerator DelayedTrigger(Interactable target, float delay, int param, int startStopReset)
    {
        if (delay > 0f)
            yield return new WaitForSeconds(delay);
        
        // Stop and reset are tested first, so they skip the sync and readiness checks entirely.
        // Play is checked after the delay: it needs the sync check to pass and the target to be
        // ready, unless m_IgnoreReadyFlag is set.
        if (startStopReset != 0 || (target.CheckSyncronizedInteractables() && (target.IsReady || m_IgnoreReadyFlag)))
        {
            if (m_enableDebugLog)
                Debug.Log("trigger " + target.m_name + ": " + (startStopReset == 0 ? "play" : (startStopReset == 1 ? "stop" : "reset")));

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
