/*
 * Shows tutorial overlays (an illustration plus localized text) through one scene instance that
 * static methods forward to. Stage tutorials cycle through four indices, and completion of each is
 * stored in PlayerPrefs; minigame tutorials are tracked per minigame ID. Input callbacks add up
 * user gestures and end the active tutorial once a threshold is crossed. Showing a tutorial fades
 * out any visible one, swaps the texture and text, then fades in through FadeGUI. Ending a
 * tutorial starts ReshowStageTutorialWithDelay, which brings the next stage tutorial back after a
 * quiet period.
 */
using UnityEngine;
using System.Collections;

public class TutorialManager : MonoBehaviour {
	
	/// <summary>
	/// LoadResources joins these pieces; for example i = 1 gives "TutorialGUI/tutorial_01_illu",
	/// stored in slot 0.
	/// </summary>
	private const string c_resourcePath = "TutorialGUI/";
	private const string c_fileNamePrefix = "tutorial_";
	private const string c_fileNameIlluSuffix = "_illu";
	private const string c_fileNameTextSuffix = "_text_";
	private const int c_tutCnt = 4;
	
	/// <summary>
	/// Set in Awake; when it is null, every static entry point does nothing or returns a default.
	/// </summary>
	private static TutorialManager s_instance;
	
	public GameObject m_tutScaleGroup;
	public GameObject m_tutTextObject;
	public GameObject m_tutIlluObject;
	public GameObject m_cancelButton;
	
	public Camera m_tutCamera;
	public bool m_overrideTutCamDisabling;
	public bool m_debugAlwaysShowTutorial;
	public TextMesh m_textMesh;
	
	/// <summary>
	/// Indexed by stage tutorial index; ShowTutorial(int) shows nothing for an index outside this
	/// array.
	/// </summary>
	public Texture2D[] m_tutIllu;
	public RegisterGUICollider m_regGUICollider;
	
	public float m_invBlendTime = 3.0f;
	public float m_delayBetweenSlides = 0.25f;
	public float m_slideShowDisplayTime = 3.0f;
	
	public float m_idleTimeout = 5.0f;
	public bool m_showTutorialOnAllDevices = true;
	/// <summary>
	/// Target horizontal pixel gap between illustration and text that SetScreenScale scales the
	/// group toward.
	/// </summary>
	private int m_ObjDistanceInPixel = 301;
	
	/// <summary>
	/// Non-null while a minigame tutorial is pending or shown; mShowStageTutorial refuses to start
	/// while it is set, and mEndStageTutorial clears it.
	/// </summary>
	private Texture2D m_tutMiniGameIllu;
	private Renderer m_tutTextRnd;
	private Renderer m_tutIlluRnd;
	private Renderer m_tutFontRnd;
	
	private Material m_tutTextMat;
	private Material m_tutIlluMat;
	private Material m_tutFontMat;
	
	/// <summary>
	/// True only while FadeGUI's blend loop runs; ShowTutorial polls it to wait for a fade-out to
	/// finish.
	/// </summary>
	private bool m_fadeActive;
	private bool m_tutorialVisible;
	/// <summary>
	/// Shared fade progress from 0 to 1, so a fade started mid-blend continues from the current
	/// value instead of jumping.
	/// </summary>
	private float m_alpha;
	
	/// <summary>
	/// Stage index: 0 trigger, 1 move, 2 pinch, 3 playground; GetNextTutorialIndex steps 1 to 0 to
	/// 3 and back to 1.
	/// </summary>
	private int m_currentTutorial = 1;
	
	/// <summary>
	/// Cleared once all four stage tutorials are passed, which stops ReshowStageTutorialWithDelay
	/// from looping.
	/// </summary>
	private bool m_autoStageTutorial = true;
	
	private bool m_tutorialPassedMove;
	private bool m_tutorialPassedTrigger;
	private bool m_tutorialPassedPinch;
	private bool m_tutorialPassedMiniGame;
	
	/// <summary>
	/// Also set for minigame tutorials, so the input callbacks below can end those too.
	/// </summary>
	private bool m_stageTutorialActive;
	private bool m_currentIsMinigameTutorial;
	private float m_totalCamScroll;
	private float m_totalCamPinchIn;
	private float m_totalCamPinchOut;
	
	/// <summary>
	/// State for the device-only reset gesture handled in Update.
	/// </summary>
	private bool resetPlayerPrefs = false;
	
	private float debugResetPlayerPrefsTimeout = 0;
	
	
	public static bool IsScrollTutorialPassed() {
		if(s_instance != null) {
			return s_instance.m_tutorialPassedMove;
		}
		return false;
	}
	public static bool IsInteractTutorialPassed() {
		if(s_instance != null) {
			return s_instance.m_tutorialPassedTrigger;
		}
		return false;
	}
	public static bool IsZoomTutorialPassed() {
		if(s_instance != null) {
			return s_instance.m_tutorialPassedPinch;
		}
		return false;
	}
	/// <summary>
	/// Unlike the other queries, this returns true without an instance, so minigames are not
	/// blocked.
	/// </summary>
	public static bool IsMiniGameTutorialPassed() {
		if(s_instance != null) {
			return s_instance.m_tutorialPassedMiniGame;
		}
		Debug.LogError("TutorialManager not found... activating miniGames!");
		return true;
	}
	
	public static void ShowLoadingTutorial() {
		if(s_instance != null) {
			s_instance.mShowLoadingTutorial();
		}
	}
	
	public static void ShowStageTutorial() {
		if(s_instance != null) {
			s_instance.mShowStageTutorial();
		}
	}
	
	public static void ShowMiniGameTutorial(Texture2D illustationTex, string stringID) {
		if(s_instance != null) {
			s_instance.mShowMiniGameTutorial(illustationTex, stringID);
		}
	}
	
	public static void EndLoadingTutorial() {
		if(s_instance != null) {
			s_instance.mEndLoadingTutorial();
		}
	}
	
	/// <summary>
	/// Adds up absolute scroll; for example 0.1 then -0.08 gives 0.18, which passes 0.15 and ends
	/// the tutorial. mEndStageTutorial marks whichever index is current as passed.
	/// </summary>
	public static void UserInputCameraScrolled(float distance) {
		if(s_instance != null && s_instance.m_stageTutorialActive && !s_instance.m_tutorialPassedMove) {
			s_instance.m_totalCamScroll += Mathf.Abs(distance);
			if(s_instance.m_totalCamScroll > 0.15f) {
				s_instance.mEndStageTutorial();
			}
		}
	}
	
	public static void UserInputInteractorTriggered() {
		if(s_instance != null && s_instance.m_stageTutorialActive && s_instance.m_tutorialPassedMove && !s_instance.m_tutorialPassedTrigger) {
			s_instance.mEndStageTutorial();
		}
	}
	
	public static void UserInputMiniGameTriggered() {
		if(s_instance != null && s_instance.m_stageTutorialActive && s_instance.m_tutorialPassedMove && s_instance.m_tutorialPassedTrigger && !s_instance.m_tutorialPassedMiniGame) {
			s_instance.mEndStageTutorial();
		}
	}
	
	/// <summary>
	/// Pinch-in and pinch-out totals are each capped at 0.2, so both directions are needed: in 0.5
	/// with out 0.1 gives 0.3 and does not end the tutorial, while in 0.2 with out 0.16 gives 0.36
	/// and does.
	/// </summary>
	public static void UserInputPinched(float pinchSum) {
		if(s_instance != null && s_instance.m_stageTutorialActive && s_instance.m_tutorialPassedTrigger && !s_instance.m_tutorialPassedPinch) {
			s_instance.m_totalCamPinchIn += Mathf.Max(0, pinchSum);
			s_instance.m_totalCamPinchOut -= Mathf.Min(0, pinchSum);
			float total = Mathf.Min(s_instance.m_totalCamPinchIn, 0.2f) + Mathf.Min(s_instance.m_totalCamPinchOut, 0.2f);
			if(total > 0.35f) {
				s_instance.mEndStageTutorial();
			}
		}
	}
	
	/// <summary>
	/// Ends the overlay in any state; a minigame pass is recorded only if a tutorial was active.
	/// </summary>
	public static void UserCancelledTutorial() {
		if(s_instance != null) {
			s_instance.mEndStageTutorial();
		}
	}
	
	/// <summary>
	/// Returns true only when a visible overlay was hidden, so callers can tell whether the hide
	/// took effect.
	/// </summary>
	public static bool HideTutorial() {
		if(s_instance != null && s_instance.m_tutorialVisible) {
			s_instance.mHideTutorial();
			return true;
		}
		return false;
	}
	
	public static void ShowTutorial() {
		if(s_instance != null) {
			s_instance.mShowTutorial();
		}
	}
	
	/// <summary>
	/// Runs only after the first three stage tutorials are passed. It shows the current index and
	/// then advances it, so each loading screen shows a different slide. It does not set
	/// m_stageTutorialActive, so input callbacks never end it; mEndLoadingTutorial fades it out.
	/// </summary>
	private void mShowLoadingTutorial() {
		if(m_tutorialPassedMove && m_tutorialPassedTrigger && m_tutorialPassedPinch) {
			StopAllCoroutines();
			StartCoroutine("ShowTutorial", m_currentTutorial);
			m_currentIsMinigameTutorial = false;
			GetNextTutorialIndex();
		}
	}
	
	private void mEndLoadingTutorial() {
		StopAllCoroutines();
		StartCoroutine("FadeGUI", false);
	}
	
	private void mShowStageTutorial() {
		if(!m_stageTutorialActive) {
			StopAllCoroutines();
			
			// A pending minigame tutorial keeps the overlay; note that coroutines, including any
			// reshow loop, were already stopped above.
			if(m_tutMiniGameIllu != null) {
				return;
			}
			
			m_tutMiniGameIllu = null;
			m_currentIsMinigameTutorial = false;
			
			if(m_tutorialPassedMove == false || m_tutorialPassedTrigger == false || m_tutorialPassedPinch == false || m_tutorialPassedMiniGame == false) {
				Tracking.Instance.TrackGameState(Tracking.TrackingGameState.Tutorial);
				
				// With none of the first three passed, the cycle restarts at move whatever index
				// was stored.
				if(m_tutorialPassedMove == false && m_tutorialPassedTrigger == false && m_tutorialPassedPinch == false) {
					m_currentTutorial = 1;
				}
				
				// Reaching the playground index unlocks minigames before its slide is shown.
				if(m_currentTutorial == 3) {
					MiniGameManager.UnlockMiniGames();
				}
				
				StartCoroutine("ShowTutorial", m_currentTutorial);
				m_stageTutorialActive = true;
				m_totalCamScroll = 0;
				m_totalCamPinchOut = 0;
				m_totalCamPinchIn = 0;
			}
			else {
				// Every tutorial is passed, so the reshow loop ends and the stage GUI is shown
				// instead.
				m_autoStageTutorial = false;
				GameManager.GetInstance.GetCurrentStage.SetGUI(true);
				Tracking.Instance.TrackGameState(Tracking.TrackingGameState.Stage);
			}
		}
		else {
			Debug.LogWarning("Cannot show tutorial, already one active...");
		}
	}
	
	private void mShowMiniGameTutorial(Texture2D illuTex, string stringID) {
		if(!m_stageTutorialActive) {
			// Looks up the per-minigame flag; with no current minigame the flag counts as not
			// passed and the tutorial is shown.
			if(!GetMiniGameTutorialPassed()) {
				StopAllCoroutines();
				m_currentIsMinigameTutorial = true;
				m_tutMiniGameIllu = illuTex;
				m_stageTutorialActive = true;
				StartCoroutine("ShowTutorial", stringID);
				Debug.LogWarning("Not finished... showMiniGameTutorial");
			}
			else {
				Debug.Log("Skipping tutorial for MiniGame. Tutorial already shown...");
			}
		}
		else {
			Debug.LogWarning("Cannot show tutorial, already one active...");
		}
	}
	
	private void mEndStageTutorial() {
		StopAllCoroutines();
		StartCoroutine("FadeGUI", false);
		// Stage tutorials record the current index as passed and persist it before advancing;
		// minigame tutorials record per ID instead.
		if(!m_currentIsMinigameTutorial) {
			switch(m_currentTutorial) {
			case 0:			// trigger
				m_tutorialPassedTrigger = true;
				PlayerPrefs.SetInt("tutorialOverlay_trigger", m_tutorialPassedTrigger ? 1 : 0);
				break;
			case 1:			// move
				m_tutorialPassedMove = true;
				PlayerPrefs.SetInt("tutorialOverlay_move", m_tutorialPassedMove ? 1 : 0);
				break;
			case 2:			// city
				m_tutorialPassedPinch = true;
				PlayerPrefs.SetInt("tutorialOverlay_pinch", m_tutorialPassedPinch ? 1 : 0);
				break;
			case 3:			// playground
				m_tutorialPassedMiniGame = true;
				PlayerPrefs.SetInt("tutorialOverlay_miniGame", m_tutorialPassedMiniGame ? 1 : 0);
				break;
			}
			GetNextTutorialIndex();
		}
		else {
			// Guards against UserCancelledTutorial recording a pass when nothing was showing.
			if(m_stageTutorialActive) {
				SetMiniGameTutorialPassed();
			}
			m_tutMiniGameIllu = null;
		}
		m_stageTutorialActive = false;
		// StopAllCoroutines above ended any earlier reshow loop, so only one runs at a time.
		StartCoroutine("ReshowStageTutorialWithDelay");
	}
	
	private void mHideTutorial() {
		StopCoroutine("FadeGUI");
		StartCoroutine("FadeGUI", false);
	}
	
	private void mShowTutorial() {
		StopCoroutine("FadeGUI");
		StartCoroutine("FadeGUI", true);
	}
	
	private void GetNextTutorialIndex() {
		// Every call also marks the pinch tutorial passed and stores it before stepping the index.
		m_tutorialPassedPinch = true;
		PlayerPrefs.SetInt("tutorialOverlay_pinch", m_tutorialPassedPinch ? 1 : 0);
		 
		switch(m_currentTutorial) {
		case 0:		// trigger
			m_currentTutorial = 3;
			break;
		case 1:		// move
			m_currentTutorial = 0;
			break;
		case 2:		// city
			m_currentTutorial = 3;
			break;
		case 3:		// playground
			m_currentTutorial = 1;
			break;
		default:
			m_currentTutorial = 1;		// default to move in case of inconsistency
			break;
		}
		PlayerPrefs.SetInt("tutorialOverlay_current", m_currentTutorial);
	}
	
	/// <summary>
	/// Checks every 2.5 s and needs the overlay idle with no minigame running on two checks 3 s
	/// apart, so a reshow comes at least 5.5 s after a tutorial ends, and only once per run.
	/// </summary>
	private IEnumerator ReshowStageTutorialWithDelay() {
		while(m_autoStageTutorial) {
			yield return new WaitForSeconds(2.5f);
			if(m_autoStageTutorial && m_stageTutorialActive == false && MiniGameManager.CurrentGame == null) {
				yield return new WaitForSeconds(3.0f);				// wait before reshowing the stage tut
				if(m_autoStageTutorial && m_stageTutorialActive == false && MiniGameManager.CurrentGame == null) {		// double check before reshowing
					mShowStageTutorial();
					break;
				}
			}
		}
	}
	
	private IEnumerator FadeGUI(bool fadeIn) {
		// Renderers stay null when Awake skipped setup, so fades do nothing there.
		if(m_tutIlluRnd == null) {
			yield break;		// not set up: no tutorials on this device
		}
		
		m_tutCamera.enabled = true;
		
		// Marked visible even during a fade-out, so HideTutorial can reverse a fade in progress.
		m_tutorialVisible = true;
		m_fadeActive = true;
		
		if(fadeIn) {
			m_tutIlluRnd.enabled = true;
			m_tutTextRnd.enabled = true;
			m_tutFontRnd.enabled = true;
			
			if(m_regGUICollider != null) {
				m_regGUICollider.Enable();
			}
		}
		else {
			m_cancelButton.SetActive(false);
		}
		
		Color c;
		Color cf;
		// Alpha moves by a fixed amount per frame, not per second: with m_invBlendTime 3 the step
		// is about 0.05, so a full fade takes about 20 frames. SmoothStep eases the visible alpha.
		// Only the font alpha changes; its RGB is kept.
		while((m_alpha < 1.0f && fadeIn) || (m_alpha > 0.0f && !fadeIn)) {
			c = new Color(1, 1, 1, Mathf.SmoothStep(0.0f, 1.0f, m_alpha));
			cf = m_tutFontMat.color;
			cf.a = c.a;
			m_tutIlluMat.color = c;
			m_tutTextMat.color = c;
			m_tutFontMat.color = cf;
			
			m_alpha += 0.0167f * m_invBlendTime * (fadeIn ? 1 : -1);
			yield return null;
		}
		
		// Snaps to an exact 0 or 1, since the last step usually overshoots.
		m_alpha = fadeIn ? 1 : 0;
		
		c = new Color(1, 1, 1, m_alpha);
		cf = m_tutFontMat.color;
		cf.a = c.a;
		m_tutIlluMat.color = c;
		m_tutTextMat.color = c;
		m_tutFontMat.color = cf;
		
		if(!fadeIn) {
			m_tutIlluRnd.enabled = false;
			m_tutTextRnd.enabled = false;
			m_tutFontRnd.enabled = false;
			// The camera stays on after a fade-out only with the dev override.
			m_tutCamera.enabled = m_overrideTutCamDisabling;
		}
		
		m_tutorialVisible = fadeIn;
		
		m_fadeActive = false;
		
		if(fadeIn) {
			// The cancel button appears 0.25 s after the overlay is fully visible and is hidden as
			// soon as a fade-out starts.
			yield return new WaitForSeconds(0.25f);
			m_cancelButton.SetActive(true);
		}
		else {
			if(m_regGUICollider != null) {
				m_regGUICollider.Disable();
			}
		}
	}
	
	private IEnumerator ShowTutorial(int newIndex) {
		StopCoroutine("FadeGUI");
		if(m_tutorialVisible) {
			StartCoroutine("FadeGUI", false);
			yield return null;
			while(m_fadeActive) {
				yield return null;
			}
			yield return new WaitForSeconds(m_delayBetweenSlides);
		}
		
		// The text key is the index padded to two digits, for example 3 gives "tut_03".
		if(newIndex > -1 && newIndex < m_tutIllu.Length) {
			SetTutorialGraphics(newIndex);
			SetTutorialText("tut_" + newIndex.ToString("00"));
			yield return null;
			// Re-fetched one frame after the text is set, so FadeGUI blends the font material in
			// use after initialization.
			m_tutFontRnd = m_textMesh.renderer;
			m_tutFontMat = m_tutFontRnd.sharedMaterial;
			StartCoroutine("FadeGUI", true);
		}
	}
	
	private IEnumerator ShowTutorial(string stringID) {
		StopCoroutine("FadeGUI");
		if(m_tutorialVisible) {
			StartCoroutine("FadeGUI", false);
			yield return null;
			while(m_fadeActive) {
				yield return null;
			}
			yield return new WaitForSeconds(m_delayBetweenSlides);
		}
		
		// Without a stored illustration nothing is shown, though the tutorial still counts as
		// active.
		if(m_tutMiniGameIllu != null) {
			SetTutorialGraphics(m_tutMiniGameIllu);
			SetTutorialText(stringID);
			yield return null;
			m_tutFontRnd = m_textMesh.renderer;
			m_tutFontMat = m_tutFontRnd.sharedMaterial;
			StartCoroutine("FadeGUI", true);
		}
	}
	
	
	void Update () {
		// Debug reset: in the editor, T clears tutorial progress and then every PlayerPrefs key.
		if(Application.isEditor) {
			if(Input.GetKeyDown(KeyCode.T)) {
				ResetPlayerPrefs();
				PlayerPrefs.DeleteAll();
				Debug.LogWarning("REMOVE ALL PLAYERPREFS!");
			}
		} else {
			// On devices, holding more than three touches for 6 s resets tutorial progress;
			// keeping them held repeats the reset every 6 s, because the flag is cleared after
			// each one.
			if(Input.touchCount > 3) {
				if(!resetPlayerPrefs) {
					debugResetPlayerPrefsTimeout = Time.time + 6.0f;
				}
				resetPlayerPrefs = true;
			} else {
				resetPlayerPrefs = false;
			}
			
			if( resetPlayerPrefs && debugResetPlayerPrefsTimeout < Time.time) {
				ResetPlayerPrefs();
				SoundManager.PlayClickSound(SoundManager.ClickSound.Default);
				resetPlayerPrefs = false;
			}
		}
	}
	
	
	private void Awake() {
		if(m_debugAlwaysShowTutorial) {
			ResetPlayerPrefs();
			Debug.Log("## DEV SETTING ## -> Tutorial is reset on awake!", this);
		}
		
		// Assigned before the setup below, so a later instance replaces an earlier one.
		s_instance = this;
		
		m_tutCamera.enabled = m_overrideTutCamDisabling;
		
		m_cancelButton.SetActive(false);
		
		if(m_overrideTutCamDisabling) {
			Debug.LogWarning("## DEV SETTING ## -> TutorialCam is not deactivated!", this);
		}
		
		if(m_textMesh == null) {
			Debug.LogError("No textMesh specified... cannot set tutorial text!", this);
		}
		
		
		// On LD devices renderers are never fetched and every tutorial counts as passed, so no
		// overlay ever appears.
		if(m_showTutorialOnAllDevices ||  GameManager.AssetBundleQualityLevel != DeviceSelector.QualityLevel.LD) {
			LoadPlayerPrefs();
			if(Application.isEditor && m_debugAlwaysShowTutorial) {
				m_currentTutorial = 1;
			}
			
			if(!m_tutorialPassedMove && !m_tutorialPassedTrigger && !m_tutorialPassedPinch) {
				m_currentTutorial = 1;		// show 'move' always first tut if nothing else seen
			}
			
			if(m_tutIlluObject != null && m_tutTextObject != null) {
				
				m_tutTextRnd = m_tutTextObject.GetComponent(typeof(Renderer)) as Renderer;
				m_tutIlluRnd = m_tutIlluObject.GetComponent(typeof(Renderer)) as Renderer;
				m_tutFontRnd = m_textMesh.renderer;
				
				m_tutTextMat = m_tutTextRnd.sharedMaterial;
				m_tutIlluMat = m_tutIlluRnd.sharedMaterial;
				m_tutFontMat = m_tutFontRnd.sharedMaterial;
				
				// Starts fully transparent with renderers off; the font keeps its RGB.
				Color c = new Color(1,1,1,0);
				Color cf = m_tutFontMat.color;
				cf.a = 0.0f;
				m_tutIlluMat.color = c;
				m_tutTextMat.color = c;
				m_tutFontMat.color = cf;
				
				m_tutIlluRnd.enabled = false;
				m_tutTextRnd.enabled = false;
				m_tutFontRnd.enabled = false;
				
				SetScreenScale();
			}
		}
		else {
			//set all tuts to "passed" on LD
			m_tutorialPassedMove = true;
			m_tutorialPassedPinch = true;
			m_tutorialPassedTrigger = true;
			m_tutorialPassedMiniGame = true;
		}
	}
	
	private bool GetMiniGameTutorialPassed() {
		string playgroundName = string.Empty;
		if(MiniGameManager.CurrentGame != null) {
			playgroundName = MiniGameManager.CurrentGame.m_miniGameID;
		}
		
		// No current minigame counts as not passed.
		if(playgroundName == string.Empty) {
			return false;
		}
		
		int passed = PlayerPrefs.GetInt("mgTut_" + playgroundName, 0);
		return (passed == 1);
	}
	
	private void SetMiniGameTutorialPassed() {
		string playgroundName = string.Empty;
		if(MiniGameManager.CurrentGame != null) {
			playgroundName = MiniGameManager.CurrentGame.m_miniGameID;
		}
		if(playgroundName == string.Empty) {
			return;
		}
		
		PlayerPrefs.SetInt("mgTut_" + playgroundName, 1);
		// The first free of 20 ID slots records the name so ResetPlayerPrefs can find and delete
		// its flag.
		for(int i = 0; i < 20; ++i) {
			if(!PlayerPrefs.HasKey("mgTutID" + i)) {
				PlayerPrefs.SetString("mgTutID" + i, playgroundName);
				break;
			}
		}
	}
	
	private void LoadPlayerPrefs() {
		// A stored reset request of 1 clears progress before the values below are read.
		int tutResetNeccessary = PlayerPrefs.GetInt("tutorial_reset", 0);
		if(tutResetNeccessary == 1) {
			ResetPlayerPrefs();
		}
		
		m_tutorialPassedMove = PlayerPrefs.GetInt("tutorialOverlay_move", 0) == 1 ? true : false;
		m_tutorialPassedTrigger = PlayerPrefs.GetInt("tutorialOverlay_trigger", 0) == 1 ? true : false;
		m_tutorialPassedPinch = PlayerPrefs.GetInt("tutorialOverlay_pinch", 0) == 1 ? true : false;
		m_tutorialPassedMiniGame = PlayerPrefs.GetInt("tutorialOverlay_miniGame", 0) == 1 ? true : false;
		// Defaults to 1 (move) when no index was stored.
		m_currentTutorial = PlayerPrefs.GetInt("tutorialOverlay_current", 1);
	}
	
	private void ResetPlayerPrefs() {
		Debug.Log("Reset Player Prefs");
		PlayerPrefs.DeleteKey("tutorialOverlay_trigger");
		PlayerPrefs.DeleteKey("tutorialOverlay_move");
		PlayerPrefs.DeleteKey("tutorialOverlay_pinch");
		PlayerPrefs.DeleteKey("tutorialOverlay_miniGame");
		PlayerPrefs.DeleteKey("tutorialOverlay_current");
		
		m_totalCamPinchOut = 0;
		m_totalCamPinchIn = 0;
		m_totalCamScroll = 0;
		
		// Walks the 20 ID slots written by SetMiniGameTutorialPassed and removes each listed flag
		// with its slot.
		for(int i = 0; i < 20; ++i) {
			string playgroundName = PlayerPrefs.GetString("mgTutID" + i, string.Empty);
			if(playgroundName != string.Empty) {
				PlayerPrefs.DeleteKey("mgTut_" + playgroundName);
				PlayerPrefs.DeleteKey("mgTutID" + i);
			}
		}
		
		m_tutorialPassedMiniGame = false;
		m_tutorialPassedMove = false;
		m_tutorialPassedPinch = false;
		m_tutorialPassedTrigger = false;
	}
	
	private void LoadResources() {
		m_tutIllu = new Texture2D[c_tutCnt];
		// Files are numbered from 01, but the array starts at 0.
		for(int i = 1; i <= c_tutCnt; ++i) {
			m_tutIllu[i - 1] = Resources.Load(c_resourcePath + c_fileNamePrefix + i.ToString("00") + c_fileNameIlluSuffix, typeof(Texture2D)) as Texture2D;
			if(m_tutIllu[i - 1] == null) {
				Debug.LogError("Unable to load file: " + c_resourcePath + c_fileNamePrefix + i.ToString("00") + c_fileNameIlluSuffix, this);
			}
		}
	}
	
	private void SetTutorialGraphics(int index) {
		// Indexes m_tutIllu without a bounds check; ShowTutorial(int) checks the range before
		// calling.
		if(m_tutIllu[index] != null) {
			SetTutorialGraphics(m_tutIllu[index]);
		}
	}
	
	private void SetTutorialGraphics(Texture2D newTex) {
		if(newTex != null && m_tutIlluRnd != null && m_tutIlluRnd.sharedMaterial != null) {
			m_tutIlluRnd.sharedMaterial.mainTexture = newTex;
		}
	}
	
	private void SetTutorialText(string stringID) {
		// Reuses an existing selector or adds one, then loads the string for the Tutorial font
		// class.
		TextMeshContentSelector textSel = m_textMesh.GetComponent<TextMeshContentSelector>();
		if(textSel == null) {
			textSel = m_textMesh.gameObject.AddComponent<TextMeshContentSelector>();
		}
		
		textSel.m_fontClass = FontManager.FontClass.Tutorial;
		textSel.Initialize(stringID);
	}
	
	private void SetScreenScale() {
		// Measures the on-screen horizontal gap between illustration and text and scales the group
		// so the gap matches m_ObjDistanceInPixel. In portrait the gap is first scaled by
		// width/height.
		Vector3 objIconScreenPosition = m_tutCamera.WorldToScreenPoint(m_tutIlluObject.transform.position);
		Vector3 objTextScreenPosition = m_tutCamera.WorldToScreenPoint(m_tutTextObject.transform.position);

		float currentObjDistacePixel = Mathf.Abs(objIconScreenPosition.x - objTextScreenPosition.x);
	
		if( Screen.height > Screen.width) {
			currentObjDistacePixel *= (float)Screen.width / (float)Screen.height;
		}

		//take scaling from longer axis
		int maxDimension = Screen.width;
		if( Screen.height > Screen.width) {
			maxDimension = Screen.height;
		}

		float scale = m_ObjDistanceInPixel/ currentObjDistacePixel;

		//screen center-correction
		EZScreenPlacement tutorialOffset = m_tutScaleGroup.GetComponent<EZScreenPlacement>();
		// For a longest side of 2048 this gives 1 + 1.333 = 2.333; a 150.5-pixel gap then gives
		// scale 2 × 2.333 ≈ 4.67 before the GUI scale is applied.
		float fScaleTotal = maxDimension/2048.0f + maxDimension/1536.0f ;
		// Shifts the group's vertical screen offset by the same screen factor, averaged with the
		// GUI scale through (s_GUIScale + 1) × 0.5.
		tutorialOffset.screenPos.y = tutorialOffset.screenPos.y*fScaleTotal*(DeviceSelector.s_GUIScale+1) * 0.5f;
		
		scale *= fScaleTotal;

		m_tutScaleGroup.transform.localScale = scale*Vector3.one * DeviceSelector.s_GUIScale;
	}
}
