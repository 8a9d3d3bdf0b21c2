/*
 * Drives the object's Y position from m_animCurve, evaluated at the seconds elapsed since Start,
 * leaving X and Z unchanged.
 */
using UnityEngine;

/// <summary>
/// DEPRECATED: Old effect for later game levels.
/// </summary>
public class IntroCameraAnimation : MonoBehaviour
{
	public AnimationCurve m_animCurve;

	private float m_progress						= 0.0f;
	private float m_startTime						= 0.0f;
	
	private Transform m_transform					= null;


    void Start()
    {
		if(m_animCurve == null)
			Debug.LogError("Missing animation curve!!", this);
		
		this.m_transform = transform;
		this.m_startTime = Time.time;
    }
 
    void Update()
    {
		float currTime = Time.time - m_startTime;
		// Progress is elapsed time over the last key's time, so the curve needs at least one key.
		m_progress = currTime / m_animCurve.keys[m_animCurve.length - 1].time;
		
		this.m_transform.position 
					= new Vector3(this.m_transform.position.x,
									m_animCurve.Evaluate(currTime),
									this.m_transform.position.z);
    }
}
