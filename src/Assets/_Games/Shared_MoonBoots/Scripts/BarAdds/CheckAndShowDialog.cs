using UnityEngine;

/// <summary>
/// Checks the license (Google Play LVL) on start, tracks the result and shows the license dialog (child objects)
/// when the game is not licensed; while shown, its GUI collider keeps the game's input out. Can be paused while another
/// dialog is open (QuitAppGUI).
/// </summary>
public class CheckAndShowDialog : MonoBehaviour
{
    [SerializeField]
    private RegisterGUICollider m_regGUICollider = null;

    private bool m_isVisible = false;
    private bool m_isPaused = false;

    public bool IsVisible
    {
        get { return m_isVisible && !m_isPaused; }
    }

    void Start()
    {
        ShowDialog(false);

        int licenseCode = LicenseChecker.CheckAccess();
        if (licenseCode != LicenseChecker.LICENSED)
        {
            Debug.LogWarning("License check: not licensed (" + licenseCode + ")", this);
            m_isVisible = true;
            ShowDialog(!m_isPaused);
        }

        PlayerManager.TrackLevelCheck(licenseCode);
    }

    /// <summary>
    /// Hides the dialog while another dialog is open
    /// </summary>
    public void Pause()
    {
        m_isPaused = true;
        ShowDialog(false);
    }

    /// <summary>
    /// Shows the dialog again (if it was visible before pausing)
    /// </summary>
    public void Resume()
    {
        m_isPaused = false;
        ShowDialog(m_isVisible);
    }

    private void ShowDialog(bool show)
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            transform.GetChild(i).gameObject.SetActive(show);
        }

        // Input on the dialog only while it shows
        if (show)
        {
            m_regGUICollider.Enable();
        }
        else
        {
            m_regGUICollider.Disable();
        }
    }
}
