using System;
using System.Collections.Generic;

/// <summary>
/// 典型事故的数据. Serializable so Unity can store and edit it as data describing one typical
/// accident of the device.
/// </summary>
[Serializable]
public class TypicalAccidentData
{
	public List<string> frameEntityName = new List<string>();
	public List<string> abnormalPhenomenonEntityName = new List<string>();
	public List<string> abnormalPhenomenonEffectEntityName = new List<string>();
	public string abnormalPhenomenonAudioName;
	public string faultCauseAnalysisAudioName;
	public string faultHandlingMethodsAudioName;
	public List<Gate> gateList = new List<Gate>();
}
