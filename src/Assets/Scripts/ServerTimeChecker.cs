/*
 * Fetches a time service's timestamp in a coroutine, stores it as seconds, and saves it in
 * PlayerPrefs as first or last login. Callers start it with CheckServerTime and poll
 * isCheckingCurrentTime, which every exit path resets.
 */
using UnityEngine;
using System.Collections;

public class ServerTimeChecker : MonoBehaviour
{
	public int CurrentTimeInSeconds {
		get {
			return currentTimeInSeconds;
		}
	}
	float hours;
	public bool isCheckingCurrentTime;
	int currentTimeInSeconds;
	string url = "http://developer.yahooapis.com/TimeService/V1/getTime?appid=YOUR_APP_ID";

	public void CheckServerTime ()
	{
		StartCoroutine ("CheckTimeWithServer");
	}

	IEnumerator CheckTimeWithServer ()
	{
		isCheckingCurrentTime = true;
		WWW www = new WWW (url);
		yield return www;
		string tempText = www.text;
		int start = tempText == null ? -1 : tempText.IndexOf ("Timestamp");
		int end = tempText == null ? -1 : tempText.LastIndexOf ("Timestamp");
		if (start < 0 || end <= start) {
			isCheckingCurrentTime = false;
			yield break;
		}
		// Cuts from the first "Timestamp" through the end of the last, so
		// "<Timestamp>123</Timestamp>" gives "Timestamp>123</Timestamp", which the two Replace
		// calls reduce to "123".
		tempText = tempText.Substring (start, end + "Timestamp".Length - start);
		tempText = tempText.Replace ("Timestamp>", string.Empty);
		tempText = tempText.Replace ("</Timestamp", string.Empty);
		
		int parsedTime;
		if (!int.TryParse (tempText, out parsedTime)) {
			isCheckingCurrentTime = false;
			yield break;
		}
		currentTimeInSeconds = parsedTime;
		if (GetComponent<SceneLoader>().HUBMap == true && PlayerPrefs.HasKey ("firstLogin") == false) {
			PlayerPrefs.SetInt ("firstLogin", currentTimeInSeconds);
		} else if (PlayerPrefs.HasKey ("firstLogin")) {
			PlayerPrefs.SetInt ("lastLogin", currentTimeInSeconds);
		}
		isCheckingCurrentTime = false;
	}
}
