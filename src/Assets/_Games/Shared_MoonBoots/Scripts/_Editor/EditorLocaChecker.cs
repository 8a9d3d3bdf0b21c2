using UnityEngine;

/// <summary>
/// Used to test the content of TextMeshContentSelectors (ContentSelectors script to get the right verticale alignment!)
/// Will literally charge through all the strings, so there is no need to load the prefabs in the game and going through the levels to
/// see if all the text fit in..
/// </summary>
public class EditorLocaChecker : MonoBehaviour
{
    public SystemLanguage[] languageArray;

    public TextMeshContentSelector[] m_textMeshContentSelector;

    private int langIndex;
    private int stringIndex;

    private string[] stringIDs;

    void Awake()
    {
        stringIDs = LocaStringProvider.GetStringIDs();
        stringIndex = 0;
        langIndex = 0;
    }


    void OnGUI()
    {
        int curLangIndex = langIndex;
        int curStringIndex = stringIndex;

        GUI.Label(new Rect(20, 20, 300, 30), "Current Language: " + languageArray[langIndex].ToString());
        if (GUI.Button(new Rect(20, 60, 100, 30), "<<"))
        {
            langIndex--;
        }
        if (GUI.Button(new Rect(130, 60, 100, 30), ">>"))
        {
            langIndex++;
        }

        GUI.Label(new Rect(20, 120, 300, 30), "Current string: " + stringIDs[stringIndex]);
        if (GUI.Button(new Rect(20, 160, 100, 30), "<<"))
        {
            stringIndex--;
        }
        if (GUI.Button(new Rect(130, 160, 100, 30), ">>"))
        {
            stringIndex++;
        }

        if (curLangIndex != langIndex)
        {
            if (langIndex >= languageArray.Length)
            {
                langIndex = 0;
            }
            if (langIndex < 0)
            {
                langIndex = languageArray.Length - 1;
            }

            LocaStringProvider.ReloadLanguage(languageArray[langIndex]);

            foreach (TextMeshContentSelector testObject in m_textMeshContentSelector)
            {
                testObject.Initialize(stringIDs[stringIndex]);
            }
        }

        if (curStringIndex != stringIndex)
        {
            if (stringIndex >= stringIDs.Length)
            {
                stringIndex = 0;
            }
            if (stringIndex < 0)
            {
                stringIndex = stringIDs.Length - 1;
            }

            foreach (TextMeshContentSelector testObject in m_textMeshContentSelector)
            {
                testObject.Initialize(stringIDs[stringIndex]);
            }
        }
    }
}
