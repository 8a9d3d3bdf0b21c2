/*
 * Plays the frame animations of a PackedSprite on the same object as an Interactable receiver,
 * working out the frame from elapsed time in a coroutine. Initialize copies clip data from the
 * sprite's texture animations into m_ClipInfos through GetClipData. It runs on demand from Start,
 * InteractablePlay or UpdateSpriteFrame and is guarded by m_isInit. InteractablePlay aborts
 * sibling animators, picks a clip (indices past the clip count select a mirrored copy) and starts
 * PlaybackCoroutine. That loop calls InteractableUpdate once per elapsed frame and applies the
 * playback mode at the clip's end. InteractableStop, InteractableReset and AbortPlayback share
 * m_playing and m_isReady with that loop.
 */
using UnityEngine;
using System.Collections;
 
[AddComponentMenu("Interaction/Sprite Animation")]
[RequireComponent(typeof(PackedSprite))]
public class InteractableSpriteAnimator : Interactable
{
    #region definition
	
	/// <summary>
	/// Per-clip data filled by GetClipData from the sprite's texture animations; frameCnt and fps
	/// drive the coroutine's timing and end checks.
	/// </summary>
	[System.Serializable]
	public class ClipInfo
	{
		public string title;
		public float fps;
		public int frameCnt;
	}

    /// <summary>
    /// Applied in PlaybackCoroutine at the clip's end: both once modes stop there, onceRewind then
    /// resets to frame 0, loop replays the clip, and pingPong reverses direction.
    /// </summary>
    public enum PlaybackMode
    {
        onceStopAtEnd,
        onceRewind,
        loop,
		pingPong
    }
	
	public PlaybackMode m_playbackMode;
	public bool m_hideWhenInactive;
	public bool m_playOnStart;
	
	[HideInInspector] public ClipInfo[] m_ClipInfos;
	/// <summary>
	/// Clip played when m_playOnStart is set; like any play index it may be at or past the clip
	/// count to select a mirrored clip.
	/// </summary>
	[HideInInspector] public int m_defaultClip;
	[HideInInspector] public bool m_HDSourceTexture = true;

	private int m_frameClipFrame = 0;
	private int m_currentFrame = 0;
	private int m_currentCol;
	private int m_currentRow;
	private int m_curClip;
	private bool m_curClipMirror;
	private int m_playDirection = 1;
	private float m_startTime;
	private PackedSprite m_sprite;
	
	/// <summary>
	/// Returning true lets the base OffScreen and OnScreen calls set m_offScreenPaused, which
	/// suppresses per-step frame display in PlaybackCoroutine.
	/// </summary>
	public override bool NotifyWhenOffscreen {
		get {
			return true;
		}
	}
	
	/// <summary>
	/// Counts the sprite's texture animations, not m_ClipInfos; before OnAwake has cached m_sprite
	/// it warns and returns 0.
	/// </summary>
	public int ClipCount
	{
		get
		{
			if(m_sprite != null)
				return m_sprite.textureAnimations.Length;
			else
			{
				Debug.LogWarning("No PackedSprite found!", this);
				return 0;
			}
		}
	}
	
	/// <summary>
	/// Indices from the animation count upward name the mirrored copy: with 3 animations, index 4
	/// gives animation 1's name plus "_Mirror". Without a sprite or a matching animation it falls
	/// back to a "Clip n" title based on m_ClipInfos.
	/// </summary>
	public string GetClipTitle(int index)
	{
		if(m_sprite != null)
		{
			bool mirror = false;
			if(index >= m_sprite.textureAnimations.Length)
			{
				index -= m_sprite.textureAnimations.Length;
				mirror = true;
			}
			
			if(m_sprite.textureAnimations.Length > index)
			if(m_sprite.textureAnimations[index] != null)
				return m_sprite.textureAnimations[index].name + ((mirror)?"_Mirror":string.Empty);
		}
		
		int arrayLen = m_ClipInfos.Length;
		return "Clip " + ((index < arrayLen)? ""+index : (""+ (index-arrayLen) +"_Mirror") );
	}
	
	#endregion
	#region standard stuff
	
	/**
	 * Start is called just once, when the script is enabled
	 // */
	private void Start()
	{
		// A play call from another object may already have run Initialize before Start, so it is
		// only run once here.
		if(!m_isInit)
			Initialize();
	}
	
	private bool m_isInit;
	
	private Component[] m_otherSpriteAnimators;
	
	/**
	 * Private startup routine
	 // */
	protected override void OnAwake()
	{
		// Runs from the base Awake, so the sprite is cached and its hidden state applied before
		// Start or any play call arrives.
		m_sprite = (PackedSprite)GetComponent(typeof(PackedSprite));
		m_sprite.Hide(m_hideWhenInactive);
		m_sprite.hideAtStart = m_hideWhenInactive;
		base.OnAwake();
	}
	
	/**
	 * Private startup routine
	 // */
	private void Initialize()
	{
        if (m_enableDebugLog)
            Debug.Log("Start()", this);
	
		// Prepare atlas animation stuff
		// find sprite object in this gameObject
		if(m_sprite == null)
			m_sprite = GetComponent<PackedSprite>();
		
		if(m_sprite == null)
		{
			Debug.LogWarning("Disabling TextureAnimator, no sprite found!");
			enabled = false;
		}

        // Rebuilds m_ClipInfos from the sprite every time, replacing whatever was serialized in
        // the hidden field.
        GetClipData();
		bool hasClips = false;
		
		// Only clip m_curClip is checked for at least one frame; a failure just logs an error and
		// initialization continues.
		if( m_ClipInfos != null &&
			m_ClipInfos.Length > m_curClip &&
			m_ClipInfos[m_curClip].frameCnt >= 1)
			hasClips = true;
		
		if(!hasClips)
		{
			Debug.LogError("No Frame Animation defined!", this);
		}
		
		m_otherSpriteAnimators = gameObject.GetComponents(typeof(InteractableSpriteAnimator));
		
		m_isInit = true;
		
		// eventual debugging mode hide
		m_sprite.Hide(m_hideWhenInactive);
		
		if(m_playOnStart)
		{
			m_curClip = m_defaultClip;
			InteractablePlay(m_defaultClip, 0);
		}
		
		if( m_ClipInfos != null &&
			m_ClipInfos.Length > m_curClip &&
			m_ClipInfos[m_curClip].frameCnt > 0)
			m_currentFrame = 0;
	}
	
	#endregion
	#region common inheritance implementation
	
	/**
	 * Receive action-commands from an InteractableInvokeScript, it can be exchanged vice versa
	 // */
	public override void InteractablePlay(int animClip, int traceDepth)
	{
		// Initializing on demand lets a play command arrive before this component's Start has run.
		if(!m_isInit) { Initialize(); }
		
        if (m_enableDebugLog)
            Debug.Log(Helper.GetDebugFrame() + "InteractablePlay("+animClip+") ("+m_name+")", this);
		
		// Look for other animation components and stop them
		Component[] spAnims = gameObject.GetComponents(typeof(InteractableSpriteAnimator));
		// Only one InteractableSpriteAnimator per GameObject plays at a time; every other one is
		// aborted and left ready.
		foreach(InteractableSpriteAnimator anim in spAnims)
		{
			if(anim.GetInstanceID() != GetInstanceID())
				anim.AbortPlayback();
		}
		
		// An index from m_ClipInfos.Length upward means the same clip drawn mirrored: with 4
		// clips, 5 plays clip 1 mirrored, while 8 or more, or a negative index, is rejected below.
		if(animClip >= m_ClipInfos.Length)
		{
			animClip -= m_ClipInfos.Length;
			m_curClipMirror = true;
		}
		else
			m_curClipMirror = false;;
		
		if(animClip < 0 || animClip >= m_ClipInfos.Length)
		{
			Debug.LogWarning("Cannot play animation subclip " + animClip + ", because not enough clips available", this);
			return;
		}
		
		// fix: re-enable this object, if it accidently is disabled
		if(m_sprite != null)
			m_sprite.Hide(false);
		else
			Debug.LogWarning("m_sprite == null", this);
		
		// use this animation
		m_curClip = animClip;
		
		// Cancels any running loop before starting a new one, so two loops never drive the sprite;
		// m_startTime anchors the time-based frame index.
		StopAllCoroutines();
		m_playing = true;
		
		m_startTime = Time.time;
		StartCoroutine(PlaybackCoroutine());
		
		if(!m_isReady && m_enableDebugLog)
			Debug.Log(Helper.GetDebugFrame() + "## SpriteAnimator->InteractablePlay() has been blocked in this situation before. Check if everything works fine here!", this);

		base.InteractablePlay(animClip, traceDepth);
	}
	
	/**
	 * Receive action-commands from an InteractableInvokeScript, it can be exchanged vice versa
	 // */
	public override void InteractableStop(int traceDepth)
	{
        if (m_enableDebugLog)
            Debug.Log(Helper.GetDebugFrame() + "InteractableStop() ("+m_name+")", this);
 
		// Playback ends in place: the current frame stays visible unless m_hideWhenInactive hides
		// the sprite.
		StopAllCoroutines();
		m_playing = false;
		
		if(m_hideWhenInactive)
			m_sprite.Hide(true);
		
		m_isReady = true;
		base.InteractableStop(traceDepth);
	}
	
	/**
	 * Receive action-commands from an InteractableInvokeScript, it can be exchanged vice versa
	 // */
	public override void InteractableReset(int traceDepth)
	{
        if (m_enableDebugLog)
            Debug.Log(Helper.GetDebugFrame() + "InteractableReset() ("+m_name+")", this);
		
		// Coroutines are not stopped here; a running loop ends after its next yield, when it finds
		// m_playing false. Frame 0 is shown right away.
		m_playing = false;
		m_currentFrame = 0;
		
		m_isReady = true;
		UpdateSpriteFrame();
		
		base.InteractableReset(traceDepth);
	}
	
	/**
	 * Abort anim-playback, if another anim starts
	 // */
	public void AbortPlayback()
	{
		// Called from a sibling's InteractablePlay; unlike InteractableStop it neither hides the
		// sprite nor calls the base stop.
		m_playing = false;
		m_isReady = true;
		StopAllCoroutines();
	}
	#endregion
	#region playback engine
	
	/**
	 * Sequence loop
	 // */
	private IEnumerator PlaybackCoroutine()
	{
		// Starting at -1 makes the first computed index 0 count as a change, so the first step
		// already calls InteractableUpdate and draws frame 0.
		m_frameClipFrame = -1;
		m_currentFrame = m_frameClipFrame;
		m_playDirection = 1;
		int frameCount = m_ClipInfos[m_curClip].frameCnt;
        float tempTIME = Time.time;
        float tempRTIME = Time.realtimeSinceStartup;

		// Mirrored clips are drawn with CCW winding, all others with CW.
		m_sprite.winding = (m_curClipMirror)? SpriteRoot.WINDING_ORDER.CCW : SpriteRoot.WINDING_ORDER.CW;
		
		// The sprite's own animation is only used to select the clip and is paused at once; frames
		// are then set by hand through UpdateSpriteFrame.
		m_sprite.PlayAnim(m_curClip, m_currentFrame);
		m_sprite.PauseAnim();

		while(m_playing)
		{
			m_isReady = false;
			
			int oldFrame = m_frameClipFrame;
			// The index comes from elapsed time, not from counted steps, so slow frames skip
			// ahead: at fps 10 the factor gives 9.22 frames per second, and after 1 s the index is
			// 9.
			m_frameClipFrame = Mathf.FloorToInt((Time.time-m_startTime)*m_ClipInfos[m_curClip].fps*0.922f);
			
			if ( oldFrame != m_frameClipFrame)
			{			
				// get delta frames to know how many onFrames should be called
				int diff = Mathf.Abs(m_frameClipFrame-oldFrame);
				while(diff > 0)
				{
					InteractableUpdate(1);
					diff--;
				}
				
                if (m_playbackMode == PlaybackMode.onceStopAtEnd || m_playbackMode == PlaybackMode.onceRewind)
                {
                    // While off screen the per-step draw below is skipped, so the last frame is
                    // set here before stopping to leave the final image correct.
                    if (m_frameClipFrame >= frameCount)
                    {
						// update frame, if clip has ended, 'cause its the last frame visible
						// only when it is currently seen or onscreen Updates are not paused
						if(m_offScreenPaused)
						{
							m_currentFrame = frameCount-1;
							UpdateSpriteFrame();
						}
						
						// stop animation and leave
						InteractableStop(0);
						
						if(m_playbackMode == PlaybackMode.onceRewind)
							InteractableReset(0);
						
                        break;
                    }
                }
                else if (m_playbackMode == PlaybackMode.pingPong)
                {
                    // Past the last frame the direction flips and the start time moves on by one
                    // pass, so the index restarts near 0 and is drawn reversed: with 5 frames,
                    // index 5 becomes 1 and shows frame 3.
                    if (m_frameClipFrame > (frameCount - 1))
                    {
                        m_isReady = true;
                        m_playDirection *= -1; /* switches direction (-1 --> 1 | 1 --> -1) */
                        // count the frames of the way back (or forth) anew from the end reached
                        m_frameClipFrame -= frameCount - 1;
                        m_startTime += (frameCount - 1) / (m_ClipInfos[m_curClip].fps*0.922f);
                    }
                }
                else
                {
                    // Loop replays by reset and a fresh play with the mirrored index rebuilt,
                    // which resets m_startTime and replaces this coroutine.
                    if (m_frameClipFrame >= frameCount)
                    {
                        m_isReady = true;
                        InteractableReset(0);
                        InteractablePlay(m_curClip+((m_curClipMirror)?m_ClipInfos.Length:0), 0);
                    }
                }

				// only when it is currently seen or onscreen Updates are not paused
				if(!(m_offScreenPaused && m_playing))
				{
					// update current frame
					m_currentFrame = (m_playDirection > 0)? m_frameClipFrame : frameCount-1-m_frameClipFrame;
					UpdateSpriteFrame();
				}
			}
			
			
			yield return null;
			
		}
		
        if (m_enableDebugLog)
            Debug.Log("Times: " + (Time.time - tempTIME) + " t | " + (Time.realtimeSinceStartup - tempRTIME));

		yield break;
		
	}
	
	#endregion
	#region internals
	
	public void GetClipData()
	{
		if(m_sprite == null)
			Initialize();

		m_ClipInfos = new ClipInfo[m_sprite.textureAnimations.Length];
		for(int i = 0; i < m_ClipInfos.Length; i++)
		{
			m_ClipInfos[i] = new ClipInfo();
			m_ClipInfos[i].frameCnt = m_sprite.textureAnimations[i].spriteFrames.Length;
			m_ClipInfos[i].fps = m_sprite.textureAnimations[i].framerate;
			m_ClipInfos[i].title = m_sprite.textureAnimations[i].name;
		}
	}
	
	/**
	 * Update current sprite displayed in this object
	 // */
	private void UpdateSpriteFrame()
	{
		// InteractableReset can reach this before Start, so initialization is done on demand.
		if(!m_isInit || m_sprite == null) Initialize();
		m_sprite.SetCurFrame(m_currentFrame);
	}
	
	#endregion
}
