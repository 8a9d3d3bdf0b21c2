// Sound: the sound buttons toggle the global audio (Stage.ToggleGlobalAudio -> SoundManager), music and global
// fades on the way into a stage, delayed sounds, and AtmoAudioBlender's blend by the camera's height.
using UnityEngine;
using Xunit;

public class SoundTests : GameTest {
    static AudioSource Music {
        get { return Find<MusicControler>().audio; }
    }

    // SoundManager's own source: clicks and the delayed sounds.
    static AudioSource Effects {
        get { return GameManager.GetInstance.audio; }
    }

    /// <summary>
    /// At 7.9 s the sound is on and the click effect has not played yet, so the 8.0 s click is what
    /// starts it.
    /// </summary>
    [Fact]
    public void SoundButtonsTurnTheAudioOffAndOn() {
        Boot("8.0 click MenuSoundOn", "10.0 click MenuSoundOff");
        RunTo(7.9f);
        Stage map = GameManager.GetInstance.GetCurrentStage;
        Assert.True(SoundManager.GlobalAudioState);
        Assert.Equal(0.8f, Music.volume, 3);
        Assert.True(Music.isPlaying);
        Assert.False(map.m_buttonSoundOff.activeSelf);
        Assert.False(Effects.isPlaying);

        RunTo(8.2f);
        Assert.False(SoundManager.GlobalAudioState);
        Assert.True(Effects.isPlaying);     // the menu click, played before the sound went off
        Assert.Equal(0, PlayerPrefs.GetInt("GlobalSoundSetting", -1));
        Assert.Equal(0f, Music.volume);
        Assert.Equal(0f, SoundManager.GlobalAudioVolume);
        Assert.False(map.m_buttonSoundOn.activeSelf);
        Assert.True(map.m_buttonSoundOff.activeSelf);

        RunTo(10.5f);
        Assert.True(SoundManager.GlobalAudioState);
        Assert.Equal(1, PlayerPrefs.GetInt("GlobalSoundSetting", -1));
        Assert.Equal(0.8f, Music.volume, 3);
        Assert.True(map.m_buttonSoundOn.activeSelf);
        Assert.False(map.m_buttonSoundOff.activeSelf);

        // two buttons in one frame toggle once
        map.ToggleGlobalAudio();
        map.ToggleGlobalAudio();
        // The state was on at 10.5 s, so two toggles would turn it back on; off shows the second
        // call in that frame was dropped.
        Assert.False(SoundManager.GlobalAudioState);
    }

    [Fact]
    public void EnteringAStageFadesTheVolumeOutAndInAndTheMusicOut() {
        Boot("8.0 click StageTarget_Burghof");
        RunTo(8.1f);
        Assert.Equal(1f, SoundManager.GlobalAudioVolume);
        RunTo(9.9f);    // half way through the flight's fade out (3.5 s): half the volume, squared
        Assert.InRange(SoundManager.GlobalAudioVolume, 0.2f, 0.3f);
        // This is 3.5 s after the fade began plus a little margin, so the fade has ended at zero.
        RunTo(11.7f);
        Assert.Equal(0f, SoundManager.GlobalAudioVolume);
        RunTo(17f);
        Assert.Equal(GameManager.GameStates.Stage, GameManager.GetInstance.GameState);
        // The global volume is back to 1 while the music stays faded out and disabled, so the two
        // fades are separate.
        Assert.Equal(1f, SoundManager.GlobalAudioVolume);
        Assert.Equal(0f, Music.volume);
        Assert.False(Music.enabled);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheWinSoundPlaysAfterItsDelayWhenTheSoundIsOn(bool soundOn) {
        Boot();
        RunTo(8f);
        // Toggled off half a second before the win sound is queued, so the delayed sound meets the
        // sound already off.
        if (!soundOn) {
            GameManager.GetInstance.GetCurrentStage.ToggleGlobalAudio();
        }
        RunTo(8.5f);
        SoundManager.PlayWinSound(1f);
        // The delay is 1 s from 8.5 s. At 9.4 s nothing plays yet, and by 9.6 s the clip has
        // started only if the sound is on.
        RunTo(9.4f);
        Assert.False(Effects.isPlaying);
        RunTo(9.6f);
        Assert.Equal(soundOn, Effects.isPlaying);
    }

    // The stage's blender (example host) in a scene of its own: a main camera at the given height and a SoundManager
    // with the sound on.
    [Theory]
    [InlineData(0f, DeviceSelector.Devices.Tablet, 0.6f, 0.75f)]
    [InlineData(9f, DeviceSelector.Devices.Tablet, 0f, 1f)]
    [InlineData(-2f, DeviceSelector.Devices.Phone, 1f, 0.65625f)]
    public void AmbientAudioBlendsByTheCameraHeight(float y, DeviceSelector.Devices device, float low, float top) {
        // A static field is set before TestLevel.Load, so the scene starts with this device.
        DeviceSelector.s_device = device;
        TestLevel.Load(() => {
            TestLevel.MainCamera(new Vector3(0f, y, 0f));
            Scenes.Add<SoundManager>(Scenes.Obj("Sound", null), s => s.m_soundEnabled = true);
            Scenes.AddAtmo(null);
        });
        // A tenth of a second of frames gives the blender its first update before the volumes are
        // read to three places.
        Run(0.1f);
        Assert.Equal(low, GameObject.Find("_AmbientAudio_Lower").audio.volume, 3);
        Assert.Equal(top, GameObject.Find("_AmbientAudio_Upper").audio.volume, 3);
        Assert.True(GameObject.Find("_AmbientAudio_Upper").audio.isPlaying);
    }
}
