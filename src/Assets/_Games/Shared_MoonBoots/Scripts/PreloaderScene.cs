using UnityEngine;
using System.Collections;

/// <summary>
/// On Android, confirms the main expansion (OBB) file is present before loading scene index 1.
/// </summary>
public class PreloaderScene : MonoBehaviour {

	#region private enums
	private enum ExpansionStatus
	{
		INITIAL,
		NO_ANDROID_DEVICE,
		NO_STORAGE,
		EXTERNAL_DOWNLOAD,
		READY,
		FAILED
	}
	#endregion private enums

    //main params
	#region serialized params
	[SerializeField]
	private bool m_googlePlayOBBCheck = true;
	#endregion serialized params

	#region private params
	private ExpansionStatus m_status;
	private int m_retryCount;
	private bool m_success = true;
	#endregion private params

	/// <summary>
	/// The coroutine load scene without legacy 
	/// </summary>
	/// <returns>The scene without legacy.</returns>
	private IEnumerator Start()
	{
        if (m_googlePlayOBBCheck)
        {
            m_retryCount = 0;
            m_success = false;
            if (!GooglePlayDownloader.RunningOnAndroid())
            {
                // Not on Android device
                m_status = ExpansionStatus.NO_ANDROID_DEVICE;
                m_success = true;

                // go directly to loading scene
                Application.LoadLevel(1);
                yield break;
            }

            string expPath = GooglePlayDownloader.GetExpansionFilePath();

            // Without storage, no retry happens. Scene 1 still loads with m_success false, so
            // OnDisable reports 9999.
            if (expPath == null)
            {
                m_status = ExpansionStatus.NO_STORAGE;
            }
            else
            {
                //normally this shouldn't take that long
                m_status = ExpansionStatus.EXTERNAL_DOWNLOAD;
                string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);

                //trying to get from google api (not in cache, if cache was removed..)
                while (mainPath == null)
                {
                    // Polls every 0.5 s and quits once more than 5 polls have failed, about 3 s in
                    // total.
                    if (m_retryCount > 5)	//quit after 5 retries..
                    {
                        Tracking.Instance.TrackGooglePlayDownload(m_retryCount);
                        Application.Quit();
                    }

                    yield return new WaitForSeconds(0.5f);
                    mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);	//not in cache

                    if (mainPath == null)
                    {
                        ++m_retryCount;
                        // After each failed poll, a new fetch is requested before the next wait.
                        GooglePlayDownloader.FetchOBB();	//will send a new OBB request to check on google for the current OBB
                    }
                }

                m_success = !(mainPath == null);

                Tracking.Instance.TrackGooglePlayDownload(m_retryCount);
                m_status = ExpansionStatus.READY;
            }
        }

		//go to loading scene
		Application.LoadLevel(1);

		yield break;
	}

	/// <summary>
	/// Raises the GU event.
	/// </summary>
	private void OnGUI()
	{
		// Only NO_STORAGE and FAILED show a message; every other status draws nothing.
		switch (m_status) {
		case ExpansionStatus.NO_STORAGE:
			{
				GUI.Label(new Rect(10, 10, Screen.width-10, 20), "External storage is not available!");
			}
			break;
		case ExpansionStatus.FAILED:
			GUI.Label(new Rect(10, 10, Screen.width-10, 20), "Download failed for unknown reason, please retry, reinstall or contact support!");
			break;
		}
	}

	/// <summary>
	/// this method end, track if something was wrong. 
	/// </summary>
	private void OnDisable()
	{
		// 9999 is tracked when the expansion file was never confirmed.
		if (!m_success)
		{
			Tracking.Instance.TrackGooglePlayDownload(9999);
		}
	}
}
