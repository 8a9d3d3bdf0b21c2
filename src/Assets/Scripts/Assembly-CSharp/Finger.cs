/*
 * Plain data for one touch: current and press positions, movement, an ID that defaults to -1,
 * click state, camera-control flag and linked interactor.
 */
using UnityEngine;

public class Finger
{
    public float m_positionX;
    public float m_positionY;
    public float m_clickPositionX;
    public float m_clickPositionY;
    public float m_movementX;
    public float m_movementY;
    public int m_fingerID = -1;
    public InputManager.ClickState m_state;
    public bool m_hasCameraControl;
    public Interactor m_interactorLink;
}
