using System;

/// <summary>
/// One animation of a normal-run stage, listed by NormalRunDeviceData.
/// </summary>
[Serializable]
public class Animations
{
}
