/*
 * Gives each renderer's material a render queue derived from its layer enum, and shares one tuned
 * material among renderers that match. Awake creates the static registry. Start either reuses a
 * matching registered material or registers the renderer's own shared material with a computed
 * queue. ClearMaterials empties the registry.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Rendering/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour
{
	private class DepthSortedMaterial
	{
		public Material sharedMat;
		public Queue queue;
		public bool transparent;
		public bool gui;
	}
	
	public enum Queue {
		Layer1InteractorA,
		Layer1InteractorB,
		Layer1,
		Layer2InteractorA,
		Layer2InteractorB,
		Layer2InteractorC,
		Layer2InteractorD,
		Layer2InteractorE,
		Layer2InteractorF,
		Layer2InteractorG,
		Layer2InteractorH,
		Layer2,
		Layer3Interactor,
		Layer3,
		Layer4Interactor,
		Layer4,
		Layer5Interactor,
		Layer5
	}
	
	private static List<DepthSortedMaterial> s_shaderList;
	
	public bool m_isGUI;
	public bool m_isTransparent = true;
	public Queue m_renderQueue;
	
	private Material m;

    /// <summary>
    /// Nulls each entry's material reference before emptying the list, so later Start calls
    /// register fresh entries.
    /// </summary>
    public static void ClearMaterials()
    {
        if(s_shaderList != null)
        {
            foreach (DepthSortedMaterial mat in s_shaderList)
            {
                mat.sharedMat = null;
            }

            s_shaderList.Clear();
        }
    }

	void Awake()
	{
		if(s_shaderList == null)
		{
			s_shaderList = new List<DepthSortedMaterial>();
		}
	}

	void Start()
	{
		if(renderer != null && renderer.material != null)
		{
			m = renderer.sharedMaterial;

			DepthSortedMaterial d = s_shaderList.Find(FindMatch);
			if(d != null)
			{
                // use an existing material if match is found
                renderer.sharedMaterial = d.sharedMat;
			}
			else
			{
				d = new DepthSortedMaterial();
				d.queue = m_renderQueue;
				d.transparent = m_isTransparent;
				
				d.sharedMat = renderer.sharedMaterial;
				// The base is 4000 for GUI, 3000 for transparent and 2000 for opaque, minus ten
				// per enum step. For example, transparent Layer2 (index 11) gets 3000 - 110 =
				// 2890, so earlier enum entries render later, on top.
				d.sharedMat.renderQueue = (m_isGUI?4000:(m_isTransparent?3000:2000)) - ((int)m_renderQueue * 10);
				d.sharedMat.hideFlags = HideFlags.HideAndDontSave;
				d.sharedMat.name = d.sharedMat.name + "_RQ" + Random.Range(0, 10000).ToString("00000");
				s_shaderList.Add(d);
			}
		}
	}
	
	/// <summary>
	/// An entry matches only when it holds this very material, with the same layer and
	/// transparency. The GUI flag is not compared, so GUI and non-GUI users of one material share
	/// whichever queue was set first.
	/// </summary>
	private bool FindMatch (DepthSortedMaterial dds) {
		if(m == null) {
			return false;
		}
		if(dds.sharedMat == null) {
			return false;
		}
		
		if(dds.queue != m_renderQueue) {
			return false;
		}
		
		if(dds.transparent != m_isTransparent) {
			return false;
		}
		
		if(!dds.sharedMat.Equals(m)) {
			return false;
		}
		
		if(dds.sharedMat.shader != m.shader) {
			return false;
		}
		if(dds.sharedMat.mainTexture != m.mainTexture) {
			return false;
		}
		if(dds.sharedMat.color != m.color) {
			return false;
		}

		return true;
	}
	
	public void OnDestroy()
	{
		if(renderer != null && renderer.material != null)
		{
			Destroy (renderer.material);
		}
	}
}
