/*
 * Makes the main camera follow the iTweenCameraAnimator transform each LateUpdate, either copying
 * its pose or easing into it from a captured pose. BlendPath captures the camera pose and starts
 * BlendToPath, which raises m_smoothBlend2Path to 1 over m_blendTime seconds; LateUpdate lerps
 * with that factor. SetDynamic stops LateUpdate from writing the camera, and SetPath snaps it back
 * onto the path.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Use this script IF - and ONLY IF - you want to BLEND a camera with the iTweenCam when transitioning between states (back to path/free camera, path change, etc).
/// </summary>
public class BlendCameraAnimation : MonoBehaviour
{
	private bool m_freeCamera = false;
	public float m_blendTime = 3.0f;
	public float m_blendFactor = 100.0f;
	private float m_smoothBlend2Path = 1.0f;
	private Vector3 m_blendPosition;
	private Quaternion m_blendRotation;
	private Vector3 m_iTweenPathOldPosition;

	private bool m_zeroBlendOffset = false;

	private Transform m_iTweenCATransform = null;
	private Transform m_camTransform = null;

	private void CacheComponents()
	{
	}

	void Awake()
	{
		CacheComponents();
	}

	private void LateUpdate()
	{
		if(m_iTweenCATransform == null)
			m_iTweenCATransform = iTweenCameraAnimator.GetInstance.transform;
		if (m_camTransform == null && Camera.main != null)
			m_camTransform = Camera.main.transform;
		
		if (m_zeroBlendOffset)
		{
			// Making the old position equal the current one means the first blended frame adds no
			// offset.
			m_iTweenPathOldPosition = m_iTweenCATransform.position;
			m_zeroBlendOffset = false;
		}

		if (!m_freeCamera)
		{
			if (m_smoothBlend2Path < 1.0f)
			{
				// Moving the captured start pose by the path's movement since last frame keeps the
				// blend from trailing a moving path.
				m_blendPosition += m_iTweenCATransform.position - m_iTweenPathOldPosition;
				if(Camera.main != null)
				{
					m_camTransform.position = Vector3.Lerp(m_blendPosition, m_iTweenCATransform.position, m_smoothBlend2Path);
					m_camTransform.rotation = Quaternion.Lerp(m_blendRotation, m_iTweenCATransform.rotation, m_smoothBlend2Path);
				}
			}
			else
			{
				if(Camera.main != null)
				{
					m_camTransform.position = m_iTweenCATransform.position;
					m_camTransform.rotation = m_iTweenCATransform.rotation;                    
				}
			}
		}
		// Recorded even in free mode, so the next blend delta spans only one frame.
		m_iTweenPathOldPosition = m_iTweenCATransform.position;
	}

	/*
		Use this method for temporary camera flights (enable/disable iTweenCam)
	*/
	public void BlendPath()
	{
		m_blendPosition = Camera.main.transform.position;
		m_blendRotation = Camera.main.transform.rotation;
		m_freeCamera = false;

		m_zeroBlendOffset = true;

		// Restarting by name cancels any blend already running, so two coroutines never write the
		// factor at once.
		StopCoroutine("BlendToPath");
		StartCoroutine("BlendToPath");
	}

	public void SetPath()
	{
		m_freeCamera = false;
		m_smoothBlend2Path = 1.0f;
	}

	public void SetDynamic()
	{
		m_freeCamera = true;
		m_smoothBlend2Path = 0.0f;
	}

	private IEnumerator BlendToPath()
	{
		float blendStartTime = Time.time;

		m_smoothBlend2Path = 0.01f;

		while (m_smoothBlend2Path < 0.999f)
		{
			// With m_blendTime 3 and 1.5 s elapsed, the ratio 0.5 gives SmoothStep 0.5; once above
			// 0.999 the loop exits and the factor is set to exactly 1.
			m_smoothBlend2Path = Mathf.SmoothStep(0.0f, 1.0f, (Time.time - blendStartTime) / m_blendTime);
			yield return false;
		}

		m_smoothBlend2Path = 1.0f;
	}
}
