/*! \brief Manager used to run minigames ingame */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 0109
/// <summary>
/// Manager class for MiniGames. Holds list of all games, manages GUI and keeps track of progresses for all
/// games. Also handles load / unload of the MiniGame Scenes during ScenBundle usage and is the main control class.
/// </summary>
[AddComponentMenu("MiniGames/Manager")]
public class MiniGameManager : MonoBehaviour
{
	#region members

	/*! constant value how long the retry time limit is until a magic box is 'hot'. If you leave a game and restart in the time limit its counted as an retry */
	private const float c_retryTimeLimit = 10f;
	/*! singelton instance */                                                                                                                         
	private static MiniGameManager s_instance;

	/*! list of all MiniGamePlaceholder objects in the scene */
	public MiniGamePlaceholder[] m_allMiniGames;
    
	/*! holds the GUI reference object */
	public MiniGameGUIGroupInfo m_guiGroupInfo;

	/*! only used in editor to hold the list of avaliable games */
	public MiniGame[] m_editorAllMiniGames;

	/*! object makred as ON button */
	public GameObject m_onButton;
	/*! object marked as OFF button */
	public GameObject m_offButton;
    
    // save unlock state
	private bool m_miniGamesUnlocked = false;
    
	// variable holding the currently played minigame
	private MiniGame m_currentMiniGame = null;
    
	// variable holding launchers
	private List<InteractableMiniGameLauncher> m_launcher;
    
    // retry counter used to count player retries in current minigame.
	private int m_retry = 0;
    // id of last played minigame
	private string m_lastMiniGameID;
    // time when last minigame ended
	private float m_lastMiniGameEndTime;

	/*! only used in editor, as temporary holder of the game lis to restore after export */
	private MiniGame[] m_tempExportList;

	/*! transform of the banner object to offset with space button*/
	private Transform m_bannerTransform;
	/*! base position of banner before offset addition */
	private Vector3 m_bannerOffsetBasePosition;

	/*! flag used to make sure that turning off minigames is called only once, but not multiple times */
	private bool m_disableDeactivatorTimeout = false;

	/*! flag defines if minigames are currently enabled or not */
	private bool m_minigamesEnabled = true;

	#endregion

	#region properties

	/// <summary>
	/// Gets the current mini game active, or null if no minigame is active currently.
	/// </summary>
	/// <value>The current game.</value>
	public static MiniGame CurrentGame
	{
		get { 
            return FindInstance() && s_instance.m_currentMiniGame != null ? s_instance.m_currentMiniGame : null; 
		}
        set { 
            if (FindInstance())
            {
                if (s_instance.m_currentMiniGame != null)
                {
                    Debug.LogError("CurrentMiniGame is not null... might me another game active. This is ignored for now...");
                }

                s_instance.m_currentMiniGame = value;
                // value must not be null here, because RetryCount is set on it right away. An
                // already active game is replaced, not rejected, after the error log.
                s_instance.m_currentMiniGame.RetryCount = s_instance.m_retry;
            }
            else
            {
                Debug.LogError("Cannot set current minigame... MiniGameManager instance not found!");
            }
        }
	}
    #endregion

    #region static methods

	/// <summary>
	/// Unlocks the mini games.
	/// </summary>
	public static void UnlockMiniGames()
	{
		// Unlocking is refused once minigames have been switched off. m_minigamesEnabled starts
		// true, so this only blocks after DisableMinigames.
		if (FindInstance()&&s_instance.m_minigamesEnabled)
		{
			s_instance.m_miniGamesUnlocked = true;
			EnableMinigames(true);
		}
	}

	/// <summary>
	/// Enables the mini games in scene if they are currently locked. 
	/// </summary>
	public static void EnableMinigames(bool initMiniGame)
	{
		// Nothing happens until the minigames are unlocked, either by UnlockMiniGames or by a
		// passed tutorial in Start.
		if (FindInstance()&&s_instance.m_miniGamesUnlocked)
		{
			s_instance.m_minigamesEnabled = true;

			if (s_instance.m_onButton != null)
			{
				s_instance.m_onButton.SetActive(true);
			}
			if (s_instance.m_offButton != null)
			{
				s_instance.m_offButton.SetActive(false);
			}

			// Launchers are shown only while no game is running.
			if (s_instance.m_currentMiniGame == null&&s_instance.m_currentMiniGame==null)
			{
				foreach(InteractableMiniGameLauncher i in s_instance.m_launcher)
				{
					i.ShowAndEnable(true);
				}
			}

			if (initMiniGame)
			{
				for (int i = 0; i < s_instance.m_allMiniGames.Length; i++)
				{
					MiniGamePlaceholder l = s_instance.m_allMiniGames[i];

					if (l != null)
					{
						if (l.m_triggerToInitMiniGame != null)
						{
							l.m_triggerToInitMiniGame.Trigger(l.m_triggerToInitMiniGameParameter);
						}
					}
				}
			}
		}

	}

	/// <summary>
	/// Disables the mini games. This will cancle any active minigame too
	/// </summary>

	public static void DisableMinigames(bool cancelCurrentGame, bool initMiniGame)
	{
		// Calls are ignored for 1 second after a game starts, while DisableBlockTimeout holds the
		// flag.
		if (FindInstance()&&s_instance.m_disableDeactivatorTimeout==false)
		{
			s_instance.m_minigamesEnabled = false;
			foreach(InteractableMiniGameLauncher i in s_instance.m_launcher)
			{
				i.HideAndDisable(true);
			}
			if (s_instance.m_onButton != null)
			{
				s_instance.m_onButton.SetActive(false);
			}
			if (s_instance.m_offButton != null)
			{
				s_instance.m_offButton.SetActive(true);
			}
            
			if (cancelCurrentGame && s_instance.m_currentMiniGame != null)
			{
				s_instance.m_currentMiniGame.CancelGame();
			}

			if (initMiniGame)
			{
				for (int i = 0; i < s_instance.m_allMiniGames.Length; i++)
				{
					if (s_instance.m_allMiniGames[i] != null)
					{
						if (s_instance.m_allMiniGames[i].m_triggerToInitMiniGame != null)
						{
							s_instance.m_allMiniGames[i].m_triggerToInitMiniGame.Trigger(s_instance.m_allMiniGames[i].m_triggerToInitMiniGameParameter);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Starts the mini game with given name.
	/// </summary>
	/// <param name="minigameID">Minigame I.</param>
	public static void StartMiniGame(string minigameID)
	{
		if (FindInstance())
		{
			s_instance.StartMiniGame(s_instance.FindMiniGame(minigameID));
		}
	}

	/// <summary>
	/// Ends the current mini game and frees all resources.
	/// </summary>
	public static void EndMiniGame()
	{
		if (FindInstance())
		{
			s_instance.EndCurrent();
		}
	}

    #endregion

    #region editor static interface

    /// <summary>
    /// Registers the placeholder. This gets called from the placeholders own awake method.
    /// 
    /// </summary>
    /// <param name="placeholder">Placeholder.</param>
    public static void RegisterPlaceholder(MiniGamePlaceholder placeholder)
    {
		if (FindInstance())
		{
			List<MiniGamePlaceholder> newList = new List<MiniGamePlaceholder>(s_instance.m_allMiniGames);
			// Null entries are stripped before the new placeholder is appended. Duplicates are not
			// checked, so a placeholder registered twice appears twice and gets a second set of
			// icons.
			while (newList.Contains(null))
			{
				newList.Remove(null);
			}
			newList.Add(placeholder);
			s_instance.m_allMiniGames = newList.ToArray();
			
			s_instance.CreateMiniGameLaunchIcon(placeholder);
		}
    }

    /// <summary>
    /// Editors the add mini game.
    /// </summary>
    /// <returns><c>true</c>, if mini game was added, <c>false</c> otherwise.</returns>
    public static bool Editor_AddMiniGame(ref MiniGame newGame)
    {
        if (FindInstance())
        {
            if (s_instance.m_editorAllMiniGames == null)
            {
                s_instance.m_editorAllMiniGames = new MiniGame[0];
            }

            // check name
            bool reset = true;

            // An ID that is already set is kept if no other instance uses it. On a clash it is
            // cleared and a random "miniGame_NNNN" is tried (Random.Range on ints excludes 9999)
            // until it is unique.
            while (reset)
            {
                string def = "miniGame_" + UnityEngine.Random.Range(1000, 9999);
                if (newGame.m_miniGameID == string.Empty)
                {
                    newGame.m_miniGameID = def;
                }

                reset = false;

                for (int i = 0; i < s_instance.m_editorAllMiniGames.Length; i++)
                {
                    // Comparing instance IDs lets a game already in the list keep its own ID when
                    // it is added again.
                    if (s_instance.m_editorAllMiniGames[i].m_miniGameID == newGame.m_miniGameID && s_instance.m_editorAllMiniGames[i].GetInstanceID() != newGame.GetInstanceID())
                    {
                        reset = true;
                    }
                }

                if (reset)
                {
                    newGame.m_miniGameID = string.Empty;
                }
            }

            MiniGameGUI g = newGame.GetComponent<MiniGameGUI>();
            if (g != null)
            {
                newGame.m_gui = g;
            }
            newGame.m_editorInitialized = true;

            List<MiniGame> gl = new List<MiniGame>(s_instance.m_editorAllMiniGames);
            if (!gl.Contains(newGame))
            {
                gl.Add(newGame);
            }

            s_instance.m_editorAllMiniGames = gl.ToArray();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Editors the get mini games. Returns a list of all open games. Empty list if none.
    /// </summary>
    /// <returns>The get mini games.</returns>
    public static List<MiniGame> Editor_GetMiniGames()
    {
        if (FindInstance())
        {
            List<MiniGame> l = new List<MiniGame>(s_instance.m_editorAllMiniGames);
			l.RemoveAll(g => g == null);
			// Sorted by m_miniGameID with culture-sensitive string comparison.
			l.Sort(SortMiniGameList);
            return l;
        }

        return new List<MiniGame>();
    }

	private static int SortMiniGameList(MiniGame a, MiniGame b)
	{
		return a.m_miniGameID.CompareTo(b.m_miniGameID);
	}

    /// <summary>
    /// Editors the get mini game. Returns the minigame at index. Null if none exists.
    /// </summary>
    /// <returns>The get mini game.</returns>
    /// <param name="index">Index.</param>
    public static MiniGame Editor_GetMiniGame(int index)
    {
        if (FindInstance())
        {
            // There is no bounds check; an index outside m_editorAllMiniGames throws.
            return s_instance.m_editorAllMiniGames[index];
        }

        return null;
    }

    /// <summary>
    /// Editors the update all mini games list. Searches the scene for games which can be placed within the minigamemanager editor list.
    /// </summary>
    public static void Editor_UpdateAllMiniGamesList()
    {
        if (FindInstance())
        {
            MiniGame[] foundObjects = (MiniGame[])GameObject.FindSceneObjectsOfType(typeof(MiniGame));
            s_instance.m_editorAllMiniGames = foundObjects;
        }
    }

    /// <summary>
    /// Editors the set export data. Sets the editor list of games NULL and replaces it with the placeholder array before export.
    /// </summary>
    /// <param name="placeholderList">Placeholder list.</param>
    public static void Editor_SetExportData(MiniGamePlaceholder[] placeholderList)
    {
        if (FindInstance())
        {
            // Editor_ResetAfterExport must follow to restore this list; it also leaves
            // m_allMiniGames null.
            s_instance.m_tempExportList = s_instance.m_editorAllMiniGames; // save current editor list and replace it with placeholder list
            s_instance.m_editorAllMiniGames = null;
            s_instance.m_allMiniGames = placeholderList;
        }
    }

    /// <summary>
    /// Editors the reset after export. Restores default list after export was done.
    /// </summary>
    public static void Editor_ResetAfterExport()
    {
        if (FindInstance())
        {
            s_instance.m_allMiniGames = null;
            s_instance.m_editorAllMiniGames = s_instance.m_tempExportList; 
        }
    }

	/// <summary>
	/// Finds instance of MiniGameManager. If already known it returns immediatly.
	/// </summary>
	/// <returns><c>true</c>, if instance was found, <c>false</c> otherwise.</returns>
	private static bool FindInstance()
	{
		// Unity's bool conversion is false for a destroyed manager, so a destroyed instance
		// triggers a new scene search.
		if (s_instance)
		{
			return true;
		}

		Object[] gameObjects = GameObject.FindSceneObjectsOfType(typeof(MiniGameManager));

		if (gameObjects.Length > 0)
		{
			// With several managers in the scene, the first one returned is used.
			s_instance = (MiniGameManager)gameObjects[0];
		}

		if (s_instance)
		{
			return true;
		}
		return false;
	}

	#endregion

	#region properties

	/// <summary>
	/// Gets a value indicating whether the minigames are currently enabled.
	/// </summary>
	/// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
	public static bool Enabled
	{
		get
		{
			if(FindInstance())
			{
				return s_instance.m_minigamesEnabled;
			}
			return false;
		}
	}

	/// <summary>
	/// Gets a reference to the GUI Group.
	/// </summary>
	/// <value>The GU.</value>
	public static MiniGameGUIGroupInfo GUIGroup
	{
		get
		{
			if (FindInstance())
			{
				return s_instance.m_guiGroupInfo;
			}

			return null;
		}
	}

	/// <summary>
	/// Sets the GUI banner offset to make space for the OFF button in the top row of the GUI. 
	/// This is done instead of offsetting the buttons where the GUI is changed based on its size. This allows more flexible setup of the buttons.
	/// </summary>
	/// <param name="bannerOffset">Banner offset.</param>
	public static void SetGUIBannerOffset(float bannerOffset)
	{
		if (FindInstance())
		{
			// The offset is applied only on x, relative to the position captured in Start, so
			// repeated calls do not add up.
			s_instance.m_bannerTransform.localPosition = s_instance.m_bannerOffsetBasePosition + new Vector3(bannerOffset, 0, 0);
		}
	}

	#endregion


	#region Unity

	/// <summary>
	/// Awake this instance. Make sure that only one manager is in a scene. Create list for launcher objects.
	/// </summary>
    void Awake()
    {
        
        if (s_instance != null && s_instance.GetInstanceID() != GetInstanceID())
        {
            Debug.LogError("Two MiniGameManager registered... please check, only one makes sence!");
        }

        // A second manager still takes over the singleton after the error is logged.
        s_instance = this;

		m_launcher = new List<InteractableMiniGameLauncher>();
    }

	/// <summary>
	/// Unity Start method. This starts all games, which are already relevant
	/// </summary>
    void Start()
    {
		m_miniGamesUnlocked=TutorialManager.IsMiniGameTutorialPassed();
        
		// The slider's first child must have a child named "BackgroundFlag". SetGUIBannerOffset
		// relies on the transform and base position stored here.
		m_bannerTransform = m_guiGroupInfo.m_guiSlider.transform.GetChild(0).FindChild("BackgroundFlag");
		m_bannerOffsetBasePosition = m_bannerTransform.localPosition;

    }

	/// <summary>
	/// Call from GUI event. Turns of all minigames and cancels an active game.
	/// </summary>
	public void OnMiniGameOffButton()
	{
		// Button presses are ignored while any GUI slider is open.
		if(StageIngame.IsAnyGUISliderActive == false)
		{
			MiniGameManager.DisableMinigames(true, true);
			SoundManager.PlayClickSound(SoundManager.ClickSound.Menu);
		}
	}

	/// <summary>
	/// Call from GUI event. Turns all minigames ON.
	/// </summary>
	public void OnMiniGameOnButton()
	{
		if(StageIngame.IsAnyGUISliderActive == false)
		{
			MiniGameManager.EnableMinigames(true);
			SoundManager.PlayClickSound(SoundManager.ClickSound.Menu);
		}
	}

	/// <summary>
	/// Call from GUI event. Cancels an active mini game.
	/// </summary>
    public void OnCloseButton()
    {
		if (StageIngame.IsAnyGUISliderActive == false && m_currentMiniGame != null)
        {
            m_currentMiniGame.CancelGame();
        }
    }


    #endregion

    #region methods

	/// <summary>
	/// Finds the mini game based on name.
	/// </summary>
	/// <returns>The mini game.</returns>
	/// <param name="minigameID">Minigame I.</param>
	private MiniGamePlaceholder FindMiniGame( string minigameID )
	{
		// Null slots and placeholders with a null ID are logged and skipped. The first ID match is
		// returned, or null after an error log.
		for (int i = 0; i < m_allMiniGames.Length; i++)
		{
			if (m_allMiniGames[i] != null) 
			{
				if(m_allMiniGames[i].m_minigameID==null)
				{
					Debug.LogError("MiniGameID == Null");
				}
				else if (m_allMiniGames[i].m_minigameID == minigameID)
				{
					return m_allMiniGames[i];
				}
			}
			else
			{
				Debug.Log("m_allMiniGames["+i+"] == null");
			}
		}
		
		Debug.LogError("Cannot start miniGame with id'#" + minigameID + "', because miniGame not found in local list!", this);
		return null;
	}

	/// <summary>
	/// Starts the mini game.
	/// </summary>
	/// <param name="placeholder">Placeholder of the minigame.</param>
	private void StartMiniGame(MiniGamePlaceholder placeholder)
	{
		// Only one game runs at a time; starting another ends the current one first.
		if (m_currentMiniGame != null)
		{
			EndCurrent();
		}

		if (placeholder != null)
		{
            // A retry means the same game restarted within c_retryTimeLimit seconds after it ended
            // unfinished. Otherwise the retries gathered so far are reported and the counter
            // restarts at 0.
            if (m_lastMiniGameID == placeholder.m_minigameID && (Time.time-m_lastMiniGameEndTime) < c_retryTimeLimit)
            {
                m_retry++;
            }
            else
            {
                Tracking.Instance.TrackMiniGameRetry(m_retry);
                m_retry = 0;
            }

            // Clearing the last ID and pushing the end time far into the past closes the retry
            // window. Only the next EndCurrent of an unfinished game can open it again.
            m_lastMiniGameID = string.Empty;
            m_lastMiniGameEndTime = -1000;

			HideLauncher();
			placeholder.StartGame();
			SoundManager.PlayMiniGameStartSound(0);
			
			Tracking.Instance.TrackMiniGameStart(placeholder.m_minigameID);

			StartCoroutine(DisableBlockTimeout());

			// Input stays off until EndCurrent turns it back on.
			InputManager.GetInstance().DisableInput();
		}
		else
		{
			Debug.LogError("No minigame speficied / null!", this);
		}
	}


	/// <summary>
	/// Coroutine to block the two onMiniGameOnOff buttons not for multiple calls at the same time.
	/// </summary>
	/// <returns>The retrigger timeout.</returns>
	private IEnumerator DisableBlockTimeout()
	{
		m_disableDeactivatorTimeout = true;
		yield return new WaitForSeconds(1f);
		m_disableDeactivatorTimeout=false;
	}

	/// <summary>
	/// Ends the current minigame.
	/// </summary>
	private void EndCurrent()
	{
		if (m_currentMiniGame != null)
		{
            // The count goes back through the game, because the CurrentGame setter gives each new
            // game m_retry.
            m_retry = m_currentMiniGame.RetryCount;

            // Only a game ended below 100 progress arms the retry window; a finished game never
            // counts as retried.
            if(m_currentMiniGame.GetProgress<100)
            {
                m_lastMiniGameID = m_currentMiniGame.m_miniGameID;
                m_lastMiniGameEndTime = Time.time;
            }

			Tracking.Instance.TrackMiniGameEnd(m_currentMiniGame.GetProgress);
            MiniGamePlaceholder pl = FindMiniGame(m_currentMiniGame.m_miniGameID);

            if (pl != null)
            {
                // The bundle unload is given 1.5 seconds.
                SceneBundleManager.UnloadGameBundle(pl, 1.5f);
            }
            
			// Every other placeholder is re-initialized, but not the one that just ended.
			for (int i = 0; i < s_instance.m_allMiniGames.Length; i++)
			{
				if (s_instance.m_allMiniGames[i] != null)
				{
					if (s_instance.m_allMiniGames[i].m_minigameID != m_currentMiniGame.m_miniGameID)
					{
						if (s_instance.m_allMiniGames[i].m_triggerToInitMiniGame != null)
						{
							s_instance.m_allMiniGames[i].m_triggerToInitMiniGame.Trigger(s_instance.m_allMiniGames[i].m_triggerToInitMiniGameParameter);
						}
					}
				}
			}
		}
		// The code below also runs when no game was active: input comes back, the slider is
		// hidden, the tutorial is cancelled, and launchers are shown if minigames are enabled.
		m_currentMiniGame = null;


		InputManager.GetInstance().EnableInput(false, true);
		GUIGroup.m_guiSlider.m_isCurrentlyVisible = false;
		GUIGroup.m_guiSlider.DisableGUI(false);

		TutorialManager.UserCancelledTutorial();

		if (m_minigamesEnabled)
		{
			ShowLauncher();
		}
	}

	/// <summary>
	/// Creates the mini game launch icon. This method extracts the needed positions from the placeholder and a prefab object to create a launcher object
	/// for the given minigame.
	/// </summary>
	/// <param name="placeholder">Placeholder.</param>
	private void CreateMiniGameLaunchIcon(MiniGamePlaceholder placeholder)
	{
		string icon = "Prefabs/MiniGameClickableIcon";
		
		if (placeholder != null)
		{
			GameObject iconPrefab = null;
			GameObject icon_a = null;
			try
			{
				iconPrefab = (GameObject)Resources.Load(icon, typeof(GameObject));
			}
			catch
			{
				// intentionally left blank
			}
			
			if (iconPrefab == null)
			{
				Debug.LogError(" - Error loading MGM/CreateMiniGameLaunchIcon prefab - ");
			}
			
			// The icon, click-area position and click-area scale arrays pair up by index. If their
			// lengths differ, no icons are created.
			if (placeholder.m_iconPositions.Length != placeholder.m_triggerCAPosition.Length || placeholder.m_iconPositions.Length != placeholder.m_triggerCAScale.Length)
			{
				Debug.LogError("Cannot CreateMiniGameLaunchIcons, because unequal array sized!", placeholder);
				return;
			}
			
			placeholder.m_iconGO = new GameObject[placeholder.m_iconPositions.Length];
			placeholder.m_launcher = new InteractableMiniGameLauncher[placeholder.m_iconPositions.Length];
			
			for (int i = 0; i < placeholder.m_iconPositions.Length; i++)
			{
				icon_a = (GameObject)Instantiate(iconPrefab);
				
				if (icon_a != null)
				{
					icon_a.transform.parent = this.transform;
					icon_a.transform.position = placeholder.m_iconPositions[i];
				}
				else
				{
					Debug.LogError("Unable to load icon prefab from: " + icon);
				}
				
				placeholder.m_iconGO[i] = icon_a;
				
				for (int c = 0; c < icon_a.transform.childCount; c++)
				{
					Transform child = icon_a.transform.GetChild(c);
					
					if (child.name == "ClickArea")
					{
						child.position = placeholder.m_triggerCAPosition[i];
						// Unparenting while the scale is set makes localScale a world-space scale.
						// Re-parenting keeps that world scale. A scale of (2,1,1) becomes
						// (2.2,1.1,1.1).
						child.transform.parent = null;
						child.localScale = Vector3.Scale(placeholder.m_triggerCAScale[i], new Vector3(1.1f, 1.1f, 1.1f));
						child.transform.parent = icon_a.transform;
						// Translate works in local space, so this moves the click area 0.025 along
						// its own -z.
						child.Translate(new Vector3(0, 0, -0.025f));  

						BoxCollider coll = child.GetComponent<BoxCollider>();
						
						// Dividing by the child's scale keeps the collider's offset and size in
						// unscaled units. With scale 1.1, a size of 1 becomes about 0.909 locally.
						Vector3 scaleInverse= new Vector3(1f/child.localScale.x,1f/child.localScale.y,1f/child.localScale.z);
						
						// This puts the collider centre at the icon root's position, expressed in
						// the child's local space; rotation is not taken into account.
						coll.center = Vector3.Scale((child.parent.position-child.position),scaleInverse);
						
						coll.size = Vector3.Scale(coll.size,scaleInverse);
					}
				}

				InteractorClickableObject interactor = placeholder.m_iconGO[i].GetComponentInChildren<InteractorClickableObject>();
				InteractableMiniGameLauncher launcher = placeholder.m_iconGO[i].GetComponentInChildren<InteractableMiniGameLauncher>();
				
				if (interactor != null && launcher != null)
				{
					InteractableTarget target = new InteractableTarget();
					target.m_delay = 0;
					target.m_receiver = launcher;
					target.m_Start2Start = true;
					
					interactor.m_receiverList = new InteractableTarget[] { target };
					
					launcher.m_targetGame = placeholder;
					// The launch parameter is the icon's index in m_iconPositions.
					launcher.m_launchParameter = i;

					placeholder.m_launcher[i] = launcher;
					// New launchers start hidden; EnableMinigames or ShowLauncher reveals them.
					launcher.HideAndDisable(true);
					
					if (!m_launcher.Contains(launcher))
					{
						m_launcher.Add(launcher);
					}
				}
			}
		}
	}

	/// <summary>
	/// Shows all launcher objects.
	/// </summary>
	private void ShowLauncher()
	{
		for (int i = 0; i < m_launcher.Count; i++)
		{
			m_launcher[i].ShowAndEnable(true);
		}
	}

	/// <summary>
	/// Hides all launcher objects.
	/// </summary>
	private void HideLauncher()
	{
		for (int i = 0; i < m_launcher.Count; i++)
		{
			m_launcher[i].HideAndDisable(true);
		}
	}
    #endregion
}
