/*
 * When applied to a hero, finds the Radar under the UI root by a fixed hierarchy path and starts
 * its CalculateDirection coroutine by name.
 */
using UnityEngine;

public class ShowRadar : Effect 
{
	public override void OnEffectApplied(GameObject target, GameObject src = null)
	{
		base.OnEffectApplied(target, src);
		
		if (target.tag == Tags.hero)
		{
			GameObject compass = GameObject.FindGameObjectWithTag("UIRoot").transform.Find("Camera/Anchor (Center)/Radar").gameObject;
			compass.GetComponent<Radar>().StartCoroutine("CalculateDirection");
		}
	}
}
