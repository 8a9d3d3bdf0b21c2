/*
 * Static helpers: field-of-view conversion, unclamped lerp, a frame tag for logs, a cached unit
 * quad and an on-screen GUI marker.
 */
using UnityEngine;

public static class Helper {

	private static Mesh s_quadMesh = null;
	
	public static float h2vFOV(float hFOV, float width, float height)
	{
		const float DEG_TO_RAD = (Mathf.PI / 180.0f);
		float hF = hFOV * DEG_TO_RAD;
		// D is the distance at which half the width subtends half the angle. For example, hFOV 90,
		// width 2 and height 1 give D = 1 and a vertical FOV of about 53.13 degrees.
		float D = 0.5f * width / Mathf.Tan(hF * 0.5f);
		float vR = 2.0f * Mathf.Atan(0.5f * height/D);
		
		return vR / DEG_TO_RAD;
	}

	public static float v2hFOV(float vFOV, float width, float height)
	{
		const float DEG_TO_RAD = (Mathf.PI / 180.0f);
		float vF = vFOV * DEG_TO_RAD;
		float D = 0.5f * height / Mathf.Tan(vF * 0.5f);
		float hR = 2.0f * Mathf.Atan(0.5f * width / D);

		return hR / DEG_TO_RAD;
	}

	/// <summary>
	/// A blend outside 0..1 extrapolates: from 0 to 10 with 1.5 gives 15.
	/// </summary>
	public static float LerpNonClamped( float vFrom, float vTo, float blend )
	{
		return vFrom + (vTo - vFrom) * blend;
	}

	public static string GetDebugFrame()
	{
		return "'" + (Time.frameCount % 100).ToString() + "' ";
	}

	/// <summary>
	/// The quad is built once and then shared; every caller gets the same Mesh, so changing it
	/// affects all users.
	/// </summary>
	public static Mesh GetSimpleQuad()
	{
		if (s_quadMesh == null)
		{
			Mesh simpleQuad = new Mesh();
			Vector3[] vertices = new Vector3[4];
			Vector2[] UVs = new Vector2[4];
			int[] indices = new int[] {3, 2, 0, 2, 1, 0};
			vertices[0] = new Vector3(-0.5f, -0.5f, 0);
			vertices[1] = new Vector3(0.5f, -0.5f, 0);
			vertices[2] = new Vector3(0.5f, 0.5f, 0);
			vertices[3] = new Vector3(-0.5f, 0.5f, 0);
			UVs[0] = new Vector2(0, 0);
			UVs[1] = new Vector2(1, 0);
			UVs[2] = new Vector2(1, 1);
			UVs[3] = new Vector2(0, 1);
			simpleQuad.vertices = vertices;
			simpleQuad.triangles = indices;
			simpleQuad.uv = UVs;

			simpleQuad.Optimize();	 //Sort the triangles in order to take advantage of the pre- and post-transform vertex cache.
			simpleQuad.RecalculateBounds();
			s_quadMesh = simpleQuad;
		}

		return s_quadMesh;
	}

	/// <summary>
	/// Draws with GUI.Label, so it must run inside OnGUI; it leaves GUI.color white afterwards.
	/// </summary>
	public static void MarkGUIActive(Component context)
	{
		GUI.color = UnityEngine.Application.isEditor ? Color.red : Color.black;
		if (Application.isEditor)
			GUI.Label(new Rect(0, Screen.height - 20, 30, 20), "GUI");
		else
			GUI.Label(new Rect(0, Screen.height - 20, 30, 20), "*");

		GUI.color = Color.white;
	}
}
