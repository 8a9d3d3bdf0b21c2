/*
 * Adds a spring bounce interactable whose play, stop and reset overrides do nothing, so triggering
 * it has no effect.
 */
using UnityEngine;

[AddComponentMenu("Interaction/Spring Bounce")]
public class InteractableSpringBouncer : Interactable {

	public float m_maxDistance = 1.25f;
	
	private float m_minXAngleRad = 0;
	private float m_maxXAngleRad = 0;
	private float m_minYAngleRad = 0;
	private float m_maxYAngleRad = 0;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	
	public override void InteractablePlay (int param, int traceDepth) {
	}

	public override void InteractableStop (int traceDepth) {
	}

	public override void InteractableReset(int traceDepth) {
	}
}
