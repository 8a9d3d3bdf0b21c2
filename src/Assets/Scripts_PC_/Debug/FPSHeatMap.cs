/*

For an in-game 3D heatmap visualizer.
Tool used to determine the chunks of the level hard to render.

Extremely expensive! make sure the object is removed from level in release

*/
using UnityEngine;

public class FPSHeatMap : MonoBehaviour
{
	private struct HMElement
	{
		public float val;
		public int cnt;
	}

	const int c_maxSamples = 12000; // basically 2 minutes at 100FPS

	const float c_camRangeX = 103;
	const float c_camRangeY = 40.2f;

	public int m_heatmapWidth = 32;
	public int m_heatmapHeight = 16;

	HMElement[] m_heatmapData;
	bool m_recording;
	int m_dataIndex;

	Component[] m_targetComponents;

	void Start ()
	{
		// Sized from the inspector values at Start; the index math assumes they stay the same
		// afterwards.
		m_heatmapData = new HMElement[m_heatmapWidth * m_heatmapHeight];

        if (!GameManager.DebugEnabled)
            enabled = false;
    }

    Texture2D result;
	void Update () 
	{
		if (m_recording)
		{
			// get the current camera position
			float normalPosX = (Camera.main.transform.position.x + c_camRangeX/2f) / c_camRangeX;
			float normalPosY = (Camera.main.transform.position.y + c_camRangeY/2f) / c_camRangeY;

			// Camera position maps to a grid cell, row-major; x=0 gives 0.5*32=16. Clamping puts
			// out-of-range positions into the edge cells.
			int index =  Mathf.Clamp( Mathf.RoundToInt(normalPosX * m_heatmapWidth), 0, m_heatmapWidth - 1) + Mathf.Clamp( Mathf.RoundToInt(normalPosY * m_heatmapHeight), 0, m_heatmapHeight - 1) * m_heatmapWidth;
			if (index >= 0 && index < m_heatmapData.Length)
			{

				int val = 0;
				for(int e=0;e<m_targetComponents.Length;++e)
				{
					if (((SkinnedMeshRenderer)m_targetComponents[e]).enabled)
						val++;
				}

                Debug.Log("Total smr count: " + val);

                // Keeps the peak count of enabled SkinnedMeshRenderers seen in the cell, not an
                // average; cnt counts frames sampled there.
                m_heatmapData[index].val = Mathf.Max(m_heatmapData[index].val, val);
				m_heatmapData[index].cnt++;

			}
			else if (Application.isEditor)
            {
                Debug.LogWarning("Camera position out of range!");
            }

			// advance one time step
			m_dataIndex ++;
			// Recording ends by itself after 12001 frames and builds the texture.
			if (m_dataIndex > c_maxSamples)
			{
				m_dataIndex = 0;
				// new time step, generate high-res-texture
				GenerateTexture();
				m_recording = false;
			}

            if(Application.isEditor)
            {

                // debug draw
                Vector3 offset = new Vector3(-10, -4, 20); // editor only
                Debug.DrawLine(offset + new Vector3( 0,  0), offset + new Vector3(20,   0), Color.red);
                Debug.DrawLine(offset + new Vector3(20,  0), offset + new Vector3(20,   8), Color.red);
                Debug.DrawLine(offset + new Vector3(20,  8), offset + new Vector3( 0,   8), Color.red);
                Debug.DrawLine(offset + new Vector3( 0,  8), offset + new Vector3( 0,   0), Color.red);
            }
        }
	}

	void GenerateTexture()
	{
        result = new Texture2D(m_heatmapWidth, m_heatmapHeight, TextureFormat.ARGB32, false);
		result.filterMode = FilterMode.Point;
		
		float maxVal = -100000;
		float minVal = 100000;
        // scale the textures by the maxVal - remap to [0-1]
        for (int e = 0; e < m_heatmapData.Length; e++)
        {
            maxVal = Mathf.Max(maxVal, m_heatmapData[e].val);
            minVal = Mathf.Min(minVal, m_heatmapData[e].val);
        }

        // fill the texture with the heatmap data
        for (int e = 0; e < result.width; e++)
        {
            for(int f=0;f<result.height; f++)
            { 
                // Black to Red heatmap gradient
                float lerp = m_heatmapData[e + f*result.width].val;
                // Remaps the peak to [0,1] across all cells. If every cell holds the same value, 0
                // is used to avoid dividing by zero.
                lerp = maxVal > minVal ? (lerp - minVal) / (maxVal - minVal) : 0f; // data remap
                Color col = GetGradientColor(lerp, m_heatmapData[e+f*result.width].cnt);
                result.SetPixel(e, f, col);
            }
        }

        Debug.Log("Min max: " + minVal.ToString("00.000") + " - " + maxVal.ToString("0.00000"));

        result.Apply();
    }

    Color GetGradientColor(float val, int smpl_cnt)
    {
        // the more the samples, the less transparent
        float alpha = Mathf.Clamp01((float)smpl_cnt / 8.0f);

        /*
         * This pow magic here just tries to flatten the gradient.
         */
        float r = Mathf.Clamp01((Mathf.Pow(-Mathf.Abs(Mathf.Pow(0.8f - val * 1.2f, 3.0f)) + 1.0f,4.0f) - 0.12f) * 1.13f);

        float g = Mathf.Clamp01((Mathf.Pow(-Mathf.Abs(Mathf.Pow(val * 1.2f - 0.4f, 3.0f)) + 1.0f,4.0f) - 0.12f) * 1.13f);

        return new Color(r, g, 0, alpha);
    }

    void OnGUI()
    {
		Helper.MarkGUIActive(this);
	
        if (result != null)
        {
            GUI.color = new Color(1, 1, 1, 0.9f);
            // Drawn at 8 pixels per cell, so 32x16 shows as 256x128.
            GUI.DrawTexture(new Rect(10, 10, result.width * 8.0f, result.height * 8.0f), result, ScaleMode.StretchToFill, true);
            GUI.color = Color.white;
        }

        if (GUI.Button(new Rect(5, Screen.height - 25, 80, 20), m_recording ? "CANCEL Recording" : "Start REC"))
        {
			if (m_recording)
			{
				// generate texture
				GenerateTexture();
			}
			else
			{
				// The renderer list is taken once when recording starts, so renderers created
				// later are not counted.
				m_targetComponents = GameObject.FindSceneObjectsOfType(typeof(SkinnedMeshRenderer)) as Component[];

			}
            m_recording = !m_recording;
        }
    }


}
