/*
 * Moves this object along a named iTweenPath over m_totalTime seconds. It tracks progress from 0
 * to 1 and maps it through a speed curve before sampling the path. Play starts the Playback
 * coroutine only when the animator is ready; each frame it advances progress and applies the
 * playback mode. Stop and Reset place the object, then run a coroutine that turns off offscreen
 * skin updating once no path animator on this GameObject is playing. Start can place the object at
 * the path start and begin playback.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Interaction/Path Animation")]
[RequireComponent(typeof(iTweenPath))]
public class InteractablePathAnimator : Interactable {
	public enum PlaybackMode {onceStopAtEnd, onceRewind, loop, pingPong};
	
	public PlaybackMode m_playbackMode = PlaybackMode.onceStopAtEnd;
	public bool m_playOnStart = false;
	public bool m_placeHereOnStart = false;
	public iTweenPath m_iTweenPath;
	[SerializeField] private string m_pathName;
	public string PathName {
		get { return m_pathName; }
		set { m_pathName = value; }
	}
	public float m_totalTime = 1.0f;
	public AnimationCurve m_speedCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
	
	/// <summary>
	/// Normalized progress along the path, before the speed curve remaps it.
	/// </summary>
	private float m_currProgress = 0.0f;
	
	private int m_playDirection = +1; // used only for ping/pong
	
	private SkinnedMeshRenderer m_skinnedMeshRenderer;
	
	private Transform m_transform;
	/// <summary>
	/// Every path animator on this GameObject, including this one; all must be idle before skin
	/// updating is turned off.
	/// </summary>
	private InteractablePathAnimator[] m_pathComponents;

	// cache components for faster runtime
	private void CacheComponents() {
		m_transform = transform;
		m_pathComponents = GetComponents<InteractablePathAnimator>();
	}
	
	protected override void OnAwake() {
		CacheComponents();
		base.OnAwake();
	}
	
	void Start () {
		// Clamping holds the curve at its end values when pingPong progress overshoots slightly
		// below 0 or above 1.
		m_speedCurve.postWrapMode = WrapMode.ClampForever;
		m_speedCurve.preWrapMode = WrapMode.ClampForever;
		
		
		PackedSprite s = gameObject.GetComponent(typeof(PackedSprite)) as PackedSprite;
		if ( s != null &&
				 s.manager != null) {
			// The skinned mesh renderer of the sprite's manager; it is forced to update while any
			// path plays.
			m_skinnedMeshRenderer = s.manager.gameObject.GetComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
		}
	    
		if (m_placeHereOnStart || m_playOnStart) {
			InteractableReset(0);
		}
		
		if (m_playOnStart) {
			InteractablePlay(0, 0);
		}
	}

	public override void InteractablePlay(int animClip, int traceDepth) {
		if (m_isReady) {
			StopAllCoroutines();
			// A finished run restarts from the path start, while a run stopped midway resumes from
			// where it stopped.
			if (m_currProgress >=1.0f) {
				m_currProgress = 0.0f;
			}
			m_playing = true;
			if ( m_playbackMode == PlaybackMode.onceRewind ||
					 m_playbackMode == PlaybackMode.onceStopAtEnd) {
				// The once modes refuse further Play until Stop or Reset sets m_isReady again;
				// loop and pingPong stay ready, so Play just restarts the coroutine.
				m_isReady = false;
			}
			if (m_skinnedMeshRenderer != null) {
				m_skinnedMeshRenderer.updateWhenOffscreen = true;
			}
			StartCoroutine("Playback");
		}
		else if (m_enableDebugLog) {
			Debug.Log("iaPathAnimator.InteractablePlay() -> skipped because not ready! (" + m_name + ")");
		}
		base.InteractablePlay(animClip, traceDepth);
	}
	
	public override void InteractableStop(int traceDepth) {
		m_isReady = true;
		m_playing = false;
		UpdatePathPosition();
		if (m_skinnedMeshRenderer != null) {
			StartCoroutine(UpdateDisableAndStoreBounds(m_skinnedMeshRenderer));
		}
		base.InteractableStop(traceDepth);
	}
	
	public override void InteractableReset(int traceDepth) {
		if (m_enableDebugLog) {
			Debug.Log("IsReset -> " + name + " -> " + GetType().ToString() + " path: " + m_pathName, this);
		}
		m_currProgress = 0.0f;
		m_isReady = true;
		m_playing = false;
		UpdatePathPosition();
		if (m_skinnedMeshRenderer != null) {
			StartCoroutine(UpdateDisableAndStoreBounds(m_skinnedMeshRenderer));
		}
		base.InteractableReset(traceDepth);
	}
	
	// stop skin update once all animators of this object finished
	private IEnumerator UpdateDisableAndStoreBounds(SkinnedMeshRenderer smr) {
		// let skinned mesh update first
		m_skinnedMeshRenderer.updateWhenOffscreen = true;
		// Wait one frame so the skin updates at the new position before its bounds are read.
		yield return null;
		
		bool anypathActive = false;
		for (int i=0; i < m_pathComponents.Length; i++) {
			anypathActive |= m_pathComponents[i].m_playing;
		}
		if (!anypathActive) {
			// store bounds and stop skin update
			Bounds b = smr.localBounds;
			m_skinnedMeshRenderer.updateWhenOffscreen = false;
			smr.localBounds = b;
		}
	}
	
	private IEnumerator Playback() {
		if (m_totalTime > 0) {
			float invTotalTime = 1.0f/m_totalTime;
			while (m_playing) {
				yield return false;
				// With m_totalTime 2 at 60 fps, each frame adds about 1/120, so the end is reached
				// after about 120 frames.
				m_currProgress += m_playDirection * Time.deltaTime * invTotalTime;
				
				if ( m_playbackMode == PlaybackMode.onceRewind ||
						 m_playbackMode == PlaybackMode.onceStopAtEnd) {
					if (m_currProgress >= 1.0f) {
						InteractableStop(0);
						if (m_playbackMode == PlaybackMode.onceRewind) {
							InteractableReset(0);
						}
						yield break;
					}
				}
				else if (m_playbackMode == PlaybackMode.pingPong) {
					if (m_currProgress >= 1.0f || m_currProgress <= 0.0f) {
						// Progress is not clamped here, so it may pass 0 or 1 by one frame's step
						// before turning back.
						m_playDirection *=-1;
					}
				}
				else {
					if (m_currProgress >= 1.0f)	{
						InteractableReset(0); // will reset before stop to avoid skin death
						// Play stops all coroutines, including this one, and starts a fresh
						// Playback from progress 0.
						InteractablePlay(0,0);
					}
				}
				UpdatePathPosition();
			}
		}
		else {
			// A zero or negative total time jumps straight to the path end and stops.
			m_currProgress = 1.0f;
			UpdatePathPosition();
			InteractableStop(0);
		}
		yield return 0;
	}
	
	private void UpdatePathPosition() {
		// The path is looked up by name on every update.
		m_transform.position = iTween.PointOnPath(iTweenPath.GetPath(m_pathName), m_speedCurve.Evaluate(m_currProgress));
	}
}
