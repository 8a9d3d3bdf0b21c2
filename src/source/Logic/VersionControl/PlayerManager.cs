/*
 * Keeps the player's persistent data and the app's version state on a single component. Stage
 * states, the start count, the sound setting and the chosen language are stored in PlayerPrefs
 * under string keys. Awake sets the localization index from a checksum of the bundled strings
 * asset and counts the start. It then registers the singleton, clears the asset bundle cache and
 * launches CheckAppVersion. That coroutine downloads a version list, parses the line for
 * m_langVersion and compares it with m_mainVersion and m_subVersion. Callers read UpdateAvailable
 * and UpdateChecked, and may open the store with GotoUpdatePage.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class PlayerManager : MonoBehaviour {

	public enum StageState {
		normal,
		disabled,
		visited
	}

	/// <summary>
	/// NotChecked is held from Awake until the version coroutine ends, after which the status is
	/// either Checked or Error.
	/// </summary>
	public enum UpdateCheck {
		NotChecked = 0,
		Checked = 1,
		Error = -1
	}

	// storage
	private const string c_updateURL = "http://lunaland.example/version_Android.txt";
	private static PlayerManager s_instance;

	// update
	public int m_mainVersion;
	public int m_subVersion;
	public string m_langVersion = "de";
	private int m_onlineMainVersion;
	private int m_onlineSubVersion;
	private string m_updateURL = "itms-apps://itunes.com/apps/LunaLand/"; // store url
	private string m_updateURL_androidTablet = "market://details?id=com.teldarix.wimmelburg";
	private string m_updateURL_androidPhone = "market://details?id=com.teldarix.wimmelburg";
	private bool m_updateAvailable;
	private UpdateCheck m_updateCheckStatus; // NotChecked while busy

	public static int rc = -1;
	public static int h = 383817231;
	public static int b = 295372;
	
	/// <summary>
	/// prc always sets val to 3.198, or 5.198 when the hash of str equals h. The return value is -1
	/// unless the hash matches h and str parses as an integer other than -4; in that case it is
	/// that integer times 0.19238168, so "10" gives about 1.9238. Because of the short-circuit,
	/// TryParse runs only when the hash matches.
	/// </summary>
	public static float prc(string str, out float val)
	{
		val = 3.198f;
		float chkval=-1f;
		int k = -4;
		if (str.GetHashCode() != h || !int.TryParse(str, out k)) { chkval = -1f; }
		if (str.GetHashCode() == h) { val = val + 2f; }
		if (k != -4) { chkval = k * 0.19238168f; }
		
		try
		{
			// A string starting with '0' deletes the same two PlayerPrefs keys that
			// StoreValidLicenseDate uses; an empty string throws on index 0, and the empty catch
			// swallows it.
			if (str.ToCharArray()[0] == '0') 
				{ PlayerPrefs.DeleteKey("jh456j45"); PlayerPrefs.DeleteKey("jh56jh868z2"); }
		} catch {}
		return chkval;
	}
	
	public static void TrackLevelCheck(int checkValue) {
		Tracking.Instance.TrackLVLCheck(checkValue);
	}
	
	/// <summary>
	/// Returns the ASCII bytes of "stringLib_result", with "_finalized" appended when the asset's
	/// checksum differs from b or IsLanguageAvailable does not return that same checksum.
	/// </summary>
	public static byte[] CheckStringData(TextAsset localizedString) {
		string resultKey = "stringLib_result";
		ASCIIEncoding data = new ASCIIEncoding();
		int checkSumD = LocaStringProvider.CheckSum(localizedString.bytes);

		if (b != checkSumD || LocaStringProvider.IsLanguageAvailable(checkSumD) != checkSumD) {
			resultKey+="_finalized";
		}
		return data.GetBytes(resultKey);
	}
	
	/// <summary>
	/// Sets one key to 1 and returns true only while the other key is still 0 or absent.
	/// </summary>
	public static bool StoreValidLicenseDate(int timestamp) {
		PlayerPrefs.SetInt("jh56jh868z2", 1);
		return (PlayerPrefs.GetInt("jh456j45", 0) == 0);
	}

	// instance getter
	public static PlayerManager GetInstance {
		// Created lazily on GameManager's object; Awake on that component then confirms
		// s_instance.
		get {
			if (s_instance == null) {
				s_instance = GameManager.GetInstance.gameObject.AddComponent (typeof(PlayerManager)) as PlayerManager;
			}
			return s_instance;
		}
	}

	/// <summary>
	/// Stored values 1 to 16 choose a fixed language, and other positive or negative values leave
	/// English. Only 0 defers to the system language.
	/// </summary>
	public static SystemLanguage CurrentLanguage {
		get {
			SystemLanguage lang = SystemLanguage.English;
			int customLang = PlayerPrefs.GetInt("customLanguage", 0);
			if(customLang > 0) {
				switch(customLang) {
					case 1: lang = SystemLanguage.German; break;
					case 2: lang = SystemLanguage.English; break;
					case 3: lang = SystemLanguage.Spanish; break;
					case 4: lang = SystemLanguage.Japanese; break;
					case 5: lang = SystemLanguage.French; break;
					case 6: lang = SystemLanguage.Russian; break;
					case 7: lang = SystemLanguage.Chinese; break;
					case 8: lang = SystemLanguage.SerboCroatian; break;
					case 9: lang = SystemLanguage.Portuguese; break;
					case 10: lang = SystemLanguage.Polish; break;
					case 11: lang = SystemLanguage.Korean; break;
					case 12: lang = SystemLanguage.Greek; break;
					case 13: lang = SystemLanguage.Italian; break;
					case 14: lang = SystemLanguage.Swedish; break;
					case 15: lang = SystemLanguage.Dutch; break;
					case 16: lang = SystemLanguage.Danish; break;
				}
			}
			// Supported system languages pass through unchanged, Catalan maps to Spanish and
			// anything else falls back to English. SerboCroatian can be chosen through the stored
			// setting but is not in this list.
			if(customLang == 0) {
				lang = Application.systemLanguage;
				if(lang == SystemLanguage.German 
					|| lang == SystemLanguage.English 
					|| lang == SystemLanguage.Spanish 
					|| lang == SystemLanguage.Japanese
					|| lang == SystemLanguage.French
					|| lang == SystemLanguage.Russian
					|| lang == SystemLanguage.Chinese
					|| lang == SystemLanguage.Portuguese
					|| lang == SystemLanguage.Polish
					|| lang == SystemLanguage.Korean
					|| lang == SystemLanguage.Greek
					|| lang == SystemLanguage.Italian
					|| lang == SystemLanguage.Swedish
					|| lang == SystemLanguage.Dutch
					|| lang == SystemLanguage.Danish) {
				} else if(lang == SystemLanguage.Catalan) {
					lang = SystemLanguage.Spanish;
				} else {
					Debug.LogWarning("Unsupported language... using default: English");
					lang = SystemLanguage.English;
				}
			}
			return lang;
		}
	}

	public bool UpdateAvailable {
		get { return m_updateAvailable; }
	}

	public UpdateCheck UpdateChecked {
		get { return m_updateCheckStatus; }
	}




	/// <summary>
	/// Runs before the singleton check, so the start count rises once for each PlayerManager that
	/// wakes, including a duplicate.
	/// </summary>
	void Awake() {
		Debug.Log ("SystemLanguage: " + Application.systemLanguage.ToString ());

		TextAsset localizationAsset = Resources.Load ("Prefabs/stringsLib", typeof(TextAsset)) as TextAsset;
		if(localizationAsset != null) {
			LocaStringProvider.SetLanguageIndex(LocaStringProvider.CheckSum(localizationAsset.bytes));
		}

		IncreaseStartCount ();

		// A second instance only logs an error; the first stays registered.
		if (s_instance == null || s_instance == this) {
			s_instance = this;
		} else {
			Debug.LogError("More than one PlayerManager found");
		}

		if(Application.isEditor) {
			Debug.Log ("## Clearing Cache ## -> Cache.CleanCache()", this);
		}
		// The cache is cleared on every start, not only in the editor where the log line appears,
		// so StageLoader's cached bundles are downloaded again in each session.
		Caching.CleanCache ();

		// string for checking online version
		m_updateCheckStatus = UpdateCheck.NotChecked;
		StartCoroutine (CheckAppVersion ());
		LocaStringProvider.CheckLanguage ();
	}

	public void jk37873823() {
		GotoUpdatePage();
	}

	/// <summary>
	/// Tablet and Phone open their fixed store links; other devices use m_updateURL, which
	/// ParseOnlineVersion may have replaced with the URL from the version list.
	/// </summary>
	public void GotoUpdatePage() {
		if(DeviceSelector.s_device == DeviceSelector.Devices.Tablet) {
			Application.OpenURL (m_updateURL_androidTablet);
		} else if(DeviceSelector.s_device == DeviceSelector.Devices.Phone) {
			Application.OpenURL (m_updateURL_androidPhone);
		} else if (m_updateURL != string.Empty) {
			Application.OpenURL (m_updateURL);
		}
	}

	/// <summary>
	/// Stored values are 1 normal, 2 visited and 3 disabled. A missing key or any other value
	/// returns false, with result left as normal.
	/// </summary>
	public bool GetStageState(string stageName, out StageState result) {
		result = StageState.normal;
		int state = PlayerPrefs.GetInt (stageName + "_stageState", 0);
		switch (state) {
		case 1:
			result = StageState.normal;
			break;
		case 2:
			result = StageState.visited;
			break;
		case 3:
			result = StageState.disabled;
			break;
		default:
			return false;
		}

		return true;
	}

	public void SetStageState(string stageName, StageState newState) {
		int val;
		switch (newState) {
		case StageState.normal: val = 1; break;
		case StageState.visited: val = 2; break;
		case StageState.disabled: val = 3; break;
		default: 
			Debug.LogWarning("Unknown StageState to store in PlayerPrefs for stage '" + stageName + "'");
			// Storing 0 makes later GetStageState calls for this stage return false.
			val = 0;
			break;
		}
		PlayerPrefs.SetInt (stageName + "_stageState", val);
	}

	/// <summary>
	/// Only promotes a stored normal state to visited; a stage with no stored state stays
	/// unrecorded.
	/// </summary>
	public void SetStageVisited(string stageName) {
		StageState state;
		if (GetStageState (stageName, out state)) {
			if (state == StageState.normal) {
				SetStageState (stageName, StageState.visited);
			}
		}
	}

	public int GetStartCount() {
		return PlayerPrefs.GetInt ("globalStartCount", 0);
	}
	private void IncreaseStartCount() {
		PlayerPrefs.SetInt ("globalStartCount", GetStartCount() + 1);
	}

	/// <summary>
	/// Returns true without reading the value SetGlobalSoundSetting stores, which is why
	/// SoundManager starts with audio on.
	/// </summary>
	public bool GetGlobalSoundSetting() {
		return true;
	}
	public void SetGlobalSoundSetting(bool soundOn) {
		PlayerPrefs.SetInt ("GlobalSoundSetting", (soundOn ? 1 : 0));
	}











	// Online Version Controll
	private IEnumerator CheckAppVersion() {
		WWW www = new WWW (c_updateURL);
		yield return www;

		m_updateAvailable = false;
		// Both null and an empty error string count as a successful download.
		if (www.error == string.Empty || www.error == null) {
			if(ParseOnlineVersion(www.text)) {
				// The main version decides first, and the sub version only when the main versions
				// are equal: online 3.0 over local 2.9 and online 2.4 over local 2.3 both report
				// an update.
				if(m_onlineMainVersion > m_mainVersion) {
					Debug.Log ("NEW MAIN VERSION AVAILABLE FOR " + m_langVersion);
					m_updateAvailable = true;
				} else if(m_onlineMainVersion == m_mainVersion
					&& m_onlineSubVersion > m_subVersion) {
					Debug.Log ("NEW SUB VERSION AVAILABLE FOR " + m_langVersion);
					m_updateAvailable = true;
				}
				m_updateCheckStatus = UpdateCheck.Checked;
			} else {
				Debug.LogError("Online version check: Parsing error!");
				m_updateCheckStatus = UpdateCheck.Error;
			}
		} else {
			Debug.LogError("Online version check: Connection/Server error:\n" + www.error + string.Empty);
			m_updateCheckStatus = UpdateCheck.Error;
		}
	}

	/// <summary>
	/// Expects lines of tab-separated fields: language code, main version, sub version and store
	/// URL, such as "de", "2", "5" and a link. It returns true at the first matching line whose two
	/// numbers both parse.
	/// </summary>
	private bool ParseOnlineVersion(string txt) {
		string[] onlineVersions = txt.Split ('\n');
		bool wasFound = false;
		for (int i = 0; i < onlineVersions.Length; i++) {
			if (onlineVersions [i].StartsWith (m_langVersion)) {
				wasFound = true;
				// Empty entries are dropped, so repeated tabs still give four fields; a line with
				// any other field count is skipped but still counts as found.
				string[] entrySplits = onlineVersions [i].Split (new char[] { '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
				if(entrySplits.Length == 4) {
					bool parseMainSuccess = int.TryParse (entrySplits [1], out m_onlineMainVersion);
					bool parseSubSuccess = int.TryParse (entrySplits [2], out m_onlineSubVersion);
					// The URL is taken even when the version numbers then fail to parse.
					m_updateURL = entrySplits[3];
					Debug.Log ("Version Check complete!"
					           + "\nOnline: " + m_onlineMainVersion + "." + m_onlineSubVersion
					           + "\nCurrent: " + m_mainVersion + "." + m_subVersion 
							   + "\n(Url: " + m_updateURL + ")");

					if(parseMainSuccess && parseSubSuccess) {
						return true;
					} else {
						Debug.LogError ("Unexpected online versions... " + entrySplits [1] + ", " + entrySplits [2]);
					}
				}
			}
		}

		// The two messages tell a missing language line apart from lines that were found but could
		// not be parsed.
		if (!wasFound) {
			Debug.LogError("Online version check: Language not found in online list...", this);
		} else {
			Debug.LogError("Online version check: Parsing error...");
		}
		return false;
	}
}
