/*
 * Forwards play, stop and reset commands to a list of receivers, but only after m_waitForTarget
 * reports ready. Each command starts a WaitTrigger coroutine that polls IsReady every frame. Then,
 * for each entry, it maps the incoming command to play, stop or reset by that entry's flags and
 * starts DelayTrigger. DelayTrigger waits the entry's delay and calls the target with a raised
 * trace depth. The base implementation is called at once, without waiting.
 */
using UnityEngine;
using System.Collections;
 
[AddComponentMenu("Interaction/Wait For Ready")]
public class InteractableWaitForReady : Interactable
{
	[HideInInspector] public InteractableTarget[] m_WaitReceiverList;
	[HideInInspector] public Interactable m_waitForTarget;
	
	/**
	 * Receive action-commands from an InteractableInvokeScript, it can be exchanged vice versa
	 // */
	public override void InteractablePlay(int param, int traceDepth)
	{
		// The incoming param is not passed on; each receiver gets its own m_parameter.
		StartCoroutine(WaitTrigger(0, traceDepth));
		base.InteractablePlay(param, traceDepth);
	}
	
	/**
	 * Receive action-commands from an InteractableInvokeScript, it can be exchanged vice versa
	 // */
	public override void InteractableStop(int traceDepth)
	{
		StartCoroutine(WaitTrigger(1, traceDepth));
		base.InteractableStop(traceDepth);
	}
	
	/**
	 * Receive action-commands from an InteractableInvokeScript, it can be exchanged vice versa
	 // */
	public override void InteractableReset(int traceDepth)
	{
		StartCoroutine(WaitTrigger(2, traceDepth));
		base.InteractableReset(traceDepth);
	}
	
	/// <summary>
	/// Codes 0, 1 and 2 mean play, stop and reset, for both the incoming and the mapped command.
	/// Each call runs its own coroutine, so repeated commands pile up and all fire once the target
	/// is ready.
	/// </summary>
	private IEnumerator WaitTrigger(int playStopReset, int traceDepth)
	{
		while(!m_waitForTarget.IsReady)
		{
			yield return 0;
		}
		
		for(int i = 0; i < m_WaitReceiverList.Length; i++)
		{
			if(m_WaitReceiverList[i].m_receiver != null)
			{
				if(playStopReset == 0)
				{
					// Only the first set flag of an entry's group counts, checked in the order
					// start, stop, reset.
					if(m_WaitReceiverList[i].m_Start2Start)
						StartCoroutine(DelayTrigger(m_WaitReceiverList[i].m_receiver, m_WaitReceiverList[i].m_delay, m_WaitReceiverList[i].m_parameter, 0, traceDepth));
					else if(m_WaitReceiverList[i].m_Start2Stop)
						StartCoroutine(DelayTrigger(m_WaitReceiverList[i].m_receiver, m_WaitReceiverList[i].m_delay, m_WaitReceiverList[i].m_parameter, 1, traceDepth));
					else if(m_WaitReceiverList[i].m_Start2Reset)
						StartCoroutine(DelayTrigger(m_WaitReceiverList[i].m_receiver, m_WaitReceiverList[i].m_delay, m_WaitReceiverList[i].m_parameter, 2, traceDepth));
				}
				else if(playStopReset == 1)
				{
					if(m_WaitReceiverList[i].m_Stop2Start)
						StartCoroutine(DelayTrigger(m_WaitReceiverList[i].m_receiver, m_WaitReceiverList[i].m_delay, m_WaitReceiverList[i].m_parameter, 0, traceDepth));
					else if(m_WaitReceiverList[i].m_Stop2Stop)
						StartCoroutine(DelayTrigger(m_WaitReceiverList[i].m_receiver, m_WaitReceiverList[i].m_delay, m_WaitReceiverList[i].m_parameter, 1, traceDepth));
					else if(m_WaitReceiverList[i].m_Stop2Reset)
						StartCoroutine(DelayTrigger(m_WaitReceiverList[i].m_receiver, m_WaitReceiverList[i].m_delay, m_WaitReceiverList[i].m_parameter, 2, traceDepth));
				}
				else if(playStopReset == 2)
				{
					if(m_WaitReceiverList[i].m_Reset2Start)
						StartCoroutine(DelayTrigger(m_WaitReceiverList[i].m_receiver, m_WaitReceiverList[i].m_delay, m_WaitReceiverList[i].m_parameter, 0, traceDepth));
					else if(m_WaitReceiverList[i].m_Reset2Stop)
						StartCoroutine(DelayTrigger(m_WaitReceiverList[i].m_receiver, m_WaitReceiverList[i].m_delay, m_WaitReceiverList[i].m_parameter, 1, traceDepth));
					else if(m_WaitReceiverList[i].m_Reset2Reset)
						StartCoroutine(DelayTrigger(m_WaitReceiverList[i].m_receiver, m_WaitReceiverList[i].m_delay, m_WaitReceiverList[i].m_parameter, 2, traceDepth));
				}
			}
		}
	}
	
	/**
	 * Start Trigger with fixed delay
	 // */
	protected IEnumerator DelayTrigger(Interactable target, float delay, int param, int playStopReset, int traceDepth)
	{
		// Chains at or past c_maxTraceDepth are dropped, which bounds receivers that trigger each
		// other; the synchronization check is made before the delay, not after it.
		if(traceDepth < c_maxTraceDepth &&
			target.CheckSyncronizedInteractables() == true)
		{
			if(delay > 0)
			{
				yield return new WaitForSeconds(delay);
			}
			
			// Play also needs the target to be ready after the delay; stop and reset are sent
			// regardless.
			if(target.IsReady && playStopReset == 0)
				target.InteractablePlay(param, (traceDepth+1));
			
			if(playStopReset == 1)
				target.InteractableStop(traceDepth+1);
			else if(playStopReset == 2)
				target.InteractableReset(traceDepth+1);
		}
		
		yield return true;
	}
}
