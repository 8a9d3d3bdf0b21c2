using UnityEngine;

/// <summary>
/// Shows a spinning icon near the lower-right corner of the main camera view. Its renderers stay
/// hidden until EnableIcon is called.
/// </summary>
public class LoadIcon : MonoBehaviour
{
	// The icon is rotating on its y-axis in worldspace, set rotate target to move the entire icon (instantiated gameobject) around global y-axis.
	public Transform m_rotateTargetA = null;
	
	// The icon has an optional, second cube target that is spinning on top of the target above, set this to make more interesting icons.
	public Transform m_rotateTargetB = null;
	
	public float m_rotationPerSecond = 0.1f;

	public Renderer[] m_allRenderer;
	
	private bool m_enabled = false;
	
	private Quaternion m_tAOrigRotation;
	private Quaternion m_tBOrigRotation;
	
	private Transform m_transform;
	
	//================= LEVEL =================
	void CacheComponents()
	{
		m_transform = transform;
	}
	
	/// <summary>
	/// m_rotateTargetA must be assigned before Awake; m_rotateTargetB may be null. The rotations
	/// captured here are restored on every EnableIcon.
	/// </summary>
	void Awake()
	{
		// Cache
		CacheComponents();
		
		// Initialization
		m_tAOrigRotation = m_rotateTargetA.transform.rotation;
		if (m_rotateTargetB != null)
			m_tBOrigRotation = m_rotateTargetB.transform.rotation;

		// Replaces any list set in the inspector. Renderers added under this object after Awake
		// are not shown or hidden by this component.
		m_allRenderer = GetComponentsInChildren<Renderer>();
	}

	void Start()
	{
		// m_enabled starts false, so every collected renderer starts hidden.
		for (int i = 0; i < m_allRenderer.Length; i++)
		{
			m_allRenderer[i].enabled = m_enabled;
		}
	}
	
	//================= Icon =================
	public void EnableIcon()
	{
		// Detach from everything, backup original rotation
		if (Camera.main != null)
		{
			float scaleFac = (DeviceSelector.s_device == DeviceSelector.Devices.Tablet) ? 0.166666f : 0.3f;
			// On a phone, scaleFac 0.3 gives radSize 0.22, so the icon starts at viewport point
			// (0.78, 0.22).
			float radSize = scaleFac * 0.5f + 0.07f;
 			m_transform.parent = Camera.mainCamera.transform;
			m_transform.position = Camera.mainCamera.ViewportToWorldPoint(new Vector3(1 - radSize, radSize, Camera.mainCamera.near + 0.1f));

			//from x bound
			Vector3 rightCornerPos = Camera.mainCamera.ViewportToWorldPoint(new Vector3(1.0f, 0.0f, Camera.mainCamera.near + 0.1f));
			// The icon's height above the bottom edge is reused as its inset from the right edge,
			// so it sits equally far from both edges.
			float distVX = transform.position.y - rightCornerPos.y;
			m_transform.position = new Vector3(rightCornerPos.x - distVX, m_transform.position.y, m_transform.position.z);

		    Vector3 bottomCornerPos = Camera.mainCamera.ViewportToWorldPoint(new Vector3(0.5f, 1.0f, Camera.mainCamera.near + 0.1f));
		    float distance = Vector3.Distance(m_transform.position, bottomCornerPos);
		    // Scale follows the distance to the top-centre of the view, so the icon keeps the same
		    // screen size at any field of view.
		    m_transform.localScale = Vector3.one * distance * 0.8f * scaleFac;
		}
		
		
		// While still parented to the camera, this aligns the icon with the camera. Unparenting
		// keeps that world rotation.
		m_transform.localRotation = Quaternion.identity;
		m_transform.parent = null;
		
		m_enabled = true;
		m_rotateTargetA.transform.rotation = m_tAOrigRotation;
		if (m_rotateTargetB != null)
			m_rotateTargetB.transform.rotation = m_tBOrigRotation;
		
		for (int i = 0; i < m_allRenderer.Length; i++)
		{
			m_allRenderer[i].enabled = m_enabled;
		}
	}
	
	public void DisableIcon()
	{
		// Detach from new parent, keep new rotation
		m_transform.parent = null;
		m_enabled = false;
		
		for (int i = 0; i < m_allRenderer.Length; i++)
		{
			m_allRenderer[i].enabled = m_enabled;
		}
	}
	
	//================= UPDATE =================
	void Update()
	{
		// Rotate target A around Y axis (local!) as defined per seconds
		if (m_enabled)
		{
			m_rotateTargetA.Rotate(0.0f, m_rotationPerSecond * Time.deltaTime, 0.0f, Space.Self);
		}
		
		// Rotate target B around Y axis (opposite of A) if defined
		if (m_rotateTargetB != null)
			m_rotateTargetB.Rotate(0.0f, -m_rotationPerSecond * Time.deltaTime, 0.0f, Space.Self);
	}
}
