using System;
using System.Collections.Generic;
using System.Linq;
using DltFramework;
using UnityEngine;

// Plays a user through the scene: a hover, then accident 1 in InKind mode with the frame hidden,
// both passes, its revert, and the frame shown again. One line a step: what became visible or
// hidden, the narration playing and the two valves' angles.
SceneHost host = new SceneHost(OperationModel.InKind);

Play("hover ltsx_shuix", () => host.Hover("ltsx_shuix", true));
Play("leave ltsx_shuix", () => host.Hover("ltsx_shuix", false));
Play("Init", () => host.Call("Init", SceneHost.AccidentData()));
Play("ShowAbnormalPhenomenon", () => host.Call("ShowAbnormalPhenomenon"));
Play("HideFrame", () => host.Call("HideFrame"));
Play("Accident1FaultHandlingMethods1", () => host.Call("Accident1FaultHandlingMethods1"));
Play("click xfm_peij_21, 1 s", () => ClickAndWait("xfm_peij_21", 1));
Play("click xfm_peij_30, 1 s", () => ClickAndWait("xfm_peij_30", 1));
Play("8.5 s of effects", () => PlayerLoop.Step(8.5f));
Play("click xfm_peij_21, 1 s", () => ClickAndWait("xfm_peij_21", 1));
Play("click xfm_peij_30, 1 s", () => ClickAndWait("xfm_peij_30", 1));
Play("Accident1Revert", () => host.Call("Accident1Revert"));
Play("ShowFrame", () => host.Call("ShowFrame"));

void ClickAndWait(string entityName, float seconds)
{
    host.Click(entityName);
    PlayerLoop.Step(seconds);
}

void Play(string step, Action act)
{
    HashSet<string> before = ShownEntities();
    act();
    HashSet<string> after = ShownEntities();
    Console.WriteLine($"{step}: shown [{string.Join(", ", after.Except(before))}], hidden [{string.Join(", ", before.Except(after))}], " +
        $"audio {AudioFrameComponent.Instance.playingEffectAudio ?? "-"}, xfm_peij_21 {host.Angles("xfm_peij_21")}, xfm_peij_30 {host.Angles("xfm_peij_30")}");
}

HashSet<string> ShownEntities()
{
    return host.entities.Keys.Where(host.Shown).ToHashSet();
}
