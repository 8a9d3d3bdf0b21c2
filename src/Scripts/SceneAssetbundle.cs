using UnityEngine;
using System;

[System.Serializable]
public class SceneAssetbundle
{
	public enum LoadState { unloading, loading, unloaded, loaded, abort, unavailable}

	// stuff from the AssetGroup
	public string				m_assetName;
	public Vector3				m_boundsMin;
	public Vector3				m_boundsMax;

	public LoadState			m_loadState;				// our load state
	
	public GameObject			m_instance;
	
	public AssetBundle			m_assetbundle;
	
	public bool					m_persistent;				// will not be destroyed when using PurgeWorld()
	public bool					m_fadePersistent;			// will fade out instead when destroying
	public bool					m_availableInThisQuality;	// check quality settings
	
	public int					m_ownIndex;
    public Vector3              m_projBoundsMin;
    public Vector3              m_projBoundsMax;
	
	public int					m_leftNeighbour;
	public int					m_rightNeighbour;
	public int					m_higherNeighbour;
	public int					m_lowerNeighbour;

	public bool					m_visibleX;
	public bool					m_visibleY;

    // used in SceneStreamer to disable particlesystems, terrains and whatever when object gets offscreen/too far away
    //  and enable again when on screen or within activation distance
    public InteractionBase[]     m_onOffScreenComponents;

    //used on the client side
    public void NotifyOnScreen() {
        for(int i=0; i<m_onOffScreenComponents.Length; i++) {
            if(m_onOffScreenComponents[i] != null) {
                m_onOffScreenComponents[i].OnScreen();
            }
        }
    }

    //used on the client side
    public void NotifyOffScreen() {
        for(int i=0; i<m_onOffScreenComponents.Length; i++) {
            if(m_onOffScreenComponents[i] != null) {
                m_onOffScreenComponents[i].OffScreen();
            }
        }
    }

	
}
