/*
 * Streams scene content, packaged as Unity asset bundles, in and out of memory depending on what
 * the main camera can see. Awake stores one static instance, and static entry points forward to
 * it; Start launches four endless coroutines. CheckAssetVisibility walks four sorted index arrays
 * of non-persistent aux bundles and feeds indices into m_loadQueue or m_unloadQueue. LoadAssetLoop
 * and UnloadAssetLoop drain those queues by downloading or reusing bundles and instantiating or
 * destroying their main assets, while UpdateCullingLimits widens the viewport window by camera
 * speed. FadeIn and FadeOut open or close the m_allowNewAssets gate and ramp material alpha;
 * mini-game bundles load one per placeholder through LoadGameAsset.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SceneBundleManager : MonoBehaviour
{
	/// <summary>
	/// The chosen value's name is written directly into the editor bundle path by
	/// AssetbundleBaseURL.
	/// </summary>
	enum EditorTextureFormat { tegra, snapdragon, powervr, generic }

	/// <summary>
	/// Margin, in viewport units, by which the culling window extends past the [0,1] viewport on
	/// every side, so the default window is -0.05 to 1.05.
	/// </summary>
	private const float c_cullExtensionDefault = 0.05f;
	/// <summary>
	/// Multiplies the camera's per-second speed before it is clamped and added to the culling
	/// limits in the camera's direction of travel.
	/// </summary>
	private const float c_cullSpeedFactor = 5;
	/// <summary>
	/// Largest extra extension that speed may add, so a moving camera's leading limit is at most 1
	/// + 0.05 + 0.1 = 1.15.
	/// </summary>
	private const float c_cullSpeedClamp = 0.1f;
	/// <summary>
	/// Extra margin given to bundles that are already visible, so one loaded at the window edge is
	/// not dropped by a tiny camera movement. With the limit at 1.05, a visible bundle stays until
	/// its edge passes 1.15.
	/// </summary>
	private const float c_cullUnloadExtend = 0.1f;

	/// <summary>
	/// World z of the layer that ProjectBoundsToMainLayer flattens every non-persistent bundle's
	/// bounds onto.
	/// </summary>
	private const float c_mainLayerDepth = 20;

	//---------------------------------------
	//------------ static stuff -------------
	//---------------------------------------
	private static SceneBundleManager s_instance;
	/// <summary>
	/// Alpha change per second during fades; at 1 a full fade takes about one second.
	/// </summary>
	public float m_fadeSpeed = 1;
	/// <summary>
	/// Overwritten in Start from GameManager when one exists. When true, PreloadAssets refuses to
	/// run and every load downloads afresh instead of reusing a kept AssetBundle.
	/// </summary>
	public bool m_unloadWhenDisabled = true;
	public bool m_useDynamicCullingLimits = true;
	/// <summary>
	/// While true, a bundle leaving the view or being faded out only receives NotifyOffScreen and
	/// stays loaded; the unload-queue branches in ProcessVisibility and FadeOut run only when it is
	/// false.
	/// </summary>
	private static bool s_onlyDeactivateOnDisable = true;
	/// <summary>
	/// Viewport-space culling window used by CheckBoundsMath; UpdateCullingLimits rewrites all four
	/// values.
	/// </summary>
	private float m_cullLimitPosX = 1;
	private float m_cullLimitPosY = 1;
	private float m_cullLimitNegX = 0;
	private float m_cullLimitNegY = 0;
	/// <summary>
	/// Budget of loaded assets before memory-driven unloading starts; CreateBundleData and Start
	/// both recompute it from the bundle counts.
	/// </summary>
	public int m_allowedInMem = 155;
	//---------------------------------------
	//---------------------------------------


	//---------------------------------------
	//------------ instance ovars -------------
	//---------------------------------------
	public SceneAssetbundle m_mainBundle;
	/// <summary>
	/// Auto-loaded bundles streamed by visibility. Each entry's m_ownIndex equals its slot, which
	/// is what the sort arrays and queues store.
	/// </summary>
	public SceneAssetbundle[] m_auxBundles;
	/// <summary>
	/// Bundles not auto-loaded, loaded one at a time for a mini-game placeholder.
	/// </summary>
	public SceneAssetbundle[] m_gameBundles;
	//---------------------------------------
	//---------------------------------------


	//---------------------------------------
	//------------ instance lvars -------------
	//---------------------------------------
	private bool m_allowNewAssets = false;
	/// <summary>
	/// When true, CheckBoundsMath temporarily moves the main camera to the animator's target
	/// position before projecting, so culling anticipates where the camera is going.
	/// </summary>
	private bool m_useTargetCameraPosition = false;
	/// <summary>
	/// Makes UnloadEverything run once even though both OnDisable and OnApplicationQuit call it.
	/// </summary>
	private bool m_unloadAllActive = false;
	//---------------------------------------
	//---------------------------------------


	//-------------------------------------------
	//--------------- preloading ----------------
	//-------------------------------------------
	private enum PreloadStatus { disabled, preloading, done }
	/// <summary>
	/// Moves disabled → preloading in mPreloadAssets and preloading → done in LoadAssetLoop once
	/// the load queue is empty; it never returns to disabled.
	/// </summary>
	private PreloadStatus m_preloadState = PreloadStatus.disabled;
	//-------------------------------------------
	//-------------------------------------------


	//-------------------------------------------
	//--------------- positioning ---------------
	//-------------------------------------------
	private Vector3 m_oldCamPos;
	private Quaternion m_oldCamRot;
	/// <summary>
	/// Camera position one frame earlier, used only to estimate camera speed.
	/// </summary>
	private Vector3 m_camPosLastFrame;
	//-------------------------------------------
	//-------------------------------------------



	//-------------------------------------------
	//------------- loading/unloading -----------
	//-------------------------------------------
	private List<int> m_loadQueue;
	/// <summary>
	/// Both queues hold indices into m_auxBundles and may contain duplicates; the loops consume
	/// them from the front.
	/// </summary>
	private List<int> m_unloadQueue;

	/// <summary>
	/// Shared by LoadAssetLoop and LoadGameAsset, so it holds whichever download was started last.
	/// </summary>
	private WWW m_bundleLoader;
	//-------------------------------------------
	//-------------------------------------------


	//-------------------------------------------
	//--------------- alpha fading --------------
	//-------------------------------------------
	private float m_auxBundlesAlpha = 0f;
	/// <summary>
	/// Renderers whose shared material alpha follows m_auxBundlesAlpha; persistent and
	/// fade-persistent bundles are kept out of it.
	/// </summary>
	private List<Renderer> m_auxRenderer;
	//-------------------------------------------
	//-------------------------------------------


	//-------------------------------------------
	//------------ statistic stuff --------------
	//-------------------------------------------
	private int m_loadedAssets = 0;
	/// <summary>
	/// Computed in FindAuxBundleNeighbours; when zero, CheckAssetVisibility ends at once and the
	/// sort arrays are empty.
	/// </summary>
	private int m_nonpersistentBundleCount = 0;

	/// <summary>
	/// Fraction from 0 to 1, updated by LoadAssetLoop only while preloading.
	/// </summary>
	private float m_preloadProgress = 0;
	//-------------------------------------------
	//-------------------------------------------


	// (debug)
	public Neighbours m_showNeighbours = Neighbours.None;
	public bool m_showBoundingBoxes = false;
	public bool m_debugShowVisibleTable = false;
	public bool m_debugShowLoadedAssets = false;
	public enum Neighbours { None, Left2Right, Right2Left, Bottom2Top, Top2Bottom };
	/// <summary>
	/// Debug graph texture; loadPixels and unloadPixels are the queue lengths last seen by the load
	/// and unload loops.
	/// </summary>
	private Texture2D m_graph; private int loadPixels; private int unloadPixels;
	//-------------------------------------------
	//-------------------------------------------



	//-------------------------------------------
	//------------- profiling stuff -------------
	//-------------------------------------------
	private float[] m_averAssetLoadTime;
	/// <summary>
	/// Running average load time and load count per bundle: aux bundles take slots 0..aux-1 and
	/// game bundles follow.
	/// </summary>
	private int[] m_assetLoadCount;
	//-------------------------------------------
	//-------------------------------------------
	


	//-------------------------------------------
	//------------ culling and sorting ----------
	//-------------------------------------------
	[SerializeField]
	private int[] m_auxSortL2R;
	/// <summary>
	/// Each array lists the own indices of the non-persistent aux bundles in one sorted order,
	/// built by FindAuxBundleNeighbours; Start rebuilds them.
	/// </summary>
	[SerializeField]
	private int[] m_auxSortR2L;
	[SerializeField]
	private int[] m_auxSortT2B;
	[SerializeField]
	private int[] m_auxSortB2T;

	/// <summary>
	/// Cursors into the four sort arrays. Each moves at most one step per visibility check and
	/// tracks the boundary between bundles inside and outside the culling window on that side.
	/// </summary>
	private int m_visCheckIndexR2L;
	private int m_visCheckIndexL2R;
	private int m_visCheckIndexB2T;
	private int m_visCheckIndexT2B;
	//-------------------------------------------
	//-------------------------------------------


	//-------------------------------------------
	//------------ cross bundle ref. ------------
	//-------------------------------------------
	private Dictionary<string, InteractionBase> m_crossReference;
	//-------------------------------------------
	//-------------------------------------------

	private bool m_delayedGameAssetUnload;

	
	/// <summary>
	/// All static entry points do nothing when no instance has been registered by Awake.
	/// </summary>
	public static void EnableAssets(float initialDelay, bool waitForCamPos)
	{
		if (s_instance != null)
			s_instance.mEnableAssets(initialDelay, waitForCamPos);
	}
	
	public static void DisableAssets(float initialDelay)
	{
		if (s_instance != null)
			s_instance.mDisableAssets(initialDelay);
	}

	/// <summary>
	/// Preloading keeps bundles resident, so it is refused with a warning when 'Unload When
	/// Disabled' is on.
	/// </summary>
	public static void PreloadAssets()
	{
		if (s_instance != null)
		{
			if (!s_instance.m_unloadWhenDisabled)
				s_instance.mPreloadAssets();
			else
				Debug.LogWarning("Will skip preloading assets, since 'Unload When Disabled' is enabled!", s_instance);
		}
	}

	public static void UnloadAllAuxBundles()
	{
		if (s_instance != null)
			s_instance.mUnloadAllAuxBundles();
	}

	/// <summary>
	/// True whenever an instance exists and is not currently preloading, so it also reports true if
	/// preloading never started; false when there is no instance.
	/// </summary>
	public static bool PreloadingDone
	{
		get
		{
			if (s_instance != null && s_instance.m_preloadState != PreloadStatus.preloading)
				return true;
			else
				return false;
		}
	}

	public static float PreloadProgress
	{
		get
		{
			if (s_instance != null)
				return s_instance.m_preloadProgress;
			else
				return 0f;
		}
	}

	public static void UnloadGameBundle(MiniGamePlaceholder placeholder)
	{
		if (s_instance != null)
			s_instance.UnloadGameAsset(placeholder);
	}

	/// <summary>
	/// The coroutine runs on the manager instance, so it stops if the manager is disabled or its
	/// coroutines are stopped.
	/// </summary>
	public static void UnloadGameBundle(MiniGamePlaceholder placeholder, float delay)
	{
		if (s_instance != null)
			s_instance.StartCoroutine(s_instance.DelayedUnloadGameAsset(placeholder, delay));
	}

	public static SceneBundleManager GetInstance
	{
		get { return s_instance; }
	}


	/// <summary>
	/// Picks the bundle folder by platform: next to the data folder for web players, a file URL
	/// into the android folder in the editor, and the streaming assets folder elsewhere. In the
	/// editor with quality level HD the result ends in "/assetbundles/android/tegra/HD/", assuming
	/// the quality enum prints as HD.
	/// </summary>
	public static string AssetbundleBaseURL
	{
		get
		{
			if(Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer)
			{
				return Application.dataPath + "/assetbundles/";
			}
			else
			if(Application.isEditor)
			{
				// The editor always reads the tegra folder because this local is fixed.
				EditorTextureFormat format = EditorTextureFormat.tegra;
				return "file://" + Application.dataPath + "/../assetbundles/android/" + format + "/" + GameManager.AssetBundleQualityLevel + "/";
			}
			else
			{
				return Application.streamingAssetsPath + "/assetbundles/";
			}
		}
	}

	
	// creates the groups of bundles and their assets
	// (mainly for building tools)
	public void CreateBundleData(List< AssetGroup > assetGroups, DeviceSelector.QualityLevel qualityLevel)
	{
		// calculate size of m_auxBundles array & init
		int numAssetsToBeSet = 0;
		// Counts groups that are not auto-loaded; they become game bundles. The aux array takes
		// the rest minus one for the stage group: with 10 groups, 3 not auto-loaded and one stage,
		// m_gameBundles gets 3 slots and m_auxBundles gets 10 - 3 - 1 = 6.
		for(int i = 0; i < assetGroups.Count; i++)
		{
			if (!assetGroups[i].m_autoLoad)
				numAssetsToBeSet++;
		}
			
		// we exclude the main aka stage asset bundle
		m_auxBundles = new SceneAssetbundle[assetGroups.Count - numAssetsToBeSet - 1];
		m_gameBundles = new SceneAssetbundle[numAssetsToBeSet];

		// Reused for every group to collect that group's offscreen-notified interactions.
		List< InteractionBase > temp = new List<InteractionBase>();
		
		// fill m_auxBundles
		int autoLoadAux = 0;
		// Separate counters give each aux and each game bundle its slot in its own array.
		int nonAutoLoadAux = 0;
		for(int i = 0; i < assetGroups.Count; i++)
		{
			SceneAssetbundle sab = new SceneAssetbundle();
			sab.m_assetName = assetGroups[i].m_assetbundleName;
			sab.m_boundsMin = assetGroups[i].m_bounds.min;
			sab.m_boundsMax = assetGroups[i].m_bounds.max;
			sab.m_persistent = assetGroups[i].m_persistent;
			sab.m_fadePersistent = assetGroups[i].m_fadePersistent;

			// A quality level outside these three cases leaves m_availableInThisQuality at its
			// default.
			switch (qualityLevel)
			{
				case DeviceSelector.QualityLevel.HD: 		sab.m_availableInThisQuality = assetGroups[i].m_availableInHD; break;
				case DeviceSelector.QualityLevel.SD: 		sab.m_availableInThisQuality = assetGroups[i].m_availableInSD; break;
				case DeviceSelector.QualityLevel.LD: 		sab.m_availableInThisQuality = assetGroups[i].m_availableInLD; break;
			}
			
			sab.m_loadState = SceneAssetbundle.LoadState.unloaded;
			
			// Emptied per group so one group's interactions never carry into the next.
			temp.Clear();
			// iterate over asset elements...
			for(int j = 0; j < assetGroups[i].m_assetElements.Count; j++)
			{
				// search for InteractionBase classes...
				Component[] icomp = assetGroups[i].m_assetElements[j].GetComponentsInChildren(typeof(InteractionBase));
				for(int ic = 0; ic < icomp.Length; ic++)
				{
					InteractionBase ib = (InteractionBase)icomp[ic];
					// Only interactions asking for offscreen notification are kept, each once even
					// if found under several elements.
					if (ib.NotifyWhenOffscreen)
					{
						if (!temp.Contains(ib))
							temp.Add(ib);
					}
				}
			}
			
			// if this bundle has an parent object in the scene,
			// add onoffcomponent
			if(assetGroups[i].m_assetGroupObject != null)
			{
				// LoadAssetLoop and LoadGameAsset later look for an OnOffComponents on the
				// instantiated main asset, copy its m_components into the bundle and destroy the
				// component.
				OnOffComponents comp = assetGroups[i].m_assetGroupObject.AddComponent(typeof(OnOffComponents)) as OnOffComponents;
				comp.m_components = temp.ToArray();
			}
			else
			{
				// Only the stage group may lack a group object; any other such group is logged and
				// still gets a bundle entry without OnOffComponents.
				if(!assetGroups[i].m_isStage) // allow main bundle to have no parent
					Debug.LogError("Cannot find asset's group (AssetGroup.m_assetGroup): " + assetGroups[i].m_assetbundleName);
			}
			
			
			// put sab at correct position in array
			if(assetGroups[i].m_isStage)
			{
				// a bundle might be main bundle/stage...
				m_mainBundle = sab;
			}
			else
			if(assetGroups[i].m_autoLoad)
			{
				// Storing the slot in m_ownIndex lets the sort arrays, queues and
				// ProcessVisibility address the bundle by number.
				sab.m_ownIndex = autoLoadAux++;
				m_auxBundles[sab.m_ownIndex] = sab;
			}
			else
			{ // game bundles (auto load == false)
				sab.m_ownIndex = nonAutoLoadAux++;
				m_gameBundles[sab.m_ownIndex] = sab;
			}

			// we use the number of aux bundles as
			// amount of assets to be held in memory...
			m_allowedInMem = m_auxBundles.Length + m_gameBundles.Length;
		}
		
		temp.Clear();
		temp.TrimExcess();
		temp = null;
		
		// Needs Camera.main and the screen size, because the bounds are projected using the
		// current field of view.
		FindAuxBundleNeighbours();
	}

	/// <summary>
	/// The first registration for an ID wins; later ones with the same ID are ignored without
	/// notice. m_crossReference is created in Awake, so this must be called after Awake.
	/// </summary>
	public void RegisterInteractionID(string m_interactionID, InteractionBase iA)
	{
		if(!m_crossReference.ContainsKey(m_interactionID))
		{
			m_crossReference.Add(m_interactionID, iA);
		}
	}

	/// <summary>
	/// Returns null and logs an error when the ID has not been registered.
	/// </summary>
	public InteractionBase GetCrossReference(string id)
	{
		InteractionBase tr = null;
		if(!m_crossReference.TryGetValue(id, out tr))
		{
			Debug.LogError("Unable to find cross-asset-bundle reference with ID: " + id, this);
		}
		return tr;
	}

	/// <summary>
	/// StopCoroutine by name stops only coroutines started by that name, which is how
	/// mDisableAssets starts FadeOut; a running FadeIn is not stopped here.
	/// </summary>
	private void mEnableAssets(float initialDelay, bool waitForCamPos)
	{
		StopCoroutine("FadeOut");
		StartCoroutine(FadeIn(initialDelay, waitForCamPos));
	}
	
	private void mDisableAssets(float initialDelay)
	{
		StartCoroutine("FadeOut", initialDelay);
	}

	/// <summary>
	/// Because prioritizeVisible is fixed to true, every aux index is queued in array order until
	/// the queue holds more than m_allowedInMem entries. With a budget of 4 and 10 bundles, indices
	/// 0 to 4 are queued, since the check happens before each add.
	/// </summary>
	private void mPreloadAssets()
	{
		m_preloadState = PreloadStatus.preloading;
		
		bool prioritizeVisible = true;

		if(prioritizeVisible)
		{
			for(int i = 0; i < m_auxBundles.Length; i++)
			{
				// prevent from overflooding the memory...
				if (m_loadQueue.Count > m_allowedInMem) break;

				if (!m_loadQueue.Contains(i))
				m_loadQueue.Add(i);
			}
		}
		else
		{
			// This branch queues only bundles whose bounds lie inside the window on both x edges
			// of the target camera view, with the target position forced for the check and
			// restored afterwards.
			bool backup = m_useTargetCameraPosition;
			m_useTargetCameraPosition = true;

			for(int i = 0; i < m_auxBundles.Length; i++)
			{
				if (CheckBoundsMath(m_auxBundles[i].m_boundsMin, m_auxBundles[i].m_boundsMax, true, true, true)
				 && CheckBoundsMath(m_auxBundles[i].m_boundsMin, m_auxBundles[i].m_boundsMax, true, true, false))
				{
					m_loadQueue.Add(i);
				}
			}

			m_useTargetCameraPosition = backup;
		}

		// Puts fade-persistent bundles first so they load before the faded ones; List.Sort is not
		// stable, so order inside each group can change.
		m_loadQueue.Sort(SortByFadePersistence);
	}

	/// <summary>
	/// The XOR is true only when exactly one of the two is fade-persistent, and that one sorts
	/// first; any other pair compares equal.
	/// </summary>
	private int SortByFadePersistence(int indexA, int indexB)
	{
		if(m_auxBundles[indexA].m_fadePersistent ^ m_auxBundles[indexB].m_fadePersistent)
		{
			return m_auxBundles[indexA].m_fadePersistent ? -1 : 1;
		}
		else
		{
			return 0;
		}
	}

	/// <summary>
	/// Runs a full check of every aux bundle against the target camera, using raw bounds rather
	/// than the projected ones and the wider margin for already-visible bundles. Persistent bundles
	/// count as visible. ProcessVisibility acts only when m_allowNewAssets is already true.
	/// </summary>
	private void CheckVisibilityForAllBundles()
	{
		// use target cam also in case the user has disabled it...
		bool backup = m_useTargetCameraPosition;
		m_useTargetCameraPosition = true;
		
		for(int i = 0; i < m_auxBundles.Length; i++)
		{
			if(!m_auxBundles[i].m_persistent)
			{
				m_auxBundles[i].m_visibleX = CheckBoundsMath(m_auxBundles[i].m_boundsMin, m_auxBundles[i].m_boundsMax, true, true, true) && CheckBoundsMath(m_auxBundles[i].m_boundsMin, m_auxBundles[i].m_boundsMax, true, true, false);
				m_auxBundles[i].m_visibleY = CheckBoundsMath(m_auxBundles[i].m_boundsMin, m_auxBundles[i].m_boundsMax, true, false, true) && CheckBoundsMath(m_auxBundles[i].m_boundsMin, m_auxBundles[i].m_boundsMax, true, false, false);
			}
			else
			{
				m_auxBundles[i].m_visibleX = true;
				m_auxBundles[i].m_visibleY = true;
			}

			ProcessVisibility(i, m_auxBundles[i].m_visibleX && m_auxBundles[i].m_visibleY);
		}

		m_useTargetCameraPosition = backup;
	}

	// fade
	private IEnumerator FadeIn(float initialDelay, bool waitForCamPos)
	{
		// Visibility flags are refreshed first so the notifications below match the current
		// camera.
		CheckVisibilityForAllBundles();
		
		// at first we fade all in / set alpah...
		m_auxBundlesAlpha = 0f;
		// Loaded bundles are set fully transparent at once, before any delay.
		m_auxRenderer.Clear();
		
		for(int i = 0; i < m_auxBundles.Length; i++)
		{
			if (m_auxBundles[i].m_instance != null)
			{
				// Only bundles that already have an instance are notified; others get notified
				// when they finish loading.
				if (m_auxBundles[i].m_visibleX && m_auxBundles[i].m_visibleY)
					m_auxBundles[i].NotifyOnScreen();
				else
					m_auxBundles[i].NotifyOffScreen();
			}
			
			// do not need to be processed for fading, since they are always visible (1)... performance!
			if(!m_auxBundles[i].m_persistent && !m_auxBundles[i].m_fadePersistent && (m_auxBundles[i].m_instance != null))
			{
				// Persistent and fade-persistent bundles stay at full alpha, so their renderers
				// are never collected.
				Renderer [] rnd = m_auxBundles[i].m_instance.GetComponentsInChildren<Renderer>();
				for(int j = 0; j < rnd.Length; j++)
				{
					m_auxRenderer.Add(rnd[j]);
				}
			}
		}
		UpdateAlphaForRendererList();
		
		// solve powerup hunt issue...
		if (waitForCamPos)
		{
			// Waits, one frame per pass, until the camera animator reports an active target
			// position, so the first loads are chosen for where the camera will end up.
			while(!m_useTargetCameraPosition)
			{
				UpdateTargetCamera();
				yield return false;
			}
		}

		// From here ProcessVisibility may queue loads and LoadAssetLoop may start them.
		m_allowNewAssets = true; // now the flood gates are open!
		
		// wait a moment to adjust positioning...
		yield return new WaitForSeconds(initialDelay);
		
		// Rebuilt rather than extended because bundles loaded during the delay were already added
		// by AddToRendererList; rebuilding avoids duplicate entries.
		m_auxRenderer.Clear();
		for(int i = 0; i < m_auxBundles.Length; i++)
		{
			// do not need to be processed for fading, since they are always visible (1)... performance!
			if(!m_auxBundles[i].m_persistent && !m_auxBundles[i].m_fadePersistent && (m_auxBundles[i].m_instance != null))
			{
				Renderer [] rnd = m_auxBundles[i].m_instance.GetComponentsInChildren<Renderer>();
				for(int j = 0; j < rnd.Length; j++)
				{
					m_auxRenderer.Add(rnd[j]);
				}
			}
		}
		
		// fade them in with less speed?!
		while(m_auxBundlesAlpha < 1)
		{
			// With fade speed 1 at 60 frames per second, alpha grows by about 0.0167 a frame and
			// reaches 1 in about 60 frames.
			m_auxBundlesAlpha += m_fadeSpeed * Time.deltaTime;
			UpdateAlphaForRendererList();
			yield return false;
		}
		// Sets exactly 1, since the last step usually overshoots.
		m_auxBundlesAlpha = 1;
		UpdateAlphaForRendererList();

		yield return false;
	}
	
	//-----------------------------------------------------------------
	private IEnumerator FadeOut(float initialDelay)
	{
		// at first we fade all out / set alpah...
		m_auxBundlesAlpha = 1f;
		
		// Closes the gate before the delay so no new loads begin while the fade-out waits.
		m_allowNewAssets = false;
		
		yield return new WaitForSeconds(initialDelay);
				
		m_auxRenderer.Clear();
		for(int i = 0; i < m_auxBundles.Length; i++)
		{
			// do not need to be processed for fading, since they are always visible (1)... performance!
			if(!m_auxBundles[i].m_persistent && !m_auxBundles[i].m_fadePersistent && (m_auxBundles[i].m_instance != null))
			{
				// Collects the same set as FadeIn: renderers of loaded bundles that are neither
				// persistent nor fade-persistent.
				Component[] cmps = m_auxBundles[i].m_instance.GetComponentsInChildren(typeof(Renderer));
				foreach(Component c in cmps)
				{
					Renderer r = (Renderer)c;
					m_auxRenderer.Add(r);
				}
			}
		}
		
		// Alpha starts from 1 even if a FadeIn was cut short at a lower value.
		while(m_auxBundlesAlpha > 0)
		{
			m_auxBundlesAlpha -= m_fadeSpeed * Time.deltaTime;
			UpdateAlphaForRendererList();
			yield return false;
		}
		
		// last but not least: mark all not persistent assets for unload...
		// sort of refetchBundles...
		if(m_unloadWhenDisabled)
		{
			// Non-persistent bundles are only deactivated while s_onlyDeactivateOnDisable is true;
			// otherwise every one not already unloaded or unloading is queued for unload.
			for(int i = 0; i < m_auxBundles.Length; i++)
			{
				if(!m_auxBundles[i].m_persistent)
				{
					if(s_onlyDeactivateOnDisable)
						m_auxBundles[i].NotifyOffScreen();
					else
					if(m_auxBundles[i].m_loadState != SceneAssetbundle.LoadState.unloaded && m_auxBundles[i].m_loadState != SceneAssetbundle.LoadState.unloading)
					{
						m_unloadQueue.Add(i);
					}
				}
			}
		}
		// Sets exactly 0 after the last step undershoots.
		m_auxBundlesAlpha = 0f;
		UpdateAlphaForRendererList();
	}
	//-----------------------------------------------------------------

	private void AddToRendererList(SceneAssetbundle sab)
	{
		// ensure that we don't add any persistent assets to the list or fadePersistent!
		if(!sab.m_persistent && !sab.m_fadePersistent)
		{
			// Callers pass a bundle whose m_instance has just been instantiated; persistent and
			// fade-persistent bundles are left out so their alpha never changes.
			Component[] cmps = sab.m_instance.GetComponentsInChildren(typeof(Renderer));
			foreach(Component c in cmps)
			{
				Renderer r = (Renderer)c;
				if (r != null)
				{
					m_auxRenderer.Add(r);
				}
			}
			// Removes null entries until none are left.
			while(m_auxRenderer.Contains(null))
				m_auxRenderer.Remove(null);
		}
	}
	
	/// <summary>
	/// Writes to sharedMaterial, so every renderer using the same material changes too, including
	/// ones outside the list, and the color's RGB becomes white.
	/// </summary>
	private void UpdateAlphaForRendererList()
	{
		foreach(var r in m_auxRenderer)
		{
			if (r != null)
				if (r.sharedMaterial != null)
					r.sharedMaterial.color = new Color(1f, 1f, 1f, m_auxBundlesAlpha);
		}
	}

	/// <summary>
	/// Endless loop that makes two attempts per frame, each taking the front index off m_loadQueue.
	/// New loads run only while the gate is open or preloading is active; everything else stays
	/// queued.
	/// </summary>
	private IEnumerator LoadAssetLoop()
	{
		while(true)
		{
			for(int i = 0; i < 2; i++)
			{ // time-sharing...
				loadPixels = m_loadQueue.Count;
				if (m_loadQueue.Count > 0)
				{
					if (m_allowNewAssets || m_preloadState == PreloadStatus.preloading)
					{
						// Every copy of the index is removed, so duplicate requests produce one
						// load.
						int index = m_loadQueue[0];
						while(m_loadQueue.Contains(index))
							m_loadQueue.Remove(index);

						// Waits one frame for a running unload. After that an index whose state is
						// not unloaded is dropped with a warning and must be queued again by
						// ProcessVisibility or a preload.
						if(m_auxBundles[index].m_loadState == SceneAssetbundle.LoadState.unloading)
						{
							// wait until it is unloaded, since unity might crash otherwise...
							// unloading "makes priority over loading"
							yield return true;
						}
				
						if(m_auxBundles[index].m_loadState == SceneAssetbundle.LoadState.unloaded && m_auxBundles[index].m_loadState != SceneAssetbundle.LoadState.unavailable)
						{
							// Marking the state as loading lets UnloadAssetLoop see the request
							// and switch it to abort while the download is in flight.
							m_auxBundles[index].m_loadState = SceneAssetbundle.LoadState.loading;
		
							bool success = false;
						
							float time = Time.realtimeSinceStartup;
							if (m_auxBundles[index].m_loadState != SceneAssetbundle.LoadState.abort)
							{
								// A kept AssetBundle is reused only when bundles are not unloaded
								// on disable; otherwise any old one is unloaded and the file
								// fetched again.
								if(m_auxBundles[index].m_assetbundle == null || m_unloadWhenDisabled)
								{
									// unload old if still there...
									if(m_auxBundles[index].m_assetbundle != null)
									{
										m_auxBundles[index].m_assetbundle.Unload(true);
										m_auxBundles[index].m_assetbundle = null;
									}

									string qualityString = string.Empty;
									switch (GameManager.AssetBundleQualityLevel)
									{
									case DeviceSelector.QualityLevel.LD: 		qualityString = "_LD"; break;
									case DeviceSelector.QualityLevel.SD: 		qualityString = "_SD"; break;
									case DeviceSelector.QualityLevel.HD: 		qualityString = "_HD"; break;
									}
									// The cache version is main version × 1000 + sub version, so 2
									// and 5 give 2005 and any version change makes the cache
									// download again. The URL is the base path, the bundle name,
									// the quality suffix and ".assetbundle".
									m_bundleLoader = WWW.LoadFromCacheOrDownload(AssetbundleBaseURL + m_auxBundles[index].m_assetName + qualityString + ".assetbundle", PlayerManager.GetInstance.m_mainVersion * 1000 + PlayerManager.GetInstance.m_subVersion);
								
									yield return m_bundleLoader;
								
									// A failed download becomes unavailable, which keeps it from
									// being retried. If the load was aborted, the error is not
									// logged and the result is checked below as usual.
									if(m_bundleLoader.error != null && m_auxBundles[index].m_loadState != SceneAssetbundle.LoadState.abort)
									{
										Debug.LogError("Error loading assetBundle: " + m_bundleLoader.error);
										m_auxBundles[index].m_loadState = SceneAssetbundle.LoadState.unavailable;
									}
									else
									{
									
										if(m_bundleLoader.assetBundle != null)
										{
											if(m_bundleLoader.assetBundle.mainAsset != null) // assets always have a main asset!
											{
												m_auxBundles[index].m_assetbundle = m_bundleLoader.assetBundle;
												// Hides the bundle and keeps Unity from saving or
												// unloading it with the scene.
												m_auxBundles[index].m_assetbundle.hideFlags = HideFlags.HideAndDontSave;
												success = true;
											}
											else
											{
												Debug.Log("Loaded assetBundle.mainAsset is null.", this);
											}
										}
										else
										{
											Debug.Log("Loaded assetBundle is null.", this);
										}
									}
								}
								else
								{
									if(m_auxBundles[index].m_assetbundle.mainAsset != null) // assets always have a main asset!
									{
										success = true;
									}
								}
							
								if(success)
								{
									m_loadedAssets++;
									m_auxBundles[index].m_loadState = SceneAssetbundle.LoadState.loaded;

									// The main asset must be a GameObject, because it is cast to
									// one for the instance.
									m_auxBundles[index].m_instance = (GameObject)Instantiate(m_auxBundles[index].m_assetbundle.mainAsset);
									AddToRendererList(m_auxBundles[index]);
									UpdateAlphaForRendererList();
									
									// The component is only a carrier: its list is copied into the
									// bundle and the component itself is destroyed.
									OnOffComponents ooc = m_auxBundles[index].m_instance.GetComponent(typeof(OnOffComponents)) as OnOffComponents;
									if(ooc != null)
									{
										m_auxBundles[index].m_onOffScreenComponents = ooc.m_components;
										Destroy(ooc);
									}
								
									// notify initial visibility
									if(m_preloadState == PreloadStatus.done)
									{
										ProcessVisibility(index, m_auxBundles[index].m_visibleX && m_auxBundles[index].m_visibleY);
									}

									// Running mean: new average = (old average × count + this
									// time) / (count + 1). With average 0.2 s over 3 loads and a
									// 0.6 s load, the result is (0.6 + 0.6) / 4 = 0.3 s.
									float lTime = Time.realtimeSinceStartup - time;
									lTime = m_averAssetLoadTime[index] * m_assetLoadCount[index] + lTime;
									m_assetLoadCount[index]++;
									m_averAssetLoadTime[index] = lTime / m_assetLoadCount[index];
								}
							}
							
							// A failed or aborted load returns to unloaded so it may be queued
							// again. Either way its state leaves abort, which lets UnloadAssetLoop
							// continue.
							if(!success && m_auxBundles[index].m_loadState != SceneAssetbundle.LoadState.unavailable)
							{
								if(m_bundleLoader.assetBundle != null)
								{
									m_bundleLoader.assetBundle.Unload(true);
								}

								m_auxBundles[index].m_loadState = SceneAssetbundle.LoadState.unloaded;
							}
						
						}
						else
						{
							Debug.LogWarning("Cannot load assetbundle, since its not unloaded!");
						}
					}
				}
				
				// Progress is 1 − queued / aux count: with 8 aux bundles and 2 still queued it
				// reports 0.75. Preloading ends, after one more frame, once the queue is empty.
				if(m_preloadState == PreloadStatus.preloading)
				{
					bool allLoaded = true;
					
					m_preloadProgress = 1.0f - (float)(m_loadQueue.Count) / (float)m_auxBundles.Length;

					if (m_preloadProgress < 1)
					{
						allLoaded = false;
					}
					
					if (allLoaded)
					{
						yield return null;

						m_preloadProgress = 1f;
						m_preloadState = PreloadStatus.done;
					}
				}
			}
	
			// keep this ( this one prevents from framedrops on j2me (at least) devices )
			yield return null;
		}
	}

	/// <summary>
	/// Clearing m_delayedGameAssetUnload makes a pending DelayedUnloadGameAsset stop waiting and
	/// unload the previous game now; the two frames give that unload time to run before this load
	/// starts.
	/// </summary>
	private IEnumerator LoadGameAsset(MiniGamePlaceholder placeholder)
	{
		m_delayedGameAssetUnload = false;
		yield return null;
		yield return null;

		// search for correct bundle...
		int index = -1;
		// Matches by bundle name; if several game bundles share a name, the last one wins.
		for(int i = 0; i < m_gameBundles.Length; i++)
		{
			if(placeholder.m_contentAssetBundleName == m_gameBundles[i].m_assetName)
			{
				index = i;
			}
		}
		
		if(index < 0)
		{
			Debug.LogError("Could not load miniGame bundle '" + placeholder.m_contentAssetBundleName + "' -> Not found in m_gameBundles.", this);
			yield break;
		}
		
		bool success = false;
		float time = Time.realtimeSinceStartup;
		// The same download-or-reuse steps as aux loading, except the state is never set to
		// loading first and the loop is driven by the placeholder rather than a queue.
		if (m_gameBundles[index].m_loadState != SceneAssetbundle.LoadState.abort)
		{
			if(m_gameBundles[index].m_assetbundle == null || m_unloadWhenDisabled)
			{
				// unload old if still there...
				if(m_gameBundles[index].m_assetbundle != null)
				{
					m_gameBundles[index].m_assetbundle.Unload(true);
					m_gameBundles[index].m_assetbundle = null;
				}

				string qualityString = string.Empty;
				switch (GameManager.AssetBundleQualityLevel)
				{
				case DeviceSelector.QualityLevel.LD: 		qualityString = "_LD"; break;
				case DeviceSelector.QualityLevel.SD: 		qualityString = "_SD"; break;
				case DeviceSelector.QualityLevel.HD: 		qualityString = "_HD"; break;
				}
				
				m_bundleLoader = WWW.LoadFromCacheOrDownload(AssetbundleBaseURL + m_gameBundles[index].m_assetName + qualityString + ".assetbundle", PlayerManager.GetInstance.m_mainVersion * 1000 + PlayerManager.GetInstance.m_subVersion);
				yield return m_bundleLoader;

				if(m_bundleLoader.error != null && m_gameBundles[index].m_loadState != SceneAssetbundle.LoadState.abort)
				{
					Debug.LogError("Error loading assetBundle: " + m_bundleLoader.error);
					m_gameBundles[index].m_loadState = SceneAssetbundle.LoadState.unavailable;
				}
				else
				{
					if(m_bundleLoader.assetBundle != null)
					{
						if(m_bundleLoader.assetBundle.mainAsset != null)
						{
							m_gameBundles[index].m_assetbundle = m_bundleLoader.assetBundle;
							// UnloadGameAsset later finds the bundle through this stored index.
							placeholder.m_gameBundleIndex = index;
							// The counter rises only on a fresh download, not when a kept bundle
							// is reused.
							m_loadedAssets++;
							success = true;
						}
						else
						{
							Debug.Log("Loaded assetBundle.mainAsset is null.", this);
						}
					}
					else
					{
						Debug.Log("Loaded assetBundle is null.", this);
					}
				}
			}
			else
			{
				if(m_gameBundles[index].m_assetbundle.mainAsset != null)
				{
					success = true;
				}
			}
			
			if(success)
			{
				m_gameBundles[index].m_loadState = SceneAssetbundle.LoadState.loaded;

				// Any earlier instance of this game is destroyed before a new one is created.
				if(m_gameBundles[index].m_instance != null)
					Destroy(m_gameBundles[index].m_instance);
				// instantiate main asset...
				m_gameBundles[index].m_instance = (GameObject)Instantiate(m_gameBundles[index].m_assetbundle.mainAsset);
				AddToRendererList(m_gameBundles[index]);
				UpdateAlphaForRendererList();

				OnOffComponents ooc = m_gameBundles[index].m_instance.GetComponent(typeof(OnOffComponents)) as OnOffComponents;
				if(ooc != null)
				{
					m_gameBundles[index].m_onOffScreenComponents = ooc.m_components;
					Destroy(ooc);
				}

				// notify initial visibility (game bundles are not culled: a game is played on screen)
				if(m_preloadState == PreloadStatus.done)
				{
					m_gameBundles[index].NotifyOnScreen();
				}
				
				// profiling... (game bundles after the aux bundles)
				float lTime = Time.realtimeSinceStartup - time;
				// Game bundles use the profiling slots after the aux ones: with 6 aux bundles,
				// game bundle 2 uses slot 8.
				lTime = m_averAssetLoadTime[m_auxBundles.Length + index] * m_assetLoadCount[m_auxBundles.Length + index] + lTime;
				m_assetLoadCount[m_auxBundles.Length + index]++;
				m_averAssetLoadTime[m_auxBundles.Length + index] = lTime / m_assetLoadCount[m_auxBundles.Length + index];

				// The main asset must contain a MiniGame somewhere in its hierarchy, because
				// GetComponentInChildren returns null otherwise.
				m_gameBundles[index].m_instance.GetComponentInChildren<MiniGame>().StartGame();
			}
		}
	}

	/// <summary>
	/// Needs the placeholder's m_gameBundleIndex from a successful LoadGameAsset, and a live
	/// instance and AssetBundle in that slot. StopAllCoroutines is broadcast so scripts in the
	/// instance stop their coroutines before DestroyImmediate removes it in the same frame.
	/// </summary>
	private void UnloadGameAsset(MiniGamePlaceholder placeholder)
	{
		int index = placeholder.m_gameBundleIndex;

		m_gameBundles[index].m_loadState = SceneAssetbundle.LoadState.unloading;
		
		m_gameBundles[index].m_instance.BroadcastMessage("StopAllCoroutines", SendMessageOptions.DontRequireReceiver);
		DestroyImmediate(m_gameBundles[index].m_instance);
		m_gameBundles[index].m_assetbundle.Unload(true);
		placeholder.m_isLoaded = false;
		
		m_gameBundles[index].m_loadState = SceneAssetbundle.LoadState.unloaded;

		// update asset counter
		m_loadedAssets--;
	}


	// removes minigame after given delay - skipped, when another game was loaded in the meantime.
	// (otherwise  we have the unload of the previous temporary game and the loading/initialization
	// of the currently started one after another, and the actual game blocks)
	private IEnumerator DelayedUnloadGameAsset(MiniGamePlaceholder placeholder, float delay)
	{
		// Waits up to delay seconds, but a LoadGameAsset started meanwhile clears the flag and the
		// unload happens at once.
		m_delayedGameAssetUnload = true;
		float t = Time.time;
		while(Time.time - t < delay && m_delayedGameAssetUnload == true)
		{
			yield return null;
		}

		UnloadGameAsset(placeholder);
		m_delayedGameAssetUnload = false;
	}
	

	/// <summary>
	/// Endless loop that empties the whole unload queue in one frame, pausing only while an
	/// in-flight load is being aborted.
	/// </summary>
	private IEnumerator UnloadAssetLoop()
	{
		while(true)
		{
			for(int i = 0; i < 2; i++) // time-sharing
			{
				unloadPixels = m_unloadQueue.Count;

				while(m_unloadQueue.Count > 0)
				{
					int index = m_unloadQueue[0];

					if(m_unloadQueue.Contains(index))
						m_unloadQueue.Remove(index);
	
					// A load in progress is flagged abort, and this loop waits until LoadAssetLoop
					// moves the state away from abort before tearing the bundle down.
					if(m_auxBundles[index].m_loadState == SceneAssetbundle.LoadState.loading)
					{
						m_auxBundles[index].m_loadState = SceneAssetbundle.LoadState.abort;
						
						while(m_auxBundles[index].m_loadState == SceneAssetbundle.LoadState.abort)
							yield return null;
					}
					m_auxBundles[index].m_loadState = SceneAssetbundle.LoadState.unloading;
					
					if(m_auxBundles[index].m_instance != null)
					{
						Destroy(m_auxBundles[index].m_instance);
					}

					// delete asset bundle...
					if(m_unloadWhenDisabled)
					{
						if(m_auxBundles[index].m_assetbundle != null)
						{
							m_auxBundles[index].m_assetbundle.Unload(true);
						}
						m_auxBundles[index].m_assetbundle = null;
					}
					m_auxBundles[index].m_instance = null;
					m_auxBundles[index].m_loadState = SceneAssetbundle.LoadState.unloaded;
					
					// update asset counter
					m_loadedAssets--;
				}
			}

			yield return null;
		}
	}

	/// <summary>
	/// Checks nothing and ends at once when there are no non-persistent bundles, since the sort
	/// arrays would be empty. Each cycle runs all four edge checks, waits a frame, runs the two
	/// vertical checks again, then trims memory; it pauses during preloading.
	/// </summary>
	private IEnumerator CheckAssetVisibility()
	{
		if(m_nonpersistentBundleCount > 0)
		{
			while(true)
			{
				if(m_preloadState != PreloadStatus.preloading)
				{
					if(m_allowNewAssets)
					{
						// The target-camera flag is refreshed only while new assets are allowed;
						// otherwise the last value stays.
						UpdateTargetCamera();
					}

					CheckBundleVisibility(0);
					CheckBundleVisibility(1);
					CheckBundleVisibility(2);
					CheckBundleVisibility(3);
					
					yield return null;
					
					CheckBundleVisibility(2);
					CheckBundleVisibility(3);
				
					ProcessMemoryDependentUnloading();
				}
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// The flag follows the animator's target-position flag and is false when there is no animator.
	/// </summary>
	private void UpdateTargetCamera()
	{
		if(iTweenCameraAnimator.GetInstance != null)
		{
			if(iTweenCameraAnimator.GetInstance.m_targetCamPositionActive)
			{
				m_useTargetCameraPosition = true;
			}
			else
			{
				m_useTargetCameraPosition = false;
			}
		}
		else
		{
			m_useTargetCameraPosition = false;
		}
	}

	/// <summary>
	/// With the real camera, the speed is sampled across one frame and the limits are widened on
	/// the side the camera moves toward, then held for 0.25 s. Moving right by 0.01 units in a 1/60
	/// s frame gives 0.01 × 5 × 60 = 3, clamped to 0.1, so the right limit becomes 1.15 and the
	/// left stays −0.05.
	/// </summary>
	private IEnumerator UpdateCullingLimits()
	{
		while(true)
		{
			
			if(!m_useTargetCameraPosition)
			{
				if(Camera.mainCamera != null && m_useDynamicCullingLimits)
				{
					m_camPosLastFrame = Camera.mainCamera.transform.position;
					yield return true;
					
					float invDeltaTime = c_cullSpeedFactor / Time.deltaTime;
					float speedX = (Camera.mainCamera.transform.position.x - m_camPosLastFrame.x) * invDeltaTime;
					float speedY = (Camera.mainCamera.transform.position.y - m_camPosLastFrame.y) * invDeltaTime;
					
					
					m_cullLimitPosX = 1 + c_cullExtensionDefault + Mathf.Clamp(speedX, 0, c_cullSpeedClamp);
					m_cullLimitPosY = 1 + c_cullExtensionDefault + Mathf.Clamp(speedY, 0, c_cullSpeedClamp);
					
					m_cullLimitNegX = 0 - c_cullExtensionDefault + Mathf.Clamp(speedX, -c_cullSpeedClamp, 0);
					m_cullLimitNegY = 0 - c_cullExtensionDefault + Mathf.Clamp(speedY, -c_cullSpeedClamp, 0);
				}
				else
				{
					m_cullLimitPosX = 1 + c_cullExtensionDefault;
					m_cullLimitPosY = 1 + c_cullExtensionDefault;
					m_cullLimitNegX = 0 - c_cullExtensionDefault;
					m_cullLimitNegY = 0 - c_cullExtensionDefault;
				}
				yield return new WaitForSeconds(0.25f);
			}
			else
			{
				// With a target position the window is exactly the viewport, rechecked every
				// frame.
				m_cullLimitNegX = 0;
				m_cullLimitNegY = 0;
				m_cullLimitPosX = 1;
				m_cullLimitPosY = 1;
				
				yield return true;
			}
		}
	}

	/// <summary>
	/// Projects the bounds and then builds four orderings of the non-persistent bundles' own
	/// indices. R2L runs from the largest projected max x down, T2B from the largest max y down,
	/// L2R from the smallest min x up and B2T from the smallest min y up. R2L and T2B cursors start
	/// at the last entry, L2R and B2T at the first.
	/// </summary>
	private void FindAuxBundleNeighbours()
	{
		ProjectBoundsToMainLayer();
		
		//---------------------------------------
		int numOfPersistentBundles = 0;
		for(int i = 0; i < m_auxBundles.Length; i++)
		{
			if(m_auxBundles[i].m_persistent)
				numOfPersistentBundles++;
		}
		m_nonpersistentBundleCount = m_auxBundles.Length - numOfPersistentBundles;
		
		m_auxSortR2L = new int[m_nonpersistentBundleCount];
		m_auxSortL2R = new int[m_nonpersistentBundleCount];
		m_auxSortT2B = new int[m_nonpersistentBundleCount];
		m_auxSortB2T = new int[m_nonpersistentBundleCount];

		m_visCheckIndexR2L = m_auxSortR2L.Length - 1;
		m_visCheckIndexL2R = 0;
		m_visCheckIndexT2B = m_auxSortR2L.Length - 1;
		m_visCheckIndexB2T = 0;

		//---------------------------------------

		if(m_nonpersistentBundleCount > 0)
		{
			// Only non-persistent bundles are sorted, so persistent ones never take part in
			// culling.
			List<SceneAssetbundle> copy1 = new List<SceneAssetbundle>();
			for(int i = 0; i < m_auxBundles.Length; i++)
			{
				if(!m_auxBundles[i].m_persistent)
					copy1.Add(m_auxBundles[i]);
			}
			
			// failsafe
			if(copy1[copy1.Count-1].m_persistent)
				Debug.LogWarning("Persistent bundle (#" + copy1[copy1.Count-1].m_ownIndex + ") leaked into visibility sorting list! FIX!");
			if(copy1[0].m_persistent)
				Debug.LogWarning("Persistent bundle (#" + copy1[0].m_ownIndex + ") leaked into visibility sorting list! FIX!");
			
			// Right to left
			copy1.Sort(CompareMaxX);
			m_auxSortR2L[0] = copy1[0].m_ownIndex;
			for(int i = 0; i < m_nonpersistentBundleCount; i++)
			{
				m_auxSortR2L[i] = copy1[i].m_ownIndex;
			}
			
			// Top to bottom
			copy1.Sort(CompareMaxY);
			m_auxSortT2B[0] = copy1[0].m_ownIndex;
			for(int i = 0; i < m_nonpersistentBundleCount; i++)
			{
				m_auxSortT2B[i] = copy1[i].m_ownIndex;
			}
			
			// Left to right
			copy1.Sort(CompareMinX);
			m_auxSortL2R[m_nonpersistentBundleCount - 1] = copy1[copy1.Count-1].m_ownIndex;
			for(int i = 0; i < m_nonpersistentBundleCount; i++)
			{
				m_auxSortL2R[i] = copy1[i].m_ownIndex;
			}

			// Bottom to top
			copy1.Sort(CompareMinY);
			m_auxSortB2T[m_nonpersistentBundleCount - 1] = copy1[copy1.Count-1].m_ownIndex;
			for(int i = 0; i < m_nonpersistentBundleCount; i++)
			{
				m_auxSortB2T[i] = copy1[i].m_ownIndex;
			}
		}
	}





	/// <summary>
	/// Grows each non-persistent bundle's x/y bounds by dZ × tan(half field of view), with dZ = max
	/// z − 20, and sets its z to 20. With max z 30 and a vertical half-angle tangent of 0.5, the y
	/// bounds grow by 5 on each side; a max z below 20 shrinks them. The horizontal angle comes
	/// from Helper.v2hFOV with the current screen size.
	/// </summary>
	private void ProjectBoundsToMainLayer()
	{
		float tanHXZ = Mathf.Tan(Mathf.Deg2Rad * 0.5f * Helper.v2hFOV(Camera.main.fieldOfView, Screen.width, Screen.height));
		float tanVYZ = Mathf.Tan(Mathf.Deg2Rad * 0.5f * Camera.main.fieldOfView);

		for(int i = 0; i < m_auxBundles.Length; i++)
		{
			if(!m_auxBundles[i].m_persistent)
			{
				// bounding box check:
				float dZ = m_auxBundles[i].m_boundsMax.z - c_mainLayerDepth;
				float dX = dZ * tanHXZ;
				float dY = dZ * tanVYZ;
				
				m_auxBundles[i].m_projBoundsMin.x = m_auxBundles[i].m_boundsMin.x - dX;
				m_auxBundles[i].m_projBoundsMin.y = m_auxBundles[i].m_boundsMin.y - dY;
				m_auxBundles[i].m_projBoundsMax.x = m_auxBundles[i].m_boundsMax.x + dX;
				m_auxBundles[i].m_projBoundsMax.y = m_auxBundles[i].m_boundsMax.y + dY;
				
				m_auxBundles[i].m_projBoundsMin.z = c_mainLayerDepth;
				m_auxBundles[i].m_projBoundsMax.z = c_mainLayerDepth;
			}
		}
	}

	// compX = a.m_minX - b.m_minX
	private int CompareMinX(SceneAssetbundle a, SceneAssetbundle b)
	{
		// Ascending by projected min x, used for the left-to-right order.
		if(a.m_projBoundsMin.x > b.m_projBoundsMin.x)
			return 1;
		else
		if(a.m_projBoundsMin.x < b.m_projBoundsMin.x)
			return -1;
		else
			return 0;
	}

	// compY = a.m_minY - b.m_minY
	private int CompareMinY(SceneAssetbundle a, SceneAssetbundle b)
	{
		if(a.m_projBoundsMin.y > b.m_projBoundsMin.y)
			return 1;
		else
		if(a.m_projBoundsMin.y < b.m_projBoundsMin.y)
			return -1;
		else
			return 0;
	}

	/// <summary>
	/// Descending by projected max x, so the rightmost right edge sorts first.
	/// </summary>
	private int CompareMaxX(SceneAssetbundle a, SceneAssetbundle b)
	{
		// important -1!
		if(a.m_projBoundsMax.x > b.m_projBoundsMax.x)
			return -1;
		else
		if(a.m_projBoundsMax.x < b.m_projBoundsMax.x)
			return 1;
		else
			return 0;
	}
	
	private int CompareMaxY(SceneAssetbundle a, SceneAssetbundle b)
	{
		// important -1!
		if(a.m_projBoundsMax.y > b.m_projBoundsMax.y)
			return -1;
		else
		if(a.m_projBoundsMax.y < b.m_projBoundsMax.y)
			return 1;
		else
			return 0;
	}

	/// <summary>
	/// Each step handles one side of the window. If the bundle at the cursor has left the window on
	/// that side, the cursor steps back toward index 0. Otherwise the next bundle is checked and
	/// the cursor advances if it also passes. Each call costs at most two bounds checks, which is
	/// why one cursor step per frame is allowed.
	/// </summary>
	private void CheckBundleVisibility(int step)
	{
		switch(step)
		{
		case 0:
			if(!CheckBounds(m_auxSortR2L[m_visCheckIndexR2L], true, false))
			{
				if(m_visCheckIndexR2L > 0)
				{
					m_visCheckIndexR2L--;
				}
			}
			else
			if(m_visCheckIndexR2L < m_auxSortR2L.Length - 1)
			{
				if(CheckBounds(m_auxSortR2L[m_visCheckIndexR2L + 1], true, false))
				{
					m_visCheckIndexR2L++;
				}
			}
			break;
		case 1:
			if(!CheckBounds(m_auxSortL2R[m_visCheckIndexL2R], true, true))
			{
				if(m_visCheckIndexL2R > 0)
				{
					m_visCheckIndexL2R--;
				}
			}
			else
			if(m_visCheckIndexL2R < m_auxSortL2R.Length - 1)
			{
				if(CheckBounds(m_auxSortL2R[m_visCheckIndexL2R + 1], true, true))
				{
					m_visCheckIndexL2R++;
				}
			}
			break;
		case 2:
			if(!CheckBounds(m_auxSortT2B[m_visCheckIndexT2B], false, false))
			{
				if(m_visCheckIndexT2B > 0)
				{
					m_visCheckIndexT2B--;
				}
			}
			else
			if(m_visCheckIndexT2B < m_auxSortT2B.Length - 1)
			{
				if(CheckBounds(m_auxSortT2B[m_visCheckIndexT2B + 1], false, false))
				{
					m_visCheckIndexT2B++;
				}
			}
			break;
		case 3:
			if(!CheckBounds(m_auxSortB2T[m_visCheckIndexB2T], false, true))
			{
				if(m_visCheckIndexB2T > 0)
				{
					m_visCheckIndexB2T--;
				}
			}
			else
			if(m_visCheckIndexB2T < m_auxSortB2T.Length - 1)
			{
				if(CheckBounds(m_auxSortB2T[m_visCheckIndexB2T + 1], false, true))
				{
					m_visCheckIndexB2T++;
				}
			}
			break;
		}
	}

	/// <summary>
	/// Acts only while the gate is open. Visible bundles not loading or loaded are queued, and
	/// loaded ones get NotifyOnScreen. Hidden ones are deactivated, or, when
	/// s_onlyDeactivateOnDisable is false, queued for unload only if the budget is exceeded.
	/// </summary>
	private void ProcessVisibility(int index, bool isVisible)
	{
		if(index < m_auxBundles.Length && m_allowNewAssets)
		{
			if(isVisible)
			{
				if(m_auxBundles[index].m_loadState != SceneAssetbundle.LoadState.loading &&
					m_auxBundles[index].m_loadState != SceneAssetbundle.LoadState.loaded)
				{
					m_loadQueue.Add(index);
				}
				else
				if(m_auxBundles[index].m_instance != null)
				{
					m_auxBundles[index].NotifyOnScreen();
				}
			}
			else
			{
				if(s_onlyDeactivateOnDisable)
				{
					if(m_auxBundles[index].m_instance != null)
					{
						m_auxBundles[index].NotifyOffScreen();
					}
				}
				else
				{
					if(m_loadedAssets > m_allowedInMem &&
						m_auxBundles[index].m_loadState != SceneAssetbundle.LoadState.unloaded && m_auxBundles[index].m_loadState != SceneAssetbundle.LoadState.unloading)
					{
						m_unloadQueue.Add(index);
					}
				}
			}
		}
	}

	/// <summary>
	/// When over budget, walks the four sort arrays together from their outer ends. The first
	/// bundle found that is off screen on both axes and loaded or loading is queued, and the walk
	/// stops, so at most one unload is queued per call.
	/// </summary>
	private void ProcessMemoryDependentUnloading()
	{
		int startIndex = 0;

		if(CheckForLowMemory())
		{
			for(int i = startIndex; i < m_auxSortL2R.Length; i++)
			{
				if(!m_auxBundles[m_auxSortL2R[i]].m_visibleX && !m_auxBundles[m_auxSortL2R[i]].m_visibleY)
				{
					if(m_auxBundles[m_auxSortL2R[i]].m_loadState == SceneAssetbundle.LoadState.loaded
						|| m_auxBundles[m_auxSortL2R[i]].m_loadState == SceneAssetbundle.LoadState.loading)
					{
						m_unloadQueue.Add(m_auxSortL2R[i]);
						break;
					}
				}

				if(!m_auxBundles[m_auxSortR2L[i]].m_visibleX && !m_auxBundles[m_auxSortR2L[i]].m_visibleY)
				{
					if(m_auxBundles[m_auxSortR2L[i]].m_loadState == SceneAssetbundle.LoadState.loaded
						|| m_auxBundles[m_auxSortR2L[i]].m_loadState == SceneAssetbundle.LoadState.loading)
					{
						m_unloadQueue.Add(m_auxSortR2L[i]);
						break;
					}
				}

				if(!m_auxBundles[m_auxSortT2B[i]].m_visibleX && !m_auxBundles[m_auxSortT2B[i]].m_visibleY)
				{
					if(m_auxBundles[m_auxSortT2B[i]].m_loadState == SceneAssetbundle.LoadState.loaded
						|| m_auxBundles[m_auxSortT2B[i]].m_loadState == SceneAssetbundle.LoadState.loading)
					{
						m_unloadQueue.Add(m_auxSortT2B[i]);
						break;
					}
				}

				if(!m_auxBundles[m_auxSortB2T[i]].m_visibleX && !m_auxBundles[m_auxSortB2T[i]].m_visibleY)
				{
					if(m_auxBundles[m_auxSortB2T[i]].m_loadState == SceneAssetbundle.LoadState.loaded
						|| m_auxBundles[m_auxSortB2T[i]].m_loadState == SceneAssetbundle.LoadState.loading)
					{
						m_unloadQueue.Add(m_auxSortB2T[i]);
						break;
					}
				}
				
				startIndex = i;
			}
		}
	}
	
	/// <summary>
	/// Compares the count of loaded assets with the budget; actual memory use is not read.
	/// </summary>
	private bool CheckForLowMemory()
	{
		if(m_loadedAssets > m_allowedInMem)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// A persistent bundle always counts as inside. Only the flag for the checked axis is updated,
	/// and ProcessVisibility runs only when the combined x-and-y visibility changes. The previous
	/// visibility picks the wider margin for bundles already on screen.
	/// </summary>
	private bool CheckBounds(int index, bool xAxis, bool positiveDir)
	{
		bool isVisibleOld = m_auxBundles[index].m_visibleX && m_auxBundles[index].m_visibleY;

		bool res = true;
		if(!m_auxBundles[index].m_persistent)
		{
			res = CheckBoundsMath(m_auxBundles[index].m_projBoundsMin, m_auxBundles[index].m_projBoundsMax, isVisibleOld, xAxis, positiveDir);
		}
		
		
		if(xAxis)
			m_auxBundles[index].m_visibleX = res;
		else
			m_auxBundles[index].m_visibleY = res;
		
		bool isVisibleNew = m_auxBundles[index].m_visibleX && m_auxBundles[index].m_visibleY;

		// check if second axis is still on screen - otherwiese we use it to activate preloading of neighbourbundles.
		if(isVisibleNew != isVisibleOld)
		{
			ProcessVisibility(index, isVisibleNew);
		}
		return res;
	}

	/// <summary>
	/// The positive direction tests the min corner against the right or top limit, and the negative
	/// one the max corner against the left or bottom limit. With a right limit of 1.05 and the min
	/// corner at 1.12, a visible bundle is kept (1.12 ≤ 1.15) but a hidden one stays out. For the
	/// target camera, the main camera is moved there with identity rotation and restored right
	/// after projecting.
	/// </summary>
	private bool CheckBoundsMath(Vector3 min, Vector3 max, bool isVisible, bool xAxis, bool positiveDir)
	{
		if(Application.isEditor)
		{
			if(Camera.mainCamera.transform.forward.z < 0.7071f) // cos(45°)
			{
				Debug.Log("Camera not aligned. Boundary check might be wrong, since it requires a camera facing the z-axis!");
			}
		}

		Vector3 camPositionSaver = Camera.main.transform.position;
		Quaternion camRotationSaver = Camera.main.transform.rotation;
		if(m_useTargetCameraPosition)
		{
			Camera.main.transform.position = iTweenCameraAnimator.GetInstance.m_targetCamPosition;

			// reset rotation, in case we use the layout instantly, without waiting => keepStartPositionOnZRotation
			Camera.main.transform.rotation = Quaternion.identity;
		}

		Vector3 bPos = ((positiveDir)?
		                Camera.mainCamera.WorldToViewportPoint(new Vector3(min.x, min.y, min.z)):
		                Camera.mainCamera.WorldToViewportPoint(new Vector3(max.x, max.y, max.z)));
		
		if(m_useTargetCameraPosition)
		{
			Camera.main.transform.position = camPositionSaver;
			Camera.main.transform.rotation = camRotationSaver;
		}

		if(xAxis)
		{
			if(positiveDir)
			{
				if(bPos.x > m_cullLimitPosX + ((isVisible)?c_cullUnloadExtend:0f)) return false;
			}
			else
			{
				if(bPos.x < m_cullLimitNegX - ((isVisible)?c_cullUnloadExtend:0f)) return false;
			}
		}
		else
		{
			if(positiveDir)
			{
				if(bPos.y > m_cullLimitPosY + ((isVisible)?c_cullUnloadExtend : 0f)) return false;
			}
			else
			{
				if(bPos.y < m_cullLimitNegY - ((isVisible)?c_cullUnloadExtend : 0f)) return false;
			}
		}

		return true;
	}


	/// <summary>
	/// The last manager to wake becomes the static instance. Both bundle arrays must already be
	/// assigned here, because the profiling arrays are sized from them.
	/// </summary>
	private void Awake()
	{
		if(s_instance != null)
			Debug.LogWarning("Two or more SceneBundleManager found! Might cause problems...", this);


		s_instance = this;
		
		m_loadQueue = new List<int>();
		m_unloadQueue = new List<int>();
		m_auxRenderer = new List<Renderer>();

		m_averAssetLoadTime = new float[m_auxBundles.Length + m_gameBundles.Length];
		m_assetLoadCount = new int[m_auxBundles.Length + m_gameBundles.Length];

		m_crossReference = new Dictionary<string, InteractionBase>();
	}
		
	/// <summary>
	/// The unload flag is read before the loops start, and the neighbour arrays must exist before
	/// CheckAssetVisibility runs.
	/// </summary>
	private void Start()
	{
		if(GameManager.GetInstance != null)
		{
			m_unloadWhenDisabled = GameManager.GetInstance.m_globalUnloadAssetsWhenDisabled;
		}
		
		FindAuxBundleNeighbours();
		
		// The four loops run for the life of the component; StopAllCoroutines in
		// mUnloadAllAuxBundles is what ends them.
		StartCoroutine(CheckAssetVisibility());
		StartCoroutine(LoadAssetLoop());
		StartCoroutine(UnloadAssetLoop());
		StartCoroutine(UpdateCullingLimits());
		
		//---------------------------------------
		m_allowedInMem = m_auxBundles.Length + m_gameBundles.Length + 1; // plus stage bundle
	}

	/// <summary>
	/// Debug graph: a 128 × 8 texture scrolls left one column per frame. In the new right column,
	/// rows 4–7 turn red for up to four queued loads and rows 3–0 green for up to four queued
	/// unloads. With 2 loads and 1 unload queued, rows 4, 5 and 3 are lit.
	/// </summary>
	private void Update()
	{
		if(Application.isEditor)
		{
			DrawBoundingBoxed();
		}

		if (GameManager.DebugEnabled)
		{
			// create img if not exists
			if (m_graph == null)
			{
				// create safely
				int width = 128; int height = 8;
				m_graph = new Texture2D(width, height, TextureFormat.ARGB32, false);
				m_graph.filterMode = FilterMode.Point;
				for (int x = 0; x < m_graph.width; x++)
				for (int y = 0; y < m_graph.height; y++)
				{
					m_graph.SetPixel(x, y, new Color(0, 0, 0, 0.4f));
				}
				m_graph.Apply();
			}
			
			// shift pixels horizontally
			m_graph.SetPixels(0, 0, m_graph.width - 1, m_graph.height, m_graph.GetPixels(1, 0, m_graph.width-1, m_graph.height));
			

			// add new values from set
			for (int i = 4; i < 8; i++)
			{
				m_graph.SetPixel(m_graph.width-1, i, (i-4 < loadPixels) ? Color.red : new Color(0, 0, 0, 0.4f));
			}
			
			for (int i = 3; i >= 0; i--)
			{
				m_graph.SetPixel(m_graph.width-1, i, (3-i < unloadPixels) ? Color.green : new Color(0, 0, 0, 0.4f));
			}

			// update img
			m_graph.Apply();
		}
	}
	
	/// <summary>
	/// Disabling the manager discards every bundle and destroys its parent object; the
	/// m_unloadAllActive guard keeps this from running twice.
	/// </summary>
	void OnDisable()
	{
		UnloadEverything();
	}

	//-----------------------------------------------------------------
	// this removes artifacts by disabling all bundles, 
	// which might be still on screen, when switching scenes...
	private void mUnloadAllAuxBundles()
	{
		// Stops every coroutine on this component, including the streaming loops, so nothing runs
		// on the bundle arrays after they are set to null.
		if (GameManager.DebugEnabled)
		Debug.Log("UnloadingAllAuxBundles()");

		StopAllCoroutines();

		if(m_auxBundles != null)
		{
			for(int i = 0; i < m_auxBundles.Length; i++)
			{
				if (m_auxBundles[i].m_assetbundle != null)
				{
					m_auxBundles[i].m_assetbundle.Unload(true);
				}

				if (m_auxBundles[i].m_instance != null)
				{
					Destroy(m_auxBundles[i].m_instance);
				}

				m_auxBundles[i] = null;
			}
			m_auxBundles = null;
		}
		else
		{
			Debug.LogWarning("Cannot unload & remove auxBundles, list == NULL");
		}

		if(m_gameBundles != null)
		{
			for(int i = 0; i < m_gameBundles.Length; i++)
			{
				if (m_gameBundles[i].m_assetbundle != null)
				{
					m_gameBundles[i].m_assetbundle.Unload(true);
				}
				
				if (m_gameBundles[i].m_instance != null)
				{
					Destroy(m_gameBundles[i].m_instance);
				}
				
				m_gameBundles[i] = null;
			}
			m_gameBundles = null;
		}
		else
		{
			Debug.LogWarning("Cannot unload & remove gameBundles, list == NULL");
		}
	}
//-----------------------------------------------------------------
	private void UnloadEverything()
	{
		// Runs once; later calls from OnDisable or OnApplicationQuit do nothing.
		if(!m_unloadAllActive)
		{
			m_unloadAllActive = true;

			mUnloadAllAuxBundles();
			
			if(m_mainBundle != null)
			{
				if(m_mainBundle.m_assetbundle != null)
				{
					m_mainBundle.m_assetbundle.Unload(true);
				}
				
				if(m_mainBundle.m_instance != null)
				{
					Destroy(m_mainBundle.m_instance);
				}
			}
			m_mainBundle = null;
			
			// Destroying the parent also removes this manager with it.
			if(transform.parent != null)
			{
				Destroy(transform.parent.gameObject);
			}
		}
	}

	//-----------------------------------------------------------------
	void OnApplicationQuit()
	{
		UnloadEverything();
	}

	//-----------------------------------------------------------------
	private void DrawBoundingBoxed()
	{
		// Draws the 12 edges of each aux bundle's projected box, colored by load state, with
		// magenta for any state not listed. After projection min z and max z both equal 20, so the
		// z-direction edges have zero length.
		if(Application.isEditor)
		{
			
			if(m_showBoundingBoxes)
			{
				foreach(SceneAssetbundle sab in m_auxBundles)
				{
					Color c = Color.magenta;
					switch(sab.m_loadState)
					{
						case SceneAssetbundle.LoadState.abort:
							c = Color.black;
							break;
						case SceneAssetbundle.LoadState.loaded:
							c = new Color(0.1f,0.7f,0.1f,1);
							break;
						case SceneAssetbundle.LoadState.loading:
							c = new Color(0f,1f,0f,1);
							break;
						case SceneAssetbundle.LoadState.unloaded:
							c = Color.red;
							break;
						case SceneAssetbundle.LoadState.unloading:
							c = new Color(1f,0.5f,0f,1);
							break;
					}
					if(sab != null)
					{
						Debug.DrawLine(new Vector3(sab.m_projBoundsMin.x, sab.m_projBoundsMin.y, sab.m_projBoundsMax.z), new Vector3(sab.m_projBoundsMin.x, sab.m_projBoundsMin.y, sab.m_projBoundsMin.z), c);
						Debug.DrawLine(new Vector3(sab.m_projBoundsMin.x, sab.m_projBoundsMax.y, sab.m_projBoundsMax.z), new Vector3(sab.m_projBoundsMin.x, sab.m_projBoundsMax.y, sab.m_projBoundsMin.z), c);
						Debug.DrawLine(new Vector3(sab.m_projBoundsMin.x, sab.m_projBoundsMin.y, sab.m_projBoundsMin.z), new Vector3(sab.m_projBoundsMin.x, sab.m_projBoundsMax.y, sab.m_projBoundsMin.z), c);
						Debug.DrawLine(new Vector3(sab.m_projBoundsMin.x, sab.m_projBoundsMin.y, sab.m_projBoundsMax.z), new Vector3(sab.m_projBoundsMin.x, sab.m_projBoundsMax.y, sab.m_projBoundsMax.z), c);

						Debug.DrawLine(new Vector3(sab.m_projBoundsMax.x, sab.m_projBoundsMin.y, sab.m_projBoundsMax.z), new Vector3(sab.m_projBoundsMax.x, sab.m_projBoundsMin.y, sab.m_projBoundsMin.z), c);
						Debug.DrawLine(new Vector3(sab.m_projBoundsMax.x, sab.m_projBoundsMax.y, sab.m_projBoundsMax.z), new Vector3(sab.m_projBoundsMax.x, sab.m_projBoundsMax.y, sab.m_projBoundsMin.z), c);
						Debug.DrawLine(new Vector3(sab.m_projBoundsMax.x, sab.m_projBoundsMin.y, sab.m_projBoundsMin.z), new Vector3(sab.m_projBoundsMax.x, sab.m_projBoundsMax.y, sab.m_projBoundsMin.z), c);
						Debug.DrawLine(new Vector3(sab.m_projBoundsMax.x, sab.m_projBoundsMin.y, sab.m_projBoundsMax.z), new Vector3(sab.m_projBoundsMax.x, sab.m_projBoundsMax.y, sab.m_projBoundsMax.z), c);

						Debug.DrawLine(new Vector3(sab.m_projBoundsMin.x, sab.m_projBoundsMin.y, sab.m_projBoundsMin.z), new Vector3(sab.m_projBoundsMax.x, sab.m_projBoundsMin.y, sab.m_projBoundsMin.z), c);
						Debug.DrawLine(new Vector3(sab.m_projBoundsMin.x, sab.m_projBoundsMax.y, sab.m_projBoundsMax.z), new Vector3(sab.m_projBoundsMax.x, sab.m_projBoundsMax.y, sab.m_projBoundsMax.z), c);

						Debug.DrawLine(new Vector3(sab.m_projBoundsMin.x, sab.m_projBoundsMin.y, sab.m_projBoundsMax.z), new Vector3(sab.m_projBoundsMax.x, sab.m_projBoundsMin.y, sab.m_projBoundsMax.z), c);
						Debug.DrawLine(new Vector3(sab.m_projBoundsMin.x, sab.m_projBoundsMax.y, sab.m_projBoundsMin.z), new Vector3(sab.m_projBoundsMax.x, sab.m_projBoundsMax.y, sab.m_projBoundsMin.z), c);
					}
				}
			}

			// Colors run from green at index 0 toward red at the last index: at half way r = 1 −
			// 0.5² = 0.75 and g = 1 − 0.25 = 0.75. A negative neighbour index draws no line.
			if(m_showNeighbours != Neighbours.None)
			{
				for(int i = 0; i < m_auxBundles.Length; i++)
				{
					// setup rainbow color, close asset = red --> far = green/blue
					float dist = (float)i / (float)m_auxBundles.Length;
					float r = 1 - Mathf.Pow(1 - dist, 2);
					float g = 1 - dist * dist;
					Color c = new Color(r, g, 0f, 1f);
					
					int otherIndex = i;

					switch(m_showNeighbours)
					{
						case Neighbours.Left2Right:
							otherIndex = m_auxBundles[i].m_rightNeighbour;
							break;
						case Neighbours.Right2Left:
							otherIndex = m_auxBundles[i].m_leftNeighbour;
							break;
						case Neighbours.Top2Bottom:
							otherIndex = m_auxBundles[i].m_lowerNeighbour;
							break;
						case Neighbours.Bottom2Top:
							otherIndex = m_auxBundles[i].m_higherNeighbour;
							break;
					}

					if(otherIndex >= 0)
					{
						switch(m_showNeighbours)
						{
							case Neighbours.Right2Left:
							case Neighbours.Top2Bottom:
								// use max
								Debug.DrawLine(new Vector3(m_auxBundles[i].m_boundsMax.x, m_auxBundles[i].m_boundsMax.y, c_mainLayerDepth), new Vector3(m_auxBundles[otherIndex].m_boundsMax.x, m_auxBundles[otherIndex].m_boundsMax.y, c_mainLayerDepth), c);
								break;
							case Neighbours.Left2Right:
							case Neighbours.Bottom2Top:
								// use min
								Debug.DrawLine(new Vector3(m_auxBundles[i].m_boundsMin.x, m_auxBundles[i].m_boundsMin.y, c_mainLayerDepth), new Vector3(m_auxBundles[otherIndex].m_boundsMin.x, m_auxBundles[otherIndex].m_boundsMin.y, c_mainLayerDepth), c);
								break;	
						}
					}
				}
			}

			GUI.color = Color.white;
		}
	}
}
