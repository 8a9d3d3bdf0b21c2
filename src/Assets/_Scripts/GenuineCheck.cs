using UnityEngine;

/// <summary>
/// Logs whether the genuine check is available and its result
/// </summary>
public class GenuineCheck : MonoBehaviour
{   
	/// <summary>
	/// Application.genuine is meaningful only when genuineCheckAvailable is true.
	/// </summary>
	void Start ()
	{
		Debug.Log("Genuine Check available: " + Application.genuineCheckAvailable);
		Debug.Log("Genuine Check: " + Application.genuine);
	}
}
