/*
 * Registers this object's collider with the InputManager as GUI input for m_guiCamera, then turns
 * it on or off there through Enable and Disable rather than through the collider component.
 */
using UnityEngine;

public class RegisterGUICollider : MonoBehaviour
{
    public Camera   m_guiCamera     = null;
    public bool     m_autoEnable    = true;

    void Start()
    {
        Register();
        // The collider component itself stays off; its activity is tracked by the InputManager.
        collider.enabled = false;
        if (m_autoEnable)
        {
            Enable();
        }
    }

    public void Register()
    {
        if (collider != null && m_guiCamera != null)
        {
            InputManager.GetInstance().RegisterGUICollider(collider, m_guiCamera);
        }
        else
        {
            Debug.LogWarning("Cannot register GUICollider, missing reference!", this);
        }
    }

    public void Enable()
    {
        InputManager.GetInstance().SetGUIColliderActivity(collider, true);
    }

    public void Disable()
    {
        InputManager.GetInstance().SetGUIColliderActivity(collider, false);
    }
}
