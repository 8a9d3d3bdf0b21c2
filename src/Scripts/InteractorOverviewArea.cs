using UnityEngine;




[AddComponentMenu("Interaction/-> Clickable Overview Area")]
[RequireComponent( typeof(MeshCollider) )]
/// <summary>
/// This interactor detects the background of the overview and zooms back to normal view if it gets clicked.
/// </summary>
public class InteractorOverviewArea : Interactor
{
	private static InteractorOverviewArea m_instance;
	public int m_layer = 31;
	
	public static void EnableArea()
	{
		m_instance.m_isActive = true;
		m_instance.enabled = true;
		m_instance.gameObject.layer = 0;
	}
	public static void DisableArea()
	{
		m_instance.m_isActive = false;
		m_instance.enabled = false;
		m_instance.gameObject.layer = m_instance.m_layer;
	}

	public static int GetLayer
	{
		get
		{
			if(m_instance == null)
			{
				return LayerMask.NameToLayer("OverviewClickarea");
			}
			return m_instance.m_layer;
		}
	}
	
	protected override void Activate()
	{
        // Calculate zoom
        CameraScrolling cam = (CameraScrolling)Camera.main.GetComponent(typeof(CameraScrolling));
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
		m_instance = this;
		DisableArea();
		base.OnAwake();
	}
}
