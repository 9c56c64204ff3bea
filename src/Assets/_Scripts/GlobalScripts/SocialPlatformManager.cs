/*
 * Reports an achievement only while signed in to Google Play: progress of 100 or more unlocks it,
 * and lower progress is added as whole steps.
 */
using UnityEngine;

// Reports achievement progress to Google Play Games (SceneLoader, HUBInventorManager, the ReportAchievement effect).
public class SocialPlatformManager : MonoBehaviour
{
	public void ReportAchievement(float progress, string achievementID)
	{
		if(GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
		{
			Debug.Log("Not signed in to Google Play, achievement not reported: " + achievementID);
			return;
		}
		if(progress >= 100f)
		{
			Singletone<GooglePlayManager>.instance.reportAchievementById(achievementID);
		}
		else
		{
			// The cast truncates, so 42.9 adds 42 steps, and repeated reports add up.
			Singletone<GooglePlayManager>.instance.incrementAchievementById(achievementID, (int)progress);
		}
	}
}
