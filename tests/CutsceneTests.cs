// Cutscenes: a Cutscene built by the test in the example's Burghof stage plays its speech bubble element (the
// bubble with its localized text until a click on the editor, a touch on a device), then sends the trigger event and,
// the given length later, the callback to its receiver.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// A minigame that only notes what its cutscene sends it, with the time since the start.
public class CutsceneReceiverProbe : MiniGame {
    /// <summary>
    /// Each call with Time.realtimeSinceStartup, so a test can check the order and the gap between
    /// trigger and callback.
    /// </summary>
    public List<KeyValuePair<string, float>> m_calls = new List<KeyValuePair<string, float>>();

    public override string GetMiniGameType() { return "Probe"; }
    /// <summary>
    /// True: after the cutscene the camera's scrolling must stay off, which the first test asserts.
    /// </summary>
    public override bool GameHasLockedScreen() { return true; }
    protected override void Event(int eventIndex, int eventIcon) { }
    void OnCutsceneTriggerEvent() { m_calls.Add(new KeyValuePair<string, float>("trigger", Time.realtimeSinceStartup)); }
    /// <summary>
    /// Private and found by name: the callback name passed to Initialize must match it exactly.
    /// </summary>
    void IntroComplete() { m_calls.Add(new KeyValuePair<string, float>("IntroComplete", Time.realtimeSinceStartup)); }
}

public class CutsceneTests : GameTest {
    [Theory]
    [InlineData(false, true, true)]     // device: a touch ends the bubble
    [InlineData(false, false, false)]   // device: a mouse click does not
    [InlineData(true, false, true)]     // editor: a mouse click does
    public void SpeechBubbleShowsItsTextUntilAClickThenTheReceiverIsCalledBack(bool editor, bool touch, bool ends) {
        SetTutorials(true);
        Boot("--platform", "Android", c_enterStage, "23.0 click 640 400");
        // The stage comes at 20.5 s; the cutscene is built after that and before the scripted
        // click at 23.0 s.
        RunTo(21.5f);
        if (editor) {
            Application.isEditor = true;
            Application.platform = RuntimePlatform.WindowsEditor;
        }
        Transform anchor = Scenes.Obj("BubbleAnchor", null).transform;
        anchor.position = new Vector3(0f, 3f, 19f);
        GameObject go = Scenes.Obj("Intro", null);
        CutsceneReceiverProbe probe = Scenes.Add<CutsceneReceiverProbe>(go);
        Cutscene cutscene = Scenes.Add<Cutscene>(go, c => c.m_elements.Add(Scenes.SpeechBubble(go, "speech_02", anchor)));
        cutscene.Initialize(probe, "IntroComplete");
        // A length of 1 s: the gap from the trigger to the callback asserted below.
        cutscene.StartCutscene(1f);

        // Just before the 23.0 s click; touch decides whether that click comes as a touch or as
        // the mouse.
        RunTo(22.9f, touch);
        GameObject bubble = GameObject.Find("MiniGameSpeechBubble(Clone)");
        Assert.Same(anchor, bubble.transform.parent);
        Assert.Equal(LocaStringProvider.GetLocalizedString("speech_02"), bubble.GetComponentInChildren<TextMesh>().text);
        Assert.NotEqual("speech_02", bubble.GetComponentInChildren<TextMesh>().text);
        Material material = bubble.GetComponentInChildren<MeshRenderer>().sharedMaterial;
        Assert.True(material.color.a >= 1f);                                  // faded in
        Assert.Empty(probe.m_calls);
        Assert.False(InputManager.GetInstance().m_inputEnabled);

        RunTo(25f, touch);
        Assert.Equal(!ends, bubble.activeSelf);
        if (!ends) {
            Assert.Empty(probe.m_calls);
            return;
        }
        Assert.True(material.color.a <= 0f);                                  // faded out
        Assert.Equal(new string[] { "trigger", "IntroComplete" }, probe.m_calls.ConvertAll(c => c.Key).ToArray());
        // The click at 23.0 s plus a 0.25 s fade out gives 23.25 s.
        Assert.InRange(probe.m_calls[0].Value, 23.2f, 23.4f);                 // the bubble fades out in a quarter second
        // Compared to one decimal place.
        Assert.Equal(1f, probe.m_calls[1].Value - probe.m_calls[0].Value, 1);  // the cutscene's length
        Assert.True(InputManager.GetInstance().m_inputEnabled);
        Assert.False(Camera.main.GetComponent<CameraScrolling>().enabled);     // the receiver's screen is locked
    }

    // A bubble element without a target shows nothing (no bubble made yet) and the cutscene goes on; a target scaled 2
    // keeps the bubble's size on the second run; with no callback the input still comes back at the end.
    [Fact]
    public void UntargetedBubbleIsSkippedScaledOneKeepsItsSizeInputBackWithoutCallback() {
        SetTutorials(true);
        // The first click ends the first run's bubble, the second click the second run's.
        Boot("--platform", "Android", c_enterStage, "23.0 click 640 400", "25.0 click 640 400");
        RunTo(21.5f);
        Transform anchor = Scenes.Obj("BubbleAnchor", null).transform;
        anchor.position = new Vector3(0f, 3f, 19f);
        anchor.localScale = new Vector3(2f, 2f, 2f);
        GameObject go = Scenes.Obj("Intro", null);
        CutsceneReceiverProbe probe = Scenes.Add<CutsceneReceiverProbe>(go);
        Cutscene cutscene = Scenes.Add<Cutscene>(go, c => {
            c.m_elements.Add(Scenes.SpeechBubble(go, "speech_01", null));
            c.m_elements.Add(Scenes.SpeechBubble(go, "speech_02", anchor));
        });
        // No callback name: only the trigger reaches the probe.
        cutscene.Initialize(probe, "");
        cutscene.StartCutscene();
        RunTo(22.9f, true);
        Transform bubble = GameObject.Find("MiniGameSpeechBubble(Clone)").transform;
        // Taken on the first run, when the bubble is made under the scaled anchor.
        Vector3 size = bubble.lossyScale;
        RunTo(24f, true);
        Assert.False(Logged("NullReferenceException"));
        Assert.Single(probe.m_calls);
        Assert.True(InputManager.GetInstance().m_inputEnabled);

        cutscene.StartCutscene();                                             // the first element shows the bubble now
        RunTo(25.9f, true);
        Assert.Equal(LocaStringProvider.GetLocalizedString("speech_02"), bubble.GetComponentInChildren<TextMesh>().text);
        Near(size, bubble.lossyScale);
    }
}
