/*
 * Loads a stage from a downloadable asset bundle and then swaps it into the scene. LoadStage
 * starts a coroutine that fetches the bundle, from cache or by download, for the current quality
 * level. It returns a LoadFeedback object that the coroutine updates, so the caller polls its
 * status. Once the status is success, the caller calls SwitchStage. SwitchStage destroys the old
 * stage group, unloads the previous bundle, instantiates the new bundle's main asset and adjusts
 * the camera and UI helpers. Both methods share m_stageLoader, which holds the most recent
 * download.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Shared handle between LoadStage's caller and the loading coroutine; the coroutine writes
/// m_Status as it advances, and the caller reads it each frame instead of receiving a callback.
/// </summary>
public class LoadFeedback {
	public enum status {
		initial, loading, error, success
	};

	public status m_Status;
	public float m_Progress;

	public LoadFeedback() {
		m_Status = status.initial;
		m_Progress = 0.0f;
	}
}


public class StageLoader : MonoBehaviour
{
    // Kommt von au sen - LoadIcon, der sp ter zerst rt wird
    public GameObject m_loadIconPrefab;

	// Zu tauschende AssetBundle
    private AssetBundle m_lastAssetBundle;

    // Platzhalter f r gerade geladene Stage (oder das was gerade geladen wird)
    private WWW m_stageLoader;

    // LoadIcon-Instanz
    private GameObject m_loadIcon;

    /// <summary>
    /// StartCoroutine runs LoadAssetbundle up to its first yield before returning, so the returned
    /// feedback already reads loading; the icon is only created here, not shown.
    /// </summary>
    public LoadFeedback LoadStage(string sceneName) {
		System.GC.Collect ();
		LoadFeedback feedback = new LoadFeedback ();
		PrepareLoadIcon (false);
		StartCoroutine (LoadAssetbundle (sceneName, feedback));
		return feedback;
	}

    /// <summary>
    /// The icon is instantiated from the prefab only once and reused afterwards; passing true also
    /// sends it EnableIcon.
    /// </summary>
    public void PrepareLoadIcon(bool enable)
    {
        // Irgendwie LoadAnimation erzeugen (Prefab?) + holen + starten
        if (m_loadIcon == null)
        {
            if (m_loadIconPrefab != null)
            {
                m_loadIcon = (GameObject)Object.Instantiate(m_loadIconPrefab);
            }
            else
            {
                Debug.LogError("No loadIcon prefab specified!", this);
            }
        }
        if (enable) {
			m_loadIcon.SendMessage("EnableIcon");
		}
    }
    public void DisableLoadIcon()
    {
        if (m_loadIcon != null)
        {
            m_loadIcon.SendMessage("DisableIcon");
        }
        else
        {
            Debug.LogWarning("Cannot disable loadIcon, because it does not exist!");
        }
    }

    
    IEnumerator LoadAssetbundle(string bundleName, LoadFeedback feedback)
    {
		if (Debug.isDebugBuild)
		{
			Debug.Log("Memory usage: " + (System.GC.GetTotalMemory (false) / 1024.0f) + "KB (Before loading assetbundle '" + bundleName + "')");
		}

		float time = Time.realtimeSinceStartup;

		feedback.m_Status = LoadFeedback.status.loading;

		// A quality level other than the three listed leaves this empty, so the requested file
		// ends in "_mainBundle_.assetbundle".
		string qualityLevel = string.Empty;
		switch (GameManager.AssetBundleQualityLevel) {
			case DeviceSelector.QualityLevel.HD: qualityLevel = "HD"; break;
			case DeviceSelector.QualityLevel.SD: qualityLevel = "SD"; break;
			case DeviceSelector.QualityLevel.LD: qualityLevel = "LD"; break;
		}

		// Release the previous download (its asset bundle stays loaded), then start a download of the given URL
		if (m_stageLoader != null) {
			m_stageLoader.Dispose();
		}
		// The cache version is main times 1000 plus sub, so main 2 and sub 5 give 2005; raising
		// either number makes the cache treat the bundle as new and download it again.
		m_stageLoader = WWW.LoadFromCacheOrDownload (SceneBundleManager.AssetbundleBaseURL +
		                                             bundleName + "_mainBundle_" + qualityLevel + ".assetbundle",
		                                             (PlayerManager.GetInstance.m_mainVersion * 1000) + PlayerManager.GetInstance.m_subVersion);
		// Suspends until the download finishes or fails; the error check below tells the two
		// apart.
		yield return m_stageLoader;

		if (Debug.isDebugBuild)
		{
			Debug.Log("Memory usage: " + (System.GC.GetTotalMemory (false) / 1024.0f) + "KB (After loading assetbundle '" + bundleName + "')");
		}

		if (m_stageLoader.error == null) {
			feedback.m_Status = LoadFeedback.status.success;
		} else {
			Debug.LogError ("Error loading assetBundle: " + m_stageLoader.error);
			feedback.m_Status = LoadFeedback.status.error;
		}
    }

    /// <summary>
    /// Only proceeds when the last download is done, error-free and holds a bundle; otherwise it
    /// returns null and the current stage stays in place.
    /// </summary>
    public GameObject SwitchStage(string stageName)
    {
		if (Debug.isDebugBuild) {
			Debug.Log("Memory usage: " + (System.GC.GetTotalMemory (false) / 1024.0f) + "KB (Before unloading process)");
		}
		if (!m_stageLoader.isDone || m_stageLoader.error != null || m_stageLoader.assetBundle == null) {
			Debug.LogWarning("Cannot switch stage, stage not loaded!");
			return null;
		}

        // UnloadStage must run before m_lastAssetBundle is reassigned, so that it unloads the
        // previous stage's bundle and not the one just loaded; the new bundle is then kept so the
        // next switch can unload it.
        UnloadStage();
        m_lastAssetBundle = m_stageLoader.assetBundle;

		if (Debug.isDebugBuild) {
			Debug.Log ("Memory usage: " + (System.GC.GetTotalMemory (false) / 1024.0f) + "KB (After unloading process)");
		}
		System.GC.Collect();
		if (Debug.isDebugBuild) {
			Debug.Log ("Memory usage: " + (System.GC.GetTotalMemory (false) / 1024.0f) + "KB (After GC.Collect)");
		}

        // Pr fen und dann returnen, damit man das anch u setzen kann
		if (m_stageLoader.assetBundle != null)
        {
            // Only the bundle's main asset is instantiated; a bundle without one yields null and
            // leaves the old stage already destroyed.
            if (m_stageLoader.assetBundle.mainAsset != null)
            {
                // Instanziieren, anpassen und returnparam setzen
                GameObject returnGo = Object.Instantiate(m_stageLoader.assetBundle.mainAsset) as GameObject;
                StageIngame stageIngame = returnGo.GetComponent(typeof(StageIngame)) as StageIngame;
                if(stageIngame) {
                    stageIngame.SetStageName(stageName);
                }

                // These camera-dependent helpers are refreshed after instantiation, since the new
                // stage object is in the scene by then.
                InteractableSoundPlayer.RecalcCameraAngles();
                VisualClickFeedback.UpdateCamera();

                DeviceSelector.UpdateCameraFOV();

                UIManager[] uiManagers = returnGo.GetComponentsInChildren<UIManager>();
                foreach (UIManager uiManager in uiManagers) {
                    // The drag threshold is scaled for the device's GUI scale, e.g. 10 with a
                    // scale of 2 becomes 20.
                    uiManager.dragThreshold *= DeviceSelector.s_GUIScale;
                }

                return returnGo;
            }
            else
            {
                Debug.Log("Loaded assetBundle.mainAsset is null.",this);
            }
        }
        else
        {
            Debug.Log("Loaded assetBundle is null.",this);
        }

        return null;
    }

    /// <summary>
    /// Destroys the first object tagged StageGroup, unloads the previous bundle with Unload(false)
    /// so objects already created from it stay alive, clears the materials held by SetRenderQueue,
    /// and frees assets nothing references any more.
    /// </summary>
    private void UnloadStage() {
		GameObject stageGroup = GameObject.FindGameObjectWithTag("StageGroup");
		if(stageGroup != null) {
			Object.Destroy(stageGroup);
		}

		if (m_lastAssetBundle != null) {
			m_lastAssetBundle.Unload (false);
		}

		SetRenderQueue.ClearMaterials ();

        Resources.UnloadUnusedAssets();
    }
}
