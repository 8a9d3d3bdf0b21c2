/*
 * AssetData is a lazily created singleton that holds the scene's list of asset groups and computes
 * each group's world-space bounds. GetInstance first reuses the AssetData stored on an
 * AssetDataLink in the scene; otherwise it creates a hidden link object and a new AssetData
 * object, clears its list and stores it on the link. GotoFirstAssetGroup and GetNextAssetGroup
 * share m_currentIndex as a cursor, so GotoFirstAssetGroup must come before the walk. UpdateBounds
 * merges the results of GetBounds for each flagged element of a group.
 */
using UnityEngine;
using System.Collections.Generic;


public class AssetData : MonoBehaviour
{
	static private AssetData s_Instance;
	/// <summary>
	/// Static, so it keeps growing across every AddAssetGroup call and successive groups get
	/// different colors.
	/// </summary>
	static float s_hue = 0;

	public List<AssetGroup>	m_assetGroups;

	private AssetGroup		m_stageGroup;
	/// <summary>
	/// Cursor for GetNextAssetGroup; GotoFirstAssetGroup sets it to -1, so the first next-call
	/// lands on index 0.
	/// </summary>
	private int				m_currentIndex;
	
	static public AssetData GetInstance
	{
		get
		{
			if(s_Instance == null)
			{
				AssetDataLink	assetDataLink = FindObjectOfType(typeof(AssetDataLink)) as AssetDataLink;
				if(assetDataLink != null)
				{
					// A link that exists but holds no AssetData falls through, and a new instance
					// is created and stored on that same link.
					if(assetDataLink.GetAssetData != null)
					{
						s_Instance = assetDataLink.GetAssetData;
						return s_Instance;
					}
				}
				else
				{
					GameObject	go = new GameObject("AssetDataLink");
					assetDataLink = go.AddComponent( typeof( AssetDataLink ) ) as AssetDataLink;
					// Hides the helper object in the hierarchy and makes it non-editable.
					go.hideFlags = HideFlags.HideInHierarchy | HideFlags.NotEditable;
				}

				GameObject	AssetDataGO = new GameObject("AssetData");

				s_Instance = ( AssetData )AssetDataGO.AddComponent( typeof( AssetData ) );
				s_Instance.Initialize();
				assetDataLink.SetAssetData = s_Instance;
			}
			return s_Instance;
		}
	}
	
	public void RemoveAll()
	{
		m_assetGroups.Clear();
	}
	
	public GameObject StageGroup
	{
		set
		{
			return;
		}
		
		get
		{
			// If exactly one group is flagged as stage, it is cached. With several flagged, the
			// previously cached group is kept, or the first match is used. The property returns
			// only the stage group's first element, or null.
			List<AssetGroup> list = m_assetGroups.FindAll(FindStageGroup);
			if( list.Count > 1)
			{
				Debug.LogWarning("Too many stages found... trying to fix!");
			}
			if(list.Count == 1)
			{
				m_stageGroup = list[0];
			}			
			if( m_stageGroup == null)
			{
				m_stageGroup = m_assetGroups.Find( FindStageGroup );
			}
			if( m_stageGroup != null)
			{
				if(m_stageGroup.m_assetElements.Count > 1)
				{
					Debug.LogWarning("StageGroup may only have a single gameobject!", this);
				}
				if(m_stageGroup.m_assetElements.Count > 0)
				{
					return m_stageGroup.m_assetElements[0];
				}
				Debug.Log("No asset elements in stageGroup!");
			}
			else
			{
				Debug.LogWarning("No Stage group found!");
			}
			return null;
		}
	}
	
	public AssetGroup GetAssetGroup(int index)
	{
		// Only the upper bound is checked; an index past the end returns null.
		if(index < m_assetGroups.Count)
		{
			return m_assetGroups[index];
		}
		return null;
	}
	
	public void GotoFirstAssetGroup()
	{
		m_currentIndex = -1;
	}

	
	public AssetGroup GetNextAssetGroup()
	{
		// Pre-increment, so each call advances before reading. Past the end it returns null and
		// the index keeps growing until GotoFirstAssetGroup resets it.
		++m_currentIndex;
		if(m_currentIndex < m_assetGroups.Count)
		{
			return m_assetGroups[m_currentIndex];
		}
		return null;
	}

    public AssetGroup AddAssetGroup()
    {
        AssetGroup aGroup = new AssetGroup();

        aGroup.m_assetElements = new List<GameObject>();
        aGroup.m_assetElementTransforms = new Dictionary<GameObject, Transform>();
        aGroup.m_assetElementIncludeInBounds = new Dictionary<GameObject, bool>();
        aGroup.m_persistent = false;
        aGroup.m_fadePersistent = false;

        // Advances the hue by a random 0.5 to 2.1 radians per new group.
        s_hue += Random.Range(0.5f, 2.1f);

        // Three sine waves offset by pi/3 and 2pi/3 give the RGB channels. For s_hue = 1.0 this
        // gives about (0.84, 0.89, 0.05), with full alpha.
        aGroup.m_color = new Color(Mathf.Abs(Mathf.Sin(s_hue)), Mathf.Abs(Mathf.Sin(s_hue + 1.0472f)), Mathf.Abs(Mathf.Sin(s_hue + 2.0944f)), 1f);

        m_assetGroups.Add(aGroup);

        return aGroup;
    }
	
	public void RemoveAssetGroup(AssetGroup ag)
	{
		m_assetGroups.Remove(ag);
	}
	
	public void UpdateAllBounds()
	{
		foreach(AssetGroup ag in m_assetGroups)
		{
			UpdateBounds(ag);
		}
	}
		
	public void UpdateBounds(AssetGroup ag)
	{
		// Rebuilds a list parallel to m_assetElements, holding false for any element missing from
		// the dictionary.
		ag.m_includeInBounds = new List<bool>();
		for(int j = 0; j < ag.m_assetElements.Count; j++)
		{
			bool IncludeInBounds = false;
			if (!ag.m_assetElementIncludeInBounds.TryGetValue(ag.m_assetElements[j], out IncludeInBounds))
			{
				Debug.LogWarning("Possible problem: m_assetElementIncludeInBounds does not contain " + ag.m_assetElements[j]);
			}
            ag.m_includeInBounds.Add(IncludeInBounds);
		}
		
		// Zero-size bounds act as a marker for "nothing yet": the first included element replaces
		// them instead of encapsulating, so the origin is not pulled into the result.
		ag.m_bounds = new Bounds(Vector3.zero, Vector3.zero);
		if(ag != null && ag.m_assetElements != null)
		{
			foreach(GameObject assetElement in ag.m_assetElements)
			{
				if(assetElement != null)
				{
					if(ag == null)
					{
						Debug.Log("ag is NULL????");
					}
					if(ag.m_assetElementIncludeInBounds != null)
					{
						bool IncludeInBounds = false;
						if(!ag.m_assetElementIncludeInBounds.TryGetValue(assetElement, out IncludeInBounds))
						{
							Debug.LogWarning("Missing 'IncludeInBounds' parameter for "+assetElement.name);
						}
						
						// Elements named like a SpriteManager are rewritten to false in the
						// dictionary, so later passes also skip them.
						if( assetElement.name.EndsWith("SpriteManager") && IncludeInBounds)
						{
							// ignore Sprite ManagerBounds, use bounds from Sprites only!
							ag.m_assetElementIncludeInBounds.Remove(assetElement);
							ag.m_assetElementIncludeInBounds.Add(assetElement, false);
							IncludeInBounds = false;
						}
						
						if(IncludeInBounds)
						{
							Bounds bounds;
							if(ag.m_bounds.extents.sqrMagnitude == 0)
							{
								if(GetBounds(assetElement, out bounds))
								{
									ag.m_bounds = bounds;
								}
							}
							else
							{
								if(GetBounds(assetElement, out bounds))
								{
									ag.m_bounds.Encapsulate(bounds);
								}
							}
						}
					}
				}
				else
				{
					Debug.LogWarning("Skipping assetElement since it is NULL (" + ag.m_assetbundleName +")", this);
				}
			}
			
			// patch 1: bounds with 0 depth won't show up --> issues with intersection not being true and thus throwing off visibility culling
			if(ag.m_bounds.extents.z < 0.125f)
			{
				// For example, extents.z of 0 becomes 0.125, giving a depth of 0.25 while x and y
				// are kept.
				ag.m_bounds.extents = new Vector3(ag.m_bounds.extents.x, ag.m_bounds.extents.y, 0.125f);
			}
		}
	}
	
	private void Initialize()
	{
		// Clearing an existing list means a freshly created singleton always starts with no
		// groups.
		Debug.Log("INIT");
		
		if(m_assetGroups == null)
		{
			m_assetGroups = new List<AssetGroup>();
		}
		else
		{
			m_assetGroups.Clear();
		}
	}
	
	private bool GetBounds(GameObject gameObject, out Bounds result)
	{
		if(gameObject != null)
		{
			// Starts from a tiny box at the object's position. The first child Renderer's bounds
			// replace it, and if those have zero extents, a point at the first MeshCollider's
			// transformed mesh minimum is used instead.
			Bounds bounds = new Bounds(gameObject.transform.position, Vector3.one * 0.01f);
			
			Renderer renderer = (Renderer)gameObject.GetComponentInChildren(typeof(Renderer));
			if( renderer != null )
			{
				bounds = renderer.bounds;
			}		
			
			if(bounds.extents.sqrMagnitude == 0f)
			{
				MeshCollider collider = (MeshCollider)gameObject.GetComponentInChildren(typeof(MeshCollider));
				if( collider != null && collider.sharedMesh != null )
				{
					bounds = new Bounds(collider.transform.TransformPoint(
					collider.sharedMesh.bounds.min.x, collider.sharedMesh.bounds.min.y, collider.sharedMesh.bounds.min.z
					), Vector3.one * 0.01f);
				}
			}			
			
			// A zero-extent result is still returned as success, so callers merge it like any
			// other bounds.
			if(bounds.extents.sqrMagnitude == 0)
			{
				Debug.Log("Error calculating bounds for " + gameObject.name + ": Renderer & Collider bound.extents are zero!");
				result = bounds;
				return true;
			}

			Component[] renderers = gameObject.GetComponentsInChildren(typeof(Renderer));
			
			foreach(Renderer r in renderers)
			{
                // Renderers that carry a ParticleSystem are left out of the bounds.
                ParticleSystem ps = r.GetComponent<ParticleSystem>();
                
                if (ps == null)
                {

                    bounds.Encapsulate(r.bounds);
                }

			}

			Component[] colliders = gameObject.GetComponentsInChildren(typeof(MeshCollider));
			foreach(MeshCollider col in colliders)
			{
				if(col== null)
				{
					Debug.Log("MeshCollider is null on " + gameObject.name, gameObject);
				}
				if(col.sharedMesh == null)
				{
					Debug.Log("MeshCollider.sharedMesh is null on " + gameObject.name, gameObject);
					continue;
				}
				// All eight corners of the local mesh box are transformed to world space, so
				// rotated or scaled colliders are fully covered.
				bounds.Encapsulate(col.transform.TransformPoint(
					col.sharedMesh.bounds.min.x, col.sharedMesh.bounds.min.y, col.sharedMesh.bounds.min.z
					));
				bounds.Encapsulate(col.transform.TransformPoint(
					col.sharedMesh.bounds.min.x, col.sharedMesh.bounds.max.y, col.sharedMesh.bounds.min.z
					));
				bounds.Encapsulate(col.transform.TransformPoint( 
					col.sharedMesh.bounds.max.x, col.sharedMesh.bounds.min.y, col.sharedMesh.bounds.min.z
					));
				bounds.Encapsulate(col.transform.TransformPoint( 
					col.sharedMesh.bounds.max.x, col.sharedMesh.bounds.max.y, col.sharedMesh.bounds.min.z
					));
				bounds.Encapsulate(col.transform.TransformPoint( 
					col.sharedMesh.bounds.min.x, col.sharedMesh.bounds.min.y, col.sharedMesh.bounds.max.z
					));
				bounds.Encapsulate(col.transform.TransformPoint( 
					col.sharedMesh.bounds.min.x, col.sharedMesh.bounds.max.y, col.sharedMesh.bounds.max.z
					));
				bounds.Encapsulate(col.transform.TransformPoint( 
					col.sharedMesh.bounds.max.x, col.sharedMesh.bounds.min.y, col.sharedMesh.bounds.max.z
					));
				bounds.Encapsulate(col.transform.TransformPoint( 
					col.sharedMesh.bounds.max.x, col.sharedMesh.bounds.max.y, col.sharedMesh.bounds.max.z
					));
			}
			
			Component[] paths = gameObject.GetComponentsInChildren(typeof(iTweenPath));
			// Path node positions are encapsulated as stored, without any transform applied.
			foreach(iTweenPath itp in paths)
			{
				foreach(Vector3 v in itp.nodes)
				{
					bounds.Encapsulate(v);
				}
			}
			
		    PackedSprite[] packedSprites = gameObject.GetComponentsInChildren<PackedSprite>();
            foreach (PackedSprite ps in packedSprites)
            {
                if (ps.manager != null)
                {
                    // The sprite manager's bounds are refreshed before its renderer bounds are
                    // read.
                    ps.manager.UpdateBounds();
                    SpriteManager spriteManager = ps.manager;

                    if (spriteManager.gameObject.renderer != null)
                    {
                        bounds.Encapsulate(spriteManager.gameObject.renderer.bounds);
                    }

               }
            }
			
			result = bounds;
			return true;
		}
		// A null object yields empty bounds and false, so UpdateBounds skips it.
		result = new Bounds();
		return false;
	}
	
	private bool FindStageGroup(AssetGroup test)
	{
		// Predicate passed to Find and FindAll to select groups flagged as stage.
		return test.m_isStage;
	}
}
