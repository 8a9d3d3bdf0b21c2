/*
 * Rolls a credits object back and forth along one axis and fades its child renderers in and out.
 * StartCredits, allowed only from the menu state, starts a camera path move and marks the credits
 * visible. Scrolling begins only when PathComplete then calls EnableCredits, which also starts a
 * fade-in. EndCredits starts the second camera move and a fade-out, and m_scrolling clears only
 * when that fade finishes. Update moves the object only while m_scrolling is set.
 */
using UnityEngine;
using System.Collections;

public class CreditsAnimator : MonoBehaviour
{
    #region PUBLIC VARIABLES

    public enum Axis
    {
        X = 0,
        Y = 1,
        Z = 2
    }

    /*! the axis on which to roll dat credits */
    public Axis m_scrollAxis = Axis.Y;
    /*! the start position where the credits should roll from */
    public float m_startPos = 0.0f;
    /*! the stop position on which the credits should roll to */
    public float m_stopPos = 1000.0f;
    /*! the speed with which the credits roll */
    public float m_speed = 1.0f;
    /*! he speed with which the credits fade */
    public float m_fadeSpeed = 1.0f;
    /*! the speed control of the curve back */
    public AnimationCurve m_scrollSpeed;
    /*! the length of the turn back */
    public float m_flipTime = 1.5f;

    #endregion

    #region PRIVATE VARIABLES

    /*! position on the axis we are ath the moment */
    private float m_scrollPos = 0;
    /*! are the credits currently scrolling? */
    private bool m_scrolling = false;
    /*! initial position of the object/transform */
    private Vector3 m_startPosition;
    /*! are the credits visible? */
    private bool m_creditsVisible;
    /*! cachefor time reduction */
    private Transform m_transform;

    #endregion

    #region FUNCTIONS

    private void CacheComponents()
    {
        m_transform = transform;
    }

    /// <summary>
    /// get all cached components
    /// </summary>
    void Awake()
    {
        CacheComponents();
    }

	public void EnableCredits()
	{
        // Stops any fade still running so that two fades never write alpha in the same frame.
        StopAllCoroutines();

        StartCoroutine(FadeIn());

		m_scrolling = true;

		// Starts just inside the loop at its beginning for the current direction: 0.01 when moving
		// forward, 0.99 when moving backward.
		if (m_speed > 0)
		{
			m_scrollPos = 0.01f;
		}
		else
		{
			m_scrollPos = 0.99f;
		}
	}

	public void DisableCredits()
	{
        StopAllCoroutines();

        StartCoroutine(FadeOut());
	}

	/// <summary>
	/// Restarts the fade-in and scrolling only while the credits are marked visible.
	/// </summary>
	public void PathComplete()
	{
		if (m_creditsVisible)
		{
			EnableCredits();
		}
	}

    public void StartCredits()
    {
        // Needs the menu state and no scrolling, so a new start waits until a previous fade-out
        // has cleared m_scrolling.
        if (m_creditsVisible == false && m_scrolling == false && GameManager.GetInstance.GameState == GameManager.GameStates.Menu)
        {
            if(GameManager.DebugEnabled)
            {
                Debug.Log("StartCredits()");
            }

            Tracking.Instance.TrackGameState(Tracking.TrackingGameState.Credits);
            SoundManager.PlayClickSound(SoundManager.ClickSound.Menu);

            iTweenCameraAnimator.GetInstance.MoveOnPath("FlipMap", "FlipMapLookAt", false, m_flipTime, this.gameObject);

            FadeIn();
            m_creditsVisible = true;
        }
    }

    public void EndCredits()
    {
        if (GameManager.DebugEnabled)
        {
            Debug.Log("EndCredits()");
        }

        // m_scrolling is set only by EnableCredits, so this does nothing until PathComplete has
        // run.
        if (m_creditsVisible && m_scrolling)
        {
            Tracking.Instance.TrackGameState(Tracking.TrackingGameState.Menu);
            SoundManager.PlayClickSound(SoundManager.ClickSound.Menu);

            // Same path as in StartCredits, with the flag passed as true.
            iTweenCameraAnimator.GetInstance.MoveOnPath("FlipMap", "FlipMapLookAt", true, m_flipTime, this.gameObject);

            DisableCredits();
            m_creditsVisible = false;
        }
    }

    private IEnumerator FadeIn()
    {
        Component[] rnd = GetComponentsInChildren(typeof(Renderer));

        Color temp;
        foreach (Renderer r in rnd)
        {
            if (r.sharedMaterial != null)
            {
                // Writes to sharedMaterial, so every renderer that uses the same material fades as
                // well.
                temp = r.sharedMaterial.color;
                r.sharedMaterial.color = new Color(temp.r, temp.g, temp.b, 0);
                r.enabled = true;
            }
        }


        float fade = 0f;

        while (fade < 1.0f)
        {
            fade += m_fadeSpeed * Time.deltaTime;

            foreach (Renderer r in rnd)
            {
                if (r.sharedMaterial != null)
                {
                    temp = r.sharedMaterial.color;
                    r.sharedMaterial.color = new Color(temp.r, temp.g, temp.b, fade);
                }
            }
            // Yielding a plain value waits one frame.
            yield return false;
        }

        // The last step can pass 1, so alpha is pinned to exactly 1.
        fade = 1.0f;

        foreach (Renderer r in rnd)
        {
            if (r.sharedMaterial != null)
            {
                temp = r.sharedMaterial.color;
                r.sharedMaterial.color = new Color(temp.r, temp.g, temp.b, fade);
            }
        }

        yield return false;
    }

    private IEnumerator FadeOut()
    {
        Component[] rnd = GetComponentsInChildren(typeof(Renderer));

        Color temp;
        foreach (Renderer r in rnd)
        {
            if (r.sharedMaterial != null)
            {
                temp = r.sharedMaterial.color;
                r.sharedMaterial.color = new Color(temp.r, temp.g, temp.b, 1);
            }
        }

        float fade = 1f;

        while (fade > 0f)
        {
            fade -= m_fadeSpeed * Time.deltaTime;

            foreach (Renderer r in rnd)
            {
                if (r.sharedMaterial != null)
                {
                    temp = r.sharedMaterial.color;
                    r.sharedMaterial.color = new Color(temp.r, temp.g, temp.b, fade);
                }
            }
            yield return false;
        }

        // The last step can pass 0, so alpha is set to exactly 0 here.
        foreach (Renderer r in rnd)
        {
            if (r.sharedMaterial != null)
            {
                temp = r.sharedMaterial.color;
                r.sharedMaterial.color = new Color(temp.r, temp.g, temp.b, 0);
            }
            // Sits outside the null check, so this disables every renderer, even those without a
            // material.
            r.enabled = false;
        }

        // Cleared only once the fade-out has finished, which is what allows StartCredits to run
        // again.
        m_scrolling = false;

        yield return false;
    }


    #endregion

    #region UNITY_INTERFACE

    // Use this for initialization
    void Start()
    {
        m_scrolling = false;

        m_startPosition = m_transform.position;

        float initPos = 0;
        switch (m_scrollAxis)
        {
            case Axis.X:
                initPos = m_transform.position.x;
                break;
            case Axis.Y:
                initPos = m_transform.position.y;
                break;
            case Axis.Z:
                initPos = m_transform.position.z;
                break;
        }

        // Example: on the Y axis with the object at y=200, 0 and 1000 become -200 and 800, and
        // Update adds them to y=200 to give world y from 0 to 1000.
        m_startPos   = m_startPos  - initPos;
        m_stopPos    = m_stopPos   - initPos;
        // Fades the credits out and hides them at startup.
        DisableCredits();
    }

    /// <summary>
    /// Updates the scroll position.
    /// </summary>
    void Update()
    {
        if (m_scrolling)
        {
            m_scrollPos += m_speed * Time.deltaTime;

            // Wraps back to the start only when moving in that direction, so the scroll loops
            // rather than ping-pongs.
            if (m_scrollPos > 1f && m_speed > 0)
            {
                m_scrollPos = 0;
            }
            else if (m_scrollPos < 0f && m_speed < 0)
            {
                m_scrollPos = 1f;
            }

            // Mathf.Lerp clamps its factor, so curve values outside 0–1 stop at the start or stop
            // offset.
            float pos = m_scrollSpeed.Evaluate(m_scrollPos);

            switch (m_scrollAxis)
            {
                case Axis.X:
                    m_transform.position = m_startPosition + new Vector3(Mathf.Lerp(m_startPos, m_stopPos, pos), 0, 0);
                    break;
                case Axis.Y:
                    m_transform.position = m_startPosition +  new Vector3(0, Mathf.Lerp(m_startPos, m_stopPos, pos), 0);
                    break;
                case Axis.Z:
                    m_transform.position = m_startPosition +  new Vector3(0, 0, Mathf.Lerp(m_startPos, m_stopPos, pos));
                    break;
            }
        }
    }
    #endregion
}
