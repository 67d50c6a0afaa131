using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Cysharp.Threading.Tasks;
using UnityEngine.Networking;

/// <summary>
/// 9级教育云平台
/// </summary>
public class CloudPlatform
{
	/// <summary>
	/// 发送http请求
	/// </summary>
	/// <param name="url"></param>
	/// <param name="requestJsonData"></param>
	/// <returns></returns>
	public static async UniTask<string> SendRequest(string url, string requestJsonData)
	{
		using (UnityWebRequest webRequest = new UnityWebRequest())
		{
			webRequest.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
			// The JSON string is sent as UTF-8 bytes to match the charset in the header.
			webRequest.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(requestJsonData));
			webRequest.method = "POST";
			webRequest.url = url;
			webRequest.downloadHandler = new DownloadHandlerBuffer();
			
			// Only the response text is returned; a network or HTTP error status is not checked
			// before reading it.
			await webRequest.SendWebRequest();
			return webRequest.downloadHandler.text;
		}
	}

	/// <summary>
	/// 发送http请求
	/// </summary>
	/// <param name="url"></param>
	/// <param name="requestData"></param>
	/// <returns></returns>
	public static async UniTask<string> SendRequest(string url, Dictionary<string, string> requestData)
	{
		using (UnityWebRequest webRequest = new UnityWebRequest())
		{
			webRequest.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
			webRequest.method = "POST";
			// Parameters travel in the query string, not the body, even though the request is a
			// POST with a JSON content type.
			webRequest.url = $"{url}{DictionaryToString(requestData)}";
			UnityEngine.Debug.Log(url);
			webRequest.downloadHandler = new DownloadHandlerBuffer();
			
            await webRequest.SendWebRequest();
			return webRequest.downloadHandler.text;
		}
	}
	
	/// <summary>
	/// 开始实验
	/// </summary>
	public static async UniTask<string> StartExperiment(string experimentUrl, string itemID, string userId)
	{
		// The key order here is the order the parameters appear in the query string.
		Dictionary<string, string> requestData = new Dictionary<string, string>
		{
			{"itemID", itemID},
			{"subID", "0"},
			{"userAutoid", userId},
			{"key", "YOUR_PLATFORM_KEY"},
		};

		return await SendRequest(experimentUrl, requestData);
	}

	/// <summary>
	/// 实验步骤
	/// </summary>
	public static async UniTask<string> ExpStep(string expStepUrl, string recordId, string stepNum, 
		string stepScore, string stepDesc, string totalScore)
	{
		Dictionary<string, string> requestData = new Dictionary<string, string>
		{
			{"recordid", recordId},
			{"stepnum", stepNum},
			{"stepscore", stepScore},
			{"stepdesc", stepDesc},
			{"totalScore", totalScore},
			{"mode", "3"},
			{"type", "study"},
		};

		return await SendRequest(expStepUrl, requestData);
	}
	

	/// <summary>
	/// Builds a query string from the pairs in dictionary enumeration order, each value URL-encoded. Example:
	/// {"a":"1","b":"2"} gives "?a=1&amp;b=2"; an empty dictionary gives an empty string, so the
	/// url is sent unchanged.
	/// </summary>
	private static string DictionaryToString(Dictionary<string, string> parameter)
	{
		string str = string.Empty;
		foreach (KeyValuePair<string, string> item in parameter)
		{
			if(str == string.Empty)
				str = $"{str}?";
            else
                str = $"{str}&";

			str = $"{str}{item.Key}={Uri.EscapeDataString(item.Value)}";
		}

		return Regex.Unescape(str);
	}
}
