using UnityEngine;

public class AtmoAudioBlender : MonoBehaviour
{
    #region PUBLIC VARIABLES

    public enum AtmoPlatform  
    {
        All,        //use for all Platforms
        iOS,        //use for iOS platform
        Android,    //use for Android platform
    }

    [System.Serializable]
    public class AtmoPerDeviceSetting
    {
        //select platform : can be set to "all" or to a specific platform
        public AtmoAudioBlender.AtmoPlatform platform;
        // select the device : this can also be set to "all" devices or to a specific device
        public DeviceSelector.Devices device;
        // use this value to set a volume value for the selected device
        public float volumeModificator = 1;
    }

    /*! All Volume Statements of different devices */
    [SerializeField]
    public AtmoPerDeviceSetting[] m_PerDeviceVolume;
    /*! Set the upper fade audio */
    public AudioClip m_upperAudio;
    /*! Set the lower fade audio */
    public AudioClip m_lowerAudio;

    /*! Set top position for fading enter value */
    public float m_fadeYTop = 10;
    /*! Set bottom position for fading end value */
    public float m_fadeYBottom = -10;
    /*! Set left position for fading enter value */
    public float m_fadeXLeft = -50;
    /*! Set right postion for fading end value */
    public float m_fadeXRight = 50;

    /*! Set top fading point for Top backgroundusic */
    public float m_fadeYMid = 0;

    /*! Set the max volume level of the upper ambient audio */
    public float m_maxAudioTopVolume = 1;
    /*! Set the max volume level of the lower ambient audio */
    public float m_maxAudioLowVolume = 1;
    /*! Set the update interval to change the ambient Audio fade */
    public float m_updateInverval = 0.3f;

    #endregion

    #region PRIVATE VARIABLES

    /*! AudioSource playing the upper ambient audio */
    private AudioSource m_topSource;
    /*! AudioSource playing the lower ambient audio */
    private AudioSource m_lowSource;

    private Transform m_camTransform;

    private int m_deviceIndex = -1;

    #endregion

    #region FUNCTIONS

    private void CacheComponents()
    {
        // Camera.main must exist when Awake runs; the fade follows this camera's height.
        m_camTransform = Camera.main.transform;
    }

    /// <summary>
    /// get cached components
    /// </summary>
    void Awake()
    {
        CacheComponents();
    }

    /// <summary>
    /// Create all needed object and start fading update.
    /// </summary>
    void Start()
    {
        GameObject upperAtmoAudio = new GameObject("_AmbientAudio_Upper");
        GameObject lowerAtmoAudio = new GameObject("_AmbientAudio_Lower");

        upperAtmoAudio.transform.parent = this.transform;
        lowerAtmoAudio.transform.parent = this.transform;

        m_topSource = upperAtmoAudio.AddComponent(typeof(AudioSource)) as AudioSource;
        m_lowSource = lowerAtmoAudio.AddComponent(typeof(AudioSource)) as AudioSource;

        m_topSource.playOnAwake = true;
        m_lowSource.playOnAwake = true;

        m_topSource.loop = true;
        m_lowSource.loop = true;

        m_topSource.clip = m_upperAudio;
        m_lowSource.clip = m_lowerAudio;

        m_topSource.Play();
        m_lowSource.Play();

        //Choose device and platform for volume modification
        for (int i = 0; i < m_PerDeviceVolume.Length; i++)
        {
            // The first entry matching both device and platform wins, so order in
            // m_PerDeviceVolume matters. An "All" entry placed before a platform-specific one for
            // the same device hides it.
            if (m_PerDeviceVolume[i].device == DeviceSelector.s_device)
            {
                if (m_PerDeviceVolume[i].platform == AtmoPlatform.All)
                {
                    //single device for all Platforms
                    m_deviceIndex = i;
                    break;
                }
                else if ((m_PerDeviceVolume[i].platform == AtmoPlatform.Android && Application.platform == RuntimePlatform.Android)
                    || (m_PerDeviceVolume[i].platform == AtmoPlatform.iOS && Application.platform == RuntimePlatform.IPhonePlayer))
                {
                    //single device for this platform
                    m_deviceIndex = i;
                    break;
                }
            }
        }

        StartCoroutine(UpdateAmbientAudio());
    }

    /// <summary>
    /// Update the ambient Volume by shifting with player position.
    /// </summary>
    private System.Collections.IEnumerator UpdateAmbientAudio()
    {
        float deviceVolume = 1.0f;
        // m_deviceIndex is still -1 if no entry matched, so the default of 1.0 is kept.
        if (m_deviceIndex >= 0 && m_deviceIndex < m_PerDeviceVolume.Length)
        {
            deviceVolume = m_PerDeviceVolume[m_deviceIndex].volumeModificator;
        }
        // The chosen modifier is held between 0.1 and 2.0; with no matching entry it stays 1.0. It
        // is read once when the coroutine starts, so later edits to m_PerDeviceVolume are not
        // picked up.
        deviceVolume = Mathf.Clamp(deviceVolume, 0.1f, 2.0f);

        while (true)
        {
            //get Range of Y position
            var yRange = m_fadeYTop - m_fadeYBottom;
            //Get current Position in yRange
            var yBlend = Mathf.Clamp01((m_camTransform.position.y / yRange) - (m_fadeYBottom / yRange));

            //set volumes
            m_lowSource.volume = SoundManager.GlobalAudioVolume * deviceVolume * (1 - (yBlend * yBlend)) * m_maxAudioLowVolume;
            // The curves are complementary: low = 1 - b² and top = 1 - (1 - b)². At b = 0.5 both
            // are 0.75; at b = 0 low is 1 and top is 0.
            m_topSource.volume = SoundManager.GlobalAudioVolume * deviceVolume * (1 - ((1 - yBlend) * (1 - yBlend))) * m_maxAudioTopVolume;

            yield return new WaitForSeconds(m_updateInverval);
        }
    }

    #endregion
}
