/*
 * Shows the time left until SceneLoader.gekkoEventEndDate as days and hours, recomputed every
 * frame.
 */
using UnityEngine;

public class GekkoEventTimerCountdown : MonoBehaviour {
	
	private UILabel label;

	void Awake () {
		label = GetComponent<UILabel>();
	}
	
	void Update () {
		System.TimeSpan diff = SceneLoader.gekkoEventEndDate.Subtract(System.DateTime.Now);
		label.text = diff.Days.ToString() + "d " + diff.Hours.ToString() + "h";
	}
}
