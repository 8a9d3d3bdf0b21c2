/*
 * Toggles a separate particle GameObject, or plays this object's own ParticleSystem once;
 * OneShotParticles does nothing before Start caches the system or if there is none.
 */
using UnityEngine;

public class ParticleActivator : MonoBehaviour {

	public GameObject m_particleObject;
	
	private ParticleSystem m_particleSystem;
	
	// Use this for initialization
	void Start () {
		m_particleSystem = particleSystem;
	}
	
	public void ActivateParticles()
	{
		m_particleObject.SetActive(true);
	}
	
	public void DeactivateParticles()
	{
		m_particleObject.SetActive(false);
	}
	
	public void OneShotParticles()
	{
		if (m_particleSystem != null)
		{
			m_particleSystem.Play();
		}		
	}
}
