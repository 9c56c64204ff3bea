/*
 * Each time the effect is applied, it reports progressPerReport (100 by default) toward the named
 * achievement through the tagged social platform manager.
 */
using UnityEngine;

public class ReportAchievement : Effect 
{
	public string achievementName = string.Empty;
	public float progressPerReport = 100.0f;
	
	public override void OnEffectApplied(GameObject target, GameObject src)
	{
		base.OnEffectApplied(target, src);
		SocialPlatformManager socialManager = GameObject.FindGameObjectWithTag("SocialPlatformManager").GetComponent<SocialPlatformManager>();
		socialManager.ReportAchievement(progressPerReport, achievementName);
	}
}
