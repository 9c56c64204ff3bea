// Stand-in for the Wwise sound engine (AkSoundEngine, AKRESULT, AkInMemBankLoader): no audio; posted events are logged, RTPC values kept, banks load.
using System.Collections.Generic;
using UnityEngine;

public enum AKRESULT
{
	AK_NotImplemented = 0,
	AK_Success = 1,
	AK_Fail = 2
}

public class AkSoundEngine
{
	public const int AK_DEFAULT_POOL_ID = -1;

	// RTPC name -> last value set.
	public static readonly Dictionary<string, float> RTPCValues = new Dictionary<string, float>();

	static uint lastId;

	public static uint PostEvent(string eventName, GameObject gameObject)
	{
		Debug.Log("Wwise: " + eventName);
		return ++lastId;
	}

	public static AKRESULT SetRTPCValue(string name, float value)
	{
		RTPCValues[name] = value;
		return AKRESULT.AK_Success;
	}

	public static AKRESULT LoadBank(string bankName, int memPoolId, out uint bankID)
	{
		bankID = ++lastId;
		Debug.Log("Wwise: bank " + bankName + " loaded");
		return AKRESULT.AK_Success;
	}
}

public class AkInMemBankLoader : MonoBehaviour
{
	public static AKRESULT LoadNonLocalizedBank(string bankName)
	{
		uint bankID;
		return AkSoundEngine.LoadBank(bankName, AkSoundEngine.AK_DEFAULT_POOL_ID, out bankID);
	}
}
