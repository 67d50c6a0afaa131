/*
 * Serializable record that holds an audio name, the frame and device positions and rotations, and
 * lists of frame, device and pipeline entity names, effect names, Animations and Gate entries. The
 * lists start empty rather than null, so code can add to them directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Microsoft.MixedReality.Toolkit.UI;
using DG.Tweening;
using DltFramework;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

[Serializable]
public class NormalRunDeviceData
{
	public string audioName;
	public Vector3 framePos;
	public Vector3 frameRot;
	public Vector3 devicePos;
	public Vector3 deviceRot;
	public List<string> frameEntityName = new List<string>();
	public List<string> deviceEntityName = new List<string>();
	public List<string> pipelineEntityName = new List<string>();
	public List<string> pipelineEffectName = new List<string>();
	public List<Animations> animationList = new List<Animations>();
	public List<Gate> gateList = new List<Gate>();
}
