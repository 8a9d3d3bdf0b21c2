/*
 * Downloads images from URLs set in the Inspector into the main textures of the listed objects'
 * materials and can show each download's progress on screen. Start gives every entry a placeholder
 * texture and a WWW request, and a coroutine per entry then waits for that request and copies the
 * image into the texture. OnDestroy frees the textures and requests, while OnGUI reads each
 * request's progress and error every frame.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// One download slot: the URL and target object are set in the Inspector, and ReloadTexture fills
/// m_www.
/// </summary>
[System.Serializable]
public class WebToolTexture
{
    public string m_imageUrl;
    public GameObject m_material;
    public WWW m_www;
}

/// <summary>
/// Web tool texture loader.
/// </summary>
public class WebToolTextureLoader : MonoBehaviour
{
    public WebToolTexture[] m_webTextures;

    public bool m_displayLoadingStatus = true;

    private void Start()
    {
        for (int i = 0; i < m_webTextures.Length; i++)
        {
            ReloadTexture(i);
        }
    }

    private void ReloadTexture(int i)
    {
        m_webTextures[i].m_material.renderer.material.mainTexture = null;
        // A 2x2 placeholder that LoadImageIntoTexture later refills with the downloaded image.
        m_webTextures[i].m_material.renderer.material.mainTexture = new Texture2D(2, 2, TextureFormat.DXT5, false);
        // With DontSave the texture isn't freed along with the scene, so OnDestroy destroys it
        // explicitly.
        m_webTextures[i].m_material.renderer.material.mainTexture.hideFlags = HideFlags.DontSave;
        m_webTextures[i].m_www = new WWW(m_webTextures[i].m_imageUrl);
        StartCoroutine(WaitForTextureLoad(i));
    }

    private void OnDestroy()
    {
        for (int i = 0; i < m_webTextures.Length; i++)
        {
            if (m_webTextures[i].m_material != null)
            {
                Destroy(m_webTextures[i].m_material.renderer.material.mainTexture);
            }
            m_webTextures[i].m_www.Dispose();
        }
    }

    private IEnumerator WaitForTextureLoad(int i)
    {
        Debug.Log("Start loading " + i);
        // Yielding the WWW resumes the coroutine once the download finishes, whether it succeeded
        // or not.
        yield return m_webTextures[i].m_www;
        m_webTextures[i].m_www.LoadImageIntoTexture(m_webTextures[i].m_material.renderer.material.mainTexture as Texture2D);
        Debug.Log("Done (" + i + ")");
    }

    private void OnGUI()
    {
        Helper.MarkGUIActive(this);
        if (m_displayLoadingStatus)
        {
            // The box grows 25 pixels per entry plus 10 and sits 15 pixels above the bottom edge;
            // for example, 3 entries give a box 85 pixels high starting at Screen.height - 90.
            GUI.Box(new Rect(5, Screen.height - 25*m_webTextures.Length - 15, 200, 25*m_webTextures.Length + 10), string.Empty);
            GUI.color = Color.white;
            for (int i = 0; i < m_webTextures.Length; i++)
            {
                GUI.Label(new Rect(10, Screen.height - 25*m_webTextures.Length - 10 + 25*i, 500, 25), m_webTextures[i].m_material.gameObject.name + ": " + m_webTextures[i].m_www.progress*100 + "% " +
                                                            m_webTextures[i].m_www.error);
            }
            GUI.color = Color.white;
        }
    }
}
