/*
 * Lets a developer scrub an enter animation by hand and play enter or leave clips with sound.
 * Start looks up both animation states, freezes them at speed zero with Once wrap mode, and poses
 * the enter clip at its start. Each frame, Update moves a progress value with the arrow keys and
 * samples the enter clip at that point. The Prepare methods pose one clip at its starting end, and
 * the Play methods also run it in the direction set by its reverse flag.
 */
using UnityEngine;

public class AnimTest : MonoBehaviour {
    public AnimationClip m_enterAnimation;
    public bool m_reverseEnterAnimation;
    public AnimationClip m_leaveAnimation;
    public bool m_reverseLeaveAnimation;

    public AudioClip m_enterClip;
    public AudioClip m_leaveClip;

    private GameObject m_transformStorage;
    private AnimationState m_enterAnimState;
    private AnimationState m_leaveAnimState;

	private float progress;

	// Use this for initialization
	void Start () {
        // retrieve animation states
        m_enterAnimState = animation[m_enterAnimation.name];
        m_leaveAnimState = animation[m_leaveAnimation.name];

        // reset manual control
        m_enterAnimState.speed = 0.0f;
        m_leaveAnimState.speed = 0.0f;
        m_enterAnimState.wrapMode = WrapMode.Once;
        m_leaveAnimState.wrapMode = WrapMode.Once;


        animation.Play();

        // The enter clip is posed by default, so scrubbing from the arrow keys starts from a
        // matching pose.
        PrepareEnterAnimation();
	}
	// Update is called once per frame
	void Update () {
        float prevFrame = progress;
        if(Input.GetKey(KeyCode.UpArrow))
        {
			// At 0.25 per second, holding a key sweeps the full 0 to 1 range in four seconds.
			progress += Time.deltaTime * 0.25f;
        }
        if(Input.GetKey(KeyCode.DownArrow))
        {
			progress -= Time.deltaTime * 0.25f;
        }
        // Resamples only when a key changed progress; clamping after the step turns an overshoot
        // such as 0.98 + 0.05 into 1.
        if(prevFrame != progress)
        {
			progress = Mathf.Clamp01(progress);
            SetProgress(progress);
        }
	}
    public void PrepareEnterAnimation()
    {
        m_enterAnimState.enabled = true;
        m_leaveAnimState.enabled = false;
        // A reversed clip starts from its end at normalizedTime 1; Sample applies that pose
        // without advancing time.
        m_enterAnimState.normalizedTime = m_reverseEnterAnimation ? 1f : 0f;

        animation.Sample();
    }
    public void PrepareLeaveAnimation()
    {
        m_enterAnimState.enabled = false;
        m_leaveAnimState.enabled = true;
        m_leaveAnimState.normalizedTime = m_reverseLeaveAnimation ? 1f : 0f;
        m_leaveAnimState.speed = m_reverseLeaveAnimation ? -1f : 1f;

        animation.Sample();
    }
    public void PlayEnterAnimation()
    {
        m_enterAnimState.enabled = true;
        m_leaveAnimState.enabled = false;
        m_enterAnimState.normalizedTime = m_reverseEnterAnimation ? 1f : 0f;
        m_enterAnimState.speed = m_reverseEnterAnimation ? -1f : 1f;
        animation.Play();

        if(m_enterClip != null)
            SoundManager.PlayClip(m_enterClip);
    }
    public void PlayLeaveAnimation()
    {
        m_enterAnimState.enabled = false;
        m_leaveAnimState.enabled = true;
        m_leaveAnimState.normalizedTime = m_reverseLeaveAnimation ? 1f : 0f;
        m_leaveAnimState.speed = m_reverseLeaveAnimation ? -1f : 1f;
        animation.Play();

        if(m_leaveClip != null)
            SoundManager.PlayClip(m_leaveClip);
    }
    public void SetProgress(float progress)
    {
        // This always drives the enter clip, whichever state is currently enabled.
        animation[m_enterAnimation.name].normalizedTime = progress;
        animation.Sample();
    }
}
