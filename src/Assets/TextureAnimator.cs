/*
 * Animates a texture atlas on the object's renderer as an Interactable receiver, moving the shared
 * material's main texture offset to one cell of an m_columns by m_rows grid. Since the material is
 * shared, every renderer using it shows the same cell. Start checks the renderer, resets, scales
 * the texture to one cell and repairs linear clip ranges. InteractablePlay then starts one of two
 * coroutines: PlaybackLinear steps through a contiguous frame range at m_fps, and
 * PlaybackNonlinear walks an explicit frame list with its own wait per frame. Both set
 * m_currentFrame and call UpdateTextureOffset.
 */
using UnityEngine;
using System.Collections;
 
[AddComponentMenu("Interaction/Texture Animation")]
public class InteractableTextureAnimator : Interactable
{
	#region definition
	
	[System.Serializable]
	public class frameArray
	{
		public string title;
		public int[] frame;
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
	
	/// <summary>
	/// Used only by linear playback; 8 means a wait of 0.125 s per frame.
	/// </summary>
	public float m_fps = 8;
	[HideInInspector] public PlaybackType m_playbackType;
	public PlaybackMode m_playbackMode;
	public bool m_playOnStart;
	/// <summary>
	/// When set, frames fill columns first, so the column is the frame index divided by m_rows.
	/// </summary>
	[HideInInspector] public bool m_verticalPlayback;
	[HideInInspector] public int m_rows = 1;
	[HideInInspector] public int m_columns = 1;
	public bool m_hideWhenInactive;
	
	[HideInInspector] public string[] m_clipTitle;
	/// <summary>
	/// Linear clip i covers cells m_clipStartFrame[i] through m_clipStartFrame[i] +
	/// m_clipFrameCount[i] - 1 in atlas order.
	/// </summary>
	[HideInInspector] public int[] m_clipStartFrame;
	[HideInInspector] public int[] m_clipFrameCount;
	[HideInInspector] public frameArray[] m_frameClips;

	private int m_frameClipFrame = 0;
	private int m_currentFrame = 0;
	private int m_currentCol;
	private int m_currentRow;
	private int m_curClip;
	private int m_playDirection = 1;
	
	#endregion
	#region standard stuff
	
	/**
	 * Start is called once, when the script is enabled
	 // */
	private void Start()
	{
		if(renderer == null)
		{
			Debug.LogWarning("Disabling TextureAnimator, no renderer found!");
			enabled = false;
			return;
		}
		
		if(m_clipTitle.Length == 0 && m_playbackType == PlaybackType.linear)
		{
			m_clipTitle = new string[1];
			m_clipStartFrame = new int[1];
			m_clipFrameCount = new int[1];
		}
		else if(m_frameClips == null && m_playbackType == PlaybackType.nonlinear)
		{
		}
		
		// Reset here
		InteractableReset(0);
		
		if(renderer != null)
		{
			// Scaling to 1/columns by 1/rows shows exactly one cell; a 4 by 2 atlas gives a scale
			// of (0.25, 0.5).
			if(renderer.sharedMaterial != null)
				renderer.sharedMaterial.SetTextureScale("_MainTex", new Vector2 (1/(float)(m_columns), 1/(float)(m_rows)));
			else
			{
				Debug.LogError("No material attached! Stopping TextureAnimator", this);
				enabled = false;
			}
		}
		else
		{
			Debug.LogError("No material attached! Stopping TextureAnimator", this);
			enabled = false;
		}
		
		// eventual debugging mode hide
		if(m_hideWhenInactive)
			renderer.enabled = false;
		
		if(m_playOnStart)
			InteractablePlay(0, 0);
		
		// debug error handling
		if(m_playbackType == PlaybackType.linear)
		{
			// Runs after the reset and optional play, so it corrects the data only for later
			// playback. A start below 0 or a range past the grid resets the start to 0; a count
			// below 1 or of at least the cell count becomes the full cell count.
			for(int i = 0; i < m_clipStartFrame.Length; i++)
			{
				if(m_clipStartFrame[i] < 0 || (m_clipStartFrame[i] + m_clipFrameCount[i]) > (m_columns * m_rows))
				{
					Debug.LogWarning("Invalid start frame: " + m_clipStartFrame[i], this);
					m_clipStartFrame[i] = 0;
				}
				
				if(m_clipFrameCount[i] < 1 || m_clipFrameCount[i] >= (m_rows*m_columns))
				{
					m_clipFrameCount[i] = (m_rows*m_columns);
				}
			}
		}
		else
		{
			m_currentFrame = m_frameClips[m_curClip].frame[0];
		}
	}

	#endregion
	#region common inheritance implementation

	public override void InteractablePlay(int animClip, int traceDepth)
	{
		// Ignored while m_isReady is false, which both loops set in once mode; only
		// InteractableReset sets it again, so InteractableStop alone leaves play blocked. The base
		// play runs either way.
		if(m_isReady == true)
		{
			// Error
			if(animClip < 0 || animClip >= ((m_playbackType == PlaybackType.linear)? m_clipTitle.Length : m_frameClips.Length))
			{
				Debug.LogWarning("Cannot play animation subclip " + animClip + ", because not enough clips available", this);
				return;
			}
			
			// re-enable this object, if it accidently is disabled
			renderer.enabled = true;
			
			// use this animation
			m_curClip = animClip;
			// Every play restarts in the forward direction.
			m_playDirection = 1;
			
			StopAllCoroutines();
			m_playing = true;
			
			switch(m_playbackType)
			{
			case PlaybackType.linear:
				// Both loops are started by name, so the StopAllCoroutines above cancels whichever
				// one was running.
				StartCoroutine("PlaybackLinear");
				break;
			case PlaybackType.nonlinear:
				StartCoroutine("PlaybackNonlinear");
				break;
			default:
				break;
			}
		}
		
		base.InteractablePlay(animClip, traceDepth);
	}
	
	public override void InteractableStop(int traceDepth)
	{
		m_playing = false;
		
		if(m_hideWhenInactive)
			renderer.enabled = false;
		
		StopAllCoroutines();
		
		base.InteractableStop(traceDepth);
	}
	
	public override void InteractableReset(int traceDepth)
	{
		m_playing = false;
		if(m_playbackType == PlaybackType.linear)
			m_currentFrame = m_clipStartFrame[m_curClip];
		else
			m_currentFrame = m_frameClips[m_curClip].frame[0];
		
		m_isReady = true;
		UpdateTextureOffset();
		
		base.InteractableReset(traceDepth);
	}
	
	#endregion
	#region loops

	/**
	 * Sequence loop
	 // */
	private IEnumerator PlaybackLinear()
	{
		// The first advance comes only after one wait of 1/m_fps.
		m_currentFrame = m_clipStartFrame[m_curClip];

		while(m_playing)
		{
			yield return new WaitForSeconds(1/m_fps);
			
			if(m_playbackMode == PlaybackMode.once)
				m_isReady = false;
			
			m_currentFrame += m_playDirection;
			if(m_playbackMode == PlaybackMode.once)
			{
				// With start 4 and count 3, frames 5 and 6 are drawn and playback stops when the
				// frame reaches 7, which is never drawn.
				if(m_currentFrame >= (m_clipFrameCount[m_curClip] + m_clipStartFrame[m_curClip]))
				{
					InteractableStop(0);
					yield break;
				}
			}
			else if(m_playbackMode == PlaybackMode.pingPong)
			{
				// Start 4 and count 3 in ping-pong give 5, 6, 5, 4, 5 and so on, turning on the
				// end frames.
				if(m_currentFrame >= ((m_clipFrameCount[m_curClip] + m_clipStartFrame[m_curClip])-1) || m_currentFrame <= m_clipStartFrame[m_curClip])
				{
					m_playDirection *= -1; /* switches direction (-1 --> 1 | 1 --> -1) */
				}
			}
			else
			{
				if(m_currentFrame >= (m_clipFrameCount[m_curClip] + m_clipStartFrame[m_curClip]))
				{
					// Reset re-enables play, and the new play replaces this loop with a fresh one
					// from the start frame.
					InteractableReset(0);
					InteractablePlay(m_curClip, 0);
				}
			}
			
			UpdateTextureOffset();
		}
		
		yield return 0;
	}
	
	/**
	 * Sequence loop
	 // */
	private IEnumerator PlaybackNonlinear()
	{
		m_frameClipFrame = 0;
		m_currentFrame = m_frameClips[m_curClip].frame[m_frameClipFrame];
		int frameCount = m_frameClips[m_curClip].frame.Length;
		while(m_playing)
		{
			// Entry i waits time[i] seconds before leaving frame[i], so time needs at least as
			// many entries as frame.
			yield return new WaitForSeconds(m_frameClips[m_curClip].time[m_frameClipFrame]);
			
			if(m_playbackMode == PlaybackMode.once)
				m_isReady = false;
			
			m_frameClipFrame += m_playDirection;
			if(m_playbackMode == PlaybackMode.once)
			{
				if(m_frameClipFrame >= frameCount)
				{
					InteractableStop(0);
					yield break;
				}
			}
			else if(m_playbackMode == PlaybackMode.pingPong)
			{
				// Turning at the first and last list index shows each end frame once per pass.
				if(m_frameClipFrame >= (frameCount-1) || m_frameClipFrame <= 0)
				{
					m_playDirection *= -1; /* switches direction (-1 --> 1 | 1 --> -1) */
				}
			}
			else
			{
				if(m_frameClipFrame >= frameCount)
				{
					// Once restarted, the new loop has set the index back to 0, so the line below
					// reads the first listed frame.
					InteractableReset(0);
					InteractablePlay(m_curClip, 0);
				}
			}
			
			m_currentFrame = m_frameClips[m_curClip].frame[m_frameClipFrame];
			UpdateTextureOffset();
		}
		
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
		if(m_verticalPlayback)
		{
			// In a 4 by 2 grid, frame 5 is column 1, row 1 horizontally, and column 2, row 1
			// vertically.
			m_currentCol = m_currentFrame / m_rows;
			m_currentRow = m_currentFrame % m_rows;
		}
		else
		{
			m_currentCol = m_currentFrame % m_columns;
			m_currentRow = m_currentFrame / m_columns;
		}
		
		if(renderer.sharedMaterial != null)
		{
			// Rows count from the top while v runs upward, so row r starts at v = 1 - (r+1)/rows;
			// row 1 of 2 gives 0, and column 1 of 4 gives u = 0.25.
			renderer.sharedMaterial.SetTextureOffset("_MainTex", new Vector2((float)m_currentCol/(float)m_columns, 1-1/(float)(m_rows) - (float)m_currentRow/(float)(m_rows)));
		}
	}
	
	#endregion
}
