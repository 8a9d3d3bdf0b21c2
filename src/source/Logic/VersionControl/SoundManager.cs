/*
 * Provides static sound playback on a single SoundManager component that Initialize places on the
 * PlayerManager object. Initialize must run before any play or fade call, since these use
 * s_instance, s_audio and the local players it sets up. Awake copies the clips assigned in the
 * inspector into static fields. The global on/off state gates all playback. Fades move
 * s_globalAudioVolume frame by frame in coroutines, and the GlobalAudioVolume property exposes the
 * resulting loudness to other code. Positional clips rotate through three generated 3D sound
 * players.
 */
using UnityEngine;
using System.Collections;

public class SoundManager : MonoBehaviour
{
    public enum ClickSound
    {
        Default = 0,
        Menu = 1,
        Ingame = 2
    }

    // Maximaler Player f r Local Player (ben tigt f r Positional Audio)
    private const int c_maxLocalPlayer = 3;

    // Statischer Zugriff
    private static SoundManager s_instance;
    /// <summary>
    /// The static clip fields keep their value when a later instance has no clip assigned, because
    /// Awake only overwrites them with non-null clips.
    /// </summary>
    private static AudioSource s_audio;
    private static bool s_globalAudioState;
    private static AudioClip s_clickSoundDefault;
    private static AudioClip s_clickSoundMenu;
    private static AudioClip s_clickSoundIngame;
    private static MusicControler s_musicController;
    private static InteractableSoundPlayer[] s_localSoundPlayer;
    private static int s_localSoundPlayerIndex;

    // Audioclips
    public AudioClip m_clickSoundDefault;
    public AudioClip m_clickSoundMenu;
    public AudioClip m_clickSoundIngame;
    public AudioClip m_cameraFlybySound;
    public AudioClip m_winSound;
    public AudioClip m_looseSound;
    public AudioClip m_miniGameStartSound;

    // Interne Einstellung ob Sound An/Aus
    public bool m_soundEnabled;

    // Grund-F(ade)-Laustaerke der Clips (allgemein)
    private static float s_globalAudioVolume = 1.0f;

    // the latest global fade; an older one stops (the delayed sounds play on)
    private int m_globalFadeCount;

    /// <summary>
    /// When Initialize has to add this component by code, the inspector clips are empty, so Awake
    /// logs the three warnings and leaves the static clips unchanged.
    /// </summary>
    void Awake()
    {
        // Audioclips holen
        if (m_clickSoundDefault != null) {
            s_clickSoundDefault = m_clickSoundDefault;
        } else {
            Debug.LogWarning("No click sound Default specified!", this);
        }

        if (m_clickSoundMenu != null) {
            s_clickSoundMenu = m_clickSoundMenu;
        } else {
            Debug.LogWarning("No click sound MENU specified!", this);
        }

        if (m_clickSoundIngame != null) {
            s_clickSoundIngame = m_clickSoundIngame;
        } else {
            Debug.LogWarning("No click sound Ingame specified!", this);
        }


        // Einstellungen vornehmen, falls igone Einstellung vorher u aeandert wurde
        s_globalAudioState = s_globalAudioState || m_soundEnabled;
    }

    /// <summary>
    /// The state is combined with OR, so once audio is on, neither Awake nor this method turns it
    /// off; only ToggleGlobalAudioState does.
    /// </summary>
    public static void Initialize()
    {
        // Einstellungen vornehmen, falls igone Einstellung vorher u aeandert wurde
        s_globalAudioState = s_globalAudioState || PlayerManager.GetInstance.GetGlobalSoundSetting();

        // An existing SoundManager on the PlayerManager object is reused, so calling Initialize
        // again creates no second component.
        s_instance = PlayerManager.GetInstance.GetComponent(typeof(SoundManager)) as SoundManager;
        if (s_instance == null)
        {
            s_instance = PlayerManager.GetInstance.gameObject.AddComponent(typeof(SoundManager)) as SoundManager;
        }

        // AudioSource holen
        s_audio = s_instance.audio;
        if (s_audio == null)
        {
            s_audio = s_instance.gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
        }
        s_audio.volume = 1.0f;
        s_audio.playOnAwake = false;

        // Mit angedachter Zeitdauer einblenden:
        s_globalAudioVolume = 0.45f;
        // Starting from 0.45 with a three-second fade, the rate is 1/3 per second, so full volume
        // is reached after about 1.65 seconds.
        VolumeGlobalFadeIn(3.0f);

        CreateLocalSoundPlayer();
    }

    /// <summary>
    /// Builds three root-level 3D players with a 0.4 to 1.5 distance range, no linked receivers and
    /// single, non-overlapping playback.
    /// </summary>
    private static void CreateLocalSoundPlayer()
    {
        // A complete existing array is kept, so repeated initialization does not create more
        // player objects.
        if (s_localSoundPlayer != null && s_localSoundPlayer.Length == c_maxLocalPlayer)
        {
            Debug.Log("Skipping creation of LocalSoundPlayers... they seem to exist already!", s_instance);
            return;
        }

        s_localSoundPlayer = new InteractableSoundPlayer[c_maxLocalPlayer];
        s_localSoundPlayerIndex = 0;
        for (int i = 0; i < c_maxLocalPlayer; ++i)
        {
            GameObject go = new GameObject("localAudioPlayer");
            InteractableSoundPlayer isp = go.AddComponent<InteractableSoundPlayer>();
            isp.m_3DSound = true;
            isp.m_linkedReceiverList = new InteractableTarget[0];
            isp.m_name = "LocalSoundPlayer_Generated_By_SoundManager";
            isp.m_overlappingPlayback = false;
            isp.m_playbackMode = InteractableSoundPlayer.PlaybackMode.once;
            isp.m_playOnStart = false;
            isp.m_updateReceiver = new Interactable[0];
            isp.m_minDistance = 0.4f;
            isp.m_maxDistance = 1.5f;

            s_localSoundPlayer[i] = isp;
        }
    }

    // f r Hintergrundmusik
    public static void RegisterMusic(MusicControler mc)
    {
        s_musicController = mc;
    }
    public static void MusicFadeIn(float fadeTime)
    {
        if (s_musicController != null)
        {
            s_musicController.FadeIn(fadeTime);
        }
    }
    public static void MusicFadeOut(float fadeTime)
    {
        if (s_musicController != null)
        {
            s_musicController.FadeOut(fadeTime);
        }
    }

    public static bool GlobalAudioState
    {
        get { return s_globalAudioState; }
    }

    public static float GlobalAudioVolume
    {
        // The fade value is squared and multiplied by the on/off state: 0.5 gives 0.25, and muted
        // always gives 0.
        get { return s_globalAudioVolume * s_globalAudioVolume * (s_globalAudioState ? 1 : 0); }
    }

    /// <summary>
    /// All click sounds go through the shared AudioSource as one-shots, so they may overlap; an
    /// unassigned clip plays nothing.
    /// </summary>
    public static void PlayClickSound(ClickSound cs)
    {
        if (s_globalAudioState)
        {
            switch (cs)
            {
                case ClickSound.Default:
                    if (s_clickSoundDefault != null)
                    {
                        s_audio.PlayOneShot(s_clickSoundDefault);
                    }
                    break;
                case ClickSound.Menu:
                    if (s_clickSoundMenu != null)
                    {
                        s_audio.PlayOneShot(s_clickSoundMenu);
                    }
                    break;
                case ClickSound.Ingame:
                    if (s_clickSoundIngame != null)
                    {
                        s_audio.PlayOneShot(s_clickSoundIngame);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// The on/off state is checked when the call is made, not when the delay ends.
    /// </summary>
    public static void PlayCameraSound(float delay)
    {
        if (s_globalAudioState)
        {
            s_instance.StartCoroutine(s_instance.DelayedSound(delay, s_instance.m_cameraFlybySound));
        }
    }

    public static void PlayWinSound(float delay)
    {
        if (s_globalAudioState)
        {
            s_instance.StartCoroutine(s_instance.DelayedSound(delay, s_instance.m_winSound));
        }
    }

    public static void PlayLooseSound(float delay)
    {
        if (s_globalAudioState)
        {
            s_instance.StartCoroutine(s_instance.DelayedSound(delay, s_instance.m_looseSound));
        }
    }

    public static void PlayMiniGameStartSound(float delay)
    {
        if (s_globalAudioState)
        {
            s_instance.StartCoroutine(s_instance.DelayedSound(delay, s_instance.m_miniGameStartSound));
        }
    }

    /// <summary>
    /// The clip's null check happens after the wait, so an unassigned clip still starts a coroutine
    /// that ends silently.
    /// </summary>
    IEnumerator DelayedSound(float delay, AudioClip ac)
    {
        yield return new WaitForSeconds(delay);
        if (ac != null)
        {
            s_audio.PlayOneShot(ac);
        }
    }

    // Hilfsklasse
    public static void PlayClip(AudioClip ac)
    {
        if (s_globalAudioState && ac != null)
        {
            s_audio.PlayOneShot(ac);
        }
    }

    /// <summary>
    /// Moves the current player to the position, gives it the clip and triggers it.
    /// </summary>
    public static void PlayClipAtPosition(AudioClip ac, Vector3 position)
    {
        if (s_globalAudioState && ac != null)
        {
            s_localSoundPlayer[s_localSoundPlayerIndex].transform.position = position;
            s_localSoundPlayer[s_localSoundPlayerIndex].m_audioClip = ac;
            s_localSoundPlayer[s_localSoundPlayerIndex].Trigger();
        }

        // The index advances even when nothing was played, cycling 0, 1, 2, 0, so a fourth call
        // reuses the first player.
        ++s_localSoundPlayerIndex;
        if (s_localSoundPlayerIndex >= s_localSoundPlayer.Length)
        {
            s_localSoundPlayerIndex = 0; // Round-Robin
        }
    }

    /// <summary>
    /// The new state is stored through PlayerManager, and the music controller recalculates its
    /// volume right away.
    /// </summary>
    public static void ToggleGlobalAudioState()
    {
        s_globalAudioState = !s_globalAudioState;

        PlayerManager.GetInstance.SetGlobalSoundSetting(s_globalAudioState);

        if (s_musicController != null)
        {
            s_musicController.UpdateVolume();
        }
    }

    public static void VolumeGlobalFadeOut(float fadeTime)
    {
        s_instance.StartFadeGlobalSound(false, fadeTime, 0f);
    }

    public static void VolumeGlobalFadeOut(float fadeTime, float delay)
    {
        s_instance.StartFadeGlobalSound(false, fadeTime, delay);
    }

    public static void VolumeGlobalFadeIn(float fadeTime)
    {
        s_instance.StartFadeGlobalSound(true, fadeTime, 0f);
    }

    public static void VolumeGlobalFadeIn(float fadeTime, float delay)
    {
        s_instance.StartFadeGlobalSound(true, fadeTime, delay);
    }

    /// <summary>
    /// Each new fade increments the counter, so any fade still running, or still waiting out its
    /// delay, sees a mismatch and stops.
    /// </summary>
    private void StartFadeGlobalSound(bool fadeIn, float fadeTime, float delay) {
        m_globalFadeCount++;
        StartCoroutine(FadeGlobalSound(fadeIn, fadeTime, delay, m_globalFadeCount));
    }
    
    IEnumerator FadeGlobalSound(bool fadeIn, float fadeTime, float startDelay, int fadeCount)
    {
        if (startDelay > 0.0f) {
            yield return new WaitForSeconds(startDelay);
        }
        // The duration becomes a per-second rate, negative for fading out: 2 seconds gives +0.5
        // per second in and -0.5 per second out.
        fadeTime = 1.0f / fadeTime;
        if (!fadeIn) {
            fadeTime *= -1.0f;
        }
        // Runs once per frame while this fade is the latest and the volume has not reached its
        // target; a fade that starts at its target skips the loop.
        while (fadeCount == m_globalFadeCount && (fadeIn ? s_globalAudioVolume < 1.0f : s_globalAudioVolume > 0.0f))
        {                 // Anstieg:Abfall
            s_globalAudioVolume += Time.deltaTime * fadeTime;
            yield return false;
        }
        // A superseded fade exits without snapping, leaving the volume to the newer fade.
        if (fadeCount != m_globalFadeCount) {
            yield break;
        }
        // The last frame can overshoot the target, so the volume is snapped to exactly 1 or 0.
        if (fadeIn) {
            s_globalAudioVolume = 1.0f;
        } else {
            s_globalAudioVolume = 0.0f;
        }
    }
}
