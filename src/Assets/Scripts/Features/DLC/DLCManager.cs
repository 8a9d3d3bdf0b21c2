/*
 * Slides a DLC panel and a close button in and out with coroutines that drive their local x
 * positions along animation curves. Showing hides the stage GUI and disables input. Hiding
 * restores input and re-enables the stage GUI midway through the panel's exit. Both entry points
 * stop all running coroutines first, so a show and a hide never animate at once. Start must run
 * before either call, because it scales the close-button range and parks the panel inactive.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class DLCManager : MonoBehaviour
{
	private const string c_resourcePath = "DlcGUI/";
	private const string c_fileNamePrefix = "dlc_";

	public GameObject m_closeButtonGrp;

	public GameObject m_closeButtonZeroGrp;
	public AnimationCurve m_closeButtonIn;
	public AnimationCurve m_closeButtonOut;
	/// <summary>
	/// Reciprocal of the animation duration: progress grows by deltaTime times this value, so 1.0
	/// gives one second and 2.0 gives half a second.
	/// </summary>
	public float m_invCloseButtonTime = 1.0f;
	public float m_closeButtonRange = 5.6f; // I put these because EzPlacement screenPos not wokring for me after .5 scale applied

	public GameObject m_DLCScreenGrp;
	public AnimationCurve m_DLCScreenIn;
	public AnimationCurve m_DLCScreenOut;
	public float m_invDLCScreenTime = 1.0f;
	public float m_DLCScreenRange = 5.6f;

	public StageIngame m_Stage;

	EZScreenPlacement m_ezScreenCloseButton;
	EZScreenPlacement m_ezScreenDLCScreen;

	public void ShowDLCScreen()
	{
		if (StageIngame.IsAnyGUISliderActive)
			return;

		// The stage is looked up again only when it is unset; it is needed below and in the hide
		// animation.
		if (m_Stage == null) m_Stage = GameManager.GetInstance.GetCurrentStage as StageIngame;
		if (!InputManager.GetInstance().m_inputEnabled)
		{
			return;
		}

		Tracking.Instance.TrackOpenDLCMenu();
		Tracking.Instance.TrackGameState(Tracking.TrackingGameState.DLC);

		SoundManager.PlayClickSound(SoundManager.ClickSound.Menu);

		m_Stage.SetGUI(false);

		// Cancels any half-finished show or hide before new animations write the same positions.
		StopAllCoroutines();
		StartCoroutine("AnimateDLCScreen", true);
		StartCoroutine("AnimateCloseButton", true);
		InputManager.GetInstance().DisableInput();
	}

	public void HideDLCScreen()
	{
		if (StageIngame.IsAnyGUISliderActive) return;

		Tracking.Instance.TrackGameState(Tracking.TrackingGameState.Menu);
		SoundManager.PlayClickSound(SoundManager.ClickSound.Ingame);

		StopAllCoroutines();
		StartCoroutine("AnimateDLCScreen", false);
		StartCoroutine("AnimateCloseButton", false);
		// With a minigame running, the first argument is false and the second follows whether that
		// game locks the screen.
		if (MiniGameManager.CurrentGame != null)
		{
			InputManager.GetInstance().EnableInput(false, !MiniGameManager.CurrentGame.GameHasLockedScreen());
		}
		else
		{
			InputManager.GetInstance().EnableInput(true, true);
		}
	}

	/// <summary>
	/// The panel is activated before moving in and deactivated only after moving out. It waits 0.3
	/// seconds in both directions.
	/// </summary>
	IEnumerator AnimateDLCScreen(bool show)
	{
		if (show)
			m_DLCScreenGrp.transform.localPosition = new Vector3(300, 0, 20);

		if (show)
			SetChildStatus(true);

		yield return new WaitForSeconds(show ? 0.3f : 0.3f);

		float progress = 0.0f;
		float xPos = 0.0f;
		bool callGUI = true;
		while (progress < 1.0f)
		{
			progress += Time.deltaTime * m_invDLCScreenTime;
			if (show)
				xPos = m_DLCScreenIn.Evaluate(progress) * -m_DLCScreenRange;
			else
			{
				xPos = m_DLCScreenOut.Evaluate(progress) * -m_DLCScreenRange;
				// The stage GUI returns only once, when the exit animation passes halfway.
				if (callGUI && progress > 0.5f)
				{
					callGUI = false;
					m_Stage.SetGUI(true);
				}
			}

			m_DLCScreenGrp.transform.localPosition = new Vector3(xPos, 0.0f, 20.0f);

			yield return null;
		}

		// The last loop step can push progress past 1, so the final position is snapped to the
		// curve's end value.
		if (show)
			xPos = m_DLCScreenIn.Evaluate(1.0f) * -m_DLCScreenRange;
		else
			xPos = m_DLCScreenOut.Evaluate(1.0f) * -m_DLCScreenRange;

		m_DLCScreenGrp.transform.localPosition = new Vector3(xPos, 0.0f, 20.0f);

		if (!show)
		{
			SetChildStatus(false);
		}
	}

	IEnumerator AnimateCloseButton(bool show)
	{
		// On show, the button waits 0.8 seconds so it arrives after the panel has started moving;
		// on hide it leaves at once.
		yield return new WaitForSeconds(show ? 0.8f : 0.0f);

		float progress = 0.0f;
		float xPos = 0.0f;
		while (progress < 1.0f)
		{
			progress += Time.deltaTime * m_invCloseButtonTime;
			if (show)
				xPos = m_closeButtonIn.Evaluate(progress) * m_closeButtonRange;
			else
				xPos = m_closeButtonOut.Evaluate(progress) * m_closeButtonRange;

			m_closeButtonZeroGrp.transform.localPosition = new Vector3(xPos, 0.0f, 0.0f);

			yield return null;
		}

		if (show)
			xPos = m_closeButtonIn.Evaluate(1.0f) * m_closeButtonRange;
		else
			xPos = m_closeButtonOut.Evaluate(1.0f) * m_closeButtonRange;

		m_closeButtonZeroGrp.transform.localPosition = new Vector3(xPos, 0.0f, 0.0f);
	}

	void SetChildStatus(bool status)
	{
		m_DLCScreenGrp.SetActive(status);
	}
	
	void Start ()
	{
		m_ezScreenCloseButton = m_closeButtonGrp.GetComponent(typeof(EZScreenPlacement)) as EZScreenPlacement;
		m_ezScreenCloseButton.screenPos = new Vector3(m_closeButtonRange, 0.0f, 1.0f);
		m_ezScreenCloseButton.PositionOnScreen();

		m_ezScreenDLCScreen = m_DLCScreenGrp.GetComponent(typeof(EZScreenPlacement)) as EZScreenPlacement;
		m_ezScreenDLCScreen.screenPos = new Vector3(-m_DLCScreenRange, 0.0f, 1.0f);
		m_ezScreenDLCScreen.PositionOnScreen();

		if (m_ezScreenDLCScreen == null || m_ezScreenCloseButton == null )
		{
			Debug.LogError("An EZScreenPlacement not found!!");
		}

		m_Stage = GameManager.GetInstance.GetCurrentStage as StageIngame;

		// The scaling happens after the placement above. Later animations use the scaled value,
		// e.g. 5.6 × 0.5 = 2.8. The panel range is not scaled.
		m_closeButtonRange = m_closeButtonRange * DeviceSelector.s_GUIScale;
		m_closeButtonZeroGrp.transform.localPosition = new Vector3(m_closeButtonRange, 0.0f, 0.0f);

		m_closeButtonZeroGrp.transform.localScale = Vector3.one * DeviceSelector.s_GUIScale;
		SetChildStatus(false);
	}
}
