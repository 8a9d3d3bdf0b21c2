/*
 * A button on the overview map whose texture shows the stage's state: normal, visited or disabled.
 * A press shows the pushed texture for at least s_minimumPushedTime seconds and until release.
 * Start reads the stage state from PlayerManager and records the default state when none is
 * stored. It also forces WhilePressed mode, so Activate and Deactivate track the button being
 * held. Stage loading on release is reached only with m_debug set.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Collections;

[AddComponentMenu("Interaction/-> Map Item")]
/// <summary>
/// This Interactor deals with the default map in the overview.
/// </summary>
public class InteractorMapItem : Interactor
{
    /// <summary>
    /// Static, so every map item shares one minimum display time.
    /// </summary>
    public static float s_minimumPushedTime = 0.2f;   



    public Texture2D m_texNormal;
    public Texture2D m_texPushed;
    public Texture2D m_texDisabled;
    public Texture2D m_texVisited;

    public GameObject m_targetObject;
    public string m_stageName;
    public Transition m_transitionObject;
    public PlayerManager.StageState m_defaultStageState;

    private PlayerManager.StageState m_stageState;
    /// <summary>
    /// m_pushedState follows the real button; m_pushedGfxState keeps the pushed texture until the
    /// timeout coroutine clears it.
    /// </summary>
    private bool m_pushedState = false;
    private bool m_pushedGfxState = false;

    public bool m_debug = false;

    /// <summary>
    /// The pushed texture overrides the stage state. A state with no case here leaves the current
    /// texture unchanged.
    /// </summary>
    private void SetTexture()
    {
        if (m_pushedGfxState)
        {
            m_targetObject.renderer.material.SetTexture("_MainTex", m_texPushed);
        }
        else
        {
            switch (m_stageState)
            {
                case PlayerManager.StageState.normal:
                    m_targetObject.renderer.material.SetTexture("_MainTex", m_texNormal);
                    break;

                case PlayerManager.StageState.visited:
                    m_targetObject.renderer.material.SetTexture("_MainTex", m_texVisited);
                    break;

                case PlayerManager.StageState.disabled:
                    m_targetObject.renderer.material.SetTexture("_MainTex", m_texDisabled);
                    break;
            }
        }
    }

    /// <summary>
    /// With 0.2: a 0.05 s tap keeps the pushed texture for 0.2 s, and a 1 s hold keeps it until
    /// release, checked once per frame.
    /// </summary>
    private System.Collections.IEnumerator PushedStateTimeout()
    {
        yield return new WaitForSeconds(s_minimumPushedTime);

        while (m_pushedState)
        {
            // nop
            yield return true;
        }

        m_pushedGfxState = false;
        SetTexture();
    }

    protected override void Activate()
    {
        if (m_stageState != PlayerManager.StageState.disabled)
        {
            m_pushedState = true;
            m_pushedGfxState = true;

            // Stopping by name and starting again restarts the minimum time on each new press
            // instead of running two timeouts.
            StopCoroutine("PushedStateTimeout");
            StartCoroutine("PushedStateTimeout");

            SetTexture();
        }
    }

    protected override void Deactivate(bool directHit)
    {
        m_pushedState = false;

        // m_pushedGfxState is still true here, so the pushed texture stays until
        // PushedStateTimeout clears it.
        SetTexture();

        // Needs a direct hit on an enabled stage, and the stage change itself runs only when
        // m_debug is set.
        if (m_stageState != PlayerManager.StageState.disabled && directHit)
        {
            // load project level for stage

            if (m_debug)
            {
                GameManager.GetInstance.GotoStage(m_stageName, m_transitionObject);
            }
        }
    }

    protected override bool Drag()
    {
        return false;
    }

    private void Start()
    {
        if (collider == null)
        {
            Debug.LogError("Interactor without collider found... clicks wont be detected!", this);
        }

        // A missing renderer or material disables the component and skips the texture setup below.
        if (m_targetObject.renderer != null)
        {
            if (!m_targetObject.renderer.material)
            {
                Debug.LogError("No material attached! Stopping InteractorMapItem", this);

                enabled = false;
            }
        }
        else
        {
            Debug.LogError("No targetRenderer specified! Stopping InteractorMapItem", this);

            enabled = false;
        }

        // Get the current state of the stage and set the button gfx
        if (!PlayerManager.GetInstance.GetStageState(m_stageName, out m_stageState))
        {
            m_stageState = m_defaultStageState;

            // Prepare the stage entry
            PlayerManager.GetInstance.SetStageState(m_stageName, m_stageState);
        }

        //we don't need pressed state, we want to use the real mouse button state
        m_triggerMode = TriggerMode.WhilePressed;

        if (enabled)
        {
            SetTexture();
        }
    }
}
