/*
 * @brief   This class handles most mouse/touch input, drags, clicks, and zooms
 */
 
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// ---------------------------------------------------------------------
// The InputManager class

public class InputManager : MonoBehaviour
{
	// Public members	
	public float m_minimumDrag = 8.0f; // minimum finger move to generate drag [in pixels]
	/// <summary>
	/// When set, GetMouseInput spins at the end of each frame until roughly 1/35 of a second has
	/// passed since the spin began.
	/// </summary>
	public bool m_limitFPS;
	public bool m_displayInputLabels;
	/// <summary>
	/// Gates click, drag and pinch processing in Update and the camera position update; EnableInput
	/// sets it, and DisableInput clears it along with every finger's click state.
	/// </summary>
	public bool m_inputEnabled;
	
	// Scripts
	CameraScrolling m_cameraScroll;
	
	// Multiple fingers
	public int		m_maxFingers = 3;
	/// <summary>
	/// Built in Start with m_maxFingers slots whose IDs are their indices, so touches are matched
	/// by fingerId against 0..m_maxFingers-1. The mouse always drives slot 0.
	/// </summary>
	Finger[]		m_fingers;
	
	// Private members
	float[] m_pinchedDragCenter = new float[2]; // {x,y}
	/// <summary>
	/// Set while two fingers are dragging and cleared on any frame with fewer than two touches;
	/// m_pinchedDragCenter then holds their midpoint in pixels, and it is zeroed whenever a finger
	/// starts dragging.
	/// </summary>
	bool m_pinchedDragActive;	
	/// <summary>
	/// Reciprocals set in Start; per-frame pixel deltas are multiplied by them, so a 96-pixel move
	/// on a 960-pixel-wide screen reaches drags and pinches as 0.1.
	/// </summary>
	float m_invScreenWidth;
	float m_invScreenHeight;
	
	// GUI collider test
	[System.Serializable]
	public class GUICollider
	{
		/// <summary>
		/// Set by IsInside when its camera or transform has been destroyed; CheckGUIHit then drops
		/// the entry.
		/// </summary>
		public bool m_isObsolete;
		
		Transform m_transform;
		Vector3 m_min;
		Vector3 m_max;
		Camera m_cam;
		bool m_active;
		
		/// <summary>
		/// Stores the collider's world bounds corners in the transform's local space, so later
		/// moves, rotation or scaling are followed when IsInside maps them back through
		/// TransformPoint. The entry starts inactive, because m_active defaults to false, and
		/// reports no hits until SetActivity(true).
		/// </summary>
		public GUICollider(Collider c, Camera guiCamera)
		{
			m_cam = guiCamera;
			m_transform = c.transform;
			m_min = c.transform.InverseTransformPoint(c.bounds.min);
			m_max = c.transform.InverseTransformPoint(c.bounds.max);
			m_isObsolete = false;
		}
		
		public Transform GetTransform
		{
			get { return m_transform; }
		}
		
		public void SetActivity(bool enable)
		{
			m_active = enable;
		}
		
		/// <summary>
		/// Projects both stored corners to screen pixels on every call and tests the point strictly
		/// inside that rectangle, so a point exactly on an edge is a miss. The test expects the
		/// projected min corner to lie below and left of the max corner.
		/// </summary>
		public bool IsInside(float screenX, float screenY)
		{
			if(!m_active)
			{
				return false;
			}
			
			// Unity's overloaded null check is also true for destroyed objects, so a GUI object
			// removed from the scene marks the entry obsolete instead of throwing.
			if(m_cam == null || m_transform == null)
			{
				m_isObsolete  = true;
				return false;
			}
			Vector3 sMin = m_cam.WorldToScreenPoint(m_transform.TransformPoint(m_min));
			Vector3 sMax = m_cam.WorldToScreenPoint(m_transform.TransformPoint(m_max));
			if(screenX > sMin.x && screenX < sMax.x && screenY > sMin.y && screenY < sMax.y)
			{
				return true;
			}
			return false;
		}
	}
	/// <summary>
	/// Created on the first registration; until then it is null and CheckGUIHit reports no GUI hit.
	/// </summary>
	List<GUICollider> m_guiCollider;
	
	// Click state
	public enum ClickState
	{
		/// <summary>
		/// Per-finger lifecycle: none, then justPressed on the press frame, stationaryPress on the
		/// next neutral frame, drag once it moves past m_minimumDrag; justReleased on the release
		/// frame, then none one neutral frame later, which also clears the interactor link.
		/// </summary>
		none,
		justPressed,
		stationaryPress,
		drag,
		justReleased,
	}

	

	// Static things - Singleton
	static InputManager s_instance;
	
	/// <summary>
	/// Returns the instance set in Awake; before any InputManager has woken it logs an error and
	/// returns null.
	/// </summary>
	public static InputManager GetInstance()
	{
		if(s_instance == null)
		{
			Debug.LogError("InputManager singleton not found!");
		}
		return s_instance;
	}
	
	// last click position
	static float s_lastEventX;
	static float s_lastEventY;
	static float s_lastEventZ;
	
	/// <summary>
	/// These hold the world-space point where the last press or release ray hit an Interactor, not
	/// a screen position; a ray that misses or hits a non-interactor leaves them unchanged.
	/// </summary>
	public static float GetLastEventX
	{
		get { return s_lastEventX; }
	}
	public static float GetLastEventY
	{
		get { return s_lastEventY; }
	}
	public static float GetLastEventZ
	{
		get { return s_lastEventZ; }
	}
	
	// last drag input time
	static float s_lastDrag;
	/// <summary>
	/// Time.time of the most recent frame in which GetDrag routed a drag.
	/// </summary>
	public static float LastDragInput
	{
		get { return s_lastDrag; }
	}
	
	// In drag member, so clicks initiated during one drag do not register as a Click
	static bool s_isDragging;
	/// <summary>
	/// Recomputed every frame by GetDrag: true only if some finger was dragging while fewer than
	/// two touches were down.
	/// </summary>
	public static bool IsDragging
	{
		get { return s_isDragging; }
	}
	
	/// <summary>
	/// When a scrolling camera exists, either enables it and its scroll-locked UI controls, or only
	/// disables those controls, leaving the camera's enabled flag as it was. RequireReceiver makes
	/// Unity report an error if nothing under the stage handles the message.
	/// </summary>
	public void EnableInput(bool resetZ, bool enableScrolling)
	{
		if(!m_inputEnabled)
		{
			m_inputEnabled = true;
		}
		if(m_cameraScroll != null)
		{
			if(enableScrolling)
			{
				GameManager.GetInstance.GetCurrentStage.BroadcastMessage("EnableUIControls", "scrollLocked", SendMessageOptions.RequireReceiver);
				m_cameraScroll.enabled = true;
			}
			else
			{
				GameManager.GetInstance.GetCurrentStage.BroadcastMessage("DisableUIControls", "scrollLocked", SendMessageOptions.RequireReceiver);
			}
			// Both branches reset the camera's dynamic parameters, passing resetZ through.
			m_cameraScroll.ResetDynamicParameters(resetZ);
		}
	}
	
	/// <summary>
	/// Every finger returns to none so no drag continues once input is back; the fingers'
	/// interactor links are not cleared here.
	/// </summary>
	public void DisableInput()
	{
		m_inputEnabled = false;
		if(m_cameraScroll != null)
		{
			m_cameraScroll.enabled = false;
		}
		
		foreach(Finger finger in m_fingers)
		{
			finger.m_state = ClickState.none;
		}
	}
	
	/// <summary>
	/// Each call adds a new entry even for a collider already registered; SetGUIColliderActivity
	/// changes only the first entry with that transform.
	/// </summary>
	public void RegisterGUICollider(Collider c, Camera guiCamera)
	{
		if(m_guiCollider == null)
		{
			m_guiCollider = new List<GUICollider>();
		}
		m_guiCollider.Add(new GUICollider(c, guiCamera));
	}
	
	/// <summary>
	/// Matches by transform rather than collider and stops at the first match.
	/// </summary>
	public void SetGUIColliderActivity(Collider c, bool enable)
	{
		if(m_guiCollider != null)
		{
			for(int i = 0; i < m_guiCollider.Count; i++)
			{
				if(m_guiCollider[i] != null && m_guiCollider[i].GetTransform == c.transform)
				{
					m_guiCollider[i].SetActivity(enable);
					break;
				}
			}
		}
	}

	/// <summary>
	/// The last InputManager to wake takes the singleton slot; a second one logs an error but still
	/// replaces the first.
	/// </summary>
	void Awake()
	{
		// Singleton stuff
        if(s_instance != null && s_instance != this)
		{
            Debug.LogError("Two or more InputManager found!");			
		}
		s_instance = this;
	}

	void Start() 
	{		
		m_fingers = new Finger[m_maxFingers];
		for(int i = 0; i < m_maxFingers; i++)
		{
			m_fingers[i] = new Finger();
			m_fingers[i].m_fingerID = i;
		}
		
		m_invScreenHeight = 1.0f / Screen.width;
		m_invScreenWidth = 1.0f / Screen.width;
		
		UpdateMainCamera();
		
    	// Starts the zoom-tracking loop, which runs for as long as this component's coroutines do.
    	StartCoroutine(UpdateZoomTracking());
	}

	/// <summary>
	/// Order matters: click changes run first so CheckForDrag can promote a finger to drag before
	/// GetDrag and GetPinch read the states in the same frame. Camera speed updates even with input
	/// off, but its position follows input only when enabled.
	/// </summary>
	void Update() 
	{
		// query input devices
		if((Application.isEditor))
		{
			if(Input.GetKey(KeyCode.O) && m_cameraScroll) 
			{
				m_cameraScroll.InputPinch(0.333f * Time.deltaTime);
				TutorialManager.UserInputPinched(0.333f * Time.deltaTime);
			}
			if(Input.GetKey(KeyCode.I) && m_cameraScroll) 
			{
				m_cameraScroll.InputPinch(-0.333f * Time.deltaTime);
				TutorialManager.UserInputPinched(-0.333f * Time.deltaTime);
			}
		}
		
		// Time travel
		if((Debug.isDebugBuild || Application.isEditor))
		{
			// Debug builds run ten times faster while Space is held or three or more touches are
			// down; releasing Space or dropping below three touches restores normal speed.
			if(Input.GetKeyDown(KeyCode.Space) || (Input.multiTouchEnabled && Input.touchCount >= 3))
			{
				Time.timeScale = 10.0f;
			}
			if(Input.GetKeyUp(KeyCode.Space) || (Input.multiTouchEnabled && Input.touchCount < 3))
			{
				Time.timeScale = 1.0f;
			}
		}
		
		ProcessAndroidKeys();
		
		// Input processing
		if(m_inputEnabled)
		{
			GetClickChanges();
			GetDrag();
			GetPinch();
		}
		
		// Camera animation processing is independent of Input being enabled or not
		if(m_cameraScroll && m_cameraScroll.enabled)
		{
			m_cameraScroll.UpdateCameraSpeed();
			if(m_inputEnabled)
			{
				m_cameraScroll.UpdateCameraPosition();
			}
		}       
	}
	
	public void UpdateMainCamera()
	{		
		if(Camera.main != null)
		{
			// If there is no main camera, the previous CameraScrolling reference is kept.
			m_cameraScroll = Camera.main.GetComponent(typeof(CameraScrolling)) as CameraScrolling;
		}
		if(m_cameraScroll == null && Debug.isDebugBuild)
		{
			Debug.LogWarning("CameraScrolling script not found on MainCamera", this);	
		}
	}
	
    // Processing Android back and menu buttons
    private void ProcessAndroidKeys()
    {
		// Android menu key pressed - toggle bookmarks
        if(Input.GetKeyUp(KeyCode.Menu))
        {
			// Tag lookups run only on the frame the key is released, so the scene search happens
			// once per key press.
			GameObject bookmarkSlider = GameObject.FindGameObjectWithTag("BookMarkGUI");
			if(bookmarkSlider != null)
			{
				GUISlider bookSlider = bookmarkSlider.GetComponent<GUISlider>();
				if(bookSlider != null)
				{
					SoundManager.PlayClickSound(SoundManager.ClickSound.Default);
					bookSlider.OnArrowButton();
				}
			}
        }
		
        // Android back button pressed - show quit dialog
        if(Input.GetKeyUp(KeyCode.Escape))
        {
			// Unity reports Android's back button as Escape; the dialog appears only if an object
			// tagged QuitAppGUI carries a QuitAppGUI component.
			GameObject quitApp = GameObject.FindGameObjectWithTag("QuitAppGUI");
			if(quitApp != null)
			{
				QuitAppGUI quit = quitApp.GetComponent<QuitAppGUI>();
				if(quit != null)
				{
					SoundManager.PlayClickSound(SoundManager.ClickSound.Default);
					quit.ShowQuitDialog();
				}
			}
        }
    }

    // Checking click events
	void GetClickChanges() 
	{
		// Mouse input on other platforms
		if(Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
		{
			// Every platform except the iOS and Android players, including the editor, reads the
			// mouse as finger 0.
			GetMouseInput();
		}
		// Handling touch input on iOS and Android
		else
		{
			GetTouchInput();
		}
	}
	
	void GetMouseInput()
	{
		// State codes shared with ProcessClickEvents: 1 pressed this frame, 2 released this frame,
		// 0 neither.
		int state = 0;
		if(Input.GetMouseButtonDown(0))
        {
			state = 1;
		}
        else if(Input.GetMouseButtonUp(0))
        {
			state = 2;
		}
		
		// Movement is the pixel change since last frame, computed before the position is
		// overwritten and then scaled; position stays in pixels for hit tests and the drag
		// threshold.
		m_fingers[0].m_movementX = Input.mousePosition.x - m_fingers[0].m_positionX;
		m_fingers[0].m_movementY = Input.mousePosition.y - m_fingers[0].m_positionY;
		
		m_fingers[0].m_positionX = Input.mousePosition.x;
		m_fingers[0].m_positionY = Input.mousePosition.y;
		
		// Normalizing movement
		m_fingers[0].m_movementX *= m_invScreenWidth;
		m_fingers[0].m_movementY *= m_invScreenHeight;
		
		// Order is required: ProcessClickEvents may set justPressed, CheckForDrag compares against
		// the press point from an earlier frame, and StoreClickPosition records the press point
		// only while the state is still justPressed.
		ProcessClickEvents(m_fingers[0], state);
		CheckForDrag(m_fingers[0]);
        StoreClickPosition(m_fingers[0]);       
		
		// FPS limits for testing purposes
		if(m_limitFPS)
		{
			float time = Time.realtimeSinceStartup;
			int i = 0;
			// The million-iteration cap ends the loop even if the 1/35 s interval has not elapsed.
			while(time + 1.0f/35.0f > Time.realtimeSinceStartup)
			{
				i++;
				if(i > 1000000)
				{
					break;
				}
			}			
		}
	}
    
	void GetTouchInput()
	{
		Touch[] touches = Input.touches;
		
		// Regular processing if there is at least one finger down
        if(touches.Length > 0)
        {
            // input can contain more fingers than what we can keep track
            for(int i = 0; i < touches.Length; i++)
            {
                // check if the current input is on our list
                for(int j = 0; j < m_fingers.Length; j++)
                {
                    // A touch is processed only if its fingerId equals a slot's ID, so with
                    // m_maxFingers 3 a touch with fingerId 4 is ignored.
                    if(touches[i].fingerId == m_fingers[j].m_fingerID)
                    {
                        int state = 0;

                        if(touches[i].phase == TouchPhase.Began)
                        {
                            state = 1;
                        }
                        else if(touches[i].phase == TouchPhase.Ended || touches[i].phase == TouchPhase.Canceled)
                        {
                            state = 2;
                        }

                        // On the press frame the delta is measured from the slot's previous
                        // position, but it is not used then because the finger is not yet
                        // dragging.
                        m_fingers[j].m_movementX = touches[i].position.x - m_fingers[j].m_positionX;
                        m_fingers[j].m_movementY = touches[i].position.y - m_fingers[j].m_positionY;

                        m_fingers[j].m_positionX = touches[i].position.x;
                        m_fingers[j].m_positionY = touches[i].position.y;

                        // Normalizing movement
                        m_fingers[j].m_movementX *= m_invScreenWidth;
                        m_fingers[j].m_movementY *= m_invScreenHeight;

                        ProcessClickEvents(m_fingers[j], state);
                        CheckForDrag(m_fingers[j]);
                        StoreClickPosition(m_fingers[j]);
                    }
                }
            }
        }
        else
        {
            // There is no finger down, update and clear state
            for(int i = 0; i < m_fingers.Length; i++)
            {
                // With no touches, each slot gets the neutral state so justPressed advances to
                // stationaryPress and justReleased to none, and movement is zeroed so no old delta
                // is reused.
                ProcessClickEvents(m_fingers[i], 0);
                m_fingers[i].m_movementX = 0.0f;
                m_fingers[i].m_movementY = 0.0f;
            }
        }
    }

    void ProcessClickEvents(Finger finger, int state)
    {
        if(state == 1)
        {
			// Click on GUI feedback, click outside world!
			if(GameManager.GetInstance != null)
			{
				if(GameManager.GetInstance.GetCurrentStage != null)
				{
					// A press on an active registered GUI collider returns before the state
					// changes, so the world sees neither press nor drag; with no GameManager
					// instance the GUI test is skipped.
					if(CheckGUIHit(finger.m_positionX, finger.m_positionY))
					{
						return; // = exclusive click, no gameworld action!
					}
				}
		        else
		        {
			        Debug.Log("Missing currentStage!");
		        }
			}
			
			// Click pressed, but not dragging (yet?)
			finger.m_state = ClickState.justPressed;
			
			// Click on an interactable world object...
			finger.m_interactorLink = CheckInteractorCollision(finger.m_positionX, finger.m_positionY);
			// The interactor hit on press is remembered; a release counts as a click on it only if
			// the same interactor is under the finger at release.
			if(finger.m_interactorLink != null)
			{	
				finger.m_interactorLink.InputPressed(); 
			}
			// end of if(state = 1)
		}
		else if(state == 2)
		{
			// VisualClickFeedback
			if(finger.m_state != ClickState.drag && (GameManager.GetInstance.GetCurrentStage == null || !GameManager.GetInstance.GetCurrentStage.TestForGUI(finger.m_positionX, finger.m_positionY)))
			{
				// Release feedback is shown only for releases that were not drags and that land
				// outside the stage's GUI areas.
				VisualClickFeedback.Clicked(finger.m_positionX, finger.m_positionY);
			}

			if(finger.m_interactorLink != null)
			{
				// Repeating the raycast at release decides the flag: true when the finger ends
				// over the interactor it pressed, false when it slid off onto something else or
				// nothing.
				if(finger.m_interactorLink == CheckInteractorCollision(finger.m_positionX, finger.m_positionY))
				{
					finger.m_interactorLink.InputReleased(true);
					
					// Tutorial 
					TutorialManager.UserInputInteractorTriggered();
				}
				else
				{
					finger.m_interactorLink.InputReleased(false);
				}
			}
			// Only a finger promoted to drag holds camera control, so only its release ends the
			// camera drag.
			if(m_cameraScroll && finger.m_hasCameraControl)
			{
				m_cameraScroll.InputReleased();
				finger.m_hasCameraControl = false;
			}
			
			finger.m_state = ClickState.justReleased;
		}
		else if(state == 0)
		{
			if(finger.m_state == ClickState.justPressed)
			{
				finger.m_state = ClickState.stationaryPress;
			}
			else if(finger.m_state == ClickState.justReleased)
			{
				// The link survives the justReleased frame and is cleared one neutral frame later.
				finger.m_state = ClickState.none;
				finger.m_interactorLink = null;
			}
		}
        // end of if(state)
    }

    void CheckForDrag(Finger finger)
    {
        if(finger.m_state == ClickState.stationaryPress)
        {
            // The threshold is in raw pixels against the press point: with m_minimumDrag 8, a
            // 9-pixel move on either axis starts a drag, an 8-pixel move does not.
            if(Mathf.Abs(finger.m_positionX - finger.m_clickPositionX) > m_minimumDrag || Mathf.Abs(finger.m_positionY - finger.m_clickPositionY) > m_minimumDrag)
            {
                finger.m_state = ClickState.drag;
                // Starting a drag zeroes the two-finger midpoint and tells the camera a drag
                // began; the finger then owns camera control until release.
                m_pinchedDragCenter = new float[2] {0f, 0f};
                if(m_cameraScroll)
                {
                    m_cameraScroll.InputPressed();
                }
                finger.m_hasCameraControl = true;
            }
        }
    }

    void StoreClickPosition(Finger finger)
    {
        if(finger.m_state == ClickState.justPressed)
        {
            finger.m_clickPositionX = finger.m_positionX;
            finger.m_clickPositionY = finger.m_positionY;
        }
    }

    void GetDrag()
    {
		s_isDragging = false;

        // With fewer than two touches, which includes the mouse, each dragging finger first offers
        // its scaled movement to its interactor and scrolls the camera only if the interactor
        // returns false.
        if(Input.touchCount < 2)
        {
            for(int i = 0; i < m_fingers.Length; ++i)
            {
                if(m_fingers[i].m_state == ClickState.drag)
                {
                    bool inputHandled = false;

                    if(m_fingers[i].m_interactorLink != null)
                    {
                        inputHandled = m_fingers[i].m_interactorLink.InputDrag(m_fingers[i].m_movementX, m_fingers[i].m_movementY);
                    }

                    if(inputHandled == false)
                    {
                        if(m_cameraScroll)
                        {
                            m_cameraScroll.InputDrag(m_fingers[i].m_movementX, m_fingers[i].m_movementY);
	                        TutorialManager.UserInputCameraScrolled(m_fingers[i].m_movementX + m_fingers[i].m_movementY);
                        }
                    }
					
					s_isDragging = true;
					
					s_lastDrag = Time.time;
                }
            }
            m_pinchedDragActive = false;
        }
        else if(Input.touchCount == 2)
        {
            // Check if 2 fingers are doing a drag
            int currentFinger = 0;
            // The first two dragging slots in slot order are taken; with fewer than two dragging,
            // nothing is routed this frame.
            Finger[] finger = new Finger[2];
            foreach(Finger source in m_fingers)
            {
                if(source.m_state == ClickState.drag)
                {
                    finger[currentFinger] = source;
                    currentFinger++;
                    if(currentFinger == 2)
                    {
                        break;
                    }
                }
            }

            if(currentFinger == 2)
            {
                m_pinchedDragCenter[0] = 0.5f * (finger[0].m_positionX + finger[1].m_positionX);
                m_pinchedDragCenter[1] = 0.5f * (finger[0].m_positionY + finger[1].m_positionY);
                if(m_pinchedDragActive == false)
                {
                    m_pinchedDragActive = true;
                }

                for(int i = 0; i < 2; ++i)
                {
                    // In this two-finger path movement is routed only for fingers linked to an
                    // interactor; fingers pressed on empty space move nothing here and feed only
                    // GetPinch.
                    if(finger[i].m_interactorLink != null)
                    {
                        bool inputHandled = false;
                        if(finger[i].m_interactorLink != null)
                        {
                            inputHandled = finger[i].m_interactorLink.InputDrag(finger[i].m_movementX, finger[i].m_movementY);
                        }

                        if(inputHandled == false)
                        {
                            if(m_cameraScroll)
                            {
                                m_cameraScroll.InputDrag(finger[i].m_movementX, finger[i].m_movementY);
                            }
                        }
						
						s_lastDrag = Time.time;
                    }
                }
            }
        }
    }

    void GetPinch()
    {
        if(Input.touchCount >= 2 && m_cameraScroll != null)
        {
            // Check if 2 fingers are doing a drag
            int currentFinger = 0;
            Finger[] finger = new Finger[2];
            foreach(Finger source in m_fingers)
            {
                if(source.m_state == ClickState.drag)
                {
                    finger[currentFinger] = source;
                    currentFinger++;
                    if(currentFinger == 2)
                    {
                        break;
                    }
                }
            }

            if(currentFinger == 2)
            {
                // Horizontal pinch
                float pinchX = 0.0f;
                // A pinch needs opposite signs on an axis, and Mathf.Sign returns 1 for zero. The
                // result is positive when fingers spread: finger 0 at x 100 moving -0.01 and
                // finger 1 at x 300 moving +0.01 give pinchX = 0.01 + 0.01 = 0.02.
                if(Mathf.Sign(finger[0].m_movementX) != Mathf.Sign(finger[1].m_movementX))
                {
                    if(finger[0].m_positionX < finger[1].m_positionX)
                    {
                        pinchX = -finger[0].m_movementX + finger[1].m_movementX;
                    }
                    else
                    {
                        pinchX = finger[0].m_movementX - finger[1].m_movementX;
                    }
                }
                // Vertical pinch
                float pinchY = 0.0f;
                if(Mathf.Sign(finger[0].m_movementY) != Mathf.Sign(finger[1].m_movementY))
                {
                    if(finger[0].m_positionY < finger[1].m_positionY)
                    {
                        pinchY = -finger[0].m_movementY + finger[1].m_movementY;
                    }
                    else
                    {
                        pinchY = finger[0].m_movementY - finger[1].m_movementY;
                    }
                }
                // Sum the 2
                float pinch = pinchX + pinchY;
                m_cameraScroll.InputPinch(pinch);
				TutorialManager.UserInputPinched(pinch);
            }
        }
    }

    Interactor CheckInteractorCollision(float posX, float posY)
    {
        // Only the nearest hit within 10000 units counts, skipping the layer
        // InteractorOverviewArea reports; if that collider has no Interactor, anything behind it
        // is not found.
        Ray ray = Camera.main.ScreenPointToRay(new Vector3(posX, posY, 0));
        RaycastHit hitTest = new RaycastHit();
        Physics.Raycast(ray, out hitTest, 10000, ~(1 << InteractorOverviewArea.GetLayer));
        if(hitTest.collider != null)
        {
            // Visualize raycast
            if(Application.isEditor)
            {
                Debug.DrawRay(ray.origin, ray.direction.normalized * hitTest.distance, new Color(1.0f, 0.8f, 0.0f, 1), 0.5f);
            }

            // Return the hit interactor
            Interactor hit = hitTest.collider.GetComponent(typeof(Interactor)) as Interactor;
            if(hit != null)
            {
                // Click is valid, save clickposition
                s_lastEventX = hitTest.point.x;
                s_lastEventY = hitTest.point.y;
                s_lastEventZ = hitTest.point.z;
                return hit;
            }
        }
        else
        {
            // The miss ray is drawn in red at full length; Debug.DrawRay draws only in the
            // editor's scene view.
            Debug.DrawRay(ray.origin, ray.direction.normalized * 10000, new Color(1.0f, 0.0f, 0.0f, 1), 0.5f);
        }

        return null;
    }      

    // check zoom value to service shader adjustment trackers
    IEnumerator UpdateZoomTracking()
    {
        // Reports the camera's pinch offset every 1.98 s while input is enabled; the loop never
        // exits by itself.
        while(true)
        {
            if(m_inputEnabled && m_cameraScroll != null)
            {
	            Tracking.Instance.TrackAverageZoomLevel(m_cameraScroll.GetPinchOffset());
            }
            yield return new WaitForSeconds(1.98f);
        }
    }
    
    bool CheckGUIHit(float screenX, float screenY)
    {
		bool retVal = false;
		
		if(m_guiCollider != null)
		{
			bool removed = false;
			
			// Check all registered GUI objects
			for(int i = 0; i < m_guiCollider.Count; i++)
			{
				if(m_guiCollider[i] != null)
				{
					// HIT CHECK
					retVal = retVal || m_guiCollider[i].IsInside(screenX, screenY);
					
					if(m_guiCollider[i].m_isObsolete)
					{
						// Nulling in place instead of removing keeps the loop's indices valid
						// while iterating.
						m_guiCollider[i] = null;
						removed = true;
					}
				}
				else
				{
					removed = true;
				}
			}
			
			// Remove a null entry
			if(removed)
			{
				// List.Remove takes out only the first null per call; the null check above skips
				// remaining nulls, and later calls remove them.
				m_guiCollider.Remove(null);
			}
		}
		
		return retVal;
    }
}
