/*
 * A test component that loads a text asset into this object's TextMesh and applies the credits
 * font. Each press of Plus or Minus changes the font size by 10, and A switches the text to bold.
 */
using UnityEngine;

public class SetTextTester : MonoBehaviour {
    TextMesh m_textMesh;
    public TextAsset m_textSource;
    void Start() {
        Debug.LogError("ACTIVE???", this);
        m_textMesh = GetComponent<TextMesh>();
        m_textMesh.text = m_textSource.text;
        SetFont();
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Plus)) {
            m_textMesh.fontSize += 10;
        }
        if (Input.GetKeyDown(KeyCode.Minus)) {
            m_textMesh.fontSize -= 10;
        }
        if (Input.GetKeyDown(KeyCode.A)) {
            m_textMesh.fontStyle = FontStyle.Bold;
        }
    }

    void SetFont() {
        FontManager.SetFont(ref m_textMesh, FontManager.FontClass.Credits);
    }
}
