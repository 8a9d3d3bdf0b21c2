/*
 * Shows a clickable minigame icon that fades in and out and sways in place. The UpdateAnimation
 * coroutine moves m_alpha according to m_state and writes it to the material colour each frame.
 * IdleAnimation rocks the icon around its starting pose. A play call launches the target minigame
 * only while the icon is visible or fading in. HideAndDisable and ShowAndEnable toggle two
 * independent flags, global and local. Showing needs both flags, the manager enabled and a stored
 * unlock level; hiding also disables the clickable collider. Both coroutines are started and
 * stopped by name.
 */
using System;
using UnityEngine;
using System.Collections;

[AddComponentMenu("Interaction/MiniGame Launcher")]
public class InteractableMiniGameLauncher : Interactable
{
    private const string c_iconPath = "Textures/minigameIcon";
    private static Texture2D s_icon;

    public enum VisibilityState
    {
        Hidden,
        FadeIn,
        Visible,
        FadeOut
    }

    public float m_alpha;
    public MiniGamePlaceholder m_targetGame;
    public int m_launchParameter;

    private VisibilityState m_state = VisibilityState.Hidden;
    private Renderer m_renderer;
    private Material m_material;
    private Camera m_cam;
    private Collider m_clickableCollider;

    private Vector3 m_startPos;
    private Quaternion m_startRot;

    private bool m_globalPriorityEnabled = true;
    private bool m_localPriorityEnabled = true;

    /// <summary>
    /// At 1.5 alpha per second, a full fade from 0 to 1 takes about 0.67 seconds.
    /// </summary>
    private static float c_fadeSpeed = 1.5f;

    private void CacheComponents()
    {
        m_renderer = renderer;
        // Reading renderer.material gives this object its own material copy, so alpha changes do
        // not affect other launchers.
        m_material = m_renderer.material;
        m_material.hideFlags = HideFlags.DontSave;

        // The click collider is looked up among the parent's children, so the launcher needs a
        // parent holding an InteractorClickableObject.
        var clickableAreaComponent = transform.parent.GetComponentInChildren<InteractorClickableObject>();
        m_clickableCollider = clickableAreaComponent.GetComponent<Collider>();
    }

    protected override void OnAwake()
    {
        CacheComponents();
        s_icon = Resources.Load(c_iconPath, typeof (Texture2D)) as Texture2D;

        if (renderer != null)
        {
            renderer.sharedMaterial.mainTexture = s_icon;
            renderer.sharedMaterial.hideFlags = HideFlags.DontSave;
        }

        // When the manager is disabled at wake, the icon fades from its inspector alpha down to 0
        // and ends Hidden.
        m_state = MiniGameManager.Enabled ? VisibilityState.FadeIn : VisibilityState.FadeOut;
        StartCoroutine("UpdateAnimation");
        base.OnAwake();
    }

    void Start()
    {
        m_startPos = transform.position;
        m_startRot = transform.rotation;

        StartCoroutine("IdleAnimation");
    }

    public override void InteractablePlay(int param, int traceDepth)
    {
        // FadeIn counts as launchable, so a tap while the icon is still appearing works.
        if (m_state == VisibilityState.Visible || m_state == VisibilityState.FadeIn)
        {
            // The launch parameter is stored statically before StartMiniGame, so the game can read
            // it.
            MiniGame.s_launchParameter = m_launchParameter;
            MiniGameManager.StartMiniGame(m_targetGame.m_minigameID);

            base.InteractablePlay(param, traceDepth);
        }
        else
        {
            Debug.Log("Cannot start minigame... wrong state!");
        }
    }

    public override void InteractableStop(int traceDepth)
    {
        base.InteractableStop(traceDepth);
    }

    public override void InteractableReset(int traceDepth)
    {
        base.InteractableReset(traceDepth);
    }

    public void HideAndDisable(bool globalPriority)
    {
        if (globalPriority)
        {
            m_globalPriorityEnabled = false;
        }
        else
        {
            m_localPriorityEnabled = false;
        }
        
        // A Hidden icon stays Hidden and a fading-out one keeps fading; only visible states switch
        // to FadeOut.
        if (m_state == VisibilityState.Visible || m_state == VisibilityState.FadeIn)
        {
            m_state = VisibilityState.FadeOut;
        }

        if (m_clickableCollider != null)
        {
            m_clickableCollider.enabled = false;
        }
        else
        {
            Debug.LogWarning("Unable to disable clickArea, because it's null");
        }
        // Restarting by name leaves a single UpdateAnimation running, even when the earlier one
        // already ended on Hidden.
        StopCoroutine("UpdateAnimation");
        StartCoroutine("UpdateAnimation");
    }

    public void ShowAndEnable(bool globalPriority)
    {
        if (globalPriority)
        {
            m_globalPriorityEnabled = true;
        }
        else
        {
            m_localPriorityEnabled = true;
        }

        // A missing key counts as 0; for example, parameter 2 appears only once the stored unlock
        // level is at least 2.
        bool isCorrectLevel = m_launchParameter <= PlayerPrefs.GetInt(m_targetGame.m_minigameID + "_unlockLevel", 0);
        // Both flags must be true, so a show with local priority does not undo a hide with global
        // priority.
        if (MiniGameManager.Enabled && isCorrectLevel && m_globalPriorityEnabled && m_localPriorityEnabled)
        {
            if (m_state == VisibilityState.FadeOut || m_state == VisibilityState.Hidden)
            {
                m_state = VisibilityState.FadeIn;
            }
            StopCoroutine("UpdateAnimation");
            // IdleAnimation is restarted too, because UpdateAnimation calls StopAllCoroutines on
            // reaching Hidden, and that stops the idle loop as well.
            StopCoroutine("IdleAnimation");
            StartCoroutine("UpdateAnimation");
            StartCoroutine("IdleAnimation");

            if (m_clickableCollider != null)
            {
                m_clickableCollider.enabled = true;
            }
            else
            {
                Debug.LogWarning("Unable to disable clickArea, because it's null");
            }
        }
    }
    
    private IEnumerator IdleAnimation()
    {
        // A random phase between 0 and about π keeps several launchers from bobbing in sync.
        float timeOffsetA = UnityEngine.Random.Range(0, 3.14f);

        while (true)
        {
            // Resetting to the start pose every frame stops the rotation and translation from
            // building up over time.
            transform.position = m_startPos;
            transform.rotation = m_startRot;
            // Tilts up to 4 degrees each way about the z axis, around a point 0.25 units below,
            // then bobs up to 0.06 units vertically.
            transform.RotateAround(transform.position - Vector3.up*0.25f, Vector3.forward, Mathf.Sin((Time.time + timeOffsetA)*5.8f)*4);
            transform.Translate(Vector3.up * Mathf.Sin((Time.time + timeOffsetA) * 3.14f) * 0.06f);
            yield return null;
        }
    }

    private IEnumerator UpdateAnimation()
    {
        // The Visible state keeps the loop alive without changing alpha, so a later FadeOut set by
        // HideAndDisable takes effect.
        while (m_state != VisibilityState.Hidden)
        {
            switch (m_state)
            {
                case VisibilityState.Visible:
                    break;

                case VisibilityState.FadeIn:
                    m_alpha += Time.deltaTime*c_fadeSpeed;
                    if (m_alpha >= 1)
                    {
                        m_alpha = 1;
                        m_state = VisibilityState.Visible;
                    }
                    break;

                case VisibilityState.FadeOut:
                    m_alpha -= Time.deltaTime*c_fadeSpeed;
                    if (m_alpha <= 0)
                    {
                        m_alpha = 0;
                        m_state = VisibilityState.Hidden;
                    }
                    break;
            }
            m_material.color = new Color(1, 1, 1, m_alpha);
            yield return null;
        }

        // This also ends IdleAnimation, so a hidden icon stops moving until ShowAndEnable restarts
        // both coroutines.
        StopAllCoroutines();
    }
}
