/*
 * Tests the steps the accidents share: Init, showing and undoing the abnormal phenomenon, the
 * audio of the analysis and handling steps, HideFrame and ShowFrame in offline and in-kind mode,
 * and moving entities under Clone and back. Each test gets a fresh in-kind host and changes the
 * mode or the scene only where it needs to.
 */
using System;
using System.Collections.Generic;
using DltFramework;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using Xunit;

public class SharedStepsTests
{
    private readonly SceneHost host = new SceneHost(OperationModel.InKind);

    [Fact]
    public void InitSetsTheGatesAndTheAbnormalPhenomenonSwapsMaterialsAndShowsEffects()
    {
        // Taken before Init so the later check proves that SwitchDefaultMaterial restores the
        // original array, not just some material.
        Material pipeMaterial = host.Materials("Pipe")[0];
        host.Call("Init", SceneHost.AccidentData());
        Assert.Equal(new Vector3(0, 90, 0), host.Angles("Gate"));

        host.Call("ShowAbnormalPhenomenon");
        Assert.Equal("异常现象", AudioFrameComponent.Instance.playingEffectAudio);
        // The abnormal phenomenon replaces Pipe's materials with a single one named Transparent.
        Assert.Equal(new[] { "Transparent" }, Array.ConvertAll(host.Materials("Pipe"), material => material.name));
        Assert.True(host.Shown("Leak"));

        host.Call("SwitchDefaultMaterial");
        host.Call("HideAbnormalPhenomenonEffect");
        Assert.Equal(new[] { pipeMaterial }, host.Materials("Pipe"));
        Assert.False(host.Shown("Leak"));

        host.Call("ShowFaultCauseAnalysis");
        Assert.Equal("故障原因分析", AudioFrameComponent.Instance.playingEffectAudio);
        host.Call("ShowFaultHandlingMethods");
        Assert.Equal("故障处置方法", AudioFrameComponent.Instance.playingEffectAudio);
    }

    [Fact]
    public void OfflineHideFrameHidesOnlyTheFrameAndARepeatDoesNothing()
    {
        // In offline mode HideFrame touches only Frame, and the other entities stay shown.
        host.modelSelect.operationModel = OperationModel.Offline;
        host.Call("Init", SceneHost.AccidentData());

        host.Call("HideFrame");
        Assert.False(host.Shown("Frame"));
        Assert.True(host.Shown("SX_ltsx") && host.Shown("Pipe"));

        host.entities["Frame"].SetActive(true);
        // A second HideFrame does nothing, so Frame stays shown after being turned back on by
        // hand.
        host.Call("HideFrame");
        Assert.True(host.Shown("Frame"));

        host.entities["Frame"].SetActive(false);
        host.Call("ShowFrame");
        Assert.True(host.Shown("Frame"));
    }

    [Fact]
    public void InKindHideFrameLeavesTheOperablePartOnlyItsOutlineAndShowFrameGivesItsMaterialsBack()
    {
        // What ShowFrame must give back: the part's own first material followed by the outline
        // material.
        Material[] withOutline = { host.Materials("xfm_peij_21")[0], host.outlineMaterial };
        host.Call("Init", SceneHost.AccidentData());
        // mangban is passed in the list, so it is hidden along with the frame entities.
        host.Call("InKindInit", new List<string> { "mangban" });
        host.Call("Accident1FaultHandlingMethods1");

        // Twice, so that a second hide would save the stripped materials if the first show had not
        // given them back.
        for (int round = 0; round < 2; round++)
        {
            host.Call("HideFrame");
            foreach (string entityName in new[] { "SX_changf", "SX_czdn", "SX_ltsx", "Frame", "Pipe", "mangban" })
            {
                Assert.False(host.Shown(entityName));
            }
            Assert.True(host.Shown("xfm_peij_21"));
            // While the frame is hidden, the operable part keeps only its outline material.
            Assert.Equal(new[] { host.outlineMaterial }, host.Materials("xfm_peij_21"));

            host.Call("ShowFrame");
            Assert.True(host.Shown("SX_czdn") && host.Shown("Pipe") && host.Shown("mangban") && host.Shown("xfm_peij_21"));
            Assert.Equal(withOutline, host.Materials("xfm_peij_21"));
        }
    }

    [Fact]
    public void InKindInitMovesTheEntitiesUnderCloneAndInKindRecoveryPutsThemBack()
    {
        Transform env = host.entities["Env"].transform;
        // Pipe starts under Env with a 30° z angle, so the test can see whether recovery restores
        // both its parent and its angle.
        host.entities["Pipe"].transform.SetParent(env);
        host.entities["Pipe"].transform.localEulerAngles = new Vector3(0, 0, 30);
        host.Call("Init", SceneHost.AccidentData());
        host.Call("Accident1FaultHandlingMethods1");

        // Called twice, once without a list and once with mangban, and both entities end up under
        // Clone.
        host.Call("InKindInit");
        host.Call("InKindInit", new List<string> { "mangban" });
        Assert.Equal(host.entities["Clone"].transform, host.entities["Pipe"].transform.parent);
        Assert.Equal(host.entities["Clone"].transform, host.entities["mangban"].transform.parent);

        // Changed after the move, so the 30° check shows that recovery restores the recorded
        // angle.
        host.entities["Pipe"].transform.localEulerAngles = new Vector3(0, 0, 0);
        host.Call("InKindRecovery");
        Assert.Equal(env, host.entities["Pipe"].transform.parent);
        Assert.Equal(new Vector3(0, 0, 30), host.Angles("Pipe"));
        // mangban had no parent before InKindInit, so recovery leaves it at the root.
        Assert.Null(host.entities["mangban"].transform.parent);
        Assert.False(host.entities["xfm_peij_21"].GetComponent<MeshOutline>().enabled);
    }

    [Fact]
    public void InitWithOneEntityNameTwiceThrows()
    {
        TypicalAccidentData data = SceneHost.AccidentData();
        // Listing "Pipe" a second time among the abnormal entity names makes Init throw
        // ArgumentException.
        data.abnormalPhenomenonEntityName.Add("Pipe");

        Assert.Throws<ArgumentException>(() => host.Call("Init", data));
    }
}
