/*
 * Each frame, copies the device's physical orientation to the screen orientation. Flags can block
 * landscape or portrait turns.
 */
using UnityEngine;

public class iOSRotation : MonoBehaviour {
	public bool m_showAutorotateBorder;
	public bool m_disablePortrait;
	public bool m_disableLandscape;
	
	public int frames;
	
	public int currentDocHeight;
	public int currentDocWidth;

	void Awake () {
		UpdateRotation ();
	}
	
	void Update () {			
		UpdateRotation ();
	}

	/// <summary>
	/// Face-up, face-down and unknown device orientations match no branch, so the screen keeps its
	/// current orientation.
	/// </summary>
	void UpdateRotation() {
		//check for device orientation only if not disabled.
		if(!m_disableLandscape){
			if(Input.deviceOrientation == DeviceOrientation.LandscapeRight)
				Screen.orientation = ScreenOrientation.LandscapeRight;
			
			else if(Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
				Screen.orientation = ScreenOrientation.LandscapeLeft;
		}
		
		// The device reports one orientation at a time, so at most one branch assigns per call.
		if(!m_disablePortrait){
			if(Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown)
				Screen.orientation = ScreenOrientation.PortraitUpsideDown;
			
			else if(Input.deviceOrientation == DeviceOrientation.Portrait)
				Screen.orientation = ScreenOrientation.Portrait;
		}
	}
}
