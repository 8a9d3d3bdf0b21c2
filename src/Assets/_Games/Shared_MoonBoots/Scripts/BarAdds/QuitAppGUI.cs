/*
 * Shows and hides a quit dialog made of this object's children, pausing the level-select GUI and
 * hiding any tutorial while it is open. ShowQuitDialog records what was visible in m_lvlVisible
 * and m_tutVisible, so CancelQuitDialog brings back only what it paused or hid. QuitApp freezes
 * time, waits a few frames and then quits.
 */
using UnityEngine;
using System.Collections;

public class QuitAppGUI : MonoBehaviour
{
    [SerializeField]
    private RegisterGUICollider m_regGUICollider = null;
    [SerializeField]
    private CheckAndShowDialog m_lvlGUI = null;

    private bool m_isVisible = false;
    private bool m_lvlVisible = false;
    private bool m_tutVisible = false;

    void Start()
    {
        CancelQuitDialog();
    }

    public void QuitApp()
    {
        StartCoroutine(QuitSequence());
    }

    /// <summary>
    /// Acts as a toggle: a second call while the dialog is open closes it instead.
    /// </summary>
    public void ShowQuitDialog()
    {
        if (m_isVisible)
        {
            CancelQuitDialog();
            return;
        }

        for (int i = 0; i < transform.childCount; ++i)
        {
            transform.GetChild(i).gameObject.SetActive(true);     
        }

        // Ugly hack: Also pause the levelselect, will fix this particular GUI later
        m_lvlVisible = m_lvlGUI.IsVisible;
        if (m_lvlVisible)
        {
            m_lvlGUI.Pause();
        }


        // Hide tutorial (if any)
        m_tutVisible = TutorialManager.HideTutorial();

        // Enable input on quit GUI
        m_regGUICollider.Enable();
        m_isVisible = true;
    }

    public void CancelQuitDialog()
    {
        // Unpause Ugly hack
        for (int i = 0; i < transform.childCount; ++i)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
        if (m_lvlVisible)
        {
            m_lvlGUI.Resume();
        }
        if (m_tutVisible)
        {
            TutorialManager.ShowTutorial();
        }



        // Disable input on quit GUI
        m_regGUICollider.Disable();
        m_isVisible = false;
    }

    private IEnumerator QuitSequence()
    {
        Time.timeScale = 0.0f;

        yield return null;
        yield return null;
        yield return null;
        yield return null;

        // Bye bye
        Application.Quit();
        
        // Application.Quit is ignored in the editor, so execution reaches here; time is restored
        // and the dialog is closed.
        yield return null;

        Time.timeScale = 1.0f;
        CancelQuitDialog();
    }
}
