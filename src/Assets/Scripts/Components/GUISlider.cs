#define USETIMEOUT

using System.Collections;
using UnityEngine;

/// <summary>
/// This component enables GUI sliding responsiveness.
/// Changes are animated through animation curves, with audible feedback.
/// </summary>
public class GUISlider : MonoBehaviour
{
	public GameObject m_guiGroup					= null;
	public GameObject m_guiScaleGroup				= null;
	public float m_downPosition						= 0.0f;
	public float m_upPosition						= 0.5f;
	public float m_slideSpeed						= 0.1f;
	public float m_hideCompletelyOffset				= 0.5f;

	public bool m_useAutoHideTimeout				= true;
	public bool m_partialAllowed					= true;

	public bool m_isCurrentlyVisible				= true; //object visible, even if GUI is deactivated

	// [e.g] animation curve slide up / slide down with ease-in/ease-out function
	public AnimationCurve m_slideDownCurve;
	public AnimationCurve m_slideUpCurve;

	public AudioClip m_slideUpSound;
	public AudioClip m_slideDownSound;
	
	private Vector3 m_guiGroupStartPos					= Vector3.zero;
	private float m_nGuiPosition						= 1.0f;
	private Material m_spriteManagerMaterial			= null;

	private bool m_guiAside								= true;
	private bool m_guiHidden							= true;
	private float m_guiHideTimeout						= 2.0f;

	private EZScreenPlacement m_ezScreen				= null;

	private float m_guiLastTimeUsed						= 0.0f;

	private bool m_transitionActive						= true; //initially, hide all GUI elements


	private UIStateToggleBtn m_btn						= null;


	void Awake()
	{
		StageIngame.RegisterGUISlider(this);
	}

	public void Initialize()
	{
		m_ezScreen = m_guiGroup.GetComponent<EZScreenPlacement>();
		if(m_ezScreen == null)
			Debug.LogError("EZScreenPlacement not found!!");

		m_hideCompletelyOffset	*= DeviceSelector.s_GUIScale;
		this.m_downPosition 	*= DeviceSelector.s_GUIScale;
		this.m_upPosition 		*= DeviceSelector.s_GUIScale;

		GameObject arrowBtn = GameObject.FindGameObjectWithTag("BookmarkArrowButton");
		if(arrowBtn != null)
		{
			if(arrowBtn.transform.IsChildOf(transform))
				this.m_btn = arrowBtn.GetComponent(typeof(UIStateToggleBtn)) as UIStateToggleBtn;
		}
		else
		{
			if(Application.isEditor)
				Debug.LogError("No BookmarkArrow found -> Assign tag to GUI element!");
		}

		m_guiScaleGroup.transform.position += new Vector3(0, 100, 0); // Move away after getting ref

        m_transitionActive = false;
		m_guiScaleGroup.transform.localScale = Vector3.one * DeviceSelector.s_GUIScale;


    }

	public bool IsTransitionActive
	{
		get {return m_transitionActive; }
	}

	private IEnumerator GUITimeout()
	{
#if USETIMEOUT
		if(m_partialAllowed == false || m_guiHidden)
		{
			yield break;
		}
#endif

		m_guiLastTimeUsed = Time.time;

		while(m_useAutoHideTimeout)
		{
			if(m_guiLastTimeUsed + m_guiHideTimeout < Time.time && Time.time - InputManager.LastDragInput < 0.25f)
			{
                HideGUI();
				((StageIngame)GameManager.GetInstance.GetCurrentStage).SetGUI(true, this);

                if(m_btn != null)
                    m_btn.SetState(0);
                
                yield break;
			}
			yield return null;
		}
	}

	private void ShowGUI()
	{
		if(GameManager.GetInstance.GameState == GameManager.GameStates.Stage)
		{
			StopAllCoroutines();
			StartCoroutine(SlideGUI(false));
			StartCoroutine(GUITimeout());
		}
		else
		{
			Debug.LogWarning("Cannot showGUI -> wrong gameState", this);
		}
    }

	private void HideGUI()
	{
		if(GameManager.GetInstance.GameState != GameManager.GameStates.Overview)
		{
			StopAllCoroutines();
			StartCoroutine(SlideGUI(true));
		}
    }

	public void OnArrowButton()
	{
		if(!StageIngame.IsAnyGUISliderActive)
		{
			SoundManager.PlayClickSound(SoundManager.ClickSound.Ingame);
			if (this.m_guiAside)
			{
				this.ShowGUI();
				((StageIngame)GameManager.GetInstance.GetCurrentStage).SetGUI(false, this);
			}
			else
			{
				this.HideGUI();
				((StageIngame)GameManager.GetInstance.GetCurrentStage).SetGUI(true, this);
			}
		}
		else
		{
			Debug.Log("Skipped: Transition Active!");
		}
	}
	
	private IEnumerator SlideGUI(bool slide2hidden)
	{
		m_transitionActive = true;

		yield return null;
			
		if(m_ezScreen == null)
			Debug.LogError("Missing ezScreenPlacement!", this);
		
		m_ezScreen.screenPos = new Vector3(0, 0, 1);
		m_ezScreen.PositionOnScreen();
		
		float speed = m_slideSpeed;

		float downPos = 0.0f;
		float upPos = 0.0f;

		float posOffset = 0.0f;
		
		if(slide2hidden == false)
		{
			if(StageIngame.GUICamera != null)
			{
				StageIngame.GUICamera.enabled = true;
			}
			speed *= -1.0f;
		}
		
		//control animation, when hidden/not hidden
		if(m_guiHidden)
		{
            upPos = m_upPosition + m_hideCompletelyOffset;
            downPos = m_guiAside ? m_upPosition : m_downPosition;
        }
		else
		{
			//when slide down is used during menu usage switch animations
			m_guiAside = slide2hidden;
			downPos = m_downPosition;
			upPos = m_upPosition;
		}

		bool playSounds = true;

		while((m_nGuiPosition < 1.0f && Mathf.Sign(speed) > 0) ||
			  (m_nGuiPosition > 0.0f && Mathf.Sign(speed) < 0))
		{
			if(playSounds)
			{
				if(slide2hidden)
					SoundManager.PlayClip(m_slideUpSound);
				else
					SoundManager.PlayClip(m_slideDownSound);

				playSounds = false;
			}

			yield return null;
			
			m_nGuiPosition += speed * Time.deltaTime;

			if(speed > 0.0f)
			{
				posOffset = m_slideUpCurve.Evaluate(m_nGuiPosition);
			}
			else
			{
				posOffset = m_slideDownCurve.Evaluate(m_nGuiPosition);
			}
			
			posOffset = downPos + (upPos - downPos) * posOffset;
			m_guiScaleGroup.transform.localPosition = new Vector3(posOffset, 0, 0);
		}

        if(slide2hidden)
        {
            m_nGuiPosition = 1.0f;
        }
        else
        {
            m_nGuiPosition = 0.0f;
        }

        posOffset = Mathf.Lerp(downPos, upPos, m_nGuiPosition);
        m_guiScaleGroup.transform.localPosition = new Vector3(posOffset, 0, 0);
			
		StageIngame.UpdatetGUIAreas(m_guiAside);

		if(this.m_btn != null)
			this.m_btn.SetState(m_guiAside ? 0 : 1);

        if(m_guiHidden)
        {
            if(slide2hidden)
            {
                m_nGuiPosition = 1.0f;
            }
            else if(m_guiAside)
            {
                m_nGuiPosition = 1.0f;
            }
            else
            {
                m_nGuiPosition = 0.0f;
            }
        }

		if(slide2hidden == false)
			m_guiHidden = false;

		m_transitionActive = false;
		
		yield break;
	}

	public void ActivateSlider()
	{
		m_isCurrentlyVisible = true;
	}

	public void DeactivateSlider()
	{
		m_isCurrentlyVisible = false;
	}

	public void EnableGUI(bool rollout)
	{
		bool origin_pass = rollout;
		
		if(m_partialAllowed == false)
		{
			rollout = true;
		}
		
		if(m_isCurrentlyVisible)
		{
			m_guiAside = !rollout;
			ShowGUI();

			if(origin_pass)
				((StageIngame)GameManager.GetInstance.GetCurrentStage).SetGUI(false, true, this);
		}
	}

	public void DisableGUI(bool onlyRollIn)
	{
		// when GUI is already hidden, abort 
		if(m_guiHidden)
			return;

		m_guiHidden = !onlyRollIn;
		HideGUI();
	}
}
