using System;
using UnityEngine;

/// <summary>
/// 闸门: the entity and the local rotation it takes at the start of a scenario.
/// </summary>
[Serializable]
public class Gate
{
	public string entityName;
	public Vector3 rotate;
}
