// The example host: the sound buttons of the menu map and of the stage's bookmark slider, the stage's ambient
// audio blender and the menu's update banner.
using UnityEngine;

public static partial class Scenes {
    // On the menu map (z = 19, in front of the map, top right and top left of the camera's view at the Burghof path's start):
    //   MenuSoundOn / MenuSoundOff   clickable signs sending ToggleGlobalAudio to the StageMap (its sound button graphics)
    //   UpdateBanner                 hidden until PlayerManager's update check finds a newer version; a click sends it
    //                                UpdateClicked
    public static void AddMenuSound(GameObject menu) {
        StageMap map = menu.GetComponent<StageMap>();
        // Both signs share one place: they are the two graphics of one button, and both send
        // ToggleGlobalAudio to the StageMap.
        map.m_buttonSoundOn = MenuButton(menu, "MenuSoundOn", new Vector3(12f, 8.5f, 19f), menu, "ToggleGlobalAudio");
        map.m_buttonSoundOff = MenuButton(menu, "MenuSoundOff", new Vector3(12f, 8.5f, 19f), menu, "ToggleGlobalAudio");
        // With a null target, MenuButton makes the banner send UpdateClicked to itself, to the
        // UpdateBanner added below.
        GameObject banner = MenuButton(menu, "UpdateBanner", new Vector3(-10f, 8.5f, 19f), null, "UpdateClicked");
        // Replaces MenuButton's 2 x 2 with a wide 6 x 1.5 banner.
        banner.transform.localScale = new Vector3(6f, 1.5f, 1f);
        Add<UpdateBanner>(banner);
    }

    // In the stage: SoundOnButton / SoundOffButton on the bookmark slider (at its free place x = -0.135) calling the
    // StageIngame's ToggleGlobalAudio, and the AtmoAudioBlender of the stage's two ambient loops (World/Atmo).
    public static void AddStageSound(GameObject stage) {
        StageIngame ingame = stage.GetComponent<StageIngame>();
        GameObject scale = BookmarkButtons(stage);
        ingame.m_buttonSoundOn = BookmarkButton(scale, "SoundOnButton", -0.135f, ingame, "ToggleGlobalAudio", "On").gameObject;
        // Same x as SoundOnButton: both take the one free place at -0.135.
        ingame.m_buttonSoundOff = BookmarkButton(scale, "SoundOffButton", -0.135f, ingame, "ToggleGlobalAudio", "Off").gameObject;
        // Needs the World object, which BuildBurghof creates before it calls this.
        AddAtmo(stage.transform.Find("World").gameObject);
    }

    // The stage's ambient audio: birds above, the street below, blended by the camera's height between -4 and 4;
    // louder on phones.
    public static AtmoAudioBlender AddAtmo(GameObject parent) {
        return Add<AtmoAudioBlender>(Obj("Atmo", parent), a => {
            a.m_upperAudio = Clip("ambient_birds", 30f);
            a.m_lowerAudio = Clip("ambient_street", 30f);
            a.m_fadeYTop = 4f;
            a.m_fadeYBottom = -4f;
            a.m_maxAudioLowVolume = 0.8f;
            AtmoAudioBlender.AtmoPerDeviceSetting phone = new AtmoAudioBlender.AtmoPerDeviceSetting();
            phone.platform = AtmoAudioBlender.AtmoPlatform.All;
            phone.device = DeviceSelector.Devices.Phone;
            // The one per-device entry: on phones on every platform the volume is multiplied by
            // 1.5.
            phone.volumeModificator = 1.5f;
            a.m_PerDeviceVolume = new AtmoAudioBlender.AtmoPerDeviceSetting[] { phone };
        });
    }

    // A clickable sign of the menu map: a quad whose InteractorClickableObject plays an InteractableInvokeScript that sends
    // method to target (to the sign itself when target is null).
    static GameObject MenuButton(GameObject menu, string name, Vector3 position, GameObject target, string method) {
        GameObject go = Quad(Obj(name, menu), name);
        go.transform.position = position;
        go.transform.localScale = new Vector3(2f, 2f, 1f);
        // A null target sends to the sign itself.
        Clickable(go, name, Link(InvokeScript(go, name, target != null ? target : go, method)));
        return go;
    }
}
