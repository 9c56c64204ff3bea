using System.Collections.Generic;

// The game's one way to report analytics events: forwards them to Flurry.
public class FlurryReporter
{
	public static void LogEvent(string eventName, Dictionary<string, string> parameters, bool isTimed = false)
	{
		FlurryAndroid.logEvent(eventName, parameters, isTimed);
	}
}
