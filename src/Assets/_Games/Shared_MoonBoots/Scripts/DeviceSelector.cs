using UnityEngine;
using System;
using System.Runtime.InteropServices;


/// <summary>
/// Detects phone vs tablet, loads HD/SD, and other device specific settings
/// </summary>
public class DeviceSelector : MonoBehaviour
{
	public enum Devices
	{
		Tablet,
		Phone
	}
	public enum GraphicsDeviceFamily
	{
		Mali_ETC,
		Tegra_DXT,
		Adreno_SNAPDRAGON,
		SGX_PVR
	}
	public enum QualityLevel
	{
		HD,
		SD,
		LD
	}

	public Devices m_device;

	public bool m_debugFixedDevice = false;

	public static int s_availableMemory = 0;
	public static Devices s_device;
	public static QualityLevel s_qualityLevel;
	public static GraphicsDeviceFamily s_graphicsDeviceFamily;
	public static float s_GUIScale;


	private bool m_isInit = false;
	private static int s_screenWidth = 1;
	private static int s_screenHeight = 1;

	
	/// <summary>
	/// Keeps the horizontal FOV authored for 1024x768. Above aspect 1.52 the vertical FOV is
	/// computed for 1030x640 instead, which caps how wide the view gets.
	/// </summary>
	public static void UpdateCameraFOV()
	{
		Camera cam = Camera.main;	
		
		if (cam != null)
		{
			// Calculate "normalized" horizontal FOV
			float hFOVNormalized = Helper.v2hFOV(cam.fieldOfView, 1024.0f, 768.0f);
			
			// Calculate vertical FOV for the current resolution
			if (cam.aspect < 1.52f)
			{
				cam.fov = Helper.h2vFOV(hFOVNormalized, s_screenWidth, s_screenHeight);	
			}
			else
			{
				cam.fov = Helper.h2vFOV(hFOVNormalized, 1030.0f, 640.0f);
			}	
			// Calculate resulting hFov
			float newHFOV = Helper.v2hFOV(cam.fieldOfView, s_screenWidth, s_screenHeight);
			
			CameraScrolling cs = cam.GetComponent<CameraScrolling>();
			if (cs != null)
				cs.SetFOVChange(hFOVNormalized, newHFOV);
		}
	}
	
	
	/// <summary>
	/// If the native volume call throws, this reports not muted instead of failing.
	/// </summary>
	public static bool IsMuted
	{
		get
		{
			try
			{
				int volume = DeviceVolumeCheck();
				return (volume <= 0);
			}
			catch
			{
				return false;
			}
		}
	}
	
	
	/// <summary>
	/// "__Internal" binds to native code linked into the player itself.
	/// </summary>
	[DllImport ("__Internal", EntryPoint="DeviceVolumeCheck")]
	static extern int DeviceVolumeCheck();


	void Awake()
	{
		Debug.Log("Device - model & type: " + SystemInfo.deviceModel + " / " + SystemInfo.deviceType);

		Init();
	}

	public void Init()
	{
		if (!m_isInit)
		{
			s_screenWidth	= Screen.width;
			s_screenHeight	= Screen.height;
			
			// Swaps so s_screenWidth is always the longer side. The DPI guesses and scale formulas
			// below compare against landscape widths.
			if (Screen.height > Screen.width)
			{
				s_screenWidth = Screen.height;
				s_screenHeight = Screen.width;
			}
			

			// With the debug flag in a debug build, m_device keeps its inspector value. Quality,
			// sleep and shader keyword setup are skipped too.
			if (m_debugFixedDevice && Debug.isDebugBuild)
			{
				Debug.LogError(" ########### FIXED DEVICE! #############\nResolution-based device detection disabled!", this);
			}
			else
			{
				SetAndroidDevices();
			}



			if (camera != null && m_device != Devices.Tablet)
			{
				camera.fov = Helper.h2vFOV(Helper.v2hFOV(camera.fieldOfView, 1024.0f, 768.0f), 960.0f, 640.0f);
			}


			// Set the GUI scaling
			SetGUIScale();

			m_isInit = true;
		}

		// Runs outside the guard, so every Init call republishes m_device, even after the first
		// initialisation.
		s_device = m_device;
	}

	#region Android
	private void SetAndroidDevices()
	{   
		SetDeviceBasedOnScreenSize();
		s_availableMemory = SystemInfo.systemMemorySize;
		
		if (s_availableMemory >= 512)
		{
			ApplyMidPerformanceSettings();
		}
		else 
		{
			ApplyLowPerformanceSettings();
		}
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		bool preferFixedPrecision = true;	
		bool supportsDirectAlpha = false;
		
		string gName = SystemInfo.graphicsDeviceName;
		if (gName.Contains("SGX"))
		{
			s_graphicsDeviceFamily = GraphicsDeviceFamily.SGX_PVR;

			try
			{
				// A name with fewer than three characters after the first '5' makes Substring
				// throw. The catch then keeps fixed precision, as does a number below 543.
				int index = gName.IndexOf("5");
				if (index > 1)
				{
					int number = Int32.Parse(gName.Substring(index, 3));
					if (number >= 543)
						preferFixedPrecision = false;			//due to support of at least highp on vertex shader
				}
			}
			catch
			{
			}
		}
		else if (gName.Contains("Tegra"))
		{
			s_graphicsDeviceFamily = GraphicsDeviceFamily.Tegra_DXT;
			//Tegra devices support highp in Fragment shaders, testing revealed minor improvements (not worth the behaviour change)
			preferFixedPrecision = true;
		}
		else if (gName.Contains("Mali"))
		{
			s_graphicsDeviceFamily = GraphicsDeviceFamily.Mali_ETC;
			//GPU from Midgard and Utgard supports mediump only on Vertex and Fragment shaders for Midgard, Utgard supports no highp on Fragment
			if (gName.Contains("Mali-4"))
			{
				preferFixedPrecision = false;   //transparency glitches when mix of half and fixed precision is used Utgard family (problem o MALI 4..)
			}
			if (gName.Contains("Mali-T6"))
			{	//GPU from Midgard and Utgard supports mediump only on Vertex and Fragment shaders for Midgard, Utgard supports no highp on Fragment
				preferFixedPrecision = false;   //transparency glitches when mix of half and fixed precision is used Utgard family (problem o MALI 4..)
			}
		}
		else if (gName.Contains("Adreno"))
		{
			s_graphicsDeviceFamily = GraphicsDeviceFamily.Adreno_SNAPDRAGON;
			preferFixedPrecision = false;
		}
		else
		{
			// GPUs with an unrecognised name are grouped as Mali_ETC and use half precision.
			s_graphicsDeviceFamily = GraphicsDeviceFamily.Mali_ETC;
			preferFixedPrecision = false;
		}

		SetShaderKeywords(preferFixedPrecision, supportsDirectAlpha);		
	}
	#endregion

	private void SetDeviceBasedOnScreenSize()
	{
		// Idea: Tablet devices will NEVER EVER have a screen smaller than
		//       800x480 (newest smallest smartphone display) - calculates
		//       the diagonal of screen "inch" compared to dpi. Doesnt work!

		// With 'DisplayMetricsAndroid', unity's bug '1.145x on android was solved'
		float dpi	= Screen.dpi;

		// Screen.dpi is overwritten, so only the DisplayMetricsAndroid value or the guesses below
		// are used.
		dpi = DisplayMetricsAndroid.DensityDPI;


		// Make educated 'guesses' on what the DPI is if we can't actually get it from the device
		if (dpi == 0.0f)
		{
			if (s_screenWidth == 960)
			{
				dpi = 326.0f;	//iPhone 4 Retina
			}
            else if (s_screenWidth == 1136)
            {
                dpi = 326.0f;	//iPhone 5
            }
			else if (s_screenWidth == 1024)
			{
               dpi = 132.0f;	//iPad 2 (and average 100+ ppi tablet)
			}
			else if (s_screenWidth == 2048)
			{
				dpi = 264.0f; 	//iPad 3 (Retina)
			}
			else if (s_screenWidth == 480)
			{
				dpi = 163.0f; 	//iPhone 3
			}
			else
			{
				dpi = 102.0f;
			}

			Debug.LogError("Probably wrong DPI value... DPI is guessted on iOS screen resolutions.", this);
		}

		// For example, 1280 px at 240 dpi gives 5.33, which is above 4.4, so the device counts as
		// a tablet. 960 px at 326 dpi gives 2.94, a phone.
		float calcDiagonalMetricWidth = s_screenWidth / dpi;
		float calcDiagonalMetricHeight = s_screenWidth / dpi;	//yes, the width is intentionally, its making the mistake strong enough
		
		bool isTablet = (calcDiagonalMetricWidth > 4.4f || calcDiagonalMetricHeight > 4.4f);	//this should define the mistake clearly..

		if (isTablet)
		{
			m_device = Devices.Tablet;
		}
		else
		{
			m_device = Devices.Phone;
		}
	}

	/// <summary>
	/// Shader keywords are global. Only PREFER_FIXED_PRECISION is ever disabled here; the other
	/// keywords stay enabled once set.
	/// </summary>
	private void SetShaderKeywords(bool fixedPrecision, bool directAlpha)
	{
		Debug.Log("Setting shader to use " + (fixedPrecision ? "FIXED" : "HALF") + " precision and " + (directAlpha ? "DIRECT" : "STACKED") + " alpha");
		if (fixedPrecision)
		{
			Shader.EnableKeyword("PREFER_FIXED_PRECISION");
		}
		else
		{
			Shader.DisableKeyword("PREFER_FIXED_PRECISION");
			Shader.EnableKeyword("PREFER_HALF_PRECISION");	//not all shaders contain this keyword
		}
		
		if (directAlpha)
		{
			Shader.EnableKeyword("DIRECT_ALPHA");
		}
		else
		{
			Shader.EnableKeyword("STACKED_ALPHA");
		}
	}

	private void ApplyLowPerformanceSettings()
	{
		Debug.Log("Apply Performance Settings: LOW");
		Application.targetFrameRate = 60;
		// The index refers to the order of levels in the project's QualitySettings list.
		QualitySettings.SetQualityLevel(1);		// "SimpleFast" -> See QualitySettings
		s_qualityLevel = GetQLFromAssetBundleFilenames(QualityLevel.LD);
	}
	
	private void ApplyMidPerformanceSettings()
	{
		Debug.Log("Apply Performance Settings: MID");
		Application.targetFrameRate = 60;
		QualitySettings.SetQualityLevel(2);		// "NormalFast" -> See QualitySettings
		s_qualityLevel = GetQLFromAssetBundleFilenames(QualityLevel.SD);
	}
	
	private void ApplyHighPerformanceSettings()
	{
		Debug.Log("Apply Performance Settings: HIGH");
		Application.targetFrameRate = 60;
		QualitySettings.SetQualityLevel(2);
		s_qualityLevel = GetQLFromAssetBundleFilenames(QualityLevel.HD);
	}

	/// <summary>
	/// Only the first file returned by GetFiles is checked, and that order is not guaranteed. A
	/// missing directory, an empty directory or an unmatched name keeps preferredLevel.
	/// </summary>
	private QualityLevel GetQLFromAssetBundleFilenames(QualityLevel preferredLevel)
	{
		QualityLevel targetQuality = preferredLevel;
		
		String baseDir = SceneBundleManager.AssetbundleBaseURL;

		if (System.IO.Directory.Exists(baseDir))
		{
			String[] fileNames = System.IO.Directory.GetFiles(baseDir);
			if (fileNames.Length > 0)
			{
				if (fileNames[0].EndsWith(preferredLevel.ToString() + ".assetbundle"))
				{
					targetQuality = preferredLevel;
				}
				else if (fileNames[0].EndsWith("HD.assetbundle"))
				{
					targetQuality = QualityLevel.HD;
				}
				else if (fileNames[0].EndsWith("SD.assetbundle"))
				{
					targetQuality = QualityLevel.SD;
				}
			}
			else
			{
				Debug.LogError("No assetbundles found in " + baseDir);
			}
		}
		else
		{
			Debug.LogError("Assetbundle directory does not exist: " + baseDir);
		}

		Debug.Log("Assetbundle QualityLevel based on filenames: " + targetQuality.ToString());
		return targetQuality;
	}

	private void SetGUIScale()
	{
		// Unlike device detection, this uses Screen.dpi. Tablet here means more than 6 inches on
		// either side.
		float dpi = Screen.dpi;

		if (dpi == 0.0f)
		{
			if (s_screenWidth == 960)
			{
				dpi = 326.0f;	//iPhone 4 Retina
	         }
			else if (s_screenWidth == 1136)
			{
				dpi = 326.0f;	//iPhone 5
            }
			else if (s_screenWidth == 1024)
			{
				dpi = 132.0f;	//iPad 2 (and average 100+ ppi tablet)
			}
			else if (s_screenWidth == 2048)
			{
				dpi = 264.0f; 	//iPad 3 (Retina)
			}
			else if (s_screenWidth == 480)
			{
				dpi = 163.0f; 	//iPhone 3
			}
			else
			{
				dpi		= 102.0f;
			}
		}

		float calcDiagonalMetricWidth = s_screenWidth / dpi;
		float calcDiagonalMetricHeight = s_screenHeight / dpi;
		
		bool isTablet = false;
		
		if (calcDiagonalMetricWidth > 6.0f || calcDiagonalMetricHeight > 6.0f)
		{
			isTablet = true;
		}

		// 960 px at 326 dpi gives 1.0. 1280 px at 240 dpi gives 0.736 * 0.75, about 0.55.
		s_GUIScale = (dpi / 326.0f) * (960.0f / s_screenWidth);	//Original values are author targeted for iPhone4 (960x540p at 326 dpi)
		
		if (isTablet)
		{
			s_GUIScale *= 2;
		} 

		UIManager uiManager = FindObjectOfType(typeof(UIManager)) as UIManager;
		if (uiManager != null)
		{
			// Multiplies the current value, so it is applied only once per instance, behind the
			// m_isInit guard.
			uiManager.dragThreshold *= s_GUIScale;
		}

		Debug.Log("DPI: " + Screen.dpi + " | Used DPI: " + dpi);
		Debug.Log("GUI Scale: " + s_GUIScale + (isTablet ? " (is large screen)" : " (phone screen)") + " (Res: " + s_screenWidth + "x" + s_screenHeight + ")");
	}
}
