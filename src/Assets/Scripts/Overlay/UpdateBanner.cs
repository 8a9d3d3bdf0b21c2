/*
 * Keeps an update banner hidden and unclickable until the player manager's update check finishes,
 * then shows it if an update is available or destroys its object. A debug flag forces it visible
 * in debug builds, and a click opens the manager's update page.
 */
using UnityEngine;
using System.Collections;

public class UpdateBanner : MonoBehaviour {
	
	public bool m_debugShow;
	
	// Use this for initialization
	void Start () {
		renderer.enabled = false;
		collider.enabled = false;
		StartCoroutine(WaitForUpdateCheck());
	}
	
	public void UpdateClicked(){
		PlayerManager.GetInstance.GotoUpdatePage();
	}
	
	private IEnumerator WaitForUpdateCheck(){
		yield return null;
		
		if(m_debugShow && Debug.isDebugBuild) {
			renderer.enabled = true;
			collider.enabled = true;
			yield break;
		}
		
		while(PlayerManager.GetInstance.UpdateChecked == PlayerManager.UpdateCheck.NotChecked){
			Debug.Log("Waitloop");
			yield return null;
		}
		
		Debug.Log("Update checked... " + PlayerManager.GetInstance.UpdateChecked + " -> Available: " + PlayerManager.GetInstance.UpdateAvailable);
		
		// A finished check that is not Checked, or finds no update, also destroys the banner.
		if(PlayerManager.GetInstance.UpdateChecked == PlayerManager.UpdateCheck.Checked && PlayerManager.GetInstance.UpdateAvailable){
			renderer.enabled = true;
			collider.enabled = true;
		}else{//no update available
			Destroy(this.gameObject);
		}
	}
}
