/*
 * Turns press, release and drag input into Activate, Deactivate and Drag calls on a concrete
 * subclass, chosen by the trigger mode. Each input method first calls Used() and then does nothing
 * more while m_enabled is false. InteractorTarget holds a receiver with a parameter, a delay and
 * flags that pair start, stop and reset events, and InteractorTargetGroup holds arrays of them.
 * Only the toggle modes track on/off state, in m_isActive.
 */
using UnityEngine;


[System.Serializable]
public class InteractorTarget
{
	public Interactor m_receiver;
	public int m_parameter;
	public float m_delay;
	/// <summary>
	/// By default only the three same-name pairings are on: Start2Start, Stop2Stop and Reset2Reset.
	/// </summary>
	public bool m_Start2Start = true;
	public bool m_Start2Stop;
	public bool m_Start2Reset;
	public bool m_Stop2Start;
	public bool m_Stop2Stop = true;
	public bool m_Stop2Reset;
	public bool m_Reset2Start;
	public bool m_Reset2Stop;
	public bool m_Reset2Reset = true;
}


[System.Serializable]
public class InteractorTargetGroup
{
    public InteractorTarget[] targets;
}



/// <summary>
/// The interactor. Every interaction will begin at the interactor the player directly interactes with.
/// </summary>
public abstract class Interactor : InteractionBase
{
	public enum TriggerMode
	{
		ActivateOnPress = 0,
		ActivateOnRelease = 1,
		DeactivateOnPress = 2,
		DeactivateOnRelease = 3,
		ToggleOnPress = 4,
		ToggleOnRelease = 5,
		WhilePressed = 6
	}
	
	/// <summary>
	/// Only the two toggle modes read and flip this flag; every other mode leaves it as it is.
	/// </summary>
	protected bool m_isActive = false;
	public TriggerMode m_triggerMode = TriggerMode.ActivateOnRelease;
	public bool m_enabled = true;
	
	protected float m_inputDeltaX;
	protected float m_inputDeltaY;

	protected abstract void Activate();
	protected abstract void Deactivate(bool directHit);
	protected abstract bool Drag();


	/// <summary>
	/// Returns false at the first entry of m_OnlyWhenReady that is not ready; an empty collection
	/// gives true.
	/// </summary>
	public bool CheckSyncronizedInteractables()
	{
		foreach (Interactable inter in m_OnlyWhenReady)
		{
			if (!inter.IsReady)
				return false;
		}
		
		return true;
	}


	public void Enable()
	{
		m_enabled = true;
	}
	public void Disable()
	{
		m_enabled = false;
	}


	/// <summary>
	/// Stores the deltas for the subclass's Drag to read and returns Drag's result, or false while
	/// disabled.
	/// </summary>
	public bool InputDrag(float x, float y)
	{
		Used();
		
		if (m_enabled)
        {
			m_inputDeltaX = x;
			m_inputDeltaY = y;
            return Drag();
        }
        else
        {
            return false;
        }
	}


	public void InputPressed()
	{
		Used();
		
		if (m_enabled)
        {
            // WhilePressed activates here and deactivates on any release, whether or not it is a
            // direct hit.
            if (m_triggerMode == TriggerMode.ActivateOnPress || m_triggerMode == TriggerMode.WhilePressed)
            {
                Activate();
            }
            else if (m_triggerMode == TriggerMode.ToggleOnPress)
            {
                if(!m_isActive)
                    Activate();
                else
                    Deactivate(true);

                // The flag flips after the call, so Activate or Deactivate still sees the state
                // from before the toggle.
                m_isActive = !m_isActive;
            }
            else if (m_triggerMode == TriggerMode.DeactivateOnPress)
            {
                Deactivate(true);
            }
        }
	}


	public void InputReleased(bool directHit)
	{
		Used();
		
        if (m_enabled)
        {
            if (m_triggerMode == TriggerMode.WhilePressed)
            {
                // This is the only branch that passes directHit through; the others always pass
                // true.
                Deactivate(directHit);
            }
            else if (directHit)
            {
                if (m_triggerMode == TriggerMode.ActivateOnRelease)
                {
                    Activate();
                }
                else if (m_triggerMode == TriggerMode.ToggleOnRelease)
                {
                    if (!m_isActive)
                        Activate();
                    else
                        Deactivate(true);

                    m_isActive = !m_isActive;
                }
                else if (m_triggerMode == TriggerMode.DeactivateOnRelease)
                {
                    Deactivate(true);
                }
            }
        }
	}
}
