/*
 * Shows a skinned mesh renderer only while the object is on screen, through overridden screen
 * callbacks. Awake caches the renderer, removing this component if there is none, then a coroutine
 * sets offscreen bound updates one frame later.
 */
using UnityEngine;

public class SpriteManagerUpdater : InteractionBase
{
	public bool m_updateBoundsWhenPlaying;
	SkinnedMeshRenderer m_meshRenderer;


	public override bool NotifyWhenOffscreen
	{
		get { return true; }
	}

    protected override void OnAwake()
    {
		m_name = "SpriteManagerUpdaterInstance";
		m_meshRenderer = GetComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
		if (m_meshRenderer == null)
			Destroy(this);
		
		// Always false here, so only m_updateBoundsWhenPlaying decides updateWhenOffscreen.
		bool hasPathAnim = false;
		
		StartCoroutine(DisableUpdateOffscreen(hasPathAnim));
    }
	
	System.Collections.IEnumerator DisableUpdateOffscreen(bool hasPathAnim)
	{
		// Waits one frame before applying the setting.
		yield return null;
		m_meshRenderer.updateWhenOffscreen = hasPathAnim || m_updateBoundsWhenPlaying;
	}
	
    public override void OnScreen()
    {
		if (m_enableDebugLog)
			Debug.Log("OnScreen -> enabling", this);
        m_meshRenderer.enabled = true;
        base.OnScreen();
    }

    public override void OffScreen()
    {
		if (m_enableDebugLog)
			Debug.Log("OffScreen -> disabling", this);
        m_meshRenderer.enabled = false;
        base.OffScreen();
    }
}
