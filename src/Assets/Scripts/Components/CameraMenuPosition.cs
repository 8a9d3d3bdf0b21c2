/*
 * Keeps one main-camera pose in static fields, shared by all callers. StorePosition captures it,
 * and RestoreLastPosition writes it back, logging an error instead when nothing was stored or no
 * main camera exists.
 */
using UnityEngine;

/// <summary>
/// This component enables the ability to save the main camera's position and rotation and to restore it later.
/// </summary>
public class CameraMenuPosition : MonoBehaviour
{
    /// <summary>
    /// Stays false until a StorePosition call finds a main camera.
    /// </summary>
    static private bool isSet = false;
    static private Vector3 s_position;
    static private Quaternion s_rotation;

    public static void StorePosition()
    {
        if(Camera.main != null)
        {
            s_position = Camera.main.transform.position;
            s_rotation = Camera.main.transform.rotation;
            isSet = true;
        }
		else
		{
			Debug.LogError("Cannot store camera position, because no main camera was found!");
		}
    }

    public static void RestoreLastPosition()
    {
        if(isSet)
		{
			if(Camera.main != null)
			{
				Camera.main.transform.position = s_position;
				Camera.main.transform.rotation = s_rotation;
			}
			else
			{
				Debug.LogError("Cannot restore camera position, because no main camera was found!");
			}
		}
		else
		{
			Debug.LogError("Cannot restore camera position, because it has not been stored before!");
		}
    }
}
