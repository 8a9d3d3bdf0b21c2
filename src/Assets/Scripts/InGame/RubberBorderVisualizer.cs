/*
 * Draws four edge overlays from one prefab in front of a camera, sized and placed from the
 * camera's near plane and field of view, and grows or shrinks each one from per-side extend
 * values. Initialize builds and places the four children once; after that, callers feed pointer
 * motion through UpdateDrag and then call UpdateBorder each frame. The drag stored by UpdateDrag
 * is consumed by the next UpdateBorder that runs while InputManager.IsDragging is true.
 * AutoFadeOut keeps feeding zero extends until all four sides are hidden.
 */
using UnityEngine;
using System.Collections;

public class RubberBorderVisualizer : MonoBehaviour
{
	/*
	 * configuration
	 */
	private const float s_dragScale = .25f;
	/// <summary>
	/// Multiplied by Time.deltaTime as a Lerp factor: at 0.016 s per frame that gives 16, which
	/// Lerp clamps to 1, so a side reaches its target scale in one call.
	/// </summary>
	private const float s_smoothTime = 1000f;
	/// <summary>
	/// Share of the half-height at the border depth that a fully extended side may reach.
	/// </summary>
	private const float s_sizeScale = .9f;

	/*
	 * private variables
	 */
	private bool m_isInit = false;
	private GameObject m_borderLeft = null;
	private GameObject m_borderRight = null;
	private GameObject m_borderTop = null;
	private GameObject m_borderBottom = null;
	private float m_height = default( float );
	private float m_widthX = default( float );
	private float m_widthY = default( float );
	private float m_extendLeft = 0f;
	private float m_extendRight = 0f;
	private float m_extendTop = 0f;
	private float m_extendBottom = 0f;
	/// <summary>
	/// Last squared extend applied per side; UpdateBorder only touches a side's transform when its
	/// value differs.
	/// </summary>
	private float m_extendLastLeft = 0f;
	private float m_extendLastRight = 0f;
	private float m_extendLastTop = 0f;
	private float m_extendLastBottom = 0f;
	private Vector3 m_localPosLeft = Vector3.zero;
	private Vector3 m_localPosRight = Vector3.zero;
	private Vector3 m_localPosTop = Vector3.zero;
	private Vector3 m_localPosBottom = Vector3.zero;
	/// <summary>
	/// Per-frame drag delta from UpdateDrag, waiting to be added to the accumulated offset below.
	/// </summary>
	private float m_dragAddX = 0f;
	private float m_dragAddY = 0f;
	private float m_dragDistX = 0f;
	private float m_dragDistY = 0f;
	/// <summary>
	/// Screen width over height, e.g. 1920/1080 ≈ 1.78; scales vertical drag.
	/// </summary>
	private float m_aspectCorrectionVertical = 1f;
	
	
	
	void Awake()
    {
		m_isInit = false;
		// Initialize is guarded by m_isInit, so later calls from outside do nothing once this
		// succeeds.
		Initialize();
    }
	
	public void Initialize()
	{
		if( !m_isInit )
		{
			// Needs a Camera on this same GameObject; without one the component disables itself
			// and m_isInit stays false.
			Camera cam = this.camera;
	        if (cam == null)
	        {
	            Debug.LogError("Missing camera component", this);
	            this.enabled = false;
				return;
	        }
			
			// load prefab
			GameObject shape = Resources.Load("Prefabs/RubberBorderGradient", typeof(GameObject)) as GameObject;
			if (shape == null)
	        {
	            Debug.LogError("Could not load prefab!", this);
	            this.enabled = false;
				return;
	        }
			
			m_borderLeft = Instantiate(shape) as GameObject;
			m_borderRight = Instantiate(shape) as GameObject;
			m_borderTop = Instantiate(shape) as GameObject;
			m_borderBottom = Instantiate(shape) as GameObject;
			m_borderLeft.name = "RubberBorderGradient_Left";
			m_borderRight.name = "RubberBorderGradient_Right";
			m_borderTop.name = "RubberBorderGradient_Top";
			m_borderBottom.name = "RubberBorderGradient_Bottom";
			m_borderLeft.transform.parent = this.transform;
			m_borderRight.transform.parent = this.transform;
			m_borderTop.transform.parent = this.transform;
			m_borderBottom.transform.parent = this.transform;
			
			// Places the quads 0.1 units past the near plane so the camera does not clip them; the
			// two widths are half-extents of the view at that depth, found from the tangent of
			// half of each field-of-view angle.
			float borderStart = cam.nearClipPlane+.1f;
			float borderWidthX = borderStart * Mathf.Tan( Mathf.Deg2Rad * .5f * Helper.v2hFOV ( cam.fieldOfView, Screen.width, Screen.height ) );
			float borderWidthY = borderStart * Mathf.Tan( Mathf.Deg2Rad * .5f * cam.fieldOfView );
			m_height = borderWidthY * s_sizeScale;
			m_widthX = borderWidthX * 2f;
			m_widthY = borderWidthY * 2f;
			// Each side is inset from its view edge by half its height, so it sits just inside the
			// frame.
			m_localPosLeft = new Vector3( -borderWidthX + m_height/2f, 0f, borderStart );
			m_localPosRight = new Vector3( borderWidthX - m_height/2f, 0f, borderStart );
			m_localPosTop = new Vector3( 0f, borderWidthY - m_height/2f, borderStart );
			m_localPosBottom = new Vector3( 0f, -borderWidthY + m_height/2f, borderStart );
			m_borderLeft.transform.localPosition = m_localPosLeft;
			m_borderRight.transform.localPosition = m_localPosRight;
			m_borderTop.transform.localPosition = m_localPosTop;
			m_borderBottom.transform.localPosition = m_localPosBottom;
			
			// All four children share one prefab, so each side's rotation turns it to its own
			// edge; the bottom one stays unrotated.
			m_borderLeft.transform.localRotation = Quaternion.Euler( 0f, 0f, -90f );
			m_borderRight.transform.localRotation = Quaternion.Euler( 0f, 0f, 90f );
			m_borderTop.transform.localRotation = Quaternion.Euler( 0f, 0f, 180f );
			m_borderBottom.transform.localRotation = Quaternion.Euler( 0f, 0f, 0f );
			
			m_extendLeft = 0f;
			m_extendRight = 0f;
			m_extendTop = 0f;
			m_extendBottom = 0f;
			m_borderLeft.transform.localScale = new Vector3( m_widthY, m_extendLeft, 1f );
			m_borderRight.transform.localScale = new Vector3( m_widthY, m_extendRight, 1f );
			m_borderTop.transform.localScale = new Vector3( m_widthX, m_extendTop, 1f );
			m_borderBottom.transform.localScale = new Vector3( m_widthX, m_extendBottom, 1f );
			
			m_aspectCorrectionVertical = (float)Screen.width / (float)Screen.height;
			
			// Squared extends are never below zero, so -1 makes the first UpdateBorder apply every
			// side.
			m_extendLastLeft = -1f;
			m_extendLastRight = -1f;
			m_extendLastTop = -1f;
			m_extendLastBottom = -1f;
			
			m_isInit = true;
		}
	}
	
	public void UpdateDrag( float inputDeltaX, float inputDeltaY )
	{
		m_dragAddX = inputDeltaX;
		m_dragAddY = inputDeltaY;
	}
	
	/// <summary>
	/// Each input is halved, shifted by the drag offset, capped at 1 and squared. E.g. extendLeft 1
	/// with no drag: 0.5, then 0.25, so the scale becomes 0.25 * m_height and the side moves out by
	/// m_height * 0.8 * 0.55 = 0.44 * m_height.
	/// </summary>
	public void UpdateBorder( float extendLeft, float extendRight, float extendTop, float extendBottom )
	{
		extendLeft *= .5f;
		extendRight *= .5f;
		extendTop *= .5f;
		extendBottom *= .5f;

		if( InputManager.IsDragging )
		{
			// Drag is only added along an axis with a visible side, and counts more the further
			// that axis is extended.
			float dragScaleX = extendLeft + extendRight;
			float dragScaleY = extendTop + extendBottom;
			if( dragScaleX > 0f )
			    m_dragDistX += m_dragAddX * ( .5f + 3f * dragScaleX );
			if( dragScaleY > 0f )
				m_dragDistY += m_dragAddY * ( .5f + 3f * dragScaleY ) * m_aspectCorrectionVertical;
			
			// Cleared so one UpdateDrag delta is added only once.
			m_dragAddX = 0f;
			m_dragAddY = 0f;
		}
		else
		{
			// Eases the offset back toward zero; with halved extends summing to 0.5 the factor is
			// 0.0625, and at a sum of 1 or more it clamps to 0 and the offset holds.
			m_dragDistX = Mathf.Lerp( m_dragDistX, 0, .125f * ( 1f - (extendLeft + extendRight ) ) ); 
			m_dragDistY = Mathf.Lerp( m_dragDistY, 0, .125f * ( 1f - (extendTop + extendBottom ) ) ); 
		}
		
		if( extendLeft > 0f )
			extendLeft = Mathf.Min( 1f, extendLeft - ( m_dragDistX * s_dragScale ) );
		if( extendRight > 0f )
			extendRight = Mathf.Min( 1f, extendRight + ( m_dragDistX * s_dragScale ) );
		if( extendTop > 0f )
			extendTop = Mathf.Min( 1f, extendTop + ( m_dragDistY * s_dragScale ) );
		if( extendBottom > 0f )
			extendBottom = Mathf.Min( 1f, extendBottom - ( m_dragDistY * s_dragScale ) );
		
		extendLeft *= extendLeft;
		extendRight *= extendRight;
		extendTop *= extendTop;
		extendBottom *= extendBottom;
		
		if( m_extendLastLeft != extendLeft )
		{
			m_extendLeft = Mathf.Lerp( m_extendLeft, extendLeft * m_height, s_smoothTime * Time.deltaTime );
			m_borderLeft.transform.localScale = new Vector3( m_widthY, m_extendLeft, 1f );
			m_borderLeft.transform.localPosition = m_localPosLeft - new Vector3( m_height*(1.05f-extendLeft)*.55f, 0f, 0f );
			m_extendLastLeft = extendLeft;
			
			// Sides at 0.05 or less after squaring are hidden rather than drawn as thin strips.
			if( extendLeft > .05f )
				m_borderLeft.SetActive( true );
			else
				m_borderLeft.SetActive( false );
		}
		if( m_extendLastRight != extendRight )
		{
			m_extendRight = Mathf.Lerp( m_extendRight, extendRight * m_height, s_smoothTime * Time.deltaTime );
			m_borderRight.transform.localScale = new Vector3( m_widthY, m_extendRight, 1f );
			m_borderRight.transform.localPosition = m_localPosRight + new Vector3( m_height*(1.05f-extendRight)*.55f, 0f, 0f );
			m_extendLastRight = extendRight;
			
			if( extendRight > .05f )
				m_borderRight.SetActive( true );
			else
				m_borderRight.SetActive( false );
		}
		if( m_extendLastTop != extendTop )
		{
			m_extendTop = Mathf.Lerp( m_extendTop, extendTop * m_height, s_smoothTime * Time.deltaTime );
			m_borderTop.transform.localScale = new Vector3( m_widthX, m_extendTop, 1f );
			m_borderTop.transform.localPosition = m_localPosTop + new Vector3( 0f, m_height*(1.05f-extendTop)*.55f, 0f );
			m_extendLastTop = extendTop;
			
			if( extendTop > .05f )
				m_borderTop.SetActive( true );
			else
				m_borderTop.SetActive( false );
		}
		if( m_extendLastBottom != extendBottom )
		{
			m_extendBottom = Mathf.Lerp( m_extendBottom, extendBottom * m_height, s_smoothTime * Time.deltaTime );
			m_borderBottom.transform.localScale = new Vector3( m_widthX, m_extendBottom, 1f );
			m_borderBottom.transform.localPosition = m_localPosBottom - new Vector3( 0f, m_height*(1.05f-extendBottom)*.55f, 0f );
			m_extendLastBottom = extendBottom;
			
			if( extendBottom > .05f )
				m_borderBottom.SetActive( true );
			else
				m_borderBottom.SetActive( false );
		}
	}
	
	public void AutoFadeOut()
	{
		// Started by name so StopAutoFadeOut can stop it by the same string.
		StartCoroutine( "InternalAutoFadeOut" );
	}
	
	public void StopAutoFadeOut()
	{
		StopCoroutine( "InternalAutoFadeOut" );
	}
	
	IEnumerator InternalAutoFadeOut()
	{
		while( m_borderBottom.activeInHierarchy || m_borderTop.activeInHierarchy
		   || m_borderLeft.activeInHierarchy || m_borderRight.activeInHierarchy )
		{
			// With zero input every side's target is zero, which is at most 0.05, so sides get
			// hidden and the loop ends.
			UpdateBorder( 0f, 0f, 0f, 0f );
			yield return null;
		}
	}
}
