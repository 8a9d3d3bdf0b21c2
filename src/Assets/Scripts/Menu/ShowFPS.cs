/*
 * Keeps an exponentially smoothed frame-rate estimate in m_smoothFPS, and removes itself outside
 * the editor unless debug mode is on.
 */
using UnityEngine;

public class ShowFPS : MonoBehaviour {
	
	float lastTime;
	public float m_smoothValue = 20;
	float m_smoothFPS = 1;
	
	void Start()
	{
		if(!Application.isEditor && !GameManager.DebugEnabled)
		{
			Debug.Log ("Removing ShowFPS", this);
			Destroy (this);
		}
	}
	void Update () {
		
		// Each frame moves 1/m_smoothValue of the way toward the instant rate; with 20, a jump
		// from 30 to 60 fps lifts the estimate to 31.5.
		m_smoothFPS = Mathf.Lerp (m_smoothFPS, 1 / (Time.realtimeSinceStartup - lastTime), 1/m_smoothValue);
		lastTime = Time.realtimeSinceStartup;
	}	
}
