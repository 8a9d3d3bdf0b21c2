/*
 * The background of the overview: a click on it converts the last input position into a zoom
 * target within the camera's limits and asks GameManager to return from the overview. One instance
 * is kept in a static field. EnableArea and DisableArea switch it on and off and move its object
 * between layer 0 and m_layer. It starts disabled from OnAwake.
 */
using UnityEngine;




[AddComponentMenu("Interaction/-> Clickable Overview Area")]
[RequireComponent( typeof(MeshCollider) )]
/// <summary>
/// This interactor detects the background of the overview and zooms back to normal view if it gets clicked.
/// </summary>
public class InteractorOverviewArea : Interactor
{
	private static InteractorOverviewArea s_instance;
	/// <summary>
	/// Layer the object is moved to while disabled; it defaults to 31.
	/// </summary>
	public int m_layer = 31;
	
	public static void EnableArea()
	{
		s_instance.m_isActive = true;
		s_instance.enabled = true;
		s_instance.gameObject.layer = 0;
	}
	public static void DisableArea()
	{
		s_instance.m_isActive = false;
		s_instance.enabled = false;
		s_instance.gameObject.layer = s_instance.m_layer;
	}

	public static int GetLayer
	{
		get
		{
			// Before any instance has woken, it looks the layer up by name instead.
			if(s_instance == null)
			{
				return LayerMask.NameToLayer("OverviewClickarea");
			}
			return s_instance.m_layer;
		}
	}
	
	protected override void Activate()
	{
        // Calculate zoom
        CameraScrolling cam = (CameraScrolling)Camera.main.GetComponent(typeof(CameraScrolling));
		// The first two values returned are passed on as the two zoom values.
		float[] zoomBoth = cam.SetWithinLimits( InputManager.GetLastEventX, InputManager.GetLastEventY );

        GameManager.GetInstance.ReturnFromOverview(zoomBoth[0], zoomBoth[1]);
	}
	
	protected override void Deactivate(bool directHit)
	{
	}
	
	
	protected override bool Drag()
	{
		return false;
	}
	
	protected override void OnAwake()
	{
		s_instance = this;
		// Disables the area before base.OnAwake runs, so the object starts on m_layer and
		// inactive.
		DisableArea();
		base.OnAwake();
	}
}
