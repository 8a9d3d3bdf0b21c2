/*
 * Plays an AudioClip from an Interactable and, when 3D sound is on, fades it by how far the object
 * sits from the centre of the main camera's view. Start adds and sets up an AudioSource if none is
 * cached. It then derives per-instance angle limits from camera half-angles that every instance
 * shares statically, and starts a coroutine that re-evaluates the volume every 0.15 s.
 * InteractablePlay, InteractableStop and InteractableReset drive playback and restart or halt that
 * coroutine. An editor gizmo draws a speaker outline sized and tinted by the current volume.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Interaction/Sound Player")]
public class InteractableSoundPlayer : Interactable {
	public enum PlaybackMode {once, loop};

	public PlaybackMode m_playbackMode = PlaybackMode.once;
	public bool m_playOnStart = false;
	public bool m_3DSound = true;
	public bool m_overlappingPlayback = false;
	
	public AudioClip m_audioClip = null;

	public float m_maxVolume = 1.0f;
	public float m_minDistance = 0.75f;
	public float m_maxDistance = 1.25f;

	/// <summary>
	/// Half-angles of the main camera's view in radians. They are computed once and shared by all
	/// instances until RecalcCameraAngles clears the flag.
	/// </summary>
	private static float s_hFOV = 0;
	private static float s_vFOV = 0;
	private static bool s_anglesCalculated = false;
    
	/// <summary>
	/// Per-axis falloff limits in radians: full volume below the min angle, silence above the max
	/// angle.
	/// </summary>
	private float m_minXAngleRad = 0;
	private float m_maxXAngleRad = 0;
	private float m_minYAngleRad = 0;
	private float m_maxYAngleRad = 0;
	
	private float m_volume = -1.0f;
    
	private const float c_updateTime = 0.15f; // s
	
	
	public override bool NotifyWhenOffscreen {
		get { return true; }
	}
	
    
	/// <summary>
	/// Only forces the shared angles to be recomputed. An instance refreshes its own limits only
	/// when CalculateMemberAngles runs, which here happens only in Start.
	/// </summary>
	public static void RecalcCameraAngles() {
		s_anglesCalculated = false;
	}
	
	private Transform m_camTransform;
	
	private static void CalculateAngles() {
		// Example: fieldOfView 60 and aspect 16/9 give s_vFOV = 0.524 rad and s_hFOV = atan(1.778
		// * 0.577) ≈ 0.798 rad.
		s_vFOV = Mathf.Atan(Mathf.Tan(Camera.main.fieldOfView * Mathf.Deg2Rad *.5f));
		s_hFOV = Mathf.Atan(Camera.main.aspect * Mathf.Tan(Camera.main.fieldOfView * Mathf.Deg2Rad *.5f));
		s_anglesCalculated = true;
	}
	
	private Transform m_transform;
	private AudioSource m_audio;
	
	// cache components for faster runtime
	private void CacheComponents() {
		m_transform = transform;
		m_audio = audio;
		m_camTransform = Camera.main.transform;
	}
	
	protected override void OnAwake() {
		CacheComponents();
		base.OnAwake();
	}
    // Use this for initialization
    void Start () {
		if (m_audioClip == null) {
			if (Application.isEditor) {
				Debug.LogWarning("No AudioClip specified, disabling SoundPlayer attached to " + gameObject.name + "!", this);
			}
			
			enabled = false;
		}
		
		// add audio component and copy settings
		if (m_audio == null) {
			m_audio = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
			m_audio.clip = m_audioClip;
			m_audio.loop = (m_playbackMode == PlaybackMode.loop) ? true : false;
			m_audio.mute = false;
			m_audio.rolloffMode = AudioRolloffMode.Linear;
			m_audio.playOnAwake = false;
		}
		
		if (m_playOnStart) {
			// make sure we're ready to play right away (if possible)
			Used();
		}
		
		// Starts silent. The angles must be set before the coroutine starts, because its first
		// GetVolume call runs immediately inside StartCoroutine.
		m_audio.volume = 0.0f;
		CalculateMemberAngles();
		StartCoroutine(UpdateVolume());
		
		if (m_playOnStart) {
			InteractablePlay(0, 1);
		}
    }

	void CalculateMemberAngles() {
		if (!s_anglesCalculated) {
			CalculateAngles();
		}
		// With the defaults 0.75 and 1.25 and s_hFOV 0.798, the sound is at full volume up to
		// 0.599 rad sideways and fades out by 0.998 rad.
		m_minXAngleRad = s_hFOV * m_minDistance;
		m_maxXAngleRad = s_hFOV * m_maxDistance;
		m_minYAngleRad = s_vFOV * m_minDistance;
		m_maxYAngleRad = s_vFOV * m_maxDistance;
	}

	private IEnumerator UpdateVolume() {
		m_volume = GetVolume();
		
		// A random first wait of up to 0.75 s staggers the updates of many players.
		float rndWaitTime = UnityEngine.Random.Range(0, c_updateTime*5.0f);
		yield return new WaitForSeconds(rndWaitTime);
		
		while (true) {
			if (!m_offScreenPaused) {
				m_volume = GetVolume();
				
				if (Application.isPlaying && m_audio.volume != m_volume) {
					if (m_volume > 0.0f) {
						m_audio.enabled = true;
						if (m_playOnStart && !m_audio.isPlaying) {
							InteractablePlay(0, 1);
						}
					}
					m_audio.volume = m_volume;
				}
			}
			else {
				// if rendernworker says it's not visible, it's for damned sure silenced!
				m_volume = 0.0f;
				m_audio.volume = 0.0f;
			}
			yield return new WaitForSeconds(c_updateTime);
		}
	}
	
	private float GetVolume() {
		if (m_3DSound) {
			if (m_camTransform == null) {
				m_camTransform = Camera.main != null ? Camera.main.transform : null;
				if (m_camTransform == null) {
					// eventually camera has been destroyed
					return (m_maxVolume * SoundManager.GlobalAudioVolume);
				}
			}
			Vector3 objPos = m_transform.position;
			Vector3 camPos = m_camTransform.position;
			
			// Offsets are taken along world axes, not the camera's own. A zero z offset makes the
			// ratio infinite, so the angle becomes pi/2.
			float xDist = Mathf.Abs(objPos.x - camPos.x);
			float yDist = Mathf.Abs(objPos.y - camPos.y);
			float zDist = Mathf.Abs(objPos.z - camPos.z);
			
			float xAngleRad = Mathf.Atan(xDist/zDist);
			float yAngleRad = Mathf.Atan(yDist/zDist);
			
			// Example: an angle of 0.8 between limits 0.6 and 1.0 gives 1 - 0.5 = 0.5. SmoothStep
			// then eases the product of both axes.
			float xVolume = 1.0f - Mathf.Clamp01((xAngleRad - m_minXAngleRad) / (m_maxXAngleRad - m_minXAngleRad));
			float yVolume = 1.0f - Mathf.Clamp01((yAngleRad - m_minYAngleRad) / (m_maxYAngleRad - m_minYAngleRad));
			
			return m_maxVolume * SoundManager.GlobalAudioVolume * Mathf.SmoothStep(0.0f, 1.0f, xVolume * yVolume);
		}
	
		return m_maxVolume * SoundManager.GlobalAudioVolume;
	}

	AudioClip GetAudioClip() {
		return m_audioClip;
	}

	public override void InteractablePlay (int param, int traceDepth) {
		if (m_audio != null) {
			m_audio.enabled = true;
			// StopAllCoroutines also ends any pending coroutine on this component before the
			// volume loop is restarted.
			StopAllCoroutines();
			StartCoroutine(UpdateVolume());
			if (!m_overlappingPlayback) {
				m_audio.Stop();
			}
			m_volume = GetVolume();
			m_audio.volume = m_volume;
			
			if (m_playbackMode == PlaybackMode.loop) {
				m_audio.clip = GetAudioClip();
				m_audio.Play();
			}
			else {
				// PlayOneShot layers on the source, so with overlapping playback earlier shots
				// keep sounding.
				m_audio.PlayOneShot(GetAudioClip());
			}
			m_playing = m_audio.isPlaying;
		}
		else if (m_enableDebugLog) {
			Debug.LogWarning("Cannot play sound, audio component not found!");
		}
		base.InteractablePlay(param, traceDepth);
	}
	
	public override void InteractableStop(int traceDepth) {
		if (m_audio != null) {
			m_audio.Stop();
			m_playing = m_audio.isPlaying;
			// With the AudioSource disabled and the volume loop stopped, only a later
			// InteractablePlay brings the sound back.
			m_audio.enabled = false;
		}
		StopAllCoroutines();
		base.InteractableStop(traceDepth);
	}
	
	public override void InteractableReset(int traceDepth) {
		if (m_audio != null) {
			m_playing = m_audio.isPlaying;
			InteractablePlay(0, traceDepth);
		}
		base.InteractableReset(traceDepth);
	}
	
	void OnDrawGizmos() {
		bool drawSpeaker = true;
		if (audio != null) {
			drawSpeaker = audio.enabled;
		}
		if (drawSpeaker) {
			Vector3 pos = transform.position;
	
			float scale = m_volume;

			if (!Application.isPlaying) {
				scale = m_maxVolume;
			}
			Gizmos.color = new Color(scale, 0, 0, 1);
	
			if (Application.isPlaying) {
				// Example: volume 0.5 of max 1 gives a size factor of 0.5*0.3+0.25 = 0.4. The
				// factor ranges from 0.25 when silent to 0.55 at full volume.
				scale /= m_maxVolume;
			}
			scale = (scale*0.3f)+0.25f;
			
			Gizmos.DrawLine(pos+new Vector3(-2, 1.5f, 0)*scale, pos+new Vector3(0, 1.5f, 0)*scale);
			Gizmos.DrawLine(pos+new Vector3(0, 1.5f, 0)*scale, pos+new Vector3(2, 3.5f, 0)*scale);
			Gizmos.DrawLine(pos+new Vector3(2, 3.5f, 0)*scale, pos+new Vector3(2, -3.5f, 0)*scale);
			Gizmos.DrawLine(pos+new Vector3(2, -3.5f, 0)*scale, pos+new Vector3(0, -1.5f, 0)*scale);
			Gizmos.DrawLine(pos+new Vector3(0, -1.5f, 0)*scale, pos+new Vector3(-2, -1.5f, 0)*scale);
			Gizmos.DrawLine(pos+new Vector3(-2, -1.5f, 0)*scale, pos+new Vector3(-2, 1.5f, 0)*scale);
			
			Gizmos.color = Color.white;
		}
	}
}
