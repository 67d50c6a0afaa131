/*
 * Drives each accident's fault-handling sequence through a SceneHost in in-kind mode. Simulated
 * time is advanced with PlayerLoop.Step, and at each stage the tests check entity angles,
 * visibility, materials and which parts accept interaction. Every test starts from the state the
 * constructor builds: Init with the accident data, then the abnormal phenomenon. A part becomes
 * interactive only once the previous turn has finished, so tests step time past each turn before
 * using the next part. Each accident's Revert must undo its own entities and also the shared state
 * that AssertSharedStateReverted checks.
 */
using System.Linq;
using DltFramework;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using Xunit;

public class AccidentTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own host; the scene behind
    /// it is static, which is why the assembly-level setting in CloudPlatformTests runs tests one
    /// at a time.
    /// </summary>
    private readonly SceneHost host = new SceneHost(OperationModel.InKind);

    /// <summary>
    /// Because both steps run before every test, each test begins with Leak shown and Pipe on its
    /// swapped material, and AssertSharedStateReverted checks that Revert undoes them.
    /// </summary>
    public AccidentTests()
    {
        host.Call("Init", SceneHost.AccidentData());
        host.Call("ShowAbnormalPhenomenon");
    }

    /// <summary>
    /// True when the entity's Interactable component is enabled, which the tests treat as the part
    /// being available to click or touch next.
    /// </summary>
    private bool Offered(string entityName)
    {
        return host.entities[entityName].GetComponent<Interactable>().enabled;
    }

    private void AssertShown(bool shown, params string[] entityNames)
    {
        Assert.All(entityNames, entityName => Assert.Equal(shown, host.Shown(entityName)));
    }

    /// <summary>
    /// What every Revert puts back: the gate, the abnormal entity's material and the leak effect.
    /// </summary>
    private void AssertSharedStateReverted()
    {
        // Init turns Gate to (0, 90, 0), as SharedStepsTests checks, so a zero angle here shows
        // that Revert turned it back.
        Assert.Equal(new Vector3(0, 0, 0), host.Angles("Gate"));
        Assert.Equal("Pipe", host.Materials("Pipe").Single().name);
        Assert.False(host.Shown("Leak"));
    }

    [Fact]
    public void Accident1TurnsBothValvesRunsTheEffectsThenTurnsThemBackAndReverts()
    {
        // Captured before any step runs, so the later check shows that tx15-1, tx15-2 and tx15-4
        // take on tx15-5's starting material.
        Material noMoveMaterial = host.Materials("tx15-5")[0];
        host.Call("Accident1FaultHandlingMethods1");
        Assert.Equal("故障处置方法", AudioFrameComponent.Instance.playingEffectAudio);
        Assert.True(Offered("xfm_peij_21"));

        // Touch and Click both start a turn. The first valve's turn lasts 1 s: at 0.5 s the second
        // valve is still not offered, and at 1 s the angle is (0, -90, 0) and xfm_peij_30 is
        // offered.
        host.Touch("xfm_peij_21");
        PlayerLoop.Step(0.5f);
        Assert.False(Offered("xfm_peij_30"));
        PlayerLoop.Step(0.5f);
        Assert.Equal(new Vector3(0, -90, 0), host.Angles("xfm_peij_21"));
        Assert.True(Offered("xfm_peij_30"));

        host.Click("xfm_peij_30");
        // The first effects appear when the second valve's 1 s turn ends; 8.5 s later, 9.5 s after
        // the click, the rest are shown and xfm_peij_21 is offered again for the turn back.
        PlayerLoop.Step(1);
        Assert.Equal(new Vector3(0, -90, 0), host.Angles("xfm_peij_30"));
        AssertShown(true, "tx2-2", "tx15-3");
        AssertShown(false, "tx15-1", "tx2-3");
        Assert.True(host.entities["tx2-2"].GetComponent<Animator>().enabled);
        PlayerLoop.Step(8.5f);
        AssertShown(true, "tx15-1", "tx15-5", "tx15-2", "tx15-4", "tx2-3");
        Assert.True(Offered("xfm_peij_21"));

        // The turn back does not return the valves to zero: xfm_peij_21 goes from (0, -90, 0) to
        // (90, -90, 0), and xfm_peij_30 to (0, -90, 90).
        host.Click("xfm_peij_21");
        PlayerLoop.Step(1);
        host.Click("xfm_peij_30");
        PlayerLoop.Step(1);
        Assert.Equal(new Vector3(90, -90, 0), host.Angles("xfm_peij_21"));
        Assert.Equal(new Vector3(0, -90, 90), host.Angles("xfm_peij_30"));
        AssertShown(false, "tx2-3", "tx15-3");
        Assert.All(new[] { "tx15-1", "tx15-2", "tx15-4" }, entityName => Assert.Equal(noMoveMaterial, host.Materials(entityName)[0]));
        // Once the turn back is done the first valve is not offered again.
        Assert.False(Offered("xfm_peij_21"));

        // Revert acts at once, since no time step comes between it and the checks.
        host.Call("Accident1Revert");
        AssertShown(false, "tx2-2", "tx15-1", "tx15-5", "tx15-2", "tx15-4");
        Assert.False(host.entities["tx2-2"].GetComponent<Animator>().enabled);
        // The material copied from tx15-5 is replaced by one named after the entity itself.
        Assert.Equal("tx15-1", host.Materials("tx15-1")[0].name);
        AssertSharedStateReverted();
    }

    [Fact]
    public void Accident2TurnsTheValveSwapsThePipesAndReverts()
    {
        host.Call("Accident2FaultHandlingMethods");
        host.Click("xfm_peij_24");
        // After the click: at 1 s the valve stands at 720 about z and the old pipes are hidden; at
        // 1.5 s tx12-2 and qizhi (10) appear while zhiguan (23) is still hidden; at 2.5 s the new
        // pipe and the effects appear.
        PlayerLoop.Step(1);
        Assert.Equal(new Vector3(0, 0, 720), host.Angles("xfm_peij_24"));
        AssertShown(false, "in", "qizhi (7)", "qiwan (6)", "tx12-2");
        PlayerLoop.Step(0.5f);
        AssertShown(true, "tx12-2", "qizhi (10)");
        AssertShown(false, "zhiguan (23)");
        PlayerLoop.Step(1);
        AssertShown(true, "zhiguan (23)", "wantou (35)", "tx13", "tx4-2");

        host.Call("Accident2Revert");
        Assert.Equal(new Vector3(0, 0, 0), host.Angles("xfm_peij_24"));
        AssertShown(false, "tx12-2", "qizhi (10)", "zhiguan (23)", "wantou (35)", "tx13", "tx4-2");
        // After Revert the valve is not offered, so the accident step must be called again before
        // it can be turned.
        Assert.False(Offered("xfm_peij_24"));
        AssertSharedStateReverted();
    }

    [Fact]
    public void ASecondClickOrARevertDuringATurnTurnsNoFurther()
    {
        host.Call("Accident2FaultHandlingMethods");
        host.Click("xfm_peij_24");
        PlayerLoop.Step(0.3f);
        // A second click 0.3 s into the 1 s turn adds no turn: at 1.3 s the angle is 720, the same
        // as after a single click.
        host.Click("xfm_peij_24");
        PlayerLoop.Step(1);
        Assert.Equal(new Vector3(0, 0, 720), host.Angles("xfm_peij_24"));

        host.Call("Accident2Revert");
        // The first run hid "in" directly, and its Revert leaves it hidden.
        host.entities["in"].SetActive(true);
        host.Call("Accident2FaultHandlingMethods");
        host.Click("xfm_peij_24");
        PlayerLoop.Step(0.3f);
        // Revert 0.3 s into the turn also cancels the steps timed after it. Two seconds later the
        // valve is at zero, "in", which would have been hidden at 1 s, is still shown, and tx12-2,
        // due at 1.5 s, never appears.
        host.Call("Accident2Revert");
        PlayerLoop.Step(2);
        Assert.Equal(new Vector3(0, 0, 0), host.Angles("xfm_peij_24"));
        AssertShown(true, "in");
        AssertShown(false, "tx12-2");

        host.Call("Accident3FaultHandlingMethods");
        host.Click("zhafa_pj_8");
        PlayerLoop.Step(1);
        // Revert 1 s into the gate valve's 3 s turn leaves it at its starting angle (0, 0, 90),
        // and the blind plate is never offered.
        host.Call("Accident3Revert");
        PlayerLoop.Step(3);
        Assert.Equal(new Vector3(0, 0, 90), host.Angles("zhafa_pj_8"));
        Assert.False(Offered("mangban"));

        host.Call("Accident3FaultHandlingMethods");
        host.Click("zhafa_pj_8");
        PlayerLoop.Step(3);
        host.Click("mangban");
        PlayerLoop.Step(0.5f);
        // Revert 0.5 s into the plate's 1 s move: y goes back to 0.4368708 and stays there a
        // second later, instead of reaching 0.5418707.
        host.Call("Accident3Revert");
        PlayerLoop.Step(1);
        Assert.Equal(0.4368708f, host.entities["mangban"].transform.localPosition.y);
        AssertShown(true, "mangban");
        // Unlike after a finished plate move, the gate valve is not offered again.
        Assert.False(Offered("zhafa_pj_8"));
    }

    [Fact]
    public void Accident3TurnsTheGateValveMovesThePlateTurnsItBackAndReverts()
    {
        host.Call("Accident3FaultHandlingMethods");
        // The gate valve's turn lasts 3 s and ends at -720 about x, with z left at 90; only then
        // is the blind plate offered.
        host.Touch("zhafa_pj_8");
        PlayerLoop.Step(3);
        Assert.Equal(new Vector3(-720, 0, 90), host.Angles("zhafa_pj_8"));
        Assert.True(Offered("mangban"));

        host.Click("mangban");
        PlayerLoop.Step(1);
        // A 1 s move raises the plate's local y from 0.4368708 to 0.5418707, about 0.105, then
        // hides the plate and offers the gate valve again.
        Assert.Equal(0.5418707f, host.entities["mangban"].transform.localPosition.y);
        AssertShown(false, "mangban");
        Assert.True(Offered("zhafa_pj_8"));

        host.Click("zhafa_pj_8");
        PlayerLoop.Step(3);
        // The second gate turn ends at +720 about x; qizhi (5) appears with it, and the outlet
        // pipes and effects follow 1 s later.
        Assert.Equal(new Vector3(720, 0, 90), host.Angles("zhafa_pj_8"));
        AssertShown(true, "qizhi (5)");
        AssertShown(false, "tx16-1", "out");
        PlayerLoop.Step(1);
        AssertShown(true, "tx16-1", "tx12-2", "out", "qizhi (6)", "qiwan (5)");

        host.Call("Accident3Revert");
        Assert.Equal(new Vector3(0, 0, 90), host.Angles("zhafa_pj_8"));
        // Revert restores the plate's whole local position, not just the y it moved along.
        Assert.Equal(new Vector3(0.2721809f, 0.4368708f, 1.335466f), host.entities["mangban"].transform.localPosition);
        AssertShown(true, "mangban");
        AssertShown(false, "qizhi (5)", "tx16-1", "tx12-2", "out", "qizhi (6)", "qiwan (5)");
        AssertSharedStateReverted();
    }

    [Fact]
    public void Accident4OffersTheGateValveOnlyOnceBothValvesAreTurnedThenSwapsThePipesAndReverts()
    {
        host.Call("Accident4FaultHandlingMethods");
        host.Click("qiufa_pj_7");
        PlayerLoop.Step(1);
        Assert.Equal(new Vector3(0, -90, 0), host.Angles("qiufa_pj_7"));
        // The gate valve stays unoffered while only one of the two globe valves has turned.
        Assert.False(Offered("zhafa_pj_8 2"));

        host.Touch("qiufa_pj_7 1");
        PlayerLoop.Step(1);
        // The second globe valve turns the other way, to +90 about y; with both turned, the gate
        // valve is offered.
        Assert.Equal(new Vector3(0, 90, 0), host.Angles("qiufa_pj_7 1"));
        Assert.True(Offered("zhafa_pj_8 2"));

        host.Click("zhafa_pj_8 2");
        // Some pipes swap at the click itself, before any time passes.
        AssertShown(false, "zhiguan (52)", "wantou (37)", "tx6");
        AssertShown(true, "zhiguan (37)", "wantou (25)", "tx4-3");
        // At 0.5 s tx6 appears; at 1 s the gate valve reaches -720 about y and tx4-4 replaces
        // tx4-3.
        PlayerLoop.Step(0.5f);
        AssertShown(true, "tx6");
        AssertShown(false, "tx4-4");
        PlayerLoop.Step(0.5f);
        Assert.Equal(new Vector3(0, -720, 0), host.Angles("zhafa_pj_8 2"));
        AssertShown(true, "tx4-4");
        AssertShown(false, "tx4-3");

        host.Call("Accident4Revert");
        Assert.Equal(new Vector3(0, 0, 0), host.Angles("zhafa_pj_8 2"));
        AssertShown(false, "zhiguan (37)", "wantou (25)", "tx6", "tx4-4");
        Assert.False(Offered("zhafa_pj_8 2"));
        AssertSharedStateReverted();
    }
}
