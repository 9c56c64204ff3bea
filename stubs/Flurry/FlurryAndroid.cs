// Stand-in for Flurry analytics (Prime31 FlurryAndroid): sessions and events are logged, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class FlurryAndroid
{
	/// <summary>
	/// This stub ignores initializeInMobi and enableAds, which the plugin passes on to Flurry's
	/// native library.
	/// </summary>
	public static void onStartSession(string apiKey, bool initializeInMobi, bool enableAds)
	{
		Debug.Log("Flurry: session started (" + apiKey + ")");
	}

	public static void onEndSession()
	{
		Debug.Log("Flurry: session ended");
	}

	public static void logEvent(string eventName)
	{
		logEvent(eventName, null, false);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		logEvent(eventName, parameters, false);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		string text = "Flurry: event \"" + eventName + "\"" + (isTimed ? " (timed)" : "");
		if (parameters != null)
			foreach (KeyValuePair<string, string> p in parameters)
				text += " " + p.Key + "=" + p.Value;
		Debug.Log(text);
	}
}
