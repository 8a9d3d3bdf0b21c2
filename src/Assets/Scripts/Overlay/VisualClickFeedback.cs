/*
 * Shows a growing, fading marker where the user clicks, through static calls routed to the most
 * recently awakened instance. Start creates the marker from a prefab. UpdateCamera must run before
 * Clicked, because the camera used to project the click is only stored there.
 */
using UnityEngine;
using System.Collections;

public class VisualClickFeedback : MonoBehaviour {
	private static VisualClickFeedback s_instance;
	
	public GameObject m_prefab;
	public AnimationCurve m_alphaGradient;
	
	public float m_invAnimTime = 1.0f;
	public float m_minSize = 0.1f;
	public float m_maxSize = 2.0f;
	
	private Transform m_instance;
	private Material m_material;
	
	private Camera m_cam;
	
	public static void UpdateCamera() {
		if(s_instance != null) {
			s_instance.mUpdateCamera();
		}
	}
	
	public static void Clicked(float screenX, float screenY) {
		if(s_instance != null) {
			s_instance.mClicked(screenX, screenY);
		}
	}
	
	private void mUpdateCamera() {
		m_cam = Camera.main;
		
		if(m_instance == null) {
			CreateInstance();
		}
		m_instance.parent = m_cam.transform;
	}
	
	private void mClicked(float screenX, float screenY) {
		// Placing the marker at 1.1 times the near clip distance keeps it just beyond the near
		// plane so it is not clipped.
		m_instance.position = m_cam.ScreenToWorldPoint(new Vector3(screenX, screenY, m_cam.near * 1.1f));
		// Stopping first makes a new click restart the animation from zero.
		StopCoroutine("AnimateClick");
		StartCoroutine("AnimateClick");
	}
	
	private void CreateInstance() {
		GameObject instance = GameObject.Instantiate(m_prefab) as GameObject;
		m_instance = instance.transform;
		m_material = instance.renderer.material;
		m_material.hideFlags = HideFlags.DontSave;
	}
	
	private void Awake() {
		s_instance = this;
	}
	
	private void Start() {
		CreateInstance();
	}
	
	private IEnumerator AnimateClick() {
		m_instance.gameObject.SetActive(true);
		float progress = 0;
		float alpha = 0;
		while(progress < 1 && m_instance != null) {
			// Progress grows by the reciprocal of the duration: at 2.0, one animation lasts half a
			// second.
			progress += Time.deltaTime * m_invAnimTime;
			alpha = m_alphaGradient.Evaluate(progress);
			m_material.color = new Color(1, 1, 1, alpha);
			// With the defaults, progress 0.5 gives a scale of 0.1 + 0.5 * 1.9 = 1.05.
			m_instance.localScale = Vector3.one * Mathf.Lerp(m_minSize, m_maxSize, progress);
			yield return null;
		}
		
		// The marker is hidden when the animation ends, unless it was destroyed meanwhile.
		if(m_instance != null) {
			m_instance.gameObject.SetActive(false);
		}
	}
}
