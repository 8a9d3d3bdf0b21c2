/*
 * Serializable settings for a group of assets: which quality tiers (HD, SD, LD) it is available
 * in, auto-load and persistence switches, member objects with their transforms and bounds flags, a
 * color, an asset bundle name and a render queue layer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class AssetGroup
{
	public bool m_autoLoad = true;

	public bool m_availableInHD = true;
	public bool m_availableInSD = true;
	public bool m_availableInLD = true;

	public bool m_isStage;							
	public List<GameObject> m_assetElements;
	public Dictionary<GameObject,Transform> m_assetElementTransforms;
	public Dictionary<GameObject,bool> m_assetElementIncludeInBounds;
	public List<bool> m_includeInBounds;
	public Bounds m_bounds;
	public Color m_color;
	public string m_ID;
	public bool m_persistent;
	public bool m_fadePersistent;
	public bool m_updateBoundsWhenPlaying;
	public string m_assetbundleName;
	public GameObject m_assetGroupObject;
	public SetRenderQueue.Queue m_layer = SetRenderQueue.Queue.Layer2InteractorB;

	public AssetGroup()
	{
		// Each new group gets a random identifier unless a caller overwrites it.
		m_ID = System.IO.Path.GetRandomFileName();
	}
}
