/*
 * Turns other Interactors on or off when this interactable is played, stopped or reset.
 * TriggerReceivers decides for each receiver whether the event fires it. DelayTrigger then waits
 * the receiver's delay and enables or disables the target and all its Colliders, depending on
 * whether the receiver's parameter is positive.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Interaction/Set Interactor Status")]
public class InteractableSetInteractorStatus : Interactable {
	[HideInInspector] public InteractorTarget[] m_ReceiverList;

	public override void InteractablePlay (int param, int traceDepth) {
		TriggerReceivers(0, traceDepth);
		base.InteractablePlay (param, traceDepth);
	}

	public override void InteractableStop (int traceDepth) {
		TriggerReceivers(1, traceDepth);
		base.InteractableStop (traceDepth);
	}


	public override void InteractableReset(int traceDepth) {
		TriggerReceivers(2, traceDepth);
		base.InteractableReset(traceDepth);
	}
	
	/// <summary>
	/// playStopReset is 0 for play, 1 for stop and 2 for reset. In each case the three flags only
	/// decide whether a receiver fires. Whichever flag is set first launches the same DelayTrigger,
	/// so a receiver gets at most one coroutine per event, and m_parameter alone picks enable or
	/// disable.
	/// </summary>
	void TriggerReceivers(int playStopReset, int traceDepth) {
		for (int i=0; i < m_ReceiverList.Length; i++) {
			if (m_ReceiverList[i].m_receiver != null) {
				if (playStopReset == 0) {
					if (m_ReceiverList[i].m_Start2Start == true) {
						StartCoroutine(DelayTrigger(m_ReceiverList[i].m_receiver, m_ReceiverList[i].m_delay, m_ReceiverList[i].m_parameter, traceDepth));		
					}
					else if (m_ReceiverList[i].m_Start2Stop == true) {
						StartCoroutine(DelayTrigger(m_ReceiverList[i].m_receiver, m_ReceiverList[i].m_delay, m_ReceiverList[i].m_parameter, traceDepth));		
					}
					else if (m_ReceiverList[i].m_Start2Reset == true) {
						StartCoroutine(DelayTrigger(m_ReceiverList[i].m_receiver, m_ReceiverList[i].m_delay, m_ReceiverList[i].m_parameter, traceDepth));		
					}
				}
				else if (playStopReset == 1) {
					if (m_ReceiverList[i].m_Stop2Start == true) {
						StartCoroutine(DelayTrigger(m_ReceiverList[i].m_receiver, m_ReceiverList[i].m_delay, m_ReceiverList[i].m_parameter, traceDepth));		
					}
					else if (m_ReceiverList[i].m_Stop2Stop == true) {
						StartCoroutine(DelayTrigger(m_ReceiverList[i].m_receiver, m_ReceiverList[i].m_delay, m_ReceiverList[i].m_parameter, traceDepth));		
					}
					else if (m_ReceiverList[i].m_Stop2Reset == true) {
						StartCoroutine(DelayTrigger(m_ReceiverList[i].m_receiver, m_ReceiverList[i].m_delay, m_ReceiverList[i].m_parameter, traceDepth));		
					}
				}
				else if (playStopReset == 2) {
					if (m_ReceiverList[i].m_Reset2Start == true) {
						StartCoroutine(DelayTrigger(m_ReceiverList[i].m_receiver, m_ReceiverList[i].m_delay, m_ReceiverList[i].m_parameter, traceDepth));		
					}
					else if (m_ReceiverList[i].m_Reset2Stop == true) {
						StartCoroutine(DelayTrigger(m_ReceiverList[i].m_receiver, m_ReceiverList[i].m_delay, m_ReceiverList[i].m_parameter, traceDepth));		
					}
					else if (m_ReceiverList[i].m_Reset2Reset == true) {
						StartCoroutine(DelayTrigger(m_ReceiverList[i].m_receiver, m_ReceiverList[i].m_delay, m_ReceiverList[i].m_parameter, traceDepth));		
					}
				}
			}
		}
	}

	protected IEnumerator DelayTrigger(Interactor target, float delay, int param, int traceDepth) {
        // Any positive parameter enables, and zero or negative disables. m_isReady takes that
        // value at once, before any delay.
        bool bParam = param>0 ? true : false;
        
		// prevent easy flickering...
		m_isReady = bParam;
		
		// stop infinite cycling or reset if no syncs are left
		if (traceDepth < c_maxTraceDepth && target.CheckSyncronizedInteractables()) {
			if (delay > 0) {
				yield return new WaitForSeconds(delay);
			}
			
			if (m_enableDebugLog) {
				Debug.Log(((bParam)?"En":"Dis")+"abling interactor '"+target.m_name+"' from '"+m_name+"' after delay: "+delay);
			}
			
			if (bParam) {
				target.Enable();
			}
			else {
				target.Disable();
			}
			
			// Every Collider on the target follows the same flag, so a disabled target no longer
			// takes part in collisions or trigger contacts.
			Collider[] cs = target.GetComponents<Collider>();
			foreach(Collider c in cs) {
				c.enabled = (bParam);
			}
		}
		
		// Ends the coroutine after its single action.
		yield return true;
	}
}
