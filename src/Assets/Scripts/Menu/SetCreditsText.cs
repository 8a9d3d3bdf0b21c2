/*
 * Builds the localized credits text once on Start, then removes the component. Start first styles
 * the TextMesh through SetFont, which reads a size from the font's name via DetectFontSize and
 * nudges the object upward by that amount. For a shadow copy, SetFont also gives the renderer its
 * own black material at the original render queue. SetText then joins localized headings with
 * fixed name lists into one string and assigns it to the TextMesh.
 */
using UnityEngine;

public class SetCreditsText : MonoBehaviour {
	
	public bool m_isShadow;
	
	private TextMesh m_textMesh;
	
	private float m_fontSize;
	
	private void Start () {
		
		m_textMesh = GetComponent<TextMesh>();
		
		if(m_textMesh != null)
		{
			SetFont();
			
			SetText();
		}
		else
		{
			Debug.LogError("TextMesh not found!", this);
		}
		
		// Runs even when the TextMesh is missing, so the component is gone from the object after
		// its first Start.
		Destroy(this);
	}
	
	private void SetFont()
	{
		// set proper font height
		FontManager.SetFont(ref m_textMesh, FontManager.FontClass.Credits);
		
		// Must come before the shift below, since only DetectFontSize sets m_fontSize; if parsing
		// fails it stays zero and the object is not moved.
		DetectFontSize(m_textMesh);
		
		// The shift scales with world height and font size, e.g. lossyScale.y 1 and size 20 give
		// 0.026 * 1 * 20 = 0.52 units up.
		float vert = 0.026f * transform.lossyScale.y * m_fontSize;
		
		// manual vertical correction, voodoo?
		transform.Translate(Vector3.up * vert, Space.Self);
		
		// Captured from the shared material so the black per-object copy made below is given the
		// same queue.
		int queue = renderer.sharedMaterial.renderQueue;
		
		// set black color
		if(m_isShadow)
		{
			if(m_textMesh.font.material != null)
			{
				if(Color.black != m_textMesh.font.material.color)
				{
					// Reading renderer.material gives this renderer its own material instance, so
					// turning it black leaves the shared font material alone.
					renderer.material.hideFlags = HideFlags.HideAndDontSave;
					renderer.material.color = Color.black;
					renderer.material.renderQueue = queue;
				}
				else
				{
					Debug.Log ("Color already black...");
				}
			}
			else
			{
				Debug.Log ("No material found!");
			}
		}
	}
	
	private void SetText()
	{
		// animation offset
		string offset = "\n";
		string offset2 = "\n";
		
		// move text for shadow text object
		if(m_isShadow)
		{
			offset = "\n";
			offset2 = "\n";
		}

		string output = string.Empty;
		
		output = offset + LocaStringProvider.GetLocalizedString("credits_01") + offset2 + "Die Wimmelburg\n\n";
		output += offset2 + LocaStringProvider.GetLocalizedString("credits_02") + offset + "Tomas Varga\n\n";
		output += offset2 + LocaStringProvider.GetLocalizedString("credits_03") + offset + "Lukas Brenner\n\n";
		output += offset2 + LocaStringProvider.GetLocalizedString("credits_04") + offset + "Felix Amsel\nJonas Kettler\nPaul Ringel\n\n";
		output += offset2 + LocaStringProvider.GetLocalizedString("credits_05") + offset + "Oskar Lindqvist\n\n";
		output += offset2 + LocaStringProvider.GetLocalizedString("credits_06") + offset + "Hanna Weissdorn\nElias Stromberg-Kahl\nRami Haddour\n\n";
		output += offset2 + LocaStringProvider.GetLocalizedString("credits_07") + offset + "Moritz Feldhaus\nTimo Roth\nHanna Weissdorn\n\n";
		output += offset2 + LocaStringProvider.GetLocalizedString("credits_08") + offset + "Piet Kolar\nEmil Sadowski\n\n";
		output += offset2 + LocaStringProvider.GetLocalizedString("credits_09") + offset + "Leon Fassbinder\n\n";
		output += offset2 + LocaStringProvider.GetLocalizedString("credits_10") + offset + "Greta Sonntag\n\n";
		output += offset2 + LocaStringProvider.GetLocalizedString("credits_11") + offset + "Example Sound Studio\nViktor Lenz\nOle Birkner\nKonrad M??hlbach\n\n";
		output += offset2 + LocaStringProvider.GetLocalizedString("credits_12") + offset + "Nora Eckhardt\nIda Wolters\nBruno Hagedorn\n\n";
		output += offset2 + LocaStringProvider.GetLocalizedString("credits_13") + offset + "Zing, Tarok & Plum\nArne Wittkamp\nGerrit Lohse\nLea-Sophie Brandl\n\n";
		output += offset2 + LocaStringProvider.GetLocalizedString("credits_14") + offset + "Finn Albers\nMarie Dressler\nViktor Lenz\nPetra Albers\nSven Ostermann\nJakob \"Spatz\" Kramer\nJule Hartwig\nClara Vogt\n\n";
		output += offset2 + "\n\n" + LocaStringProvider.GetLocalizedString("credits_15") + "\n\n\n\n\n\n\n" +offset;
		output += offset + LocaStringProvider.GetLocalizedString("credits_16") + offset2 + "Unity 3D\n\n";
		output += offset + "(c) 2012 Sample Studio und Die Beispiels\n\n\n\n\n\n\n\n\n\n\n";
		output += offset2 + LocaStringProvider.GetLocalizedString("credits_18") + offset + "\nMats\nElla\nHenrik\nFrida\nTilda\nBent\nMila-Rosa Johanna Theresa\nKorbinian";
		
		// Swaps every "??" in the assembled text for the character at code point 252.
		output = output.Replace("??", System.Char.ConvertFromUtf32(252));
		
		m_textMesh.text = output;
	}
	
	/// <summary>
	/// Expects a font name ending in _factor_size, e.g. "X_1.5_20" gives 1.5 * 20 = 30. If the
	/// factor does not parse, the size alone is used; if the size does not parse, m_fontSize is
	/// left unchanged.
	/// </summary>
	void DetectFontSize(TextMesh tm)
	{
		string[] fontSplit = tm.font.name.Split(new char[] { '_' } );
		
		int intPart = 0;
		float floatPart = 0f;
		
		if(int.TryParse(fontSplit[fontSplit.Length-1], out intPart))
		{
			if(float.TryParse(fontSplit[fontSplit.Length-2], out floatPart))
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
}
