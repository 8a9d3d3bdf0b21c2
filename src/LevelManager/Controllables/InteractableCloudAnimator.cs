/*
 * Drifts a cloud sideways at a steady speed while it bobs on a sine wave, and wraps it from one
 * horizontal edge to the other; drags add to its speed. OnAwake caches the transform and
 * rigidbody, Start orders the two X bounds and records the rest height and depth, and Update eases
 * both speeds every frame. Whether a Rigidbody was found picks the mode. Without one, Update moves
 * the transform itself; with one, it only clamps the speeds and wraps the position.
 */
using UnityEngine;

[AddComponentMenu("Interaction/Dragable Cloud Animation")]
public class InteractableCloudAnimator : Interactable
{
    public float m_speed = .2f;
    public float m_limitX = -10f;
    public float m_respawnX = 10f;

    public float m_sineAmplitude = .2f;
    public float m_sineFrequency = .5f;

    private float m_sineOffset;
    /// <summary>
    /// Rest height and depth taken in Start: Y bobs around m_startY, and Z is held at m_startZ,
    /// also when the rigidbody path wraps the position.
    /// </summary>
    private float m_startY, m_startZ;

    private const float c_rigidbodyDrag = 3f;
    private const float c_rigidbodyReturnZ = 2.75f;
    private const float c_rigidbodyReturnY = 10f;
    private const float c_normalizedXSpeedTime = 5f;
    private const float c_normalizedYSpeedTime = 7f;
    private const float c_dragAccFactor = 20000f;
    private const float c_maxSpeed = 600f;

    private const float c_inputNonlinearity = 1.4f;

    private float m_currentSpeedX = 0f;
    private float m_currentSpeedY = 0f;

    private Rigidbody m_rigidbody;
    private Transform m_transform;

    private void CacheComponents()
    {
        // The rigidbody property may be null, and Start and Update then take the transform-only
        // path.
        m_rigidbody = rigidbody;
        m_transform = transform;
    }

    protected override void OnAwake()
    {
        CacheComponents();
        base.OnAwake();
    }

    void Start()
    {
        // Swaps the bounds so that m_limitX is the larger, which both wrap tests rely on; the
        // defaults -10 and 10 become limit 10 and respawn -10.
        if (m_limitX < m_respawnX)
        {
            float temp = m_limitX;
            m_limitX = m_respawnX;
            m_respawnX = temp;
        }

        // A random phase within about one full sine period keeps several clouds from bobbing in
        // step.
        m_sineOffset = Random.Range(0, 6.28f);
        m_startY = m_transform.position.y;
        m_startZ = m_transform.position.z;
        
        // Sets the body up to float: no gravity, no rotation, drag 3 to slow it, and a zero
        // inertia tensor.
        if (m_rigidbody != null)
        {
            m_rigidbody.useGravity = false;
            m_rigidbody.isKinematic = false;
            m_rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
            m_rigidbody.drag = c_rigidbodyDrag;
            m_rigidbody.inertiaTensor = Vector3.zero;
        }
    }

    void Update()
    {
        // Each speed closes a fraction of the gap to its target every frame: at deltaTime 0.02, X
        // closes 10% and Y 14%. Y's target is ten times the distance to the current point on the
        // sine curve.
        m_currentSpeedX = Mathf.Lerp(m_currentSpeedX, m_speed, Time.deltaTime*c_normalizedXSpeedTime);
        float returnY = m_startY + m_sineAmplitude * Mathf.Sin(Time.time*m_sineFrequency + m_sineOffset);
        m_currentSpeedY = Mathf.Lerp(m_currentSpeedY, (returnY - m_transform.position.y)*c_rigidbodyReturnY, Time.deltaTime * c_normalizedYSpeedTime);

        if (m_rigidbody == null)
        {
            float newX = m_transform.position.x + m_currentSpeedX * Time.deltaTime;

            if (newX > m_limitX)
            {
                // Overshoot past one edge carries over past the other: with limit 10 and respawn
                // -10, newX 10.3 becomes -9.7. The second test handles leftward motion.
                newX = m_respawnX + (newX - m_limitX);
            }

            if (newX < m_respawnX)
            {
                newX = m_limitX + (newX - m_respawnX);
            }

            m_transform.position = new Vector3(newX, m_startY + m_sineAmplitude * Mathf.Sin(Time.time * m_sineFrequency + m_sineOffset), m_startZ);
        }
        else
        {
            // Drag input can push the speeds far above this, and the clamp keeps them within ±600.
            m_currentSpeedX = Mathf.Clamp(m_currentSpeedX, -c_maxSpeed, c_maxSpeed);
            m_currentSpeedY = Mathf.Clamp(m_currentSpeedY, -c_maxSpeed, c_maxSpeed);

            if (transform.position.x > m_limitX)
            {
                m_transform.position = new Vector3(m_respawnX + (m_transform.position.x - m_limitX), m_transform.position.y, m_startZ);
            }

            if (transform.position.x < m_respawnX)
            {
                m_transform.position = new Vector3(m_limitX + (m_transform.position.x - m_respawnX), m_transform.position.y, m_startZ);
            }
        }
    }

    public override void InteractableDrag(float dX, float dY)
    {
        // Raising the magnitude to the power 1.4 and restoring the sign damps small moves more
        // than large ones: dX 0.01 gives about 0.0016, which adds about 32 to the X speed after
        // the 20000 factor.
        float x = Mathf.Pow(Mathf.Abs(dX), c_inputNonlinearity)*Mathf.Sign(dX);
        float y = Mathf.Pow(Mathf.Abs(dY), c_inputNonlinearity) * Mathf.Sign(dY);
        m_currentSpeedX += x*c_dragAccFactor;
        m_currentSpeedY += y*c_dragAccFactor;

        base.InteractableDrag(dX, dY);
    }
    public override void InteractablePlay(int param, int traceDepth)
    {
        base.InteractablePlay(param, traceDepth);
    }

    public override void InteractableStop(int traceDepth)
    {
        base.InteractableStop(traceDepth);
    }
    public override void InteractableReset(int traceDepth)
    {
        base.InteractableReset(traceDepth);
    }
}
