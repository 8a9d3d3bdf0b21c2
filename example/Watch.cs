// The example host: plays the Unity player for the game - what the host sees of the game between frames (the level,
// the game state, the splash, the intro animation, input, the camera, the Burghof stage's rooster, streamed bundles and
// minigames, sound, the overlays...), printed as "[Host] <time> <what>: <value>" when it changes. It only reads:
// nothing here creates an object or calls into the game's logic.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class Watch {
    List<KeyValuePair<string, Func<string>>> m_probes = new List<KeyValuePair<string, Func<string>>>();
    Dictionary<string, string> m_last = new Dictionary<string, string>();

    // What some probes compare with the last check.
    Vector3 m_cameraAt;
    int m_cameraStill;
    float m_musicVolume = -1f;
    float m_globalVolume = -1f;
    bool m_bannerSeen;
    Vector2 m_dlcAt = new Vector2(float.NaN, float.NaN);      // a DLC screen first seen is still being placed

    public Watch() {
        Add("level", () => Application.loadedLevel < 0 ? null : Application.loadedLevel + " (" + Application.loadedLevelName + ")");
        Add("time scale", () => F(Time.timeScale, "0.###"));
        Add("start count", () => Say<PlayerManager>(p => p.GetStartCount().ToString()));
        Add("device", () => Say<DeviceSelector>(d => DeviceSelector.s_device + ", quality " + DeviceSelector.s_qualityLevel
            + ", GUI scale " + F(DeviceSelector.s_GUIScale, "0.###")));
        Add("splash", Splash);
        Add("stage", () => GameManager.GetInstance == null || GameManager.GetInstance.GetCurrentStage == null ? null
            : GameManager.GetInstance.GetCurrentStage.name);
        Add("menu loaded", () => GameManager.GetInstance == null ? null : GameManager.GetInstance.FinishedLoadingInitialStage.ToString());
        Add("transition", () => Say<Transition>(Transition));
        Add("camera animation", () => Camera.main == null || Camera.main.animation == null ? null
            : (Camera.main.animation.isPlaying ? "playing" : "stopped"));
        Add("GameState", () => GameManager.GetInstance == null ? null : GameManager.GetInstance.GameState.ToString());
        Add("input enabled", () => Say<InputManager>(i => i.m_inputEnabled.ToString()));
        Add("camera", CameraRest);
        Add("Burghof stage state", () => Say<PlayerManager>(p => {
            PlayerManager.StageState state;
            return p.GetStageState("Burghof", out state) ? state.ToString() : null;
        }));
        Add("rooster", Rooster);
        Add("aux bundles", () => Find<StageIngame>() == null ? null : AuxBundles());
        Add("minigames", () => Say<MiniGameManager>(MiniGames));
        // sound and the update banner: said once they have held for two frames (not while fading)
        Add("sound", Steady(() => Say<SoundManager>(s => (SoundManager.GlobalAudioState ? "on" : "off")
            + " (stored " + PlayerPrefs.GetInt("GlobalSoundSetting", -1) + ")")));
        Add("music", Steady(Music));
        Add("global volume", Steady(GlobalVolume));
        Add("update banner", Steady(UpdateBanner));
        Add("tutorial", () => Say<TutorialManager>(t => Scenes.Get<bool>(t, "m_fadeActive") ? null
            : Scenes.Get<bool>(t, "m_tutorialVisible") ? "shown \"" + Short(t.m_textMesh.text) + "\"" : "hidden"));
        Add("tutorial passed", () => Say<TutorialManager>(t => TutorialPassed()));
        Add("bookmark slider", BookmarkSlider);
        // the dialogs: said once they have held for two frames (as the level is built they show, until their Start)
        Add("quit dialog", Steady(() => Say<QuitAppGUI>(q => q.transform.GetChild(0).gameObject.activeSelf ? "shown" : "hidden")));
        Add("licence dialog", Steady(() => Say<CheckAndShowDialog>(l => l.transform.GetChild(0).gameObject.activeSelf ? "shown" : "hidden")));
        Add("DLC screen", () => Say<DLCManager>(DLCScreen));
        Add("credits", () => Say<CreditsAnimator>(Credits));
    }

    // A value to print whenever it changes from the last one printed (null: nothing to say now).
    public void Add(string what, Func<string> probe) {
        m_probes.Add(new KeyValuePair<string, Func<string>>(what, probe));
    }

    public void Check() {
        foreach (KeyValuePair<string, Func<string>> p in m_probes) {
            string value;
            try {
                value = p.Value();
            }
            catch (Exception e) {
                value = "(" + e.GetType().Name + ")";
            }
            string last;
            m_last.TryGetValue(p.Key, out last);
            if (value != null && value != last) {
                Console.WriteLine("[Host] " + F(Time.realtimeSinceStartup) + "s " + p.Key + ": " + value);
                m_last[p.Key] = value;
            }
        }
    }

    // A probe whose values count only once they have held for two checks.
    static Func<string> Steady(Func<string> probe) {
        string seen = null;
        return () => {
            string value = probe();
            string held = value == seen ? value : null;
            seen = value;
            return held;
        };
    }

    // The splash screen: shown (waiting for the menu to load), fading out after LoadingFinishedFeedback, gone.
    static string Splash() {
        SplashScreen splash = Find<SplashScreen>();
        if (splash == null) {
            return Find<GameManager>() == null ? null : "gone";
        }
        if (Scenes.Get<float>(splash, "m_blendValue") < 1f) {
            return "fading";
        }
        return GameManager.GetInstance != null && GameManager.GetInstance.FinishedLoadingInitialStage ? "shown" : "shown, waiting for the menu";
    }

    // Where the main camera has come to rest (still for three frames; nothing while it moves).
    string CameraRest() {
        if (Camera.main == null) {
            return null;
        }
        Vector3 p = Camera.main.transform.position;
        m_cameraStill = (p - m_cameraAt).sqrMagnitude < 1e-8f ? m_cameraStill + 1 : 0;
        m_cameraAt = p;
        return m_cameraStill < 3 ? null : "at rest at (" + F(p.x) + ", " + F(p.y) + ", " + F(p.z) + ")";
    }

    // The stage's rooster: walking or where it stands, its wings flapping (the frame advancing) or still, crowing (and
    // how loud) or silent.
    static string Rooster() {
        GameObject go = GameObject.Find("Rooster");
        if (go == null) {
            return null;
        }
        AudioSource audio = go.GetComponent<AudioSource>();
        int frame = go.GetComponent<PackedSprite>().GetCurFrame();
        Vector3 p = go.transform.position;
        return (go.GetComponent<InteractablePathAnimator>().IsReady ? "stands at (" + F(p.x, "0.0") + ", " + F(p.y, "0.0") + ")" : "walking")
            + ", wings " + (go.GetComponent<InteractableSpriteAnimator>().IsReady ? "still" + (frame >= 0 ? " (frame " + frame + ")" : "") : "flapping")
            + ", " + (audio != null && audio.isPlaying ? "crowing at volume " + F(audio.volume) : "silent");
    }

    // The stage's streamed bundles: each aux bundle's load state, whether its flags are drawn (on/off) and its sounds
    // heard, the alpha its renderers are faded to (in quarters), SceneBundleManager's count of loaded bundles.
    static string AuxBundles() {
        SceneBundleManager m = SceneBundleManager.GetInstance;
        if (m == null) {
            return null;
        }
        if (m.m_auxBundles == null || m.m_auxBundles.Length == 0) {
            return "none";
        }
        string s = "", alpha = "-";
        foreach (SceneAssetbundle sab in m.m_auxBundles) {
            s += sab.m_assetName.Replace("Burghof_aux", "") + " " + sab.m_loadState;
            if (sab.m_instance != null) {
                SkinnedMeshRenderer flags = sab.m_instance.GetComponentInChildren<SkinnedMeshRenderer>();
                s += flags != null ? (flags.enabled ? " on" : " off") : "";
                foreach (AudioSource a in sab.m_instance.GetComponentsInChildren<AudioSource>()) {
                    if (a.isPlaying && a.volume > 0f) {
                        s += " sound";
                        break;
                    }
                }
                if (!sab.m_persistent) {
                    alpha = F(Mathf.Round(Mathf.Max(0f, sab.m_instance.GetComponentInChildren<MeshRenderer>().sharedMaterial.color.a) * 4f) / 4f, "0.##");
                }
            }
            s += ", ";
        }
        return s + "alpha " + alpha + ", loaded " + Scenes.Get<int>(m, "m_loadedAssets");
    }

    // The minigames: unlocked and on/off, each launch icon's fade state, the running game with its progress and GUI
    // icons, the speech bubble while it shows, and whether the game bundles are loaded.
    static string MiniGames(MiniGameManager m) {
        string state = (Scenes.Get<bool>(m, "m_miniGamesUnlocked") ? "unlocked" : "locked") + ", " + (MiniGameManager.Enabled ? "on" : "off");
        foreach (MiniGamePlaceholder p in m.m_allMiniGames) {
            if (p == null) {
                continue;
            }
            state += "; " + p.m_minigameID + " icons";
            foreach (InteractableMiniGameLauncher l in p.m_launcher) {
                state += " " + Scenes.Get<InteractableMiniGameLauncher.VisibilityState>(l, "m_state");
            }
        }
        MiniGame game = MiniGameManager.CurrentGame;
        if (game != null) {
            List<GameObject> icons = Scenes.Get<List<GameObject>>(game.m_gui, "m_iconInstances");
            state += "; playing " + game.m_miniGameID + " " + game.GetProgress + "%, " + (icons == null ? 0 : icons.Count) + " icons";
        }
        GameObject bubble = GameObject.Find("MiniGameSpeechBubble(Clone)");
        if (bubble != null) {
            state += "; speech bubble \"" + bubble.GetComponentInChildren<TextMesh>().text + "\"";
        }
        SceneBundleManager sbm = SceneBundleManager.GetInstance;
        if (sbm != null && sbm.m_gameBundles != null) {
            foreach (SceneAssetbundle b in sbm.m_gameBundles) {
                state += "; " + b.m_assetName + " " + b.m_loadState;
            }
        }
        return state;
    }

    // The music: off, silent or its volume (nothing while the volume changes).
    string Music() {
        MusicControler music = Find<MusicControler>();
        if (music == null || music.audio == null) {
            return null;
        }
        float v = music.audio.volume;
        bool still = v == m_musicVolume;
        m_musicVolume = v;
        return !music.audio.enabled ? "off" : !still ? null : v <= 0f ? "silent" : "playing at " + F(v);
    }

    // SoundManager's global volume (nothing while it changes).
    string GlobalVolume() {
        float v = SoundManager.GlobalAudioVolume;
        bool still = v == m_globalVolume;
        m_globalVolume = v;
        return still && Find<SoundManager>() != null ? F(v) : null;
    }

    // The menu's update banner: shown or hidden, gone once it has removed itself.
    string UpdateBanner() {
        GameObject banner = GameObject.Find("UpdateBanner");
        if (banner == null) {
            return m_bannerSeen ? "gone" : null;
        }
        m_bannerSeen = true;
        return banner.renderer.enabled ? "shown" : "hidden";
    }

    // The tutorial's passed flags in PlayerPrefs.
    static string TutorialPassed() {
        string flags = "";
        foreach (string key in new string[] { "move", "trigger", "pinch", "miniGame" }) {
            flags += key + "=" + PlayerPrefs.GetInt("tutorialOverlay_" + key, 0) + " ";
        }
        return flags.TrimEnd();
    }

    // The stage's bookmark slider: hidden, aside or out, where, its arrow button's state and the GUI area it leaves
    // the stage (nothing while it slides).
    static string BookmarkSlider() {
        GameObject sliderGo = GameObject.FindGameObjectWithTag("BookMarkGUI");
        GUISlider slider = sliderGo != null ? sliderGo.GetComponent<GUISlider>() : null;
        if (slider == null || !(GameManager.GetInstance.GetCurrentStage is StageIngame) || slider.IsTransitionActive) {
            return null;
        }
        UIStateToggleBtn arrow = GameObject.FindGameObjectWithTag("BookmarkArrowButton").GetComponent<UIStateToggleBtn>();
        Rect area = GameManager.GetInstance.GetCurrentStage.m_GUIAreas[0];
        string state = Scenes.Get<bool>(slider, "m_guiHidden") ? "hidden" : Scenes.Get<bool>(slider, "m_guiAside") ? "aside" : "out";
        return state + " at x " + F(slider.m_guiScaleGroup.transform.localPosition.x) + ", arrow " + arrow.StateName
            + ", GUI area " + area.width + "x" + area.height + " px";
    }

    // The DLC screen: hidden, or shown with its close button, where (nothing while they move).
    string DLCScreen(DLCManager dlc) {
        Vector2 at = new Vector2(dlc.m_DLCScreenGrp.transform.localPosition.x, dlc.m_closeButtonZeroGrp.transform.localPosition.x);
        bool still = at == m_dlcAt;
        m_dlcAt = at;
        return !still ? null : !dlc.m_DLCScreenGrp.activeSelf ? "hidden" : "shown at x " + F(at.x) + ", close button at x " + F(at.y);
    }

    // The stage's transition: its clip playing forwards or backwards, or still.
    static string Transition(Transition transition) {
        AnimationState state = transition.animation[transition.animation.clip.name];
        return !state.enabled || state.speed == 0f ? "still" : "playing " + state.clip.name + (state.speed < 0f ? " backwards" : " forwards");
    }

    // The credits: hidden, or scrolling once faded in (nothing while they fade).
    static string Credits(CreditsAnimator credits) {
        Renderer text = credits.GetComponentInChildren<Renderer>();
        return !text.enabled ? "hidden" : Scenes.Get<bool>(credits, "m_scrolling") && text.sharedMaterial.color.a >= 1f ? "scrolling" : null;
    }

    static string Short(string s) {
        s = (s ?? "").Replace("\n", " ").Trim();
        return s.Length > 40 ? s.Substring(0, 40) + "..." : s;
    }

    static string F(float f, string format = "0.00") {
        return f.ToString(format, CultureInfo.InvariantCulture);
    }

    // What to say of the live object of a type (null: there is none).
    static string Say<T>(Func<T, string> say) where T : UnityEngine.Object {
        T found = Find<T>();
        return found == null ? null : say(found);
    }

    static T Find<T>() where T : UnityEngine.Object {
        return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
    }
}
