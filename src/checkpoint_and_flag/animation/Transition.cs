using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Transition : MonoBehaviour
{
	public AnimationClip	m_enterAnimation;
	public bool				m_reverseEnterAnimation;

	public AnimationClip	m_leaveAnimation;
	public bool				m_reverseLeaveAnimation;

	public AudioClip		m_enterClip;				
	public AudioClip		m_leaveClip;
	
	GameObject				m_transformStorage;
	
	AnimationState			m_enterAnimState;
	AnimationState			m_leaveAnimState;
	
	public float GetEnterAnimLength
	{
		get { return m_enterAnimState.length; }
	}
	
	public float GetLeaveAnimLength
	{
		get { return m_leaveAnimState.length; }
	}
	
	/// <summary>
	/// Hides this instance.
	/// </summary>
	/// <param name="time">Animation time (if 0, no animation will take place and the reset to default state will be imidiate).</param>
	public void Hide(float time)
	{		
		// Callers decide on animating here, so FadeAlpha only ever runs with time greater than 0
		// and never divides by zero.
		bool animate = time > 0.0f;
		
		if(animate)
		{
			StartCoroutine(FadeAlpha(time, false));
		}
		else
		{
			Component[] renderers = gameObject.GetComponentsInChildren(typeof(Renderer));
			
			foreach(Renderer r in renderers)
				r.enabled = false;
		}
	}
	
	/// <summary>
	/// Unhides this instance.
	/// </summary>
	/// <param name="time">Animation time (if 0, no animation will take place and the reset to default state will be imidiate).</param>
	public void Unhide(float time)
	{		
		bool animate = time > 0.0f;
		
		// Renderers are enabled before the fade starts so the fade-in is visible from alpha 0.
		Component[] renderers = gameObject.GetComponentsInChildren(typeof(Renderer));
		
		foreach(Renderer r in renderers)
			r.enabled = true;
		
		if(animate)
		{	
			StartCoroutine(FadeAlpha(time, true));
		}
	}
	
	public void PrepareEnterAnimation()
	{
		m_leaveAnimState.enabled = false;
		m_enterAnimState.enabled = true;
		m_enterAnimState.normalizedTime = m_reverseEnterAnimation ? 1 : 0;
		
		animation.Sample();
	}
	public void PrepareLeaveAnimation()
	{	
		m_enterAnimState.enabled = false;
		m_leaveAnimState.enabled = true;
		m_leaveAnimState.normalizedTime = m_reverseLeaveAnimation ? 1 : 0;
		
		// Samples the first pose, then stops so the leave state doesn't play until
		// PlayLeaveAnimation.
		animation.Sample();
		animation.Stop();
	}
	
	public void PlayEnterAnimation()
	{
		m_enterAnimState.enabled = true;
		m_leaveAnimState.enabled = false;
		
		m_enterAnimState.normalizedTime = m_reverseEnterAnimation ? 1 : 0;
		// A reversed clip starts at its end and runs backwards at speed -1.
		m_enterAnimState.speed = m_reverseEnterAnimation ? -1 : 1;
		animation.Play();
		
		if(m_enterClip != null)
			SoundManager.PlayClip(m_enterClip);
	}
	
	public void PlayLeaveAnimation()
	{
		m_enterAnimState.enabled = false;
		m_leaveAnimState.enabled = true;
		
		m_leaveAnimState.normalizedTime = m_reverseLeaveAnimation ? 1 : 0;
		m_leaveAnimState.speed = m_reverseLeaveAnimation ? -1 : 1;
		animation.Play();
		
		if(m_leaveClip != null)
			SoundManager.PlayClip(m_leaveClip);
	}
	
	/// <summary>
	/// Sets the progress of an ongoing animation.
	/// </summary>
	/// <param name="progress"> A normalized value descring the stage of the animation that is to be shown.</param>
	public void SetProgress(float progress, bool enter)
	{
		bool reverse = enter ? m_reverseEnterAnimation : m_reverseLeaveAnimation;
		progress = Mathf.Clamp01(progress);
		(enter ? m_enterAnimState : m_leaveAnimState).normalizedTime = reverse ? 1-progress : progress;
		animation.Sample();
	}
	
	/// <summary>
	/// Prevents this instance from getting removed from the scene.
	/// </summary>
	public void PreventRemoval()
	{
		// Detached from its parent, so destroying that parent no longer takes this object with it.
		transform.parent = null;
		gameObject.layer = 0;
	}
	
	/// <summary>
	/// Removes this instance from the scene.
	/// </summary>
	public void Remove()
	{
		// Destroy happens at the end of the frame, so renderers are hidden at once to avoid one
		// more visible frame.
		Hide(0);
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Stores the transform of the camera that is set to the current local position and rotation of this instance.
	/// </summary>
	public void StoreTransform()
	{ 	
		if(m_transformStorage == null)
		{
			m_transformStorage = new GameObject("TransitionTransformStorage");
			m_transformStorage.hideFlags = HideFlags.HideAndDontSave;
		}
		
		// Zeroing the local pose under the camera, then detaching, leaves the storage holding the
		// camera's world position and rotation.
		m_transformStorage.transform.parent = Camera.main.transform;
		m_transformStorage.transform.localPosition = Vector3.zero;
		m_transformStorage.transform.localRotation = Quaternion.identity;
		m_transformStorage.transform.parent = null;
		
	}
	
	/// <summary>
	/// Sets the local position and rotation of this instance to the stored transform of previous call to StoreTransform()
	/// </summary>
	public void RestoreTransform()
	{
		if(m_transformStorage != null)
		{
			Transform originalParent = transform.parent;
			// Under the storage, this object keeps its offset while the storage moves to the
			// camera pose, and then returns to its own parent.
			transform.parent = m_transformStorage.transform;
			
			if(Camera.main != null)
				m_transformStorage.transform.parent = Camera.main.transform;
			
			m_transformStorage.transform.localPosition = Vector3.zero;
			m_transformStorage.transform.localRotation = Quaternion.identity;
			
			m_transformStorage.transform.parent = null;
			transform.parent = originalParent;
		}
		else
			Debug.LogWarning("Cannot restore transform without previously storing transform!", this);		
		
	}
	
	/// <summary>
	/// Parents the stored transform to the current Transition Group element (for stability reason, as the animation doesn't ensure it won't get removed before the animation has finished playing).
	/// </summary>
	public void ParentToMenuGroup()
	{
		// Must be called after StoreTransform, because m_transformStorage is still null before
		// that.
		GameObject transitionGroup = GameObject.FindGameObjectWithTag("TransitionGroup");
		if(transitionGroup != null)
			m_transformStorage.transform.parent = transitionGroup.transform;
		else
			Debug.LogWarning("TransitionGroup not found... transition animation might be off!", this);
	}
	
	IEnumerator FadeAlpha(float time, bool fadeIn)
	{
		Component[] renderers = gameObject.GetComponentsInChildren(typeof(Renderer));
		Material[] materials = new Material[renderers.Length];
		
		float alpha = fadeIn ? 0 : 1;
		
		for(int i=0; i<renderers.Length; i++)
		{
			// Renderer.material gives each renderer its own instance, so only this object fades.
			// Only "_Color" is written.
			materials[i] = ((Renderer)renderers[i]).material;
			if(materials[i] != null)
				materials[i].SetColor("_Color", new Color(1,1,1,alpha));
		}
		
		while((fadeIn && alpha < 1.0f) || (!fadeIn && alpha > 0.0f))
		{
			// Example: time 0.5 at 60 fps changes alpha by about 0.033 per frame, which takes
			// about 30 frames.
			alpha += (Time.deltaTime/time) * (fadeIn ? 1 : -1);
			
			if(fadeIn && alpha > 1.0f)
				alpha = 1.0f;
			if(!fadeIn && alpha < 0.0f)
				alpha = 0.0f;
			
			for(int i=0; i<materials.Length; i++)
			{
				if(materials[i] != null)
					materials[i].SetColor("_Color", new Color(1,1,1,alpha));
			}
			
			yield return true;
		}
		
		if(!fadeIn)
		{
			foreach(Renderer r in renderers)
				r.enabled = false;
		}
	}
	
	void Start()
	{		
		m_enterAnimState = animation[m_enterAnimation.name];
		m_leaveAnimState = animation[m_leaveAnimation.name];
		
		// At speed 0, Play() never moves the states forward by itself. Poses change only through
		// normalizedTime and Sample until a Play method sets the speed.
		m_enterAnimState.speed = 0;
		m_leaveAnimState.speed = 0;
		m_enterAnimState.wrapMode = WrapMode.Once;
		m_leaveAnimState.wrapMode = WrapMode.Once;
		
		animation.Play();
		Hide(0);
	}
}
