/*
 * Plays one looping music clip on an AudioSource added in Awake and fades it in or out with a
 * coroutine. Effective volume is m_volume times the fade level times the global audio switch, so
 * UpdateVolume must run after any of them changes.
 */
using UnityEngine;
using System.Collections;

public class MusicControler : MonoBehaviour {

	public AudioClip m_musicClip;
	
	private AudioSource m_audio;
	
	public float m_volume = 0.8f;
	private float m_currentVolume = 1.0f;
	
	/// <summary>
	/// Starting a fade cancels any running fade. The rate is 1/fadeTime per second; for example, 2
	/// seconds gives 0.5, so a full fade takes two seconds.
	/// </summary>
	public void FadeOut(float fadeTime)
	{
		StopAllCoroutines();
		StartCoroutine(FadeOutSequence(1.0f / fadeTime));
	}
	
	public void FadeIn(float fadeTime)
	{
		StopAllCoroutines();
		StartCoroutine(FadeInSequence(1.0f / fadeTime));
	}
	
	void Awake()
	{
		SoundManager.RegisterMusic(this);
		
		if (m_musicClip == null)
		{
			Debug.LogWarning("No AudioClip specified, disabling MusicControler attached to " + this.gameObject.name + "!", this);
			enabled = false;
		}
		
		if (m_audio == null)
		{
			m_audio = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
			m_audio.clip = m_musicClip;
			m_audio.loop = true;
			m_audio.mute = false;
			m_audio.rolloffMode = AudioRolloffMode.Linear;
			m_audio.playOnAwake = false;
		}
		
		// The fade level starts at zero, so music is silent until FadeIn.
		m_currentVolume = 0.0f;
		UpdateVolume();
	}
	
	public void UpdateVolume()
	{
		// When global audio is off, volume is forced to 0 without changing the fade level.
		m_audio.volume = m_volume * m_currentVolume * (SoundManager.GlobalAudioState ? 1 : 0);
	}
	
	private IEnumerator FadeInSequence(float invTime)
	{
		m_audio.enabled = true;	//For our system, there shall always be one music player enabled at a time for now..
		if (!m_audio.isPlaying)
			m_audio.Play();
		
		while (m_currentVolume < 1.0f)
		{
			m_currentVolume += Time.deltaTime * invTime;
			UpdateVolume();
			yield return null;
		}
		
		m_currentVolume = 1.0f;
		UpdateVolume();
	}
	
	private IEnumerator FadeOutSequence(float invTime)
	{
		while (m_currentVolume > 0.0f)
		{
			m_currentVolume -= Time.deltaTime * invTime;
			UpdateVolume();
			yield return null;
		}
		
		m_currentVolume = 0.0f;
		UpdateVolume();
		m_audio.enabled = false;	//For our system, there shall always be one music player enabled at a time for now..
	}
}
