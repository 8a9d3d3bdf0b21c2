/*
 * Fills a TextMesh with a localized string and a font chosen by font class, then reads the font
 * size from the font's name and nudges the text upward when a size is found. It runs by itself in
 * Start unless a parent has already called Initialize.
 */
using UnityEngine;

public class TextMeshContentSelector : MonoBehaviour
{
	public string m_stringID;
	public FontManager.FontClass m_fontClass;
	public float m_fontSize;
	
	// when true, parent is required to initialize TextMesh from self
    public bool m_isInitializedManually = false;

	private Vector3 m_localPos;

	private void Awake()
	{
		// Cached once so the offset in Initialize is applied against the original position and
		// does not add up over repeated calls.
		m_localPos = transform.localPosition;
	}

	public void Initialize(string stringID)
	{
		m_isInitializedManually = true;

		TextMesh t_textMesh = GetComponent<TextMesh>();
		if(t_textMesh != null)
		{
			// SetText
			t_textMesh.text = LocaStringProvider.GetLocalizedString(stringID);

			// SetFont
			FontManager.SetFont(ref t_textMesh, m_fontClass);
			
			// Get font size
			DetectFontSize(t_textMesh);
			
			// Correct font offset
			float vert = m_fontSize == 0f ? 0f : 0.1f;
			transform.localPosition = m_localPos + Vector3.up * vert;

		} else {
			Debug.LogError("Cannot set text & font: no TextMesh found!", this);
		}
	}
	
	void DetectFontSize(TextMesh tm)
	{
		// Expects names ending in "_<float>_<int>", e.g. "Name_1.5_20" gives 1.5 * 20 = 30; if
		// only the int parses the size is that int, and if it does not parse m_fontSize keeps its
		// prior value.
		string[] fontSplit = tm.font.name.Split(new char[]{'_'});
		
		int intPart = 0;
		float floatPart = 0f;
		
		if(int.TryParse(fontSplit[fontSplit.Length-1], out intPart))
		{
			if(float.TryParse(fontSplit[fontSplit.Length-2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out floatPart))
			{
				m_fontSize = (intPart * floatPart);
			}
			else
			{
				Debug.LogWarning("Unable to parse font offset (second last parameter of font name: "+tm.font.name+")");
				m_fontSize = intPart;
			}
		}
		else
		{
			Debug.LogError("Unable to parse font size (last parameter of font name: "+tm.font.name+")");
		}
	}
	
	void Start()
	{
        // Initialize sets the flag itself, so text set by a parent earlier is not overwritten
        // here.
        if (!m_isInitializedManually)
        {
            // automatic init from values defined in gameobject
            Initialize(m_stringID);
        }
	}
}
