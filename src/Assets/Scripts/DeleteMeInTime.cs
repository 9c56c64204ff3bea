/*
 * Destroys its game object once duration seconds have passed since Start.
 */
using UnityEngine;

public class DeleteMeInTime : MonoBehaviour {

	public float duration;
	float startTime;

	void Start () {
		startTime = Time.time;
	}
	
	void Update () {
	    if(Time.time - startTime >= duration)
			Destroy(this.gameObject);
	}
}
