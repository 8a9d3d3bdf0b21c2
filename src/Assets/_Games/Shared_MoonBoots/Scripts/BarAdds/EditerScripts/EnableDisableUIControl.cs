/*
 * Enables or disables one sprite control, but only when the requested id appears in m_IDs; an
 * unlisted id or a missing control leaves it unchanged.
 */
using UnityEngine;

public class EnableDisableControl : MonoBehaviour {

	public AutoSpriteControlBase m_control;
	
	
	public string[] m_IDs;
	
	
	public void EnableUIControls(string id)
	{
		if (m_control != null)
		{
			for (int i = 0; i < m_IDs.Length; i++)
			{
				if (m_IDs[i] == id)
				{
					m_control.controlIsEnabled = true;
					break;
				}
			}
		}
	}
	
	public void DisableUIControls(string id)
	{
		if (m_control != null)
		{
			for (int i = 0; i < m_IDs.Length; i++)
			{
				if (m_IDs[i] == id)
				{
					m_control.controlIsEnabled = false;
					break;
				}
			}
		}
	}
}
