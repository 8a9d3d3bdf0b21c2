/*
 * Caches the TextMesh on this GameObject when the component starts.
 */
using UnityEngine;

public class FontColorizer : MonoBehaviour
{
    public Color m_color;

    private TextMesh m_textMesh;
	
	// Use this for initialization
	void Start ()
    {
        m_textMesh = GetComponent<TextMesh>();	
	}
}
