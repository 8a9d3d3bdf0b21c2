/*
 * Forwards each Play or Stop to one group of targets, picked from a list by an index that advances
 * on every call. A positive parameter picks a group by its 1-based number, and zero picks the next
 * one. Each target with a receiver is fired through a delayed coroutine. Reset rewinds the index
 * so the next call starts at the first group.
 */
using UnityEngine;

[AddComponentMenu("Interaction/Sequence")]
public class InteractableSequencer : Interactable {
	[HideInInspector] public InteractableTargetGroup[] m_SequenceReceiverList;
	public enum PlayMode {Loop, WaitForReset};
	public PlayMode m_playMode = PlayMode.Loop;
	/// <summary>
	/// -1 means no group has played yet, so the next default advance selects index 0.
	/// </summary>
	int m_receiverIndex = -1;
	
	// switch over to next in list...
	// NOTE: NOT THREAD SAFE!
	bool NextReceiverIndex(int seqSel) {
		if (m_SequenceReceiverList.Length < 1) {
			return false;
		}
		if (seqSel > 0)	{ // 0 is default param -> means pick next
			if (seqSel <= m_SequenceReceiverList.Length) {
				// For example, seqSel 3 selects index 2.
				m_receiverIndex = seqSel - 1;
			}
			else {
				Debug.LogWarning("Invalid sequence number #" + seqSel + ". Skipping...", this);
				return false;
			}
		}
		else {
			m_receiverIndex++;
			if (m_receiverIndex < 0) {
				m_receiverIndex = 0;
			}
			if (m_receiverIndex >= m_SequenceReceiverList.Length) {
				if (m_playMode == PlayMode.Loop) {
					m_receiverIndex = 0;
				}
				else { //  PlayMode.WaitForReset
					// The index is left past the end, so every later default call fails until
					// Reset sets it back to -1.
					return false;
				}
			}
		}
		return true;
	}
	
	public override void InteractablePlay(int param, int traceDepth) {
		if (NextReceiverIndex(param)) {
			for (int i=0; i < m_SequenceReceiverList[m_receiverIndex].targets.Length; i++) {
				if (m_SequenceReceiverList[m_receiverIndex].targets[i].m_receiver != null) {
					PlayOnTrigger triggerType = PlayOnSelection(m_SequenceReceiverList[m_receiverIndex].targets[i], PlayOnTrigger.Play);
					StartCoroutine(DelayedTrigger(m_SequenceReceiverList[m_receiverIndex].targets[i].m_receiver, m_SequenceReceiverList[m_receiverIndex].targets[i].m_delay, m_SequenceReceiverList[m_receiverIndex].targets[i].m_parameter, triggerType, traceDepth));
				}
			}
		}
		base.InteractablePlay(param, traceDepth);
	}

	public override void InteractableStop(int traceDepth) {
		// Pending delayed triggers are cancelled, and then Stop also advances to the next group
		// and fires it with a Stop request.
		StopAllCoroutines();
		if (NextReceiverIndex(0)) {
			for (int i=0; i < m_SequenceReceiverList[m_receiverIndex].targets.Length; i++) {
				if (m_SequenceReceiverList[m_receiverIndex].targets[i].m_receiver != null) {
					PlayOnTrigger triggerType = PlayOnSelection(m_SequenceReceiverList[m_receiverIndex].targets[i], PlayOnTrigger.Stop);
					StartCoroutine(DelayedTrigger(m_SequenceReceiverList[m_receiverIndex].targets[i].m_receiver, m_SequenceReceiverList[m_receiverIndex].targets[i].m_delay, m_SequenceReceiverList[m_receiverIndex].targets[i].m_parameter, triggerType, traceDepth));
				}
			}
		}
		base.InteractableStop(traceDepth);
	}

	public override void InteractableReset (int traceDepth) {
		m_receiverIndex = -1;
		base.InteractableReset(traceDepth);
	}
}
