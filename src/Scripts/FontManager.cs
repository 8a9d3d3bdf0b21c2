/*
 * Assigns a TextMesh a font and a tinted material chosen by font class and language. Each
 * FontGroup holds fonts indexed by (int)FontClass and a list of languages that select that group.
 * SetFont resolves the shared instance, gets the group index from GetLanguageIndex, sets the font,
 * and then either uses the font's own material or a tinted copy when the class colour differs from
 * it. AddFontIndex edits the language-to-group mapping.
 */
using UnityEngine;
using System.Collections.Generic;

public class FontManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; SetFont falls back to searching the scene when no Awake has run yet.
    /// </summary>
    private static FontManager s_instance;
    public TextAsset m_baseCharacters;
    [SerializeField]
    public Color[] m_fontClassColors;
	public bool m_testMode= false;

    [System.Serializable]
    public class FontGroup
    {
        public string name = string.Empty;
        public Font[] fonts;
        public List<SystemLanguage> languages;

        /// <summary>
        /// Gives each new group a four-slot font array and an empty language list.
        /// </summary>
        public FontGroup()
        {
            if( this.fonts == null )
            {
                this.fonts = new Font[4];
            }
            if( this.languages == null )
            {
                this.languages = new List<SystemLanguage>();
            }
        }
    }

    [SerializeField]
    public FontGroup[] m_fonts = new FontGroup[] {};

    public enum FontClass
    {
        Credits = 0,
        Tutorial = 1,
        DLC_Heading = 2,
        DLC_Subheading = 3,
        DLC_Content = 4,
        MiniGamesA = 5,
        MiniGamesB = 6,
    }
    
    public static void SetFont( ref TextMesh tMesh, FontClass fClass )
    {
		SetFont( ref tMesh, fClass, LocaStringProvider.CurrentLanguage );
    }


    public static void SetFont( ref TextMesh tMesh, FontClass fClass, SystemLanguage sl)
    {
        if ( s_instance == null )
        {
            Object[] objs = Object.FindSceneObjectsOfType( typeof(FontManager) );

            if ( objs.Length > 0 )
            {
                s_instance = (FontManager)objs[0];
            }
        }

        int langIndex = 0;
        langIndex = s_instance.GetLanguageIndex( sl );


        // The copy is needed only when the wanted tint differs from the font material's own
        // colour; when they match, the shared font material is used as is.
        bool doInstantiate = s_instance.m_fontClassColors[ (int)fClass ] != s_instance.m_fonts[langIndex].fonts[ (int)fClass ].material.color;
        
        tMesh.font = s_instance.m_fonts[ langIndex ].fonts[ (int)fClass ];

        Material mat = null;
        if( doInstantiate )
        {
            // the text mesh keeps the one it got before
            mat = tMesh.renderer.sharedMaterial;
            // A material left from an earlier call is reused only when its name matches the font
            // material name plus "_" plus the class, e.g. "Arial_Tutorial"; otherwise a fresh copy
            // is made, so a class or font change never tints the wrong material.
            if( mat == null || mat.name != tMesh.font.material.name + "_" + fClass )
            {
                mat = (Material)UnityEngine.Object.Instantiate( tMesh.font.material );
                // DontSave keeps the runtime copy out of saved scenes.
                mat.hideFlags = HideFlags.DontSave;
            }
            mat.color = s_instance.m_fontClassColors[ (int)fClass ];
            mat.name = tMesh.font.material.name + "_" + fClass;
        }
        else
        {
            mat = tMesh.font.material;
        }
        
        tMesh.renderer.material = mat;
    }

	/// <summary>
	/// Adds sl to the group at index and, outside test mode, removes it from every other group, so
	/// one language ends up mapped to one group. With an out-of-range index, the call only removes
	/// sl from the groups.
	/// </summary>
	public void AddFontIndex(SystemLanguage sl, int index)
	{
		for( int i=0; i< m_fonts.Length;i++)
		{
			if( i == index )
			{
				if( m_fonts[i].languages.Contains(sl) == false )
				{
					m_fonts[i].languages.Add(sl);
				}
				continue;
			}

			if( !m_testMode )
			{
				if( m_fonts[i].languages.Contains(sl) )
				{
					m_fonts[i].languages.Remove(sl);
				}
			}

		}
	}

    /// <summary>
    /// Returns the first group whose list contains sl. If m_fonts is null or no group lists sl, it
    /// logs an error and falls back to group 0.
    /// </summary>
    public int GetLanguageIndex( SystemLanguage sl )
    {
        if (m_fonts != null)
        {
            for(int i = 0; i < m_fonts.Length; i++)
            {
                if(m_fonts[i].languages.Contains( sl ))
                {
                    return i;
                }
            }
        }

        Debug.LogError( "No font has this language assigned: " + sl.ToString());
        return 0;
    }


    void Awake()
    {
        s_instance = this;
    }
}
