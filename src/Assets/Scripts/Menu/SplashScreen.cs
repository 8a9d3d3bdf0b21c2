/*
 * Draws a full-screen splash texture and holds it for m_showTime real seconds and until the
 * GameManager reports the initial stage loaded. It then fades the texture out over m_blendTime and
 * removes itself. The coroutine drives the timing and alpha, while OnGUI only draws while
 * m_showSplash is set.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class SplashScreen : MonoBehaviour
{
	/*
	 * configuration
	 */
	public Texture2D m_splashTexture_de;
	public float m_blendTime = 1f;
	public float m_showTime = 3f;
	public float m_blackTime = .5f;
	
	
	
	private float m_blendValue = 0f;
	private float m_brightness = 1f;
	private bool m_showSplash = false;
	private Texture2D m_localSplash = null;
	
	void Awake()
	{
		m_localSplash = m_splashTexture_de;
		
		if(m_localSplash == null)
		{
			// Disabling stops OnGUI, but the sequence below still starts, so the loading feedback
			// is still triggered.
			enabled = false;
			Debug.LogWarning("Missing splash screen!");
		}
		
		StartCoroutine( StartSplashSequence() );
	}
	
	IEnumerator StartSplashSequence()
	{
		m_showSplash = true;
		m_blendValue = 1f;
		
		float rt = Time.realtimeSinceStartup;
		
		// show splash for a while
		while( rt + m_showTime > Time.realtimeSinceStartup )
		{
			yield return null;
		}
		
		while( !GameManager.GetInstance.FinishedLoadingInitialStage )
		{
			yield return 0;
		}
		
		GameManager.GetInstance.LoadingFinishedFeedback();
		
		// fade to game
		rt = Time.realtimeSinceStartup;
		while( m_blendValue > 0f )
		{
			// Uses real time, so the fade ignores timeScale; with m_blendTime 1, a 0.1 s frame
			// lowers alpha by 0.1 and the fade ends after about a second.
			m_blendValue -= ( 1f / m_blendTime ) * ( Time.realtimeSinceStartup - rt );
			rt = Time.realtimeSinceStartup;
			yield return true;
		}
		m_blendValue = 0f;
		
		m_showSplash = false;
		enabled = false;
		yield return true;
		
		Destroy(this);
	}
	
	void OnGUI()
	{
		if( m_showSplash )
		{
			GUI.color = new Color( m_brightness, m_brightness, m_brightness, m_blendValue );
			GUI.DrawTexture( new Rect( 0, 0, Screen.width, Screen.height ), m_localSplash, ScaleMode.ScaleAndCrop );				
			GUI.color = Color.white;
		}
	}
}
