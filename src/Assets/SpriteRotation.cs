/*
 * Animates the object's z rotation as an Interactable receiver, stepping through a per-clip list
 * of angles in m_frameClips. Each InteractableUpdate call advances exactly one step, so the pace
 * is set by whoever calls it; InteractablePlay itself applies the first step. Start finds the
 * sprite, resets to the clip's first angle and optionally plays clip 0. Play, Stop, Reset and
 * Update share m_frameClipFrame, m_playDirection and m_playing, and UpdateTextureOffset writes the
 * current angle to the cached transform.
 */
using UnityEngine;
using System.Collections;
 
[AddComponentMenu("Interaction/Sprite Rotation")]
public class InteractableSpriteRotation : Interactable
{
	#region definition
	
	/// <summary>
	/// One clip of angles in degrees about z; step n in m_frameClipFrame, counted from 1, shows
	/// rotation[n-1].
	/// </summary>
	[System.Serializable]
	public class frameArray
	{
		public string title;
		public float[] rotation;
		public float[] time;
	}

	public enum PlaybackMode
	{
		once,
		loop,
		pingPong
	}

	public enum PlaybackType
	{
		linear,
		nonlinear
	}

	[HideInInspector] public PlaybackType m_playbackType = PlaybackType.nonlinear;
	public PlaybackMode m_playbackMode;
	public bool m_playOnStart;
	public bool m_hideWhenInactive;
	
	[HideInInspector] public string[] m_clipTitle;
	[HideInInspector] public int[] m_clipStartFrame;
	[HideInInspector] public int[] m_clipFrameCount;
	[HideInInspector] public frameArray[] m_frameClips;

	private int m_frameClipFrame = 0;
	private float m_currentRotation = 0;
	private int m_curClip;
	private float m_fps = 8;
	private int m_playDirection = 1;
	
	private PackedSprite m_sprite = null;
	private Transform m_transform = null;
	
	#endregion
	#region standard stuff
	
	private void CacheComponents()
	{
		m_transform = transform;
	}
	
	/// <summary>
	/// m_transform must be cached here, since Start's InteractableReset already calls
	/// UpdateTextureOffset, which uses it.
	/// </summary>
	protected override void OnAwake()
	{
		CacheComponents();
	}
	
	/**
	 * Start is called just once, when the script is enabled
	 // */
	private void Start()
	{
		if(m_clipTitle.Length == 0 && m_playbackType == PlaybackType.linear)
		{
			m_clipTitle = new string[1];
			m_clipStartFrame = new int[1];
			m_clipFrameCount = new int[1];
		}
		else if(m_frameClips == null && m_playbackType == PlaybackType.nonlinear)
		{
		}
 
		// The sprite, found on this object or a child, is only shown or hidden; the rotation goes
		// to this object's own transform.
		m_sprite = (PackedSprite)GetComponentInChildren(typeof(PackedSprite));
		
		if(m_sprite == null)
		{
			Debug.LogWarning("Disabling TextureAnimator, no sprite found!");
			enabled = false;
		}
		
		// Shows the first angle of clip m_curClip, so m_frameClips needs at least one clip with
		// one angle by now.
		InteractableReset(0);
		
		if(m_hideWhenInactive && m_sprite != null)
			m_sprite.Hide(true);
		
		if(m_playOnStart)
			InteractablePlay(0, 0);
	}

	#endregion
	#region common inheritance implementation
	
	/**
	 * Receive action-commands from an InteractableInvokeScript, it can be exchanged vice versa
	 // */
	public override void InteractablePlay(int animClip, int traceDepth)
	{
        if (m_enableDebugLog)
            Debug.Log(Helper.GetDebugFrame() + "InteractablePlay("+animClip+") ("+m_name+")", this);
		
		// Error
		if(animClip < 0 || animClip >= m_frameClips.Length)
		{
			Debug.LogWarning("Cannot play animation subclip " + animClip + ", because not enough clips available", this);
			return;
		}
		
		m_curClip = animClip;

		// re-enable this object, if it accidently is disabled
		if(m_sprite != null)
			m_sprite.Hide(false);
		else
			Debug.LogWarning("m_sprite == null", this);
		
		StopAllCoroutines();
		m_playing = true;
		// The first step is applied at once: after a reset the step goes from 0 to 1 and
		// rotation[0] is shown.
		InteractableUpdate(1);

		base.InteractablePlay(animClip, traceDepth);
	}
	
	/**
	 * Receive action-commands from an InteractableInvokeScript, it can be exchanged vice versa
	 // */
	public override void InteractableStop(int traceDepth)
	{
		// Stopping a rotation that is not playing does not reach the base stop.
		bool tempIsPlaying = m_playing;

        if (m_enableDebugLog)
            Debug.Log(Helper.GetDebugFrame() + "InteractableStop() ("+m_name+")", this);
 
		StopAllCoroutines();
		m_playing = false;
		m_frameClipFrame = 0;
		
		if(m_hideWhenInactive && m_sprite != null)
			m_sprite.Hide(true);

		m_isReady = true;
		if(tempIsPlaying)
			base.InteractableStop(traceDepth);
	}
	
	/**
	 * Receive action-commands from an InteractableInvokeScript, it can be exchanged vice versa
	 // */
	public override void InteractableReset(int traceDepth)
	{
        if (m_enableDebugLog)
            Debug.Log(Helper.GetDebugFrame() + "InteractableReset() ("+m_name+")", this);
		
		m_playing = false;
		// The first angle together with step 0 is the state that play and update count from.
		m_currentRotation = m_frameClips[m_curClip].rotation[0];
		m_frameClipFrame = 0;
		
		m_isReady = true;
		UpdateTextureOffset();
		
		base.InteractableReset(traceDepth);
	}
	
	/**
	 * Receive action-commands from an InteractableInvokeScript, it can be exchanged vice versa
	 // */
	public override void InteractableUpdate(int traceDepth)
	{
		// if playing, do calc
		if(m_playing)
		{
            if (m_enableDebugLog)
                Debug.Log(Helper.GetDebugFrame() + "Update rotation");
			
			// Step 0, as left by reset or stop, also maps to rotation[0] through the Max clamp
			// below.
			m_frameClipFrame += m_playDirection;
			// InteractableStop sets the step to 0, so the lines below still run and show
			// rotation[0]: once mode ends back on the first angle.
			if(m_playbackMode == PlaybackMode.once && m_frameClipFrame >= m_frameClips[m_curClip].rotation.Length)
			{
				InteractableStop(0);
			}
			else if(m_playbackMode == PlaybackMode.loop && m_frameClipFrame > m_frameClips[m_curClip].rotation.Length)
			{
				// With 4 angles, step 5 wraps to 1, so rotation[3] is followed by rotation[0].
				m_frameClipFrame = 1;
			}
			else if(m_playbackMode == PlaybackMode.pingPong && (m_frameClipFrame > m_frameClips[m_curClip].rotation.Length || m_frameClipFrame < 1))
			{
				// Leaving the range 1 to Length reverses and steps back twice so the end angle is
				// not repeated: with 4 angles, step 5 becomes 3 and step 0 becomes 2.
				m_playDirection *= -1; /* switches direction (-1 --> 1 | 1 --> -1) */
				m_frameClipFrame += 2*m_playDirection;
			}
			
			m_currentRotation = m_frameClips[m_curClip].rotation[Mathf.Max(0,m_frameClipFrame-1)];
			
			UpdateTextureOffset();
			
			base.InteractableUpdate(traceDepth);
		}
	}
	
    #endregion
    #region playback engine

    #region unused

    /**
     * Sequence loop
     // */
    private IEnumerator PlaybackLinear()
    {
        m_currentRotation = m_clipStartFrame[m_curClip];

        while (m_playing)
        {
            yield return new WaitForSeconds(1 / m_fps);

            if (m_playbackMode == PlaybackMode.once)
                m_isReady = false;

            m_currentRotation += m_playDirection;
            if (m_playbackMode == PlaybackMode.once)
            {
                if (m_currentRotation >= m_clipFrameCount[m_curClip] + m_clipStartFrame[m_curClip])
                {
                    InteractableStop(0);
                    yield break;
                }
            }
            else if (m_playbackMode == PlaybackMode.pingPong)
            {
                if (m_currentRotation >= ((m_clipFrameCount[m_curClip] + m_clipStartFrame[m_curClip]) - 1) || m_currentRotation <= m_clipStartFrame[m_curClip])
                {
                    m_playDirection *= -1; /* switches direction (-1 --> 1 | 1 --> -1) */
                }
            }
            else
            {
                if (m_currentRotation >= (m_clipFrameCount[m_curClip] + m_clipStartFrame[m_curClip]))
                {
                    InteractableReset(0);
                    InteractablePlay(m_curClip, 0);
                }
            }

            UpdateTextureOffset();
        }

        yield return 0;

    }

    #endregion

    private IEnumerator PlaybackNonlinear()
    {
        m_frameClipFrame = 0;
        m_currentRotation = m_frameClips[m_curClip].rotation[m_frameClipFrame];

        m_playing = true;

        yield return 0;
    }

    #endregion
    #region internals
    
    /**
	 * Update uvs-offset based on current frame
	 // */
	private void UpdateTextureOffset()
	{
		// calculate new texture offset
		m_transform.rotation = Quaternion.Euler(0, 0, m_currentRotation);
	}
	
	#endregion
}
