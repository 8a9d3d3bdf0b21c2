/*
 * Singleton that runs the game flow between intro, menu, transition, stage and overview states,
 * with the main work done in coroutines. Start loads the menu stage through StageLoader, or in
 * debug-skip mode goes straight to the Stage state. GotoStage, ReturnToMenu, GotoOverview and
 * ReturnFromOverview each start a sequence only when m_gameState allows it. Each sequence disables
 * input, hides the stage GUI, moves the camera along named paths with iTweenCameraAnimator, loads
 * and switches stages, then sets the new state and enables input again. m_currentStage comes from
 * RegisterStage, and m_currentTransition is set when entering a stage and used again on the way
 * back to the menu.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(InputManager))]
[RequireComponent(typeof(StageLoader))]
[RequireComponent(typeof(BlendCameraAnimation))]

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Name of the menu stage; it is used for loading that stage and, with "LookAt" appended, for
    /// the menu camera path names.
    /// </summary>
    private const string c_menuName = "Menu";
    /// <summary>
    /// Set by the first Awake; the static accessors below fall back to defaults while it is null.
    /// </summary>
    private static GameManager s_instance = null;

    public enum GameStates
    {
        Intro,
        Menu,
        Transition,
        Stage,
        Overview
    };

    /// <summary>
    /// Chooses the asset bundle quality; AutoSelect uses the level detected by DeviceSelector.
    /// </summary>
    public enum bundleVersion
    {
        AutoSelect,
        ForceHD,
        ForceSD,
        ForceLD
    };

    public bool m_globalUnloadAssetsWhenDisabled;
    /// <summary>
    /// When set, Start goes straight to the Stage state without loading the menu, and
    /// LoadingFinishedFeedback leaves the state unchanged.
    /// </summary>
    public bool m_DebugSkipMenuLoading;
    public bool m_debugEnabled;
    public bundleVersion m_BundleSelection;

    StageLoader     m_stageLoader;
    InputManager    m_inputManager;
    Stage           m_currentStage;
    BlendCameraAnimation m_cameraBlender;

    bool            m_lastPathComplete;
    GameStates      m_gameState = GameStates.Intro;
    /// <summary>
    /// Set only by StartGameWhenReady; the return-to-menu sequence uses the same object for its
    /// leave animation.
    /// </summary>
    Transition      m_currentTransition = null;
    bool            m_loadedInitialStage;
    /// <summary>
    /// Status of the stage load in progress; the transition coroutines check it every frame while
    /// it reads loading.
    /// </summary>
    LoadFeedback    m_loadFeedback;
    /// <summary>
    /// True from the moment GotoStage starts a request until the stage leave wait is over, or until
    /// the request is dropped; while it is true GotoStage returns false.
    /// </summary>
    bool            m_blockStartButton;
    /// <summary>
    /// Remembers whether minigames were on before entering the overview, so leaving the overview
    /// turns them back on only in that case.
    /// </summary>
    bool            m_preOverviewMiniGameState;

    public static GameManager GetInstance
    {
        get
        {
            return s_instance;
        }
    }

    public static bool DebugEnabled
    {
        get
        {
            if(s_instance != null)
            {
                return s_instance.m_debugEnabled;
            }

            return false;
        }
    }

    /// <summary>
    /// Every enum value returns inside the switch, so the warning and the fallback below run only
    /// when there is no instance.
    /// </summary>
    public static DeviceSelector.QualityLevel AssetBundleQualityLevel
    {
        get
        {
            if(s_instance != null)
            {
                switch(s_instance.m_BundleSelection)
                {
                    case bundleVersion.AutoSelect:  return DeviceSelector.s_qualityLevel;
                    case bundleVersion.ForceHD:     return DeviceSelector.QualityLevel.HD;
                    case bundleVersion.ForceSD:     return DeviceSelector.QualityLevel.SD;
                    case bundleVersion.ForceLD:     return DeviceSelector.QualityLevel.LD;
                }
            }
            Debug.LogWarning("Unable to check override bundle version: Will use auto selection!");
            return DeviceSelector.s_qualityLevel;
        }
    }

    public GameStates GameState
    {
        get
        {
            return m_gameState;
        }
    }

    public Stage GetCurrentStage
    {
        get
        {
            return m_currentStage;
        }
    }

    public bool FinishedLoadingInitialStage
    {
        get
        {
            return m_loadedInitialStage;
        }
    }

    /// <summary>
    /// A true return only means the request was queued: the coroutine waits until the menu is idle
    /// and drops the request if the game is not in the Menu state by then.
    /// </summary>
    public bool GotoStage(string targetStageName, Transition transition)
    {
        if (!m_blockStartButton)
        {
            StartCoroutine(StartGameWhenReady(transition, targetStageName));
            return true;
        }
        return false;
    }

    public void ReturnToMenu(string currentStageName, bool onShortestPath)
    {
        // Ignored in any other state, including while a transition is still running.
        if (m_gameState == GameStates.Stage || m_gameState == GameStates.Overview)
            StartCoroutine(TransitionSequenceToMenu(currentStageName, onShortestPath));
    }

    public void GotoOverview()
    {
        if (m_gameState == GameStates.Stage)
        {
            // The current camera x and y become the start position of the camera path into the
            // overview.
            StartCoroutine(OverviewTransitionSequence(false, Camera.main.transform.position.x, Camera.main.transform.position.y));
            InteractorOverviewArea.EnableArea();
        }
    }

    /// <summary>
    /// pX and pY become the camera end position when the overview is left; calls in any other state
    /// are ignored.
    /// </summary>
    public void ReturnFromOverview(float pX, float pY)
    {
        if (m_gameState == GameStates.Overview)
        {
            InteractorOverviewArea.DisableArea();
            StartCoroutine(OverviewTransitionSequence(true, pX, pY));
        }
    }

    public void ReturnFromOverview()
    {
        // Leaves the overview with the camera ending at (0, 0).
        ReturnFromOverview(0f,0f);
    }

    public void RegisterStage(Stage newStage)
    {
        // A null argument only logs a message; the previously registered stage is kept.
        if (newStage != null)
        {
            m_currentStage = newStage;
        }
        else Debug.Log("Registered stage is null");
    }

    public void LoadingFinishedFeedback()
    {
        // Restores normal speed after InitialMenuLoading set the time scale to 0.001.
        Time.timeScale = 1;

        if (m_currentStage)
        {
            // DontRequireReceiver means a stage without StartIntroAnimation does not raise an
            // error.
            m_currentStage.SendMessage("StartIntroAnimation", SendMessageOptions.DontRequireReceiver);
        }

        if (!m_DebugSkipMenuLoading)
        {
            m_gameState = GameStates.Intro;
            Tracking.Instance.TrackGameState(Tracking.TrackingGameState.Intro);
        }
    }

    public void IntroFinishedFeedback()
    {
        m_inputManager.EnableInput(true, true);
        if (m_currentStage)
            m_currentStage.SetGUI(true);
        // From here on GotoStage requests can proceed, because StartGameWhenReady waits for this
        // Menu state.
        m_gameState = GameStates.Menu;
        Tracking.Instance.TrackMenuSessionStart();
        Tracking.Instance.TrackGameState(Tracking.TrackingGameState.Menu);
        m_cameraBlender.SetPath();
        iTweenCameraAnimator.GetInstance.SetToPathStart("Burghof", "BurghofLookAt", gameObject);
    }

	// Use this for initialization
    void Awake()
	{
        // Keeps the manager alive across scene loads, so its state and coroutines survive stage
        // switches.
        DontDestroyOnLoad(gameObject);

		// A second instance only logs an error; s_instance keeps pointing at the first one, while
		// the second still fetches its own components.
		if(s_instance == null || s_instance == this )
        {
	        s_instance = this;
		}
		else
		{
	        Debug.LogError("More than one GameManager found");
		}
	    GetRequiredComponents();
    }

    void GetRequiredComponents()
    {
        m_stageLoader = gameObject.GetComponent(typeof(StageLoader)) as StageLoader;
        m_inputManager = gameObject.GetComponent(typeof(InputManager)) as InputManager;
        m_cameraBlender = gameObject.GetComponent(typeof(BlendCameraAnimation)) as BlendCameraAnimation;
        if( (m_inputManager == null) || (m_stageLoader == null) || m_cameraBlender == null)
        {
            Debug.LogError("Missing components...", this);
            // Disabling here means Unity does not call Start on this component.
            enabled = false;
        }
    }

    void Start()
    {
        SoundManager.Initialize();
        if (!m_DebugSkipMenuLoading)
        {
            StartCoroutine(InitialMenuLoading());
        }
        else
        {
            m_gameState = GameStates.Stage; // skip loading and IntroFinishedFeedback states and set game to stage
            m_loadedInitialStage = true;
            // Needs a stage already registered through RegisterStage by this point.
            m_currentStage.SetGUI(true);
        }
        Tracking.Instance.TrackGameSessionStart();
        TestFlightSDK.PassCheckpoint("Start");
        Debug.Log("Loading " + AssetBundleQualityLevel + " bundles...");
    }

    IEnumerator StartGameWhenReady(Transition transition, string targetStageName)
    {
        m_blockStartButton = true;
        // Waits out the intro and any running transition one frame at a time; the Stage or
        // Overview state also ends the wait, and the request is then dropped.
        while (m_gameState == GameStates.Intro || m_gameState == GameStates.Transition)
        {
            yield return null;
        }
        if (m_gameState == GameStates.Menu)
        {
            m_currentTransition = transition;
            StartCoroutine(TransitionSequenceToStage(targetStageName));
        }
        else
        {
            m_blockStartButton = false; // no switch follows, which would clear it
        }
        yield break;
    }

    IEnumerator InitialMenuLoading()
    {
        SoundManager.MusicFadeIn(0.02f);
        Tracking.Instance.TrackGameState(Tracking.TrackingGameState.LoadingMenu);
        Tracking.Instance.TrackLoadingBegin();
        // Time runs almost stopped while the menu loads; LoadingFinishedFeedback sets it back to
        // 1.
        Time.timeScale = 0.001f;
        m_stageLoader.PrepareLoadIcon(true);
        // Lets one frame pass between preparing the load icon and starting the load.
        yield return 0;
        LoadFeedback loadFeedback = m_stageLoader.LoadStage(c_menuName);
        // Any status other than success or error keeps polling, one frame at a time.
        while (loadFeedback.m_Status != LoadFeedback.status.success && loadFeedback.m_Status != LoadFeedback.status.error)
        {
          yield return 0;
        }
        m_stageLoader.DisableLoadIcon();
        if (loadFeedback.m_Status == LoadFeedback.status.success)
        {
            m_stageLoader.SwitchStage(c_menuName);
        }
        else
        {
            // On error the menu is not switched, but asset preloading still runs and
            // m_loadedInitialStage still becomes true.
            Debug.LogError("Could not load initial menu");
        }
        m_cameraBlender.SetDynamic();
        yield return null;
        SceneBundleManager.PreloadAssets();
        while (!SceneBundleManager.PreloadingDone)
        {
            yield return null;
        }
        Tracking.Instance.TrackLoadingEnd(c_menuName);
        m_loadedInitialStage = true;
    }

    /// <summary>
    /// returnToStage false enters the overview from a stage; true leaves it and goes back to the
    /// stage.
    /// </summary>
    IEnumerator OverviewTransitionSequence(bool returnToStage, float targetX, float targetY)
    {
        if(returnToStage == false)
        {
            Tracking.Instance.TrackOverviewVisited();
            Tracking.Instance.TrackGameState(Tracking.TrackingGameState.Overview);
            m_preOverviewMiniGameState = MiniGameManager.Enabled;
            MiniGameManager.DisableMinigames(false,false);
        }

        m_inputManager.DisableInput();

        // The cast assumes the current stage is a StageIngame; any other stage type makes it
        // throw.
        if (returnToStage == false)
        {
            ((StageIngame)m_currentStage).EnableOverview();
        }

        // SetGUI returns how long the GUI takes to hide; the sequence later waits for the longer
        // of this time and the camera time.
        float waitTime = m_currentStage.SetGUI(false);
        // Entering uses two thirds of the leave duration and leaving uses all of it, for example 3
        // s gives 1.98 s in and 3 s back.
        float transitionTime = m_currentStage.m_cameraLeaveAnimDuration * (returnToStage ? 1f : 0.66f);

        //Calculate zoom value to match pinch distance if the touch controller is used
        float pinchOffset = 0.0f;
        CameraScrolling cs = (CameraScrolling)Camera.main.GetComponent(typeof(CameraScrolling));
        if (cs != null)
        {
            pinchOffset = cs.GetPinchOffset();
        }
      
        if (returnToStage)
        {  
            m_cameraBlender.SetPath();
            SoundManager.VolumeGlobalFadeIn(transitionTime * 0.5f,transitionTime* 0.5f);
            // The first argument is the transition time minus 2.6 s, clamped at zero, so 3 s gives
            // 0.4 and 2 s gives 0.
            SceneBundleManager.EnableAssets(Mathf.Max(0.0f, transitionTime - 2.6f), true);
        }
        else
        {
            SoundManager.VolumeGlobalFadeOut(transitionTime * 0.5f);
            m_cameraBlender.BlendPath();
            SceneBundleManager.DisableAssets(1.0f); // Hide High Res Assets during Overview
        }

       // On entry the menu path runs over progress 0 to 0.95, starting at the current camera x and
       // y, with zoom going from the pinch offset to 0. On return it runs over 0.05 to 1, ending
       // at (targetX, targetY), with zoom going back to the pinch offset.
       iTweenCameraAnimator.GetInstance.MoveOnPath
       (
           c_menuName,
           "MenuLookAt",
           !returnToStage,
           transitionTime,
           gameObject,
            // Start Zoom
            !returnToStage ? pinchOffset : 0.0f,
            // End Zoom
            !returnToStage ? 0.0f : pinchOffset,
            null,
            // Start Progress
            returnToStage ? (5.0f)/100.0f : 0.0f,
            // End Progress
            returnToStage ? 1.0f : (95.0f)/100.0f,
            // Start pos
            returnToStage ? Vector3.zero : new Vector3(targetX, targetY, 0),
            // End pos
            returnToStage ? new Vector3(targetX, targetY, 0) : Vector3.zero
        );
       SoundManager.PlayCameraSound(returnToStage ? 0.4f : 0.1f);

        // Waits for whichever is longer, the GUI fade or the camera move.
        if (waitTime < transitionTime)
        {
            waitTime = transitionTime;
        }
        yield return new WaitForSeconds(waitTime);

        // The state changes only after the wait, so GotoOverview and ReturnFromOverview calls made
        // during the animation are ignored.
        if (returnToStage) m_gameState = GameStates.Stage;
        else m_gameState = GameStates.Overview;

        if (returnToStage)
        {
            ((StageIngame)m_currentStage).DisableOverview();
            m_cameraBlender.SetDynamic();
            Tracking.Instance.TrackGameState(Tracking.TrackingGameState.Stage);
            
            // Minigames come back only if they were on when the overview was entered.
            if(m_preOverviewMiniGameState)
                MiniGameManager.EnableMinigames(false);
        }

        m_inputManager.EnableInput(true, returnToStage);

        // The GUI is shown after input is back, and the sequence then waits for its fade-in.
        waitTime = m_currentStage.SetGUI(true);
        yield return new WaitForSeconds(waitTime);

        yield return true;
    }

    /// <summary>
    /// firstStageName is the target stage; the second name is the menu, whose path the camera
    /// follows once the target is loaded.
    /// </summary>
    IEnumerator TransitionSequenceToStage(string firstStageName)
    {
        Tracking.Instance.TrackMenuSessionEnded();
        Tracking.Instance.TrackGameState(Tracking.TrackingGameState.LoadingStage);
        string secondStageName = c_menuName;
        m_currentTransition.PrepareEnterAnimation();
        m_currentTransition.Unhide(2.0f);
        // The Transition state makes new GotoStage requests wait, and ReturnToMenu and
        // GotoOverview are ignored until it ends.
        m_gameState = GameStates.Transition;
        m_inputManager.DisableInput();
        float waitTime = m_currentStage.SetGUI(false);
        //Calculate zoom value to match pinch distance if the touch controller is used
        float pinchOffset = 0.0f;
        CameraScrolling cs = (CameraScrolling)Camera.main.GetComponent(typeof(CameraScrolling));
        if (cs != null)
        {
            pinchOffset = cs.GetPinchOffset();
        }
        // The camera leaves the menu along the target stage's named path and LookAt path, over the
        // stage's leave duration.
        iTweenCameraAnimator.GetInstance.MoveOnPath(firstStageName, firstStageName + "LookAt", false, m_currentStage.m_cameraLeaveAnimDuration, gameObject, 0.0f, 0.0f);
        SoundManager.PlayCameraSound(1.0f); 

        ProceduralIdleAnimation pia = (ProceduralIdleAnimation)m_currentStage.GetComponentInChildren(typeof(ProceduralIdleAnimation));
        if( pia != null )
            pia.FadeOutAnimation( m_currentStage.m_cameraLeaveAnimDuration * 0.8f);

        SoundManager.VolumeGlobalFadeOut(m_currentStage.m_cameraLeaveAnimDuration);

        // Waits for the longer of the GUI fade and the camera leave animation before loading
        // begins.
        if (waitTime < m_currentStage.m_cameraLeaveAnimDuration)
        {
            waitTime = m_currentStage.m_cameraLeaveAnimDuration;
        }
        yield return new WaitForSeconds(waitTime);
        m_blockStartButton = false; // if a new GotoStageCall is occuring during the previous switch animation, it is blocked!
        // The camera blender stays off while loading, and is turned back on before the enter
        // camera move or on failure.
        m_cameraBlender.enabled = false;
        m_stageLoader.PrepareLoadIcon(true);
        Tracking.Instance.TrackLoadingBegin();
        m_loadFeedback = m_stageLoader.LoadStage(firstStageName);
        yield return true;
        // Any status other than loading ends the polling, and the branch below decides between
        // success and failure.
        while (m_loadFeedback.m_Status == LoadFeedback.status.loading)
        {
            yield return false;
        }
        m_currentTransition.PreventRemoval();
        if (m_loadFeedback.m_Status == LoadFeedback.status.success)
        {
            // Stores the menu camera position so that the return-to-menu sequence can restore it.
            CameraMenuPosition.StorePosition();
            // The transition's transform is saved before SwitchStage and restored right after it,
            // so the transition keeps its place across the switch.
            m_currentTransition.StoreTransform();
            m_stageLoader.SwitchStage(firstStageName);
            m_currentTransition.RestoreTransform();
            

            // Advance transition animation after loading of the first stage is complete but before loading of high resolution assets AND sound (SoundManager.Initialize() is very slow!)
            m_currentTransition.PrepareEnterAnimation();
            yield return true;

            m_stageLoader.PrepareLoadIcon(true);

            SceneBundleManager.PreloadAssets();
            while (!SceneBundleManager.PreloadingDone)
            {
                // Preload progress drives the transition's progress display each frame until
                // preloading is done.
                m_currentTransition.SetProgress(SceneBundleManager.PreloadProgress, true);
                yield return null;
            }

            m_stageLoader.DisableLoadIcon();
            Tracking.Instance.TrackLoadingEnd("Stage_"+firstStageName);

            SoundManager.MusicFadeOut(m_currentStage.m_cameraEnterAnimDuration*0.5f);
            // Music fades out while the global volume fades back in, each over half the enter
            // duration.
            SoundManager.VolumeGlobalFadeIn(m_currentStage.m_cameraEnterAnimDuration * 0.5f, m_currentStage.m_cameraEnterAnimDuration * 0.5f);

            yield return true;


            iTweenCameraAnimator.GetInstance.SetTargetCameraPosAtEndOfPath(secondStageName);
            // The first argument is the transition's enter animation length minus 1.5 s.
            SceneBundleManager.EnableAssets(m_currentTransition.GetEnterAnimLength - 1.5f, true);

            m_cameraBlender.enabled = true;

            //Calculate zoom value to match pinch distance if the touch controller is used
            pinchOffset = 0.0f;
            cs = (CameraScrolling)Camera.main.GetComponent(typeof(CameraScrolling));
            if (cs != null)
            {
                pinchOffset = cs.GetPinchOffset();
            }

            // The camera runs along the menu path over the enter duration, with zoom going from 0
            // to the pinch offset and the stage's speed curve setting the pace.
            iTweenCameraAnimator.GetInstance.MoveOnPath(secondStageName, secondStageName + "LookAt", false, m_currentStage.m_cameraEnterAnimDuration, gameObject, 0.0f, pinchOffset, m_currentStage.GetCameraSpeedCurve, 0.0f, 1.0f);
            SoundManager.PlayCameraSound(0.8f);

            yield return new WaitForSeconds(m_currentStage.m_cameraEnterAnimDuration); // allow enter animation to finish
            m_currentTransition.Hide(0.0f); // fast fade out; we are at the end of all transitions
            m_cameraBlender.SetDynamic();
            // The Stage state, input, minigames and tutorial all start only after the enter
            // animation has finished.
            m_gameState = GameStates.Stage;
            m_inputManager.UpdateMainCamera();
            m_inputManager.EnableInput(true, true);
            MiniGameManager.EnableMinigames(false);
            TutorialManager.ShowStageTutorial();
            Tracking.Instance.TrackPlaySessionStart();
            Tracking.Instance.TrackGameState(Tracking.TrackingGameState.Stage);

            PlayerManager.GetInstance.SetStageVisited(firstStageName);
            TestFlightSDK.PassCheckpoint("Buehne besucht: " + firstStageName);
            
        }
        else
        {
           // Failure path: the menu is put back as it was, with the camera at the start of the
           // target stage's path and the Menu state restored.
           Debug.LogError("Stage load failed: " + m_loadFeedback.m_Status.ToString());
           // back to the menu as it was before the transition
           m_stageLoader.DisableLoadIcon();
           m_currentTransition.Hide(0.0f);
           m_cameraBlender.enabled = true;
           iTweenCameraAnimator.GetInstance.SetToPathStart(firstStageName, firstStageName + "LookAt", gameObject);
           SoundManager.VolumeGlobalFadeIn(0.1f);
           m_gameState = GameStates.Menu;
           m_currentStage.SetGUI(true);
           m_inputManager.EnableInput(true, true);
        }
        AppStatistics.PrintStats();
    }

    /// <summary>
    /// secondStageName is the stage being left; the camera first follows the menu path from its
    /// current position, then after the switch follows the left stage's path.
    /// </summary>
    IEnumerator TransitionSequenceToMenu(string secondStageName, bool onShortestPath)
    {
        Tracking.Instance.TrackPlaySessionEnded();
        Tracking.Instance.TrackGameState(Tracking.TrackingGameState.LoadingMenu);
        string firstStageName = c_menuName;
        float shortFactor = 1.0f;
        // The shortest path shortens every leave timing by a quarter, for example a 4 s leave
        // takes 3 s.
        if (onShortestPath) shortFactor = 0.75f;
        m_currentTransition.PrepareLeaveAnimation();
        m_currentTransition.Unhide(0.0f);
        MiniGameManager.DisableMinigames(true, false);
        m_inputManager.DisableInput();
        float waitTime = m_currentStage.SetGUI(false);
        //Calculate zoom value to match pinch distance if the touch controller is used
        float pinchOffset = 0.0f;
        CameraScrolling cs = (CameraScrolling)Camera.main.GetComponent(typeof(CameraScrolling));
        if (cs != null)
        {
            pinchOffset = cs.GetPinchOffset();
        }
        // On the shortest path the zoom starts at 0 instead of the pinch offset, and the last
        // argument is true.
        m_cameraBlender.BlendPath();
        iTweenCameraAnimator.GetInstance.MoveOnPath
        (
            firstStageName, firstStageName + "LookAt", true, m_currentStage.m_cameraLeaveAnimDuration*shortFactor, 
            gameObject, 
            onShortestPath ? 0.0f : pinchOffset, 
            0.0f,
            null,
            0.0f, 1.0f,
            new Vector3(Camera.main.transform.position.x,Camera.main.transform.position.y,Camera.main.transform.position.z),
            Vector3.zero,
            onShortestPath ? true : false
        );
        SoundManager.PlayCameraSound(0.1f);
        SoundManager.MusicFadeIn(m_currentStage.m_cameraLeaveAnimDuration * shortFactor);
        SoundManager.VolumeGlobalFadeOut(m_currentStage.m_cameraLeaveAnimDuration * shortFactor * 0.5f);

        // Waits for the longer of the GUI fade and the shortened camera move.
        if (waitTime < m_currentStage.m_cameraLeaveAnimDuration * shortFactor)
        {
            waitTime = m_currentStage.m_cameraLeaveAnimDuration * shortFactor;
        }

        SceneBundleManager.DisableAssets(1.5f);
        yield return new WaitForSeconds(waitTime - 0.5f); // transition start should start during camera animation
        // The Transition state is set only now, half a second before the camera move ends.
        m_gameState = GameStates.Transition;
        m_currentTransition.PlayLeaveAnimation();
        yield return new WaitForSeconds(m_currentTransition.GetLeaveAnimLength);
        // Auxiliary bundles are unloaded before the menu load starts.
        SceneBundleManager.UnloadAllAuxBundles();
        m_loadFeedback = m_stageLoader.LoadStage(firstStageName);
        m_stageLoader.PrepareLoadIcon(true);
        Tracking.Instance.TrackLoadingBegin();
        yield return true;
        // Polls every frame until the status leaves loading.
        while (m_loadFeedback.m_Status == LoadFeedback.status.loading)
        {
            yield return false;
        }
  
        if (m_loadFeedback.m_Status == LoadFeedback.status.success)
        {
            m_cameraBlender.SetDynamic();
            m_currentTransition.StoreTransform();
            yield return null; // Allow the LoadingScreen to Parent to the packaround camera
            m_stageLoader.SwitchStage(firstStageName);

            // Puts the camera back where it was stored when the stage was entered.
            CameraMenuPosition.RestoreLastPosition();
            
            m_currentTransition.RestoreTransform();
            yield return null; // Allow the LoadingScreen to Parent to the main camera

            m_stageLoader.PrepareLoadIcon(true); //needs old stage to disable the load again, but move it up for this fade out

            ProceduralIdleAnimation pia = (ProceduralIdleAnimation)m_currentStage.GetComponentInChildren(typeof(ProceduralIdleAnimation));
            if (pia != null)
                pia.FadeOutAnimation( 0 );

            SoundManager.VolumeGlobalFadeIn(0.1f); 

            yield return true; // wait that GameObjects can setup, e.g. for time in current stage calculation

            m_currentTransition.RestoreTransform();
            m_currentTransition.ParentToMenuGroup();
            m_cameraBlender.SetPath();

            //Calculate zoom value to match pinch distance if the touch controller is used
            pinchOffset = 0.0f;
            cs = (CameraScrolling)Camera.main.GetComponent(typeof(CameraScrolling));
            if (cs != null)
            {
                pinchOffset = cs.GetPinchOffset();
            }

            m_stageLoader.DisableLoadIcon();
            Tracking.Instance.TrackLoadingEnd(c_menuName);
            // The camera now runs along the left stage's path over the full leave duration,
            // without zoom.
            iTweenCameraAnimator.GetInstance.MoveOnPath(secondStageName, secondStageName + "LookAt", true, m_currentStage.m_cameraLeaveAnimDuration, gameObject, 0.0f, 0.0f);
            SoundManager.PlayCameraSound(1.5f);

            SceneBundleManager.PreloadAssets();
            // Waits 0.5 s here, then 2 s and then the leave duration minus 2.5 s, which adds up to
            // the leave duration; for example 4 s gives 0.5 + 2 + 1.5.
            yield return new WaitForSeconds(0.5f); // spoiler! way earlier than outro animation end

            if (pia != null)
                pia.FadeInAnimation(m_currentStage.m_cameraLeaveAnimDuration - 0.5f);

            m_currentTransition.Hide(2.0f); // seems to be ~2 seconds
            yield return new WaitForSeconds(2.0f);
            yield return new WaitForSeconds(m_currentStage.m_cameraLeaveAnimDuration - 2.5f); // reuse the time of the closing transition animation

            // Shows the GUI and waits for its fade-in before input and the Menu state come back.
            waitTime = m_currentStage.SetGUI(true);
            yield return new WaitForSeconds(waitTime);

            m_inputManager.UpdateMainCamera();
            m_inputManager.EnableInput(true, true);
            m_gameState = GameStates.Menu;
            m_currentTransition.Remove(); // transitoin has now finished completely, remove from game
            Tracking.Instance.TrackMenuSessionStart();
            Tracking.Instance.TrackGameState(Tracking.TrackingGameState.Menu);
            TestFlightSDK.PassCheckpoint("Zurueck zum Menu");
        }
        else
        {
            // Failure path: the game stays in the left stage with its GUI, input and Stage state
            // back, so ReturnToMenu can be called again.
            Debug.LogError("Stage load failed: " + m_loadFeedback.m_Status.ToString());
            // still in the stage: its GUI and input back, so that the way back can be taken again
            m_stageLoader.DisableLoadIcon();
            m_currentTransition.Hide(0.0f);
            m_cameraBlender.SetDynamic();
            SoundManager.VolumeGlobalFadeIn(0.1f);
            m_gameState = GameStates.Stage;
            m_currentStage.SetGUI(true);
            m_inputManager.EnableInput(true, true);
        }
        // Statistics are printed after both the success path and the failure path.
        AppStatistics.PrintStats();
    }
}
