/*
 * Scales transforms uniformly along short curves built from their current x scale (pop in, pop
 * out, bounce), run as coroutines on one hidden helper object created on first use. Each public
 * call builds an AnimationCurve over normalized time 0 to 1 and starts AnimScale, which samples it
 * every frame and then applies the curve's end value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SimpleAnimations : MonoBehaviour {
	
	static SimpleAnimations s_instance;

	static void FindInstance () {
		if ( s_instance == null )
		{
			GameObject go = new GameObject("SimpleAnimationHelper");
			// HideAndDontSave keeps the helper out of the hierarchy and stops it being destroyed
			// on scene loads.
			go.hideFlags = HideFlags.HideAndDontSave;
         s_instance = go.AddComponent<SimpleAnimations>();
		}
	}
	
	IEnumerator AnimScale(Transform t, float time, AnimationCurve c)
	{	
		float scale = 0f;
		float animTime = 0f;
		while (animTime < time)
		{
			// Ends quietly if the transform was destroyed mid-animation.
			if(t == null)
				yield break;
			scale = c.Evaluate(animTime/time);
			// Sets all three axes from one value, so a non-uniform scale becomes uniform.
			t.localScale = Vector3.one*scale;
			yield return null;
			animTime += Time.deltaTime;
		}
		
		if(t != null)
			t.localScale = Vector3.one*c.Evaluate(1);
		
		yield break;

	}
		
	public static void PloppIn(Transform t, float time)
	{
		FindInstance();
		AnimationCurve c = new AnimationCurve();
		
		c.AddKey(new Keyframe(0, 0, 0, 1));
		// Overshoots to 1.2 times the starting x scale at 80% of the time, then settles back; an x
		// of 2 peaks at 2.4.
		c.AddKey(new Keyframe(0.8f, 1.2f*t.localScale.x, 0, 0));
		c.AddKey(new Keyframe(1, 1*t.localScale.x, 0, 0));
		s_instance.StartCoroutine(s_instance.AnimScale( t , time, c));
	}
	
	public static void PloppOut(Transform t, float time)
	{
		FindInstance();
		AnimationCurve c = new AnimationCurve();
		c.AddKey(new Keyframe(0, 1*t.localScale.x, 0, 0));
		c.AddKey(new Keyframe(0.2f, 1.2f*t.localScale.x, 0, 0));
		c.AddKey(new Keyframe(1, 0, 0, 1));
		s_instance.StartCoroutine(s_instance.AnimScale( t , time, c));
	}
	
	public static void Bounce(Transform t, float time)
	{
		Bounce(t, time, 1);
	}

	public static void Bounce(Transform t, float time,float scale)
	{
		FindInstance();
		AnimationCurve c = new AnimationCurve();
		c.AddKey(new Keyframe(0, t.localScale.x, 0, 0));
		// With scale 1 and x of 1, the curve rises to 1.2 at a third, dips to 0.95 at two thirds
		// and ends at 1.
		c.AddKey(new Keyframe(0.33f, (0.2f*scale+1)*t.localScale.x, 0, 0));
		c.AddKey(new Keyframe(0.67f, (-0.05f*scale+1)*t.localScale.x, 0, 0));
		c.AddKey(new Keyframe(1, t.localScale.x, 0, 0));
		s_instance.StartCoroutine(s_instance.AnimScale( t , time, c));
	}
}
