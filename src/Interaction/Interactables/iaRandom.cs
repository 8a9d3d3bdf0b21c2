using UnityEngine;

[AddComponentMenu("Interaction/Random")]
public class InteractableRandom : Interactable {
	[HideInInspector] public InteractableTargetGroup[] m_RandomReceiverList;
	[HideInInspector] public float[] m_probability;
	public int m_multiShot = 1;
	public bool m_playOnStart = false;
	public int m_preventRetriggerElements = 0; // list size to prevent random from picking an elment from the last N triggers

	float[] m_normalizedProbability;
	int []m_receiverIndex;
	bool m_normalized = false;
	
	int[] m_lastTriggeredIndex;
	int m_lastTriggerArrayIndex;
	
	bool m_initialized = false;
	
	// play on start
	protected override void OnAwake () {
		if (m_playOnStart) {
			InteractablePlay(0, 0);
		}
		Initialize();
		base.OnAwake();
	}

	void Initialize() {
		if (!m_initialized) {
			if (m_preventRetriggerElements < 0) {
				// A negative setting blocks every receiver except one: all but the current pick
				// were triggered recently.
				m_preventRetriggerElements = m_RandomReceiverList.Length-1;
			}
			m_lastTriggerArrayIndex = 0;
			// Ring buffer of recent picks, pre-filled with -1 so no real index matches before it
			// fills.
			m_lastTriggeredIndex = new int[m_preventRetriggerElements];
			for (int i=0; i < m_lastTriggeredIndex.Length; i++) {
				m_lastTriggeredIndex[i] = -1;
			}
		}
		m_initialized = true;
	}
	
	// calculate new indices for the receivers
	bool NextReceiverIndex() {
		Initialize();
		
		bool fallBackMode = false;
		int fallbackIndex = 0;
		
		if (m_RandomReceiverList.Length < 1) {
			return false;
		}

		// allowed many shots, as long as there are still some receivers left (cannot trigger one gameobject multiple times at once!)
		m_receiverIndex = new int[Mathf.Min(m_multiShot, m_RandomReceiverList.Length)];
		
		// for every index to be prepared, the value is -1, so noone checks repeatly on the same slot
		for (int i=0; i < m_receiverIndex.Length; i++) {
			m_receiverIndex[i] = -1;
		}
		
		// Normalized only once, so later changes to m_probability are not picked up.
		if (!m_normalized) {
			float sumprobability = 0.0f;
			float accuprobability = 0.0f;
			for (int  i=0; i<m_probability.Length; i++) {
				sumprobability += m_probability[i];
			}
			m_normalizedProbability = new float[m_probability.Length];
			
			// generate prefix sum sequence (1,2,2,5,6 becomes 1,3,5,10,16 for including any range)
			for (int  i=0; i<m_probability.Length; i++) {
				// Cumulative share of the total. Example: 1,2,2,5,6 gives 0.0625, 0.1875, 0.3125,
				// 0.625, 1.0.
				accuprobability += m_probability[i] * 1.0f / sumprobability;
				m_normalizedProbability[i] = accuprobability;
			}
			m_normalized = true;
		}
		
		// now we roll the dice!
		int loopsafecounter = 0;
		for (int j=0; j < m_receiverIndex.Length; j++) {
			// roll the dice, pick pseudo float value
			float rnd = Random.Range(0,1.0f);
			
			for (int i=0; i<m_normalizedProbability.Length; i++)  {
				// rnd is in [0,1), so the first cumulative value above it picks the slot.
				if (rnd < m_normalizedProbability[i] || fallBackMode) {
					// something was picked!
					if (!fallBackMode) {
						m_receiverIndex[j] = i; // pick current item
					}
					else {
						m_receiverIndex[j] = fallbackIndex;
						fallbackIndex = (fallbackIndex + 1) % m_RandomReceiverList.Length;
					}
					// maybe this is an index already used in this loop? then try again...
					int preCheckJ = j;
					for (int k=0; k < j; k++) {
						if (m_receiverIndex[k] == m_receiverIndex[j]) {
							// Stepping j back makes the outer loop retry this slot. At j -1 it
							// restarts from slot 0.
							j--;
							j = Mathf.Max(j, -1);
							break;
						}
					}
					
					// or still in the last X element list (which will prevent this item from being picked if it was judt triggered)
					if (j==preCheckJ) {
						for (int k=0; k < m_lastTriggeredIndex.Length; k++) {
							if (m_receiverIndex[j] == m_lastTriggeredIndex[k]) {
								j--;
								j = Mathf.Max(j, -1);
								break;
							}
						}
					}
					
					
					//yet another check:
					// if these last checks didn't force a reroll, we've found the right one,
					// and we can add it to the preventList
					// NOTE: this is done here the thirs time on purpose  -- it has to try a new item
					// until it's found a element that is not in the list, of recently used items
					if (j==preCheckJ) {
						AddToPreventList(m_receiverIndex[j]);
					}
					break; // escape for()-loop of choosing the right item  (NOTE: not the current for()-loop on j!) 
				}
			}
			
			loopsafecounter++;
			// After N*M*4 attempts, picks cycle through indices in order instead of randomly. With
			// m_preventRetriggerElements at zero this count is never reached.
			if (loopsafecounter == m_receiverIndex.Length*m_preventRetriggerElements*4) {
				fallBackMode = true;
				Debug.LogWarning("Random fallback mode...", this);
				// in even more extreme cases where multiple samples cannot be picked anymore
				// the samples will just be ignored
			}
			// Hard cap. Example: 2 shots and 3 blocked elements give fallback at 24 attempts and
			// abort after 31; then no receiver fires.
			if (loopsafecounter > m_receiverIndex.Length*Mathf.Max(1, m_preventRetriggerElements)*5+1) {
				Debug.LogError("Skipping elements in random selection, to prevent stalling the application", this);
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Circular write that overwrites the oldest entry.
	/// </summary>
	void AddToPreventList(int index) {
		if (m_preventRetriggerElements > 0) {
			m_lastTriggeredIndex[m_lastTriggerArrayIndex] = index;
			m_lastTriggerArrayIndex++;
			if ( m_lastTriggerArrayIndex >= 
				 m_lastTriggeredIndex.Length) {
				m_lastTriggerArrayIndex = 0;
			}
		}
	}
	
	// switch over to next in list...
	public override void InteractablePlay(int param, int traceDepth) {
		if (NextReceiverIndex()) {
			for (int i=0; i < m_receiverIndex.Length; i++) {
				for (int j=0; j < m_RandomReceiverList[m_receiverIndex[i]].targets.Length; j++) {
					if (m_RandomReceiverList[m_receiverIndex[i]].targets[j].m_receiver != null) {
						PlayOnTrigger triggerType = PlayOnSelection(m_RandomReceiverList[m_receiverIndex[i]].targets[j], PlayOnTrigger.Play);
						StartCoroutine(DelayedTrigger(m_RandomReceiverList[m_receiverIndex[i]].targets[j].m_receiver, m_RandomReceiverList[m_receiverIndex[i]].targets[j].m_delay, m_RandomReceiverList[m_receiverIndex[i]].targets[j].m_parameter, triggerType, traceDepth));
					}
				}
			}
		}
		base.InteractablePlay(param, traceDepth);
	}

	public override void InteractableStop(int traceDepth) {
		StopAllCoroutines();
		// Stop draws a fresh random set rather than reusing the last played one, and records it in
		// the prevent list.
		if (NextReceiverIndex()) {
			for (int i=0; i < m_receiverIndex.Length; i++) {
				for (int j=0; j < m_RandomReceiverList[m_receiverIndex[i]].targets.Length; j++) {
					if (m_RandomReceiverList[m_receiverIndex[i]].targets[j].m_receiver != null) {
						PlayOnTrigger triggerType = PlayOnSelection(m_RandomReceiverList[m_receiverIndex[i]].targets[j], PlayOnTrigger.Stop);
						StartCoroutine(DelayedTrigger(m_RandomReceiverList[m_receiverIndex[i]].targets[j].m_receiver, m_RandomReceiverList[m_receiverIndex[i]].targets[j].m_delay, m_RandomReceiverList[m_receiverIndex[i]].targets[j].m_parameter, triggerType, traceDepth));
					}
				}
			}
		}
		base.InteractableStop(traceDepth);	
	}

	public override void InteractableReset (int traceDepth) {
		base.InteractableReset(traceDepth);
	}
}
