using UnityEngine;
using System.Collections;

// The HUD compass that the ShowRadar effect turns on: points from the hero to the teleporter for a while.
public class Radar : MonoBehaviour
{
	public GameObject pointer;
	public float showTime = 5f;
	
	IEnumerator CalculateDirection()
	{
		GameObject hero = GameObject.FindGameObjectWithTag("Hero");
		GameObject teleporter = GameObject.FindGameObjectWithTag("Teleporter");
		if(hero == null || teleporter == null)
		{
			yield break;
		}
		
		pointer.SetActive(true);
		float t = 0f;
		while(t < showTime && teleporter != null)
		{
			Vector3 direction = teleporter.transform.position - hero.transform.position;
			pointer.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
			t += Time.deltaTime;
			yield return null;
		}
		pointer.SetActive(false);
	}
}
