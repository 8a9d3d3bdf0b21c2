/*
 * Collects gameplay analytics in one persistent MonoBehaviour and forwards them to Flurry. Awake
 * keeps the first instance across scene loads and destroys later copies, loads lifetime counters
 * from PlayerPrefs and opens the Flurry session, which OnDestroy on that same instance closes.
 * Other code calls the public Track methods through Instance. TrackPlaySessionStart resets the
 * play-session state (zoom average, overview visits, interaction counts) and TrackPlaySessionEnded
 * reports it, so those calls are expected in pairs. Loading, menu-session and mini-game events are
 * Flurry timed events, so each begin call has to come before its matching end call.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tracking : MonoBehaviour
{
    public enum TrackingGameState
    {
        LoadingApp,
        Intro,
        Menu,
        Credits,
        DLC,
        LoadingStage,
        LoadingMenu,
        Tutorial,
        Stage,
        Overview
    }

    public enum TrackingTutorials
    {
        Scrolling,
        Interaction,
        Zoom,
        MiniGame
    }

    /// <summary>
    /// One load duration in seconds, measured with Time.time between TrackLoadingBegin and
    /// TrackLoadingEnd.
    /// </summary>
    private struct TrackingLoadTime
    {
        public string loadContent;
        public float loadTime;
    }

    /// <summary>
    /// How often one named interaction fired in the current play session; loadCnt is a float but is
    /// only ever raised by one.
    /// </summary>
    private struct TrackingInteractionCnt
    {
        public string interactionName;
        public float loadCnt;
    }

    #region Flurry events

    /// <summary>
    /// Event names, parameter keys and parameter values sent to Flurry; renaming one makes new data
    /// arrive under a different name than data already sent.
    /// </summary>
    private const string c_playSessionStats = "PlaySession Stats";
    private const string c_zoomLevel = "Average Zoom Level";

    private const string c_miniGame = "MiniGames";
    private const string c_miniGameRetryCnt = "MiniGame Retries";

    private static string c_load = "Loading";
    private static string c_overview = "Overview Visited";
    private static string c_playSession = "PlaySession";
    private static string c_menuSession = "MenuSession";
    private static string c_interaction = "Interaction";
    private static string c_id = "ID";
    
    //GooglePlayDownload
    private const string c_googlePlayDownload = "GooglePlay Start";
    private const string c_downloadRetrys = "Download Retries";

    //Tracking LVL
    private const string c_lvlCheck = "LicenseVerfication";
    /// <summary>
    /// c_lvlStatus is the parameter key, and TrackLVLCheck picks one of the strings below as its
    /// value from the license code.
    /// </summary>
    private const string c_lvlStatus = "Status";
    private const string c_lvlStatusOK = "Licensed";
    private const string c_lvlStatusINVALID = "No License";
    private const string c_lvlStatusOLD = "Old License";
    private const string c_lvlStatusNA1 = "Offline";
    private const string c_lvlStatusNA2 = "Offline7+";
    private const string c_lvlStatusNA3 = "Offline28+";
    private const string c_lvlStatusNA4 = "OfflineUnknown";
    private const string c_lvlStatusOTHER1 = "Other";
    private const string c_lvlStatusOTHER2 = "Unknown";
    private const string c_lvlStatusHACK = "Licensed but Modified";
    private const string c_lvlStatusNA_INV = "Offline after NL";


    private const string c_genuineCheck = "Genuine Check";
    private const string c_genuine = "Is Genuine";
    
    private static string c_dlcOpened = "DLC opened";

    #endregion
    
    /// <summary>
    /// Set only by the first Awake, because later instances destroy themselves before reaching the
    /// assignment; Instance is null until that Awake has run.
    /// </summary>
    private static Tracking s_instance;
    public static Tracking Instance
    {
        get { return s_instance; }
    }
    
    /// <summary>
    /// Chooses which of the two Flurry keys Awake starts the session with.
    /// </summary>
    [SerializeField]
    private bool m_useBetaKey = true;
    
    private int m_gameSessionCount; //loaded from PlayerPrefs
    private int m_playSessionCount;
    private int m_menuSessionCount;
    private int m_openDLCMenuTotalCount; // loaded from playerprefs
    private int m_openDLCMenuSessionCount;
    private List<TrackingLoadTime> m_loadingTime;
    private int m_overviewVisitCount;
    private List<TrackingInteractionCnt> m_interactionTriggered;
    private float m_averageZoomLevel;
    /// <summary>
    /// -1 means no zoom sample yet in this play session, so the next TrackAverageZoomLevel call
    /// seeds the average instead of weighting it.
    /// </summary>
    private float m_zoomLevelUpdateTime = -1;
    private bool m_isFirstSession;
    
    private float m_loadBeginTime;

    /// <summary>
    /// Total seconds the zoom average covers, used as the weight of m_averageZoomLevel when a new
    /// sample is blended in.
    /// </summary>
    private float m_totalZoomLevelTime;

    /// <summary>
    /// Stays empty until a mini game starts, and while it is empty TrackMiniGameRetry logs nothing.
    /// </summary>
    private string m_miniGameID;

    private int PP_TotalDLCMenuClicks
    {
        get { return PlayerPrefs.GetInt("LL_trck_dlcMenuOpen", 0); }
        // Clamped at 0 so the stored count never goes negative.
        set { PlayerPrefs.SetInt("LL_trck_dlcMenuOpen", Mathf.Max(0, value)); }
    }

    private int PP_TotalGameSessionCount
    {
        get { return PlayerPrefs.GetInt("LL_trck_gameSessions", 0); }
        // The stored count is never below 1, even when 0 or a negative value is assigned.
        set { PlayerPrefs.SetInt("LL_trck_gameSessions", Mathf.Max(1, value)); }
    }

    private bool PP_IsFirstPlaySession
    {
        // A missing key or a stored 0 means no launch has been recorded yet.
        get { return PlayerPrefs.GetInt("LL_trck_firstSession", 0) == 0 ? true : false; }
        // Any assigned value, true or false, stores 1, so once written the flag can't go back to
        // first-session.
        set { PlayerPrefs.SetInt("LL_trck_firstSession", 1); }
    }

    private List<TrackingTutorials> PP_PassedTutorials
    {
        // Builds a new list on each read from the TutorialManager checks, always in the order
        // Scrolling, Interaction, Zoom, MiniGame; this getter itself reads no PlayerPrefs.
        get
        {
            List<TrackingTutorials> passedTutorials = new List<TrackingTutorials>();
            if (TutorialManager.IsScrollTutorialPassed())
            {
                passedTutorials.Add(TrackingTutorials.Scrolling);
            }

            if (TutorialManager.IsInteractTutorialPassed())
            {
                passedTutorials.Add(TrackingTutorials.Interaction);
            }

            if (TutorialManager.IsZoomTutorialPassed())
            {
                passedTutorials.Add(TrackingTutorials.Zoom);
            }

            if (TutorialManager.IsMiniGameTutorialPassed())
            {
                passedTutorials.Add(TrackingTutorials.MiniGame);
            }

            return passedTutorials;
        }
    }

    private void Awake()
    {
        // Only the first instance survives scene loads. A duplicate from a reloaded scene is
        // destroyed and returns before it can overwrite state or start a second Flurry session.
        if (s_instance == null)
        {
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // the persistent tracker keeps its session
            Destroy(gameObject);
            return;
        }

        s_instance = this;
        m_loadingTime = new List<TrackingLoadTime>();
        m_interactionTriggered = new List<TrackingInteractionCnt>();
        m_openDLCMenuTotalCount = PP_TotalDLCMenuClicks;
        m_gameSessionCount = PP_TotalGameSessionCount;
        // Read here, before Start stores false, so the current launch still knows that it is the
        // first.
        m_isFirstSession = PP_IsFirstPlaySession;
        m_miniGameID = string.Empty;
        if (m_useBetaKey)
        {
            FlurryAgent.Instance.onStartSession("YOUR_FLURRY_BETA_API_KEY");
            Debug.LogWarning(" ############ BETA ########## BETA ########### BETA ############## (using beta key from Flurry!)");
        }
        else
        {
            FlurryAgent.Instance.onStartSession("YOUR_FLURRY_API_KEY");
        }
    }

    private void OnDestroy()
    {
        // Destroyed duplicates return here so they don't end the session that the surviving
        // instance owns.
        if (s_instance != this)
        {
            return;
        }
        FlurryAgent.Instance.onEndSession();
        Debug.Log("Flurry END SESSION");
    }

    private void Start()
    {
        // Stores the not-first flag right away, while m_isFirstSession keeps the value that Awake
        // read.
        PP_IsFirstPlaySession = false;
        FlurrySDK.LogEventWithParam("Device", "device", SystemInfo.deviceModel);

        if (m_isFirstSession)
        {
            FlurrySDK.LogEvent("FirstGameSession");
        }
    }

    /// <summary>
    /// Adds one to the lifetime count and saves it through the clamping property; for example, a
    /// stored 4 becomes 5.
    /// </summary>
    public void TrackGameSessionStart()
    {
        m_gameSessionCount++;
        PP_TotalGameSessionCount = m_gameSessionCount;
    }

    public void TrackPlaySessionStart()
    {
        m_playSessionCount++;
        // Resetting the time to -1 makes the next zoom call reseed the average, so each play
        // session's average stands alone.
        m_zoomLevelUpdateTime = -1;
        m_totalZoomLevelTime = 0;
        m_interactionTriggered.Clear();
        m_overviewVisitCount = 0;
        FlurrySDK.LogStartTimedEvent(c_playSession);
    }

    public void TrackMenuSessionStart()
    {
        m_menuSessionCount++;
        FlurrySDK.LogStartTimedEvent(c_menuSession);
    }

    public void TrackOpenDLCMenu()
    {
        m_openDLCMenuTotalCount++;
        m_openDLCMenuSessionCount++;
        PP_TotalDLCMenuClicks = m_openDLCMenuTotalCount;
        FlurrySDK.LogEvent(c_dlcOpened);
    }

    public void TrackPlaySessionEnded()
    {
        // The stats event goes out before the timed event ends and uses the values gathered since
        // TrackPlaySessionStart.
        SendPlaySessionToFlurry();
        FlurrySDK.LogEndTimedEvent(c_playSession);
    }

    public void TrackMenuSessionEnded()
    {
        FlurrySDK.LogEndTimedEvent(c_menuSession);
    }

    /// <summary>
    /// Track LVLChecks
    /// </summary>
    /// <param name="licenseCode">0 = licensed,
    ///                           1 = not licensed,
    ///                           2 = old license,
    ///                           4 = offline,
    ///                           5 = more than 7 days offline,
    ///                           6 = more than 28 days offline,
    ///                           7 = offline for an unknown period,
    ///                           8 = other error,
    ///                           16 = licensed but modified,
    ///                           32 = offline after not licensed</param>
    public void TrackLVLCheck(int licenseCode)
    {
        // Code 3 and any value not listed, negatives included, fall to default and are sent as
        // "Unknown"; code 8 is sent as "Other".
        switch (licenseCode)
        {
            case 0:
                FlurrySDK.LogEventWithParam(c_lvlCheck, c_lvlStatus, c_lvlStatusOK);
                break;
            case 1:
                FlurrySDK.LogEventWithParam(c_lvlCheck, c_lvlStatus, c_lvlStatusINVALID);
                break;
            case 2:
                FlurrySDK.LogEventWithParam(c_lvlCheck, c_lvlStatus, c_lvlStatusOLD);
                break;
            case 4:
                FlurrySDK.LogEventWithParam(c_lvlCheck, c_lvlStatus, c_lvlStatusNA1);
                break;
            case 5:
                FlurrySDK.LogEventWithParam(c_lvlCheck, c_lvlStatus, c_lvlStatusNA2);
                break;
            case 6:
                FlurrySDK.LogEventWithParam(c_lvlCheck, c_lvlStatus, c_lvlStatusNA3);
                break;
            case 7:
                FlurrySDK.LogEventWithParam(c_lvlCheck, c_lvlStatus, c_lvlStatusNA4);
                break;
            case 8:
                FlurrySDK.LogEventWithParam(c_lvlCheck, c_lvlStatus, c_lvlStatusOTHER1);
                break;
            case 16:
                FlurrySDK.LogEventWithParam(c_lvlCheck, c_lvlStatus, c_lvlStatusHACK);
                break;
            case 32:
                FlurrySDK.LogEventWithParam(c_lvlCheck, c_lvlStatus, c_lvlStatusNA_INV);
                break;
            default:
                FlurrySDK.LogEventWithParam(c_lvlCheck, c_lvlStatus, c_lvlStatusOTHER2);
                break;
        }
    }

    public void TrackGenuineCheck()
    {
        // Nothing is logged on platforms where Unity can't perform the genuine check.
        if (Application.genuineCheckAvailable)
        {
            FlurrySDK.LogEventWithParam(c_genuineCheck, c_genuine, Application.genuine ? "Ok" : "Modified");
        }
    }

    #region Track Game States

    /// <summary>
    /// Track Start of Game state
    /// </summary>
    /// <param name="state">State.</param>
    public void TrackGameState(TrackingGameState state)
    {
    }

    #endregion

    #region Load Time

    public void TrackLoadingBegin()
        {
        // Only one begin time is kept, so with overlapping loads each end measures from the latest
        // begin.
        m_loadBeginTime = Time.time;
        FlurrySDK.LogStartTimedEvent(c_load);
    }

    public void TrackLoadingEnd(string contentName)
    {
        TrackingLoadTime tmp = new TrackingLoadTime();
        tmp.loadContent = contentName;
        // For example, a begin at 12.0 s and an end at 15.5 s record 3.5 s under the given content
        // name.
        tmp.loadTime = Time.time - m_loadBeginTime;

        m_loadingTime.Add(tmp);
        FlurrySDK.LogEndTimedEvent(c_load);
    }

    #endregion

    #region General Tracking

    public void TrackOverviewVisited()
    {
        m_overviewVisitCount++;
    }

    private string m_findInteractionName = string.Empty;
    
    public void TrackInteractionTriggered(string interactionName)
    {
        // Find calls FindInteraction, which compares entries against this field, so the field has
        // to be set before the search.
        m_findInteractionName = interactionName;
        // Find returns a copy of the matching struct, or a default one with a null name and a
        // count of 0 when the name is new.
        TrackingInteractionCnt tic = m_interactionTriggered.Find(FindInteraction);
        if (m_interactionTriggered.Contains(tic))
        {
            // Because tic is a copy, the old entry is removed and the updated copy is added again.
            // An interaction seen twice ends up as one entry with a count of 2.
            m_interactionTriggered.Remove(tic);
        }

        tic.loadCnt++;
        tic.interactionName = interactionName;
        m_interactionTriggered.Add(tic);
        FlurrySDK.LogEventWithParam(c_interaction, c_id, interactionName);
    }

    /// <summary>
    /// Keeps a time-weighted average in which each new level is weighted by the seconds since the
    /// previous call. For example, seed 2.0 at t=10, then 4.0 at t=14 gives (2.0*0 + 4.0*4)/4 =
    /// 4.0, and then 1.0 at t=16 gives (4.0*4 + 1.0*2)/6 = 3.0.
    /// </summary>
    public void TrackAverageZoomLevel(float zoomLevel)
    {
        if (m_zoomLevelUpdateTime > 0)
        {
            float zoomLevelTime = Time.time - m_zoomLevelUpdateTime;
            m_averageZoomLevel = m_averageZoomLevel * m_totalZoomLevelTime + zoomLevel * zoomLevelTime;
            m_totalZoomLevelTime += zoomLevelTime;
            // When no time has passed in total, the new level replaces the average, which avoids
            // dividing by zero.
            m_averageZoomLevel = m_totalZoomLevelTime > 0 ? m_averageZoomLevel / m_totalZoomLevelTime : zoomLevel;
        }
        else
        {
            m_averageZoomLevel = zoomLevel;
        }
        
        m_zoomLevelUpdateTime = Time.time;
    }

    #endregion

    #region MiniGame

    public void TrackMiniGameStart(string miniGameID)
    {
        m_miniGameID = miniGameID;
        FlurrySDK.LogStartTimedEvent(c_miniGame);
    }

    public void TrackMiniGameEnd(int progress)
    {
        // Out-of-range progress only produces a warning; it is still formatted and sent.
        if (progress < 0 || progress > 100)
        {
            Debug.LogWarning("Illegal progress value for miniGame end!");
        }

        string progressParameter = string.Empty;
        // Pads the value to three digits so values sort as text: 5 becomes "005%", 42 becomes
        // "042%" and 100 stays "100%".
        if (progress < 10)
        {
            progressParameter = "00" + progress + "%";
        }
        else if (progress < 100) 
        {
            progressParameter = "0" + progress + "%";
        }
        else
        {
            progressParameter = progress + "%";
        }

        // The mini-game ID is the parameter key and the padded progress is its value.
        FlurrySDK.LogEndTimedEventWithParam(c_miniGame, m_miniGameID, progressParameter);
    }

    public void TrackMiniGameRetry(int retries)
    {
        // Nothing is logged before the first TrackMiniGameStart. Ending a game doesn't clear the
        // ID, so later retries still log under the last ID.
        if (m_miniGameID != string.Empty)
        {
            FlurrySDK.LogEventWithParam(c_miniGameRetryCnt, m_miniGameID, retries.ToString());
        }
    }

    #endregion

    private void SendPlaySessionToFlurry()
    {
        FlurrySDK.LogEventWithParam(c_playSessionStats, c_overview, m_overviewVisitCount.ToString());
        // The average zoom is rounded to a whole number before sending; for example, 2.6 is sent
        // as "3".
        FlurrySDK.LogEventWithParam(c_playSessionStats, c_zoomLevel, Mathf.RoundToInt(m_averageZoomLevel).ToString());
    }

    private bool FindInteraction(TrackingInteractionCnt tic)
    {
        if (tic.interactionName == m_findInteractionName)
        {
            return true;
        }
        return false;
    }

    #region Google Play

    public void TrackGooglePlayDownload(int retryCount)
    {
        FlurrySDK.LogEventWithParam(c_googlePlayDownload, c_downloadRetrys, retryCount.ToString());
    }

    #endregion
}
