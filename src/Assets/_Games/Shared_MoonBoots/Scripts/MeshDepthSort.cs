using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reorders triangles by their average view-space z, ascending. The camera looks down -Z, so the
/// farthest triangles are drawn first.
/// </summary>
public class MeshDepthSort : MonoBehaviour
{
	#region public params
	public bool m_UpdateEveryFrame = false;
	public Camera m_viewPosition;
	#endregion public params
	#region private params
	private struct Triangle
	{
		public int[] index;
		public float depth;
	}
	
	private Mesh m_mesh;
	private List<Triangle> m_triangles;
	private Vector3[] m_vertexPos;
	private int[] m_triangleIndices;
	#endregion private params
	
	//Fills the m_triangles array with the Right values and references to the Mesh
	private void InitializeTriangleList()
	{
		MeshFilter filter = (MeshFilter)GetComponent(typeof(MeshFilter));
		if (filter != null)
		{
			// Editing sharedMesh changes the mesh for every object that shares it.
			m_mesh = filter.sharedMesh;
			if(m_mesh != null)
			{
				m_triangles = new List<Triangle>();
				m_triangleIndices = new int[m_mesh.triangles.Length];
				//builds a triangleList from the mesh data
				for(int i =0; i < m_mesh.triangles.Length-2;i+=3)
				{
					Triangle t = new Triangle();
					t.depth = 1000000;
					t.index = new int[3]; 
					t.index[0] = m_mesh.triangles[i];
					t.index[1] = m_mesh.triangles[i+1];
					t.index[2] = m_mesh.triangles[i+2];
					m_triangles.Add(t);
				}
			}
		}
	}
	
	void DepthSort()
	{
		UpdateDepth();
		SortByDepth();
		UpdateMesh();
	}
	
	void UpdateDepth()
	{
		//get vertic positions from Mesh
		m_vertexPos = m_mesh.vertices;
		
		//calculate the MVC Matrix
		Matrix4x4 mvc = m_viewPosition.worldToCameraMatrix * transform.localToWorldMatrix;
		
		//transform the points to View space
		for(int i =0; i <m_vertexPos.Length; ++i)
		{
			m_vertexPos[i] = mvc.MultiplyPoint(m_vertexPos[i]);
		}
		
		//write the new depth values to the List
		Triangle t;
		//assume they are back to Z
		for(int i =0; i < m_triangles.Count; ++i)
		{
			t = m_triangles[i];
			
			t.depth = m_vertexPos[m_triangles[i].index[0]].z + m_vertexPos[m_triangles[i].index[1]].z + m_vertexPos[m_triangles[i].index[2]].z;
			t.depth *= 0.33333333f;
			
			m_triangles[i] = t;
		}
	}
	
	/// <summary>
	/// List.Sort is not stable, so triangles at equal depth may swap order between sorts.
	/// </summary>
	int CompareDepth(Triangle x, Triangle y)
	{
		return x.depth.CompareTo(y.depth);
	}
	
	void SortByDepth()
	{
		m_triangles.Sort(CompareDepth);
	}
	
	void UpdateMesh()
	{
		for (int i = 0;i< m_triangles.Count;++i)
		{
			// m_triangleIndices was sized at initialisation, so the mesh's triangle count must not
			// change afterwards.
			m_triangleIndices[i*3] = m_triangles[i].index[0];
			m_triangleIndices[i*3+1] = m_triangles[i].index[1];
			m_triangleIndices[i*3+2] = m_triangles[i].index[2];
		}
		
		m_mesh.triangles = m_triangleIndices;
	}
	
	//Standard Unity Methods
	void Start()
	{
		// m_viewPosition must be assigned before Start, because the first sort runs immediately.
		InitializeTriangleList();
		DepthSort();
	}
	
	void Update()
	{
		if(m_UpdateEveryFrame)
		{
			DepthSort();
		}
	}
}
