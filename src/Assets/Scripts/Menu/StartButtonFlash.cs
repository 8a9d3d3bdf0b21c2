/*
 * Replays the first animation of the attached PackedSprite at random intervals while the game is
 * in the menu state.
 */
using UnityEngine;
using System.Collections;

public class StartButtonFlash : MonoBehaviour
{
	/*
	 * configuration
	 */
	public float m_minTime = 5f;
	public float m_maxTime = 8f;
	
	/*
	 * private variables
	 */
	private PackedSprite ps;
	
	void Start()
	{
		ps = GetComponent(typeof(PackedSprite)) as PackedSprite;
		
		if(ps == null)
		{
			Debug.LogError("No packedSprite to flash... ;)");
			enabled = false;
			return;
		}
		
		StartCoroutine(RandomFlash());
	}
	
	IEnumerator RandomFlash()
	{
		while(true)
		{
			while (GameManager.GetInstance.GameState != GameManager.GameStates.Menu)
			{
				yield return null;
			}
			
			ps.PlayAnim(0);
			
			// The float Random.Range picks any delay between m_minTime and m_maxTime, e.g. 5 to 8
			// seconds; the menu state is checked again only after that wait.
			yield return new WaitForSeconds(Random.Range(m_minTime, m_maxTime));
		}
	}
}
