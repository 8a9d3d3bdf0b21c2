/*
 * Forwards drag movement to the receivers. Each Drag call passes the base class's input deltas to
 * every non-null receiver. Activate and Deactivate fan out play, stop or reset triggers like the
 * other interactors, but with no cool-down. Here DelayedTrigger checks readiness before the delay
 * and applies it to all three kinds of trigger.
 */
using UnityEngine;
using System.Collections;



[AddComponentMenu("Interaction/-> Dragable Object")]
/// <summary>
/// This interactor responds to drag actions.
/// </summary>
public class InteractorDragableObject : Interactor
{
    [HideInInspector]
    public InteractableTarget[] m_receiverList;
    /// <summary>
    /// When set, drags and triggers go out only if every non-null receiver reports IsReady.
    /// </summary>
    public bool m_onlyWhenAllReady;
	
	
	private void Start()
	{
		// Only logs; the object stays active even without a collider.
		if( collider == null)
		{
			Debug.LogError("Interactor without collider found... clicks wont be detected!", this);
		}
	}


    protected override void Activate()
    {
        //_the_ shortest testflight method if you only want to track a customevent in your game.
        if (m_name != null)
            TestFlightSDK.PassCheckpoint("Aktiviert " + m_name);
		
		bool triggerAll = true;
        if (m_onlyWhenAllReady)
        {
            for (int i = 0; i < m_receiverList.Length; i++)
            {
                if (m_receiverList[i].m_receiver != null)
                    triggerAll = triggerAll && m_receiverList[i].m_receiver.IsReady;
            }
        }
		
		// The Start2 flags run on activation and choose which triggers each receiver gets; 0, 1
		// and 2 mean play, stop and reset.
		if (triggerAll || !m_onlyWhenAllReady)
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
    }
	

    protected override void Deactivate(bool directHit)
    {
        //_the_ shortest testflight method if you only want to track a customevent in your game.
        if (m_name != null)
            TestFlightSDK.PassCheckpoint("Deaktiviert " + m_name);
		
		bool triggerAll = true;
        for (int i = 0; i < m_receiverList.Length; i++)
        {
            if (m_receiverList[i].m_receiver != null)
                triggerAll = triggerAll && m_receiverList[i].m_receiver.IsReady;
        }
        
        // The Stop2 flags choose the triggers sent on deactivation.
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
    }


    /// <summary>
    /// This Interactor will only respond to drag events, but you can overwrite this method.
    /// </summary>
	protected override bool Drag()
	{
		// Readiness is gathered on every drag, but it blocks forwarding only under
		// m_onlyWhenAllReady.
		bool triggerAll = true;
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
					// The deltas are passed on unchanged, so all receivers move by the same input
					// amount.
					m_receiverList[i].m_receiver.InteractableDrag(m_inputDeltaX, m_inputDeltaY);
				}
			}
		}

        // Unlike the click, camera and map interactors, which return false, this one returns true.
        return true;
    }




    private System.Collections.IEnumerator DelayedTrigger( Interactable target, float delay, int param, int startStopReset )
    {
        // Readiness is judged before the wait, so a target that stops being ready during the delay
        // still gets the trigger. Stop and reset are blocked as well when the target is not ready.
        if (target.CheckSyncronizedInteractables() && target.IsReady)
        {
            if (delay > 0f)
                yield return new WaitForSeconds(delay);
            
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
