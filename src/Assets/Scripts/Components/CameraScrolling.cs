/*
 * Moves the camera in X and Y with momentum from drag input, and in Z from a pinch level, while
 * keeping it near configurable bounds. InputPressed, InputDrag, InputReleased and InputPinch only
 * record input. UpdateCameraSpeed folds the recorded drag into a capped, decaying speed.
 * UpdateCameraPosition integrates that speed and springs the camera back inside the bounds once
 * the drag ends. It also hard-clamps overshoot and reports how far each border is exceeded to a
 * RubberBorderVisualizer. The X/Y bounds widen with camera distance through tangent factors
 * computed in Start.
 */
using UnityEngine;

/// <summary>
/// This component enables 2D input (mouse drag, etc) responsiveness for player-camera movement.
/// Figures out bounds and stops player at boundaries.
/// </summary>
public class CameraScrolling : MonoBehaviour
{
	private float m_speedX                          = 0.0f;
	private float m_speedY                          = 0.0f;
	private float m_inputDeltaX                     = 0.0f;
	private float m_inputDeltaY                     = 0.0f;
	
	private bool m_dragActive                       = false;
	
	
	public float m_limitPosX                        = 10.0f;
	public float m_limitNegX                        = -10.0f;
	
	public float m_limitPosY                        = 4.0f;
	public float m_limitNegY                        = -4.0f;
	
	public float m_maxLimitExtendX                  = 9.5f;
	public float m_maxLimitExtendY                  = 6.4f;
	
	public float m_inputSpeed                       = 1.0f;
	public float m_drag                             = 0.5f;
	public float m_speedCap                         = 1.0f;
	public float m_returnTime                       = 0.5f;

	public float m_pinchInLimit                     = 4.0f;
	public float m_pinchOutLimit                    = 6.0f;
	public float m_pinchReturnSpeed                 = 1.5f;
	public float m_pinchInputScale                  = 0.1f;
	
	public float m_pinchOffsetIPhone                = 0.0f;
	public float m_pinchOffsetIPad                  = -6.4f;
	
	public float m_pinch2Overview                   = 0.6f;
	
	public float m_minDynPinch                      = -6.0f;
	public float m_maxDynPinch                      = 6.0f;

	/// <summary>
	/// Pinch level is added to m_pinchOffset to give the camera's Z position.
	/// </summary>
	private float m_pinchLevel                      = 0.0f;
	/// <summary>
	/// Set by InputPinch so UpdateCameraPosition skips the spring-back toward the dynamic pinch
	/// range for that frame.
	/// </summary>
	private bool m_pinchLastFrame                   = false;
	private float m_pinchOffset                     = 0.0f;
	
	public bool m_ZoomInstOfPinch					= false;
	
	public bool m_showZoomSlider                    = false;
	
	private float m_hPinchOffsetFactor;
	private float m_vPinchOffsetFactor;


	private RubberBorderVisualizer m_rubberBorderVis;
	
	//== CACHED MEMBER ========================================================
	private Transform m_transform = null;
	//== CACHED MEMBER ========================================================
	
	private void CacheComponents()
	{
		m_transform = transform;
	}

	void Awake()
	{
		CacheComponents();
	}
	
	public float GetPinchOffset()
	{
		// Matches the Z value UpdateCameraPosition assigns.
		return m_pinchOffset + m_pinchLevel;
	}
	
	void Start()
	{
		DeviceSelector device_selector = (DeviceSelector)this.gameObject.GetComponent(typeof(DeviceSelector));
		if(device_selector != null)
		{
			device_selector.Init();
			
			// The base Z offset depends on the device class; without a DeviceSelector it stays 0.
			if(device_selector.m_device == DeviceSelector.Devices.Tablet)
			{
				m_pinchOffset = m_pinchOffsetIPad;
			}
			else
			{
				m_pinchOffset = m_pinchOffsetIPhone;
			}
		}
		
		// Tangents of half the horizontal and vertical FOV convert camera distance into how far
		// the visible area extends past the bounds.
		m_hPinchOffsetFactor = Mathf.Tan(Mathf.Deg2Rad * 0.5f * Helper.v2hFOV(Camera.main.fieldOfView, Screen.width, Screen.height));
		m_vPinchOffsetFactor = Mathf.Tan(Mathf.Deg2Rad * 0.5f * Camera.main.fieldOfView);

		// Added at runtime, so it exists only after Start; the Input and Update methods need it.
		m_rubberBorderVis = gameObject.AddComponent<RubberBorderVisualizer>();
	}
	
	void OnDisable()
	{
		// Fades the border visuals out while scrolling is off, and stops that fade when it is
		// re-enabled.
		if(this.m_rubberBorderVis != null)
			this.m_rubberBorderVis.AutoFadeOut();
	}
	
	void OnEnable()
	{
		if(this.m_rubberBorderVis != null)
			this.m_rubberBorderVis.StopAutoFadeOut();
	}
	
	// Exposed input controls
	public void InputDrag(float x, float y)
	{
		float f_const = 20;
		// Scales drag by Z: with offset plus level of 4, the factor is (20 - 4) / 20 = 0.8.
		float f_temp = f_const - (m_pinchOffset + m_pinchLevel);
		float f_factor = f_temp / f_const;
		x *= f_factor;
		y *= f_factor;
		
		// Negated so the camera moves against the drag direction; the value waits for
		// UpdateCameraSpeed to consume it.
		this.m_inputDeltaX = -x;
		this.m_inputDeltaY = -y;
		
		this.m_rubberBorderVis.UpdateDrag(this.m_inputDeltaX, this.m_inputDeltaY);
	}


	
	public void InputPressed()
	{
		this.m_dragActive = true;
	}
	
	public void InputReleased()
	{
		this.m_dragActive = false;
	}
	
	public void InputPinch(float pinchAmount)
	{
		// Pinch input weakens toward either limit: at level 2 with m_pinchInLimit 4, the amount is
		// halved.
		if(m_pinchLevel > 0.0f)
			pinchAmount *= (m_pinchInLimit - m_pinchLevel) / m_pinchInLimit;
		else
			pinchAmount *= (m_pinchOutLimit + m_pinchLevel) / m_pinchOutLimit;
		
		m_pinchLevel += pinchAmount * m_pinchInputScale;
		// With the defaults the level stays within [-6, 4].
		m_pinchLevel = Mathf.Clamp(m_pinchLevel, -m_pinchOutLimit, m_pinchInLimit);

		m_pinchLastFrame = true;
	}

	// Exposed member functions
	
	// Function for 2D level limit determination
	public float[] SetWithinLimits(float pX, float pY)
	{
		float[] ret_val = new []{pX, pY};
		
		
		// Clamps against the bare limits only, without the distance-based widening used in
		// UpdateCameraPosition.
		ret_val[0] = Mathf.Clamp(pX, this.m_limitNegX, this.m_limitPosX);
		ret_val[1] = Mathf.Clamp(pY, this.m_limitNegY, this.m_limitPosY);
		
		
		return ret_val;
	}
	
	public void SetFOVChange(float oldFOV, float newFOV)
	{
		// Widens both X limits by half the change in 20 / tan(FOV). From 45 to 30 degrees: 20 / 1
		// = 20 becomes about 34.64, so each side grows by about 7.32.
		float f_offset = 0.5f * ((20.0f / (Mathf.Tan(newFOV * Mathf.Deg2Rad))) - (20.0f / (Mathf.Tan(oldFOV * Mathf.Deg2Rad))));
		m_limitNegX -= f_offset;
		m_limitPosX += f_offset;
	}
	
	public void ResetDynamicParameters(bool resetZ)
	{
		m_speedX = 0.0f;
		m_speedY = 0.0f;
		
		if(resetZ)
		{
			m_pinchLevel = 0.0f;
		}
		else
		{
			// Deriving the level from the current Z keeps the camera depth unchanged on the next
			// position update.
			m_pinchLevel = transform.position.z - m_pinchOffset;
			m_pinchLastFrame = false;
		}
	}

	// Update camera speed according to input
	public void UpdateCameraSpeed()
	{
		if(m_dragActive)
		{
			// Drag deltas are consumed and zeroed here, so each InputDrag counts once; speed is
			// then capped to plus or minus m_speedCap.
			m_speedX = m_speedX + m_inputDeltaX * m_inputSpeed * Time.deltaTime;
			m_speedY = m_speedY + m_inputDeltaY * m_inputSpeed * Time.deltaTime;
			
			m_inputDeltaX = 0.0f;
			m_inputDeltaY = 0.0f;
			
			if(m_speedX > m_speedCap)
				m_speedX = m_speedCap;
			else if(m_speedX < -m_speedCap)
				m_speedX = -m_speedCap;
			
			if(m_speedY > m_speedCap)
				m_speedY = m_speedCap;
			else if(m_speedY < -m_speedCap)
				m_speedY = -m_speedCap;
		}

			// Speed decays every frame, four times slower after release. With m_drag 0.5 and a
			// 0.02 s frame after release, the lerp factor is 0.0025, so 99.75 % of the speed
			// remains.
			m_speedX = Mathf.Lerp(m_speedX, 0.0f, (m_dragActive ? 1 : 0.25f) * m_drag * Time.deltaTime);
			m_speedY = Mathf.Lerp(m_speedY, 0.0f, (m_dragActive ? 1 : 0.25f) * m_drag * Time.deltaTime);
	}

	// Final step - position the camera
	public void UpdateCameraPosition()
	{
		Vector3 new_position = m_transform.position + new Vector3(m_speedX, m_speedY, 0.0f) * Time.deltaTime;
		//clamping values
		float distance = m_transform.position.z;
		
		//calculate limits
		float f_LimNegX = m_limitNegX - (m_hPinchOffsetFactor * distance);
		// The limits grow by the half-FOV tangent times the camera's Z.
		float f_LimPosX = m_limitPosX + (m_hPinchOffsetFactor * distance);
		
		float f_LimNegY = m_limitNegY - (m_vPinchOffsetFactor * distance);
		float f_LimPosY = m_limitPosY + (m_vPinchOffsetFactor * distance);

		// Only after release does SmoothDamp pull the position back inside, at most 20 units per
		// second. It writes the damped velocity into the speed fields so momentum does not push
		// outward again.
		if(!m_dragActive)
		{
			if(new_position.x > f_LimPosX)
			{
				new_position.x = Mathf.SmoothDamp(new_position.x, f_LimPosX,
													ref m_speedX, m_returnTime, 20);
			}
			else if(new_position.x < f_LimNegX)
			{
				new_position.x = Mathf.SmoothDamp(new_position.x, f_LimNegX,
													ref m_speedX, m_returnTime, 20);
			}
			
			if(new_position.y > f_LimPosY)
			{
				new_position.y = Mathf.SmoothDamp(new_position.y, f_LimPosY,
													ref m_speedY, m_returnTime, 20);
			}
			else if(new_position.y < f_LimNegY)
			{
				new_position.y = Mathf.SmoothDamp(new_position.y, f_LimNegY,
													ref m_speedY, m_returnTime, 20);
			}            
		}
		
		// When no pinch arrived this frame, the level eases back into [m_minDynPinch,
		// m_maxDynPinch]; the flag is cleared so the easing resumes next frame.
		if(!m_pinchLastFrame)
		{
			if(m_pinchLevel > m_maxDynPinch)
			{				
				m_pinchLevel = Mathf.Lerp(m_pinchLevel, m_maxDynPinch,
									m_pinchReturnSpeed * Time.deltaTime);
			}
			else if(m_pinchLevel < m_minDynPinch)
			{
				m_pinchLevel = Mathf.Lerp(m_pinchLevel, m_minDynPinch,
									m_pinchReturnSpeed * Time.deltaTime);
			}
		}
		
		else
		{
			m_pinchLastFrame = false;
		}
		
		new_position.z = m_pinchLevel + m_pinchOffset;

		//Clamp absolute max values so the virtual borders cannot lie out of screen
		
		if(new_position.x > f_LimPosX + m_maxLimitExtendX)
		{
			new_position.x = f_LimPosX + m_maxLimitExtendX;
		}
		else if(new_position.x < f_LimNegX - m_maxLimitExtendX)
		{
			new_position.x = f_LimNegX - m_maxLimitExtendX;
		}
		if(new_position.y > f_LimPosY + m_maxLimitExtendY)
		{
			new_position.y = f_LimPosY + m_maxLimitExtendY;
		}
		else if(new_position.y < f_LimNegY - m_maxLimitExtendY)
		{
			new_position.y = f_LimNegY - m_maxLimitExtendY;
		}
		
		// Each ratio is 0 inside the border and reaches 1 at the hard clamp. For example, x =
		// f_LimPosX + 4.75 with extend 9.5 gives 0.5 on the right.
		float m_dampingL = new_position.x < f_LimNegX ? Mathf.Abs((new_position.x - f_LimNegX) / m_maxLimitExtendX) : 0.0f;
		float m_dampingR = new_position.x > f_LimPosX ? Mathf.Abs((new_position.x - f_LimPosX) / m_maxLimitExtendX) : 0.0f;
		float m_dampingT = new_position.y > f_LimPosY ? Mathf.Abs((new_position.y - f_LimPosY) / m_maxLimitExtendY) : 0.0f;
		float m_dampingB = new_position.y < f_LimNegY ? Mathf.Abs((new_position.y - f_LimNegY) / m_maxLimitExtendY) : 0.0f;

		this.m_rubberBorderVis.UpdateBorder(m_dampingL, m_dampingR, m_dampingT, m_dampingB);
		
		m_transform.position = new_position;
		// Rotation is forced to identity every update.
		m_transform.rotation = Quaternion.identity;
	}
}
