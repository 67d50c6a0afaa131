/*
 * Checks that StartComponent hides Env and resets its scale to one, even when an earlier entry
 * left it shown and shrunk. Hovering each part shows its matching ToolTip entity until the hover
 * ends.
 */
using UnityEngine;
using Xunit;

public class DeviceToolTipTests
{
    private readonly SceneHost host = new SceneHost(OperationModel.InKind);

    [Fact]
    public void StartHidesEnvAtFullScaleAndHoverShowsThePartsLabel()
    {
        // Started again with Env shown and shrunk, as a later scene entry finds it.
        host.entities["Env"].SetActive(true);
        host.entities["Env"].transform.localScale = new Vector3(0, 0, 0);
        host.deviceToolTip.StartComponent();

        Assert.False(host.Shown("Env"));
        Assert.Equal(Vector3.one, host.entities["Env"].transform.localScale);
        // Every part in SceneHost.Parts is checked, so a part whose label is not wired up fails
        // here.
        foreach (string part in SceneHost.Parts)
        {
            host.Hover(part, true);
            Assert.True(host.Shown(part + "ToolTip"));
            host.Hover(part, false);
            Assert.False(host.Shown(part + "ToolTip"));
        }
    }

    [Fact]
    public void AfterEndComponentHoverShowsNoLabel()
    {
        // After EndComponent, hovering a part no longer shows its label.
        host.deviceToolTip.EndComponent();

        foreach (string part in SceneHost.Parts)
        {
            host.Hover(part, true);
            Assert.False(host.Shown(part + "ToolTip"));
        }
    }
}
