/*
 * Tallies the texture formats used by scene renderers and shows them in an on-screen panel.
 * CheckTextures rebuilds the format-to-count dictionary from each renderer's shared material,
 * reading both the main texture and _AlphaTex. It runs in Awake and again on every press of Check.
 * OnGUI draws one line per format and tints red any format whose name contains DXT5, PVRTC, ATC or
 * ETC.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class RuntimeTextureCheck : MonoBehaviour {
    string m_result;
    Dictionary<string, int> m_formatCount;
    void Awake() {
        CheckTextures();
    }
    void OnGUI() {
        GUI.Box(new Rect(5, 5, 400, 400), string.Empty);
        if (GUI.Button(new Rect(10, 10, 200, 40), "Check")) {
            CheckTextures();
        }

        var enumerator = m_formatCount.GetEnumerator();
        int i = 0;
        while (enumerator.MoveNext()) {
            if (enumerator.Current.Key.Contains("DXT5") || enumerator.Current.Key.Contains("PVRTC") || enumerator.Current.Key.Contains("ATC") || enumerator.Current.Key.Contains("ETC"))
                GUI.color = Color.red;
            else
                GUI.color = Color.white;
            // Rows start at y 55 and step down 20 pixels each, so 17 rows (the last ending at 395)
            // fit inside the box, which ends at 405.
            GUI.Label(new Rect(10, 55 + i * 20, 390, 20), enumerator.Current.Key + ": " + enumerator.Current.Value + "\n");
            ++i;
        }
        GUI.color = Color.white;
    }
    void CheckTextures() {
        // A new dictionary is made for each check, so counts never carry over from an earlier run.
        m_formatCount = new Dictionary<string, int>();
        var renderers = FindSceneObjectsOfType(typeof(Renderer));
        foreach (Renderer r in renderers) {
            if (r != null && r.sharedMaterial != null) {
                CheckTextureFormat(r.sharedMaterial.mainTexture);
                CheckTextureFormat(r.sharedMaterial.GetTexture("_AlphaTex"));
            }
        }
    }
    void CheckTextureFormat(Texture tex) {
        if (tex == null)
            return;

        Texture2D tex2d = null;
        // Textures that are not Texture2D, such as render textures, make this cast throw, and they
        // are then left out of the tally.
        try {
            tex2d = (Texture2D)tex;
        }
        catch (Exception) {
            return;
        }

        if (tex2d != null) {
            int count = 0;
            string format = tex2d.format.ToString();
            if (format == "13")
                format = "RGBA16";
            // Remove and then Add stores count plus one. A format seen for the first time starts
            // at 0 and is stored as 1.
            if (m_formatCount.ContainsKey(format)) {
                count = m_formatCount[format];
                m_formatCount.Remove(format);
            }
            ++count;
            m_formatCount.Add(format, count);
        }
    }
}
