// Analytics: Tracking's events reach the FlurryAgent stand-in (none in the editor), session counts persist,
// the session ended when the game quits, minigame events, the time-weighted average zoom level, and TestFlightSDK
// checkpoints.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TrackingTests : GameTest {
    static List<string> Events() {
        List<string> events = new List<string>();
        foreach (FlurryAgent.Event e in FlurryAgent.Instance.Events) {
            List<string> parameters = new List<string>();
            foreach (KeyValuePair<string, string> p in e.parameters) {
                parameters.Add(p.Key + "=" + p.Value);
            }
            // Gives the form name {key=value, ...} #session, e.g. "Interaction {ID=MenuSoundOn}
            // #1".
            events.Add(e.name + (parameters.Count > 0 ? " {" + string.Join(", ", parameters) + "}" : "") + " #" + e.session);
        }
        return events;
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void AGameSessionIsTrackedAndCounted(bool editor, bool returningPlayer) {
        if (returningPlayer) {
            // Four earlier sessions and the first-session flag: this boot counts as session 5 and
            // sends no FirstGameSession.
            PlayerPrefs.SetInt("LL_trck_gameSessions", 4);
            PlayerPrefs.SetInt("LL_trck_firstSession", 1);
        }
        Boot(editor ? new[] { "--editor", "8.0 click MenuSoundOn" } : new[] { "8.0 click MenuSoundOn" });
        RunTo(9f);
        List<string> events = Events();
        if (editor) {
            Assert.Empty(events);
        }
        else {
            Assert.Equal("Device {device=" + SystemInfo.deviceModel + "} #1", events[0]);
            Assert.Equal(!returningPlayer, events.Contains("FirstGameSession #1"));
            // The download-retries event must not appear in this run.
            Assert.DoesNotContain("GooglePlay Start {Download Retries=9999} #1", events);   // no download failed off Android
            Assert.Equal("Interaction {ID=MenuSoundOn} #1", events[events.Count - 1]);
        }
        Assert.True(FlurryAgent.Instance.SessionActive);
        Assert.Equal("YOUR_FLURRY_BETA_API_KEY", FlurryAgent.Instance.ApiKey);
        Assert.Equal(returningPlayer ? 5 : 1, PlayerPrefs.GetInt("LL_trck_gameSessions", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("LL_trck_firstSession", 0));
        Assert.True(Logged("TestFlight: checkpoint passed: Start"));
        Assert.True(Logged("TestFlight: checkpoint passed: Aktiviert MenuSoundOn"));

        // Escape first, so the QuitButton is there to click.
        Do("key Escape");                           // quitting tears the scene down: Tracking ends the session
        Do("click QuitButton", 2f);
        Assert.True(Player.quitRequested);
        Assert.False(FlurryAgent.Instance.SessionActive);
        Assert.True(Logged("Flurry END SESSION"));
    }

    // Level 0 loaded again: its tracker gives way to the persistent one, whose session goes on through the next load.
    [Fact]
    public void TheTrackerKeepsItsSessionWhenItsLevelLoadsAgain() {
        Boot();
        RunTo(9f);
        Tracking tracking = Tracking.Instance;
        Application.LoadLevel(0);
        Run(2f);                                    // the preloader loads level 1 again
        Assert.Same(tracking, Tracking.Instance);
        Assert.True(FlurryAgent.Instance.SessionActive);
        Assert.False(Logged("Flurry: session 2 started"));
    }

    [Theory]
    [InlineData(5, "005%")]
    [InlineData(42, "042%")]
    [InlineData(100, "100%")]
    public void AMiniGameEndReportsItsProgress(int progress, string reported) {
        Boot();
        RunTo(9f);
        int before = FlurryAgent.Instance.Events.Count;
        // This retry is dropped, which is why only the two events below follow.
        Tracking.Instance.TrackMiniGameRetry(1);    // no game started yet: nothing
        Tracking.Instance.TrackMiniGameStart("HiddenObjects_Burghof");
        Tracking.Instance.TrackMiniGameRetry(2);
        Tracking.Instance.TrackMiniGameEnd(progress);
        // Progress is padded to three digits: 5 becomes "005%", 100 stays "100%".
        Assert.Equal(new string[] { "MiniGame Retries {HiddenObjects_Burghof=2} #1", "MiniGames {HiddenObjects_Burghof=" + reported + "} #1" },
            Events().GetRange(before, Events().Count - before));
    }

    [Fact]
    public void TheAverageZoomLevelIsWeightedByTime() {
        Boot();
        RunTo(4f);          // before the menu's input is on (7.1 s), from when InputManager reports its zoom level too
        Tracking tracking = Tracking.Instance;
        tracking.TrackPlaySessionStart();
        tracking.TrackAverageZoomLevel(2f);
        Run(1f);
        // Each level counts for the time since the previous call. The first 2 weighs nothing, and
        // 6 over 1 s averages 6.
        tracking.TrackAverageZoomLevel(6f);     // held for 1 s
        Assert.Equal(6f, Scenes.Get<float>(tracking, "m_averageZoomLevel"), 3);
        Run(1.5f);
        tracking.TrackAverageZoomLevel(0f);
        // (6 × 1 s + 0 × 1.5 s) / 2.5 s = 2.4.
        Assert.Equal(6f / 2.5f, Scenes.Get<float>(tracking, "m_averageZoomLevel"), 3);
    }
}
