/*
 * Holds one serialized AssetData reference on a GameObject, written and read through separate
 * one-way properties.
 */
using UnityEngine;

public class AssetDataLink : MonoBehaviour
{
	[SerializeField]
	private AssetData	m_assetData;
	
	public AssetData SetAssetData
	{
		set
		{
			m_assetData = value;
		}
	}
	public AssetData GetAssetData
	{
		get
		{
			return m_assetData;
		}
	}
}
