// The logic interactables: random, sequencer, condition, counter, wait-for-ready, set interactor status, invoke
// script; which receivers each triggers, and when.
using System;
using UnityEngine;
using Xunit;
using Mode = Interactor.TriggerMode;
using CondMode = InteractableCondition.ConditionMode;

public class InteractableLogicTests : GameTest {
    static Probe[] Probes(int n) {
        // The int array only supplies the length: n fresh probes, all named P.
        return Array.ConvertAll(new int[n], i => Ia.New<Probe>("P"));
    }

    static string Counts(Probe[] p) {
        // Space-joined call counts in receiver order, so "2 1 1" means the first probe was called
        // twice and the others once.
        return string.Join(" ", Array.ConvertAll(p, x => x.m_calls.Count));
    }

    // Random: picks by probability; m_multiShot distinct receivers a play; never one of the last N picks again (when
    // the likely picks are all recent, the fallback takes the receivers in turn).
    [Fact]
    public void RandomPicksByProbabilityMultiShotAndWithoutRetriggering() {
        Ia.Scene();
        Probe[] a = Probes(3), b = Probes(3), c = Probes(2), d = Probes(3);
        // Weighted gives 1:0:3, so a[1] is never picked. Multi takes two distinct groups of three
        // each play. Alternate has two groups with the last pick barred, so it must alternate.
        InteractableRandom weighted = Random(a, 1, 0, 1f, 0f, 3f), multi = Random(b, 2, 0, 1f, 1f, 1f), alternate = Random(c, 1, 1, 1f, 1f);
        // Only d[0] has weight, yet each play takes two distinct receivers. Over two plays the
        // four picks fall as d[0] twice and d[1], d[2] once each.
        InteractableRandom fallback = Random(d, 2, -1, 1f, 0f, 0f);
        Ia.Go();
        fallback.InteractablePlay(0, 0);
        fallback.InteractablePlay(0, 0);
        Assert.Equal("2 1 1", Counts(d));
        string turns = "";
        for (int i = 0; i < 400; i++) {
            weighted.InteractablePlay(0, 0);
            // Snapshot the counts, so the next assert can tell which probes this play reached.
            int[] before = Array.ConvertAll(b, x => x.m_calls.Count);
            multi.InteractablePlay(0, 0);
            // Exactly two different probes gained a call, never one probe twice.
            Assert.Equal(2, Array.FindAll(b, x => x.m_calls.Count > before[Array.IndexOf(b, x)]).Length);
            int first = c[0].m_calls.Count;
            alternate.InteractablePlay(0, 0);
            // 0 when c[0] got this play, 1 when c[1] did.
            turns += c[0].m_calls.Count > first ? "0" : "1";
        }
        Assert.Empty(a[1].m_calls);
        // 400 plays at 3 / (1 + 0 + 3) = 0.75 expect 300 picks. The range allows 30 either way.
        Assert.InRange(a[2].m_calls.Count, 270, 330);
        Assert.DoesNotContain("00", turns);
        Assert.DoesNotContain("11", turns);
    }

    /// <summary>
    /// Each receiver sits alone in its own group, and the probabilities line up with the groups in
    /// order.
    /// </summary>
    static InteractableRandom Random(Probe[] p, int multiShot, int prevent, params float[] probability) {
        return Ia.New<InteractableRandom>("Random", r => {
            r.m_RandomReceiverList = Array.ConvertAll(p, x => Ia.Group(x));
            r.m_probability = probability;
            r.m_multiShot = multiShot;
            r.m_preventRetriggerElements = prevent;
        });
    }

    // Sequencer: each play triggers the next group; Loop starts over, WaitForReset waits for a reset; a parameter picks
    // group n directly.
    [Theory]
    [InlineData(InteractableSequencer.PlayMode.Loop, new int[] { 0, 0, 0, 0 }, "2 1 1")]
    [InlineData(InteractableSequencer.PlayMode.WaitForReset, new int[] { 0, 0, 0, 0 }, "1 1 1")]
    [InlineData(InteractableSequencer.PlayMode.WaitForReset, new int[] { 3, 0, 2, 4 }, "0 1 1")]
    public void SequencerTriggersTheNextGroup(InteractableSequencer.PlayMode mode, int[] plays, string counts) {
        // Loop wraps the fourth play back to p[0] (2 1 1). WaitForReset drops it (1 1 1). With
        // parameters 3, 0, 2, 4, p[0] is never played (0 1 1).
        Ia.Scene();
        Probe[] p = Probes(3);
        InteractableSequencer seq = Ia.New<InteractableSequencer>("Sequence", s => {
            s.m_playMode = mode;
            s.m_SequenceReceiverList = Array.ConvertAll(p, x => Ia.Group(x));
        });
        Ia.Go();
        foreach (int param in plays) {
            seq.InteractablePlay(param, 0);
        }
        Assert.Equal(counts, Counts(p));
        // After a reset, a play of 0 starts again at the first group.
        seq.InteractableReset(0);
        seq.InteractablePlay(0, 0);
        Assert.StartsWith("play", p[0].m_calls[p[0].m_calls.Count - 1]);
    }

    // Condition: plays of id*100+value set an element's state; a play of 0 passes on when the condition holds.
    [Theory]
    [InlineData(CondMode.allElementsInState, new int[] { 702 }, false)]
    [InlineData(CondMode.allElementsInState, new int[] { 702, 802 }, true)]
    [InlineData(CondMode.nElementsInState, new int[] { 802 }, true)]
    [InlineData(CondMode.individualConditionPerElement, new int[] { 702, 805 }, false)]
    [InlineData(CondMode.individualConditionPerElement, new int[] { 702, 803 }, true)]
    public void ConditionPassesWhenItsElementsAreInState(CondMode mode, int[] inputs, bool passes) {
        Ia.Scene();
        Probe p = Ia.New<Probe>("Receiver");
        InteractableCondition cond = Ia.New<InteractableCondition>("Condition", c => {
            c.m_conditionMode = mode;
            c.m_targetState = 2;
            c.m_receiverList = new InteractableTarget[] { Ia.To(p) };
            // Both elements start at state 1. Element 7 wants 2 and element 8 wants 3, which
            // matters only in the per-element mode.
            c.m_condElementList.Add(new InteractableCondition.ConditionElement { instanceID = 7, currentState = 1, conditionState = 2 });
            c.m_condElementList.Add(new InteractableCondition.ConditionElement { instanceID = 8, currentState = 1, conditionState = 3 });
        });
        Ia.Go();
        foreach (int input in inputs) {
            cond.InteractablePlay(input, 0);
        }
        // Setting an element's state (702 sets element 7 to 2) never passes on by itself; only the
        // later play of 0 checks the condition.
        Assert.Empty(p.m_calls);
        cond.InteractablePlay(0, 0);
        Assert.Equal(passes ? 1 : 0, p.m_calls.Count);
    }

    // Counter: the limit-th play (and each one after) passes on and leaves it not ready; a stop counts down, a reset to 0.
    [Fact]
    public void CounterPassesOnAtItsLimit() {
        Ia.Scene();
        Probe p = Ia.New<Probe>("Receiver");
        InteractableCounter counter = Ia.New<InteractableCounter>("Counter", c => {
            c.m_counterLimit = 3;
            c.m_receiverList = new InteractableTarget[] { Ia.To(p) };
        });
        Ia.Go();
        string seen = "";
        foreach (char c in "PPPPSSPRPP") {
            if (c == 'P') counter.InteractablePlay(0, 0); else if (c == 'S') counter.InteractableStop(0); else counter.InteractableReset(0);
            // Each entry holds the count, then "r" while ready, then the receiver's calls so far.
            seen += counter.GetCurrentCount + (counter.IsReady ? "r" : "") + p.m_calls.Count + " ";
        }
        // Plays 3 and 4 pass on and are not ready. Two stops go to 3, then 2, which is ready
        // again. The play back to 3 passes on. The reset drops to 0.
        Assert.Equal("1r0 2r0 31 42 32 2r2 33 0r3 1r3 2r3", seen.Trim());
    }

    // Wait-for-ready: passes a play on only once the interactable it waits for is ready again.
    [Fact]
    public void WaitForReadyHoldsThePlayUntilItsTargetIsReady() {
        Ia.Scene();
        Probe busy = Ia.New<Probe>("Busy"), p = Ia.New<Probe>("Receiver");
        InteractableWaitForReady wait = Ia.New<InteractableWaitForReady>("Wait", w => {
            w.m_waitForTarget = busy;
            w.m_WaitReceiverList = new InteractableTarget[] { Ia.To(p, 0.1f, 4) };
        });
        // Busy is already not ready when the wait goes live, so the first play is held.
        busy.SetReady(false);
        Ia.Go();
        wait.InteractablePlay(0, 0);
        Run(0.5f);
        Assert.Empty(p.m_calls);
        busy.SetReady(true);
        Run(0.5f);
        // The play comes 0.13 s after busy turns ready, the link's 0.1 s delay included, and it
        // carries the link's parameter 4.
        Assert.Equal("play 4 d1@0.73", Ia.Calls(p));
    }

    // Set interactor status: a link's parameter > 0 enables the interactor and its colliders, else disables them.
    [Theory]
    [InlineData(0, false)]
    [InlineData(1, true)]
    public void SetInteractorStatusSwitchesInteractorAndColliders(int param, bool enabled) {
        Ia.Scene();
        // The clickable and its collider start in the state opposite to the one expected, so the
        // assert sees a real switch.
        InteractorClickableObject click = Ia.New<InteractorClickableObject>("Clickable", c => c.m_enabled = !enabled);
        InteractableSetInteractorStatus set = Ia.New<InteractableSetInteractorStatus>("Set", s => {
            s.m_ReceiverList = new InteractorTarget[] { new InteractorTarget { m_receiver = click, m_parameter = param, m_delay = 0.5f } };
        });
        click.collider.enabled = !enabled;
        Ia.Go();
        set.InteractablePlay(0, 0);
        // At 0.3 s the link's 0.5 s delay has not run out, so nothing has changed yet.
        Run(0.3f);
        Assert.Equal(!enabled, click.m_enabled);
        Run(0.3f);
        Assert.Equal(enabled, click.m_enabled);
        Assert.Equal(enabled, click.collider.enabled);
    }

    // Invoke script: sends its message to the target object and triggers the target interaction: an interactable plays
    // with the parameter, an interactor is pressed or released as its trigger mode says (other modes: a warning).
    [Theory]
    [InlineData(null, "play 5 d1")]
    [InlineData(Mode.ActivateOnPress, "play 0 d0")]
    [InlineData(Mode.ActivateOnRelease, "play 0 d0")]
    [InlineData(Mode.WhilePressed, "")]
    public void InvokeScriptSendsAndTriggers(Mode? mode, string expected) {
        Ia.Scene();
        Probe p = Ia.New<Probe>("Receiver"), pinged = Ia.New<Probe>("Pinged");
        InteractorClickableObject click = Ia.New<InteractorClickableObject>("Clickable", c => {
            // The clickable needs a trigger mode even in the null case, where the target is the
            // probe itself.
            c.m_triggerMode = mode ?? Mode.ActivateOnPress;
            c.m_receiverList = new InteractableTarget[] { Ia.To(p) };
        });
        InteractableInvokeScript invoke = Ia.New<InteractableInvokeScript>("Invoke", i => {
            i.m_targetGameObject = pinged.gameObject;
            i.m_methodName = "Ping";
            // With no mode the probe is played directly with parameter 5. Otherwise the clickable
            // passes on to the probe with the link's parameter 0.
            i.m_targetInteraction = mode == null ? (InteractionBase)p : click;
        });
        Ia.Go();
        invoke.InteractablePlay(5, 0);
        Assert.Equal("ping", Ia.Kinds(pinged));
        Assert.Equal(expected, Ia.Kinds(p));
        // The warning is logged exactly in the case where nothing reached the probe.
        Assert.Equal(expected == "", Logged("unsupported Trigger mode"));
    }
}
