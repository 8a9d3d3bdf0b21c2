/*
 * Spins the object around its own position on m_axis at m_rotSpeed degrees per second after Play.
 * Stop halts the spin, and Reset leaves the current rotation as it is.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Interaction/Object Rotation")]
public class InteractableObjectRotation : Interactable
{
    public float m_rotSpeed = 30;
    public bool m_playOnStart = false;
    public Vector3 m_axis;

    private Transform m_transform;

    private void CacheComponents()
    {
        m_transform = transform;
    }

    protected override void OnAwake()
    {
        CacheComponents();
        base.OnAwake();
    }

    void Start()
    {
        // An axis whose squared length is below 0.01 falls back to the forward axis.
        if (m_axis.sqrMagnitude < 0.01)
        {
            m_axis = Vector3.forward;
        }

        if (m_playOnStart)
        {
            InteractablePlay(0, 1);
        }
    }

    public override void InteractablePlay(int param, int traceDepth)
    {
        // Ending earlier coroutines first keeps repeated Plays from stacking spins. This also ends
        // any other coroutine running on this component.
        StopAllCoroutines();
        StartCoroutine(Rotate());

        base.InteractablePlay(param, traceDepth);
    }

    public override void InteractableStop(int traceDepth)
    {
        StopAllCoroutines();

        base.InteractableStop(traceDepth);
    }

    public override void InteractableReset(int traceDepth)
    {
        base.InteractableReset(traceDepth);
    }

    IEnumerator Rotate()
    {
        while (true)
        {
            // The step is scaled by frame time, so at the default 30 a full turn takes 12 seconds.
            m_transform.RotateAround(m_transform.position, m_axis, m_rotSpeed * Time.deltaTime);
            yield return null;
        }
    }
}
