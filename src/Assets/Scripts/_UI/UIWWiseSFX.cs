/*
 * Triggers the sfxName audio event on AudioManager's object whenever OnClick runs.
 */
using UnityEngine;

public class UIWWiseSFX : MonoBehaviour
{
	public string sfxName = "Play_Beep2";
	
	void OnClick()
	{
		AudioManager.TriggerEvent(sfxName,AudioManager.instance.gameObject);
	}
}
