/*
 * Publishes the version string set in the inspector through a static property, which is filled in
 * when the component wakes.
 */
using UnityEngine;

public class SetAppVersion : MonoBehaviour {

    public string m_version;
    private static string s_version;

    public DeviceSelector.GraphicsDeviceFamily m_deviceFamily;

    /// <summary>
    /// Returns null until some instance's Awake has run, and if several instances exist, the last
    /// one to wake sets the value.
    /// </summary>
    public static string GetAppVersion
    {
        get { return s_version; }
    }

	void Awake () {
        s_version = m_version;
	}

}
