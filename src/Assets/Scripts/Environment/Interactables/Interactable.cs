/**
 * @brief   This class handles interactions triggered on Interactables. Always sent from the childs not the main.
 */

using UnityEngine;
using System.Collections;

[System.Serializable]
public class InteractableTargetGroup
{
	public InteractableTarget[] targets;
}

/// <summary>
/// One outgoing link. Each X2Y flag means that when this object receives command X, the receiver
/// gets command Y. By default each command is passed on as itself only.
/// </summary>
[System.Serializable]
public class InteractableTarget
{
	public Interactable m_receiver;           // The target data to chained Interactable Controller
	public int m_parameter;                   // Traget parameter
	public float m_delay;                     // Delay between commands
	public bool m_Start2Stop = false;         // Bool set for allowable transitions
	public bool m_Start2Reset = false;
	public bool m_Stop2Start = false;
	public bool m_Stop2Reset = false;
	public bool m_Reset2Start = false;
	public bool m_Reset2Stop = false;
	public bool m_Start2Start = true;
	public bool m_Stop2Stop = true; 
	public bool m_Reset2Reset = true;
}

public abstract class Interactable: InteractionBase
{
	// Depth of trace
	protected const int c_maxTraceDepth = 20;
	
	// Update linked gameobjects
	public Interactable[] m_updateReceiver;
	
	protected bool m_playing = false;

	/// <summary>Status of interactable. Play, Stop, Reset buttons can be used to trigger on entrance only if target is all on Ready state.</summary>
	private bool m_IsReady = true;
	/// <summary>
	/// Derived classes change readiness through this property. Outside code can only read it,
	/// through IsReady.
	/// </summary>
	protected bool m_isReady
	{
		get{ return m_IsReady; }
		set{ m_IsReady = value; }
	}
	public bool IsReady
	{
		get{ return m_isReady; }
	}

	// Check for syncronized Interactables
	public bool CheckSyncronizedInteractables()
	{
		// True only when every entry is ready. An empty m_OnlyWhenReady gives true.
		foreach (Interactable interactable in m_OnlyWhenReady) 
		{
			if(!interactable.IsReady)
			{
				return false;
			}
		}
		
		return true;
	}

	// awake called on derived (only when override is called on derived from void OnAwake())
	protected override void OnAwake()
	{
		// Logging stays on only if it is enabled both on this object and globally in GameManager.
		m_enableDebugLog = m_enableDebugLog && GameManager.DebugEnabled;
		
		base.OnAwake();
	}

	public virtual void InteractablePlay(int param, int traceDepth)
	{
		Used();

		if(m_enableDebugLog)
		{
			Debug.Log(Helper.GetDebugFrame() + "InteractablePlay -> " + gameObject.name + " / " + m_name + " with param: " + param, this);
		}

		// Each receiver gets its own coroutine, so links with different delays run independently.
		// Null receivers are skipped.
		for(int i = 0; i < m_linkedReceiverList.Length; i++)
		{
			// Do all play triggers
			if(m_linkedReceiverList[i].m_receiver != null)
			{
				// Select play on trigger type
				PlayOnTrigger pot = PlayOnSelection(m_linkedReceiverList[i], PlayOnTrigger.Play);
				
				// Send delayed PlayOnTrigger chain
				StartCoroutine(DelayedTrigger(m_linkedReceiverList[i].m_receiver, m_linkedReceiverList[i].m_delay, m_linkedReceiverList[i].m_parameter, pot, traceDepth));
			}
		}
	}

	public virtual void InteractableStop(int traceDepth)
	{
		Used();

		if(m_enableDebugLog)
		{
			Debug.Log(Helper.GetDebugFrame() + "InteractableStop -> " + gameObject.name + "/" + m_name, this);
		}

		// Same fan-out as InteractablePlay, with each link's flags applied to Stop.
		for(int i = 0; i < m_linkedReceiverList.Length; i++)
		{
			// Do all other triggers
			if(m_linkedReceiverList[i].m_receiver != null)
			{
				// Select play on trigger type
				PlayOnTrigger pot = PlayOnSelection(m_linkedReceiverList[i], PlayOnTrigger.Stop);
			
				// Send delayed PlayOnTrigger chain
				StartCoroutine(DelayedTrigger(m_linkedReceiverList[i].m_receiver, m_linkedReceiverList[i].m_delay, m_linkedReceiverList[i].m_parameter, pot, traceDepth));
			}
		}
	}

	public virtual void InteractableReset(int traceDepth)
	{
		Used();

		if(m_enableDebugLog)
		{
			Debug.Log(Helper.GetDebugFrame() + "InteractableReset -> " + gameObject.name, this);
		}

		for(int i = 0; i < m_linkedReceiverList.Length; i++)
		{
			// Do all other triggers
			if(m_linkedReceiverList[i].m_receiver != null)
			{
				// Select play on trigger type
				PlayOnTrigger pot = PlayOnSelection(m_linkedReceiverList[i], PlayOnTrigger.Reset);
			
				// Send delayed PlayOnTrigger chain
				StartCoroutine(DelayedTrigger(m_linkedReceiverList[i].m_receiver, m_linkedReceiverList[i].m_delay, m_linkedReceiverList[i].m_parameter, pot, traceDepth));
			}
		}
	}

    public virtual void InteractableDrag(float dX, float dY)
    {
		// Derived optional call!
    }

	public virtual void InteractableUpdate(int traceDepth)
	{
		// Call all registered updators (up to the maximum trace depth)
		for(int i = 0; i < m_updateReceiver.Length && traceDepth < c_maxTraceDepth; i++)
		{
			if(m_enableDebugLog)
			{
				Debug.Log(Helper.GetDebugFrame() + "InteractableUpdate -> " + gameObject.name + " -> calls " + m_updateReceiver[i], this);
			}
			m_updateReceiver[i].InteractableUpdate(traceDepth+1);
		}
	}
	
	/// <summary>
	/// Bit flags, so one link can fire several commands. The values 1, 2 and 4 match the legend in
	/// the DelayedTrigger warning.
	/// </summary>
	protected enum PlayOnTrigger
	{
		None = 0,
		Play = (1 << 0),
		Stop = (1 << 1),
		Reset = (1 << 2)
	}
	
	/// <summary>
	/// Example: Play arriving on a link with m_Start2Start and m_Start2Stop set returns Play | Stop
	/// (3). An inputMode with no case returns None.
	/// </summary>
	protected PlayOnTrigger PlayOnSelection(InteractableTarget target, PlayOnTrigger inputMode)
	{
		PlayOnTrigger pot = PlayOnTrigger.None;
		// Select play on trigger type

		switch(inputMode)
		{
			case PlayOnTrigger.Play: // PLAY
				if(target.m_Start2Start)
				{
					pot |= PlayOnTrigger.Play;
				}
				if(target.m_Start2Stop)
				{
					pot |= PlayOnTrigger.Stop;
				}
				if(target.m_Start2Reset)
				{
					pot |= PlayOnTrigger.Reset;
				}
				break;
				
			case PlayOnTrigger.Stop: // STOP
				if(target.m_Stop2Start)
				{
					pot |= PlayOnTrigger.Play;
				}
				if(target.m_Stop2Stop)
				{
					pot |= PlayOnTrigger.Stop;
				}
				if(target.m_Stop2Reset)
				{
					pot |= PlayOnTrigger.Reset;
				}
				break;
				
			case PlayOnTrigger.Reset:// RESET
				if(target.m_Reset2Start)
				{
					pot |= PlayOnTrigger.Play;
				}
				if(target.m_Reset2Stop)
				{
					pot |= PlayOnTrigger.Stop;
				}
				if(target.m_Reset2Reset)
				{
					pot |= PlayOnTrigger.Reset;
				}
				break;
		}
		return pot;
	}
	
	protected IEnumerator DelayedTrigger(Interactable target, float delay, int param, PlayOnTrigger pot, int traceDepth)
	{
		// The target's readiness is checked when the trigger is scheduled, not again after the
		// wait.
		if(traceDepth < c_maxTraceDepth)
		{
			// Trigger only if the target's synchronized interactables are ready
			if(target.CheckSyncronizedInteractables())
			{
				if(delay > 0f)
				{
					// After a delay the depth restarts at 1, so the 20-hop limit only bounds
					// chains of undelayed links. A cycle that contains a delay keeps running.
					yield return new WaitForSeconds(delay);
					
					// Trace depth is reset because of invocation delay!
					traceDepth = 1;
				}
				
				// When several bits are set, commands run in the fixed order Play, Stop, Reset.
				if((pot & PlayOnTrigger.Play) == PlayOnTrigger.Play)
				{
					target.InteractablePlay(param, traceDepth+1);
				}
				if((pot & PlayOnTrigger.Stop) == PlayOnTrigger.Stop)
				{
					target.InteractableStop(traceDepth+1);
				}
				if((pot & PlayOnTrigger.Reset) == PlayOnTrigger.Reset)
				{
					target.InteractableReset(traceDepth+1);
				}
			}
		}
		else if(Application.isEditor)
		{
			Debug.LogWarning(Helper.GetDebugFrame() + " --- TRACE DEPTH REACHED: " + traceDepth + " (" +m_name + " -> " + pot + "(1 play, 2 stop, 4 reset)  -> " + target.m_name + ")", this);
		}
		yield break;
	}
}
