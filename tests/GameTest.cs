// Test helper: every test starts from a fresh world, fresh PlayerPrefs and the game's statics as a new run has
// them; the engine state is global, so the tests run one at a time. The helpers the tests share: the example host
// booted as a player starts it (options and input as on its command line), input fed to it, waits, and comparisons.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable {
    /// <summary>
    /// Every game static's value at the first test, restored from before each later one.
    /// </summary>
    static Dictionary<FieldInfo, object> s_initialStatics;
    protected readonly string m_dataFolder;

    protected GameTest() {
        if (s_initialStatics == null) {
            s_initialStatics = new Dictionary<FieldInfo, object>();
            foreach (FieldInfo f in GameStatics()) {
                // Stored as a copy, so the first test's changes to the live collection don't reach
                // it.
                s_initialStatics[f] = Snapshot(f.GetValue(null));
            }
        }
        else {
            foreach (KeyValuePair<FieldInfo, object> initial in s_initialStatics) {
                if (!initial.Key.IsInitOnly) {
                    // A new copy each time, so what a test adds to it stays out of the stored
                    // value.
                    initial.Key.SetValue(null, Snapshot(initial.Value));
                }
                else if (initial.Key.GetValue(null) is IList list && initial.Value is IList first && !list.IsFixedSize) {
                    list.Clear();
                    foreach (object item in first) {
                        list.Add(item);
                    }
                }
            }
        }
        Player.Reset();
        Player.echoLog = false;
        m_dataFolder = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(m_dataFolder);
        // A fresh folder per test, so PlayerPrefs and written files start empty.
        PlayerPrefs.SetDataFolder(m_dataFolder);
    }

    public virtual void Dispose() {
        try {
            Directory.Delete(m_dataFolder, true);
        }
        catch (IOException) {
        }
    }

    // The static fields of the game's assemblies (Assembly-CSharp and the plugins).
    static IEnumerable<FieldInfo> GameStatics() {
        foreach (Assembly a in new Assembly[] { typeof(GameManager).Assembly, typeof(iTween).Assembly }) {
            foreach (Type t in a.GetTypes()) {
                // An open generic type's static fields can't be read without type arguments.
                if (t.IsGenericTypeDefinition) {
                    continue;
                }
                // DeclaredOnly keeps inherited statics from being listed once per subtype.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    // Constants have no storage to set.
                    if (!f.IsLiteral) {
                        yield return f;
                    }
                }
            }
        }
    }

    // A copy of a collection, so that what a test adds is not seen by the next one.
    static object Snapshot(object value) {
        if (value is Array array) {
            // A shallow copy: the elements are shared.
            return array.Clone();
        }
        if (value is ICollection && value.GetType().IsGenericType) {
            // Relies on a constructor taking the collection, as List<T> and Dictionary<K,V> have;
            // without one this throws.
            return Activator.CreateInstance(value.GetType(), value);
        }
        // Anything else, other objects included, is kept as the same reference.
        return value;
    }

    protected const string c_enterStage = "12.0 click StageTarget_Burghof";   // GameState Stage at 20.5 s
    static readonly string[] s_tutorials = { "move", "trigger", "pinch", "miniGame" };

    protected InputScript m_input;
    protected bool m_touch;

    /// <summary>Starts the example host as a player does, with this test's data folder: options and timed input entries
    /// as on the host's command line ("--platform", "Android", "--editor", "12.0 click StageTarget_Burghof"); then the
    /// test's own step behind the licence dialog.</summary>
    protected void Boot(params string[] args) {
        Boot(null, args);
    }

    /// <summary>The same, running beforeStart after the host's set-up, before level 0 loads.</summary>
    protected void Boot(Action beforeStart, params string[] args) {
        BootToLicenceDialog(beforeStart, args);
        BehindLicenceDialog();
    }

    /// <summary>Starts the example host as a player does; the licence stand-in refuses and its dialog keeps the game's
    /// input out, as in the start.</summary>
    protected void BootToLicenceDialog(Action beforeStart, params string[] args) {
        HostOptions options = HostOptions.Parse(args);
        options.m_dataFolder = m_dataFolder;
        Host.Setup(options);
        Player.echoLog = false;
        m_input = InputScript.Parse(options.m_script);
        m_touch = options.TouchScreen;
        if (beforeStart != null) {
            beforeStart();
        }
        Player.Start();
    }

    /// <summary>The test's own step behind the licence dialog: frames until it shows, then it is paused, as the quit
    /// dialog pauses it.</summary>
    static void BehindLicenceDialog() {
        // Allows 1 s for the dialog to come.
        Assert.True(Until(() => Find<CheckAndShowDialog>() != null && Find<CheckAndShowDialog>().IsVisible, 1f), "no licence dialog");
        Find<CheckAndShowDialog>().Pause();
    }

    /// <summary>Boot as a new player (no stage tutorial passed) or a returning one (all passed), then frames until the menu.</summary>
    protected void BootToMenu(bool returning, params string[] args) {
        SetTutorials(returning);
        Boot(args);
        Assert.True(Until(GameManager.GameStates.Menu, 12f), "not in the menu");
    }

    protected static void SetTutorials(bool passed) {
        foreach (string tut in s_tutorials) {
            PlayerPrefs.SetInt("tutorialOverlay_" + tut, passed ? 1 : 0);
        }
    }

    /// <summary>Plays the example host, feeding the input script, until the given time since the start; touches fed on a
    /// touch screen unless told otherwise.</summary>
    protected void RunTo(float seconds, bool? touches = null) {
        Host.RunUntil(seconds, m_input, touches ?? m_touch, null);
    }

    /// <summary>One frame, with the input script fed.</summary>
    protected void Frame() {
        // Half a frame ahead, so one frame runs and no more.
        RunTo(Time.realtimeSinceStartup + 0.5f * Player.frameLength);
    }

    /// <summary>A click added to the input script, at a time since the start, at a screen point or on a named object's collider.</summary>
    protected void Click(float time, Vector2 at) {
        m_input.Add(new InputScript.Click { m_time = time, m_pos = at, m_text = "click " + at });
    }

    protected void Click(float time, string target) {
        m_input.Add(new InputScript.Click { m_time = time, m_target = target, m_text = "click " + target });
    }

    /// <summary>One input entry ("click BookmarkArrowButton", "key Escape") fed now, then frames for the given seconds.</summary>
    protected void Do(string entry, float seconds = 1f) {
        // Stamped with the current time to three decimals, with a dot whatever the culture, e.g.
        // "21.500 key Escape".
        Feed(InputScript.Parse(new string[] { Time.realtimeSinceStartup.ToString("0.000", CultureInfo.InvariantCulture) + " " + entry }), seconds);
    }

    protected void Feed(InputScript script, float seconds) {
        Host.RunUntil(Time.realtimeSinceStartup + seconds, script, m_touch, null);
    }

    /// <summary>Frames until reached, for the given seconds at the most; whether it was reached.</summary>
    protected static bool Until(Func<bool> reached, float seconds) {
        // Checked before each frame; with no time left no frame runs.
        for (float end = Time.realtimeSinceStartup + seconds; !reached() && Time.realtimeSinceStartup < end; ) {
            Player.Step();
        }
        // Checked once more, so a state reached on the last frame counts.
        return reached();
    }

    protected static bool Until(GameManager.GameStates state, float seconds) {
        // Not reached while no GameManager exists yet.
        return Until(() => GameManager.GetInstance != null && GameManager.GetInstance.GameState == state, seconds);
    }

    /// <summary>Enters Burghof from the menu by a click on its stage target and waits for the stage.</summary>
    protected void Enter() {
        Do("click StageTarget_Burghof", 0.5f);
        // Half a second after the click the game is between menu and stage.
        Assert.Equal(GameManager.GameStates.Transition, GameManager.GetInstance.GameState);
        Assert.True(Until(GameManager.GameStates.Stage, 12f), "not in the stage");
    }

    /// <summary>Runs frames for the given seconds of game time at a time scale of 1.</summary>
    protected static void Run(float seconds) {
        Player.Run(seconds);
    }

    protected static bool Logged(string text) {
        // Substring match: a longer line containing the text counts too.
        return Player.log.Exists(line => line.Contains(text));
    }

    protected static T Find<T>() where T : UnityEngine.Object {
        return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
    }

    protected static void Near(float expected, float actual) {
        Assert.True(Mathf.Abs(expected - actual) < 0.01f, "expected " + expected + ", was " + actual);
    }

    protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) {
        Assert.True((expected - actual).magnitude < tolerance, "expected " + expected.ToString("0.00000") + ", was " + actual.ToString("0.00000"));
    }
}
