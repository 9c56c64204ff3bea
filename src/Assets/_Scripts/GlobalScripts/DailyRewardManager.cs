/*
 * Decides whether the player gets a daily reward by comparing the server time with the last bonus
 * time stored in PlayerPrefs. When a reward is due it shows the reward panel and pays out in
 * OnDailyRewardReceived, whose name is handed to the panel along with this object.
 * isCheckingDailyReward stays true from the start of CheckDailyLogin until either no reward is due
 * or the payout runs.
 */
using UnityEngine;
using System;

public class DailyRewardManager : MonoBehaviour {

	public SceneLoader sceneLoader;
	private HeroInstance hero;
	private float hours;
	public int currentTime;
	public bool isCheckingDailyReward;
	
	public int[] crystalRewards;
	public LootTable rewardLootTable;
	
	private ItemInstance itemReward;
	private int crystalRewardAmount;
	
	public void CheckDailyLogin() {
		isCheckingDailyReward = true;
		hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		Debug.Log("Logging in");
	  	// With no saved key GetInt returns 0, which reads as the Unix epoch, so a first login
	  	// qualifies.
	  	int lastBonus = PlayerPrefs.GetInt("lastBonus");
	  	int serverTime = GetComponent<ServerTimeChecker>().CurrentTimeInSeconds;
	  
	  	DateTime lastBonusTime = new DateTime(1970,1,1).AddSeconds(lastBonus);
	  	DateTime epochTimeOfCurrentTime = new DateTime(1970,1,1).AddSeconds(serverTime);  
	  	TimeSpan span = epochTimeOfCurrentTime.Subtract(lastBonusTime);
	  
	  	// Convert.ToInt32 rounds to the nearest whole hour, with halves going to the even number:
	  	// 17.4 hours gives 17 and no reward, while 17.5 gives 18 and a reward.
	  	int hoursSinceLastBonus = Convert.ToInt32(span.TotalHours);
	  
		Debug.Log("Hours: "+hoursSinceLastBonus);
	  
		if(hoursSinceLastBonus >= 18)
		{
			Debug.Log("Daily reward!");
			// The time is stored before the reward is shown, so the 18-hour wait restarts even if
			// the panel is never confirmed.
			PlayerPrefs.SetInt("lastBonus", serverTime);
			
			GetDailyReward();
	  	} else {
			isCheckingDailyReward = false;
		}
	}
	
	public void GetDailyReward() {
		// Picks a random entry of crystalRewards. The int overload of Random.Range excludes its
		// upper bound, so every index can be picked and the array must not be empty.
		crystalRewardAmount = crystalRewards[UnityEngine.Random.Range(0, crystalRewards.Length)];
		
		GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().dailyRewardPanel.GetComponent<DailyRewardPanelHandler>().Initialize(crystalRewardAmount, itemReward, gameObject, "OnDailyRewardReceived");
	}
	
	public void OnDailyRewardReceived() {
		// Add item reward into inventory
		// Save metadata
		hero.Crystal += crystalRewardAmount;
		
		// The item reward is put at the front of the meta inventory and saved straight away.
		if (itemReward != null) {
			MetaGameData metaData = GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>();
			metaData.metaInventory.Insert(0, itemReward);
			metaData.SaveMetaInventory();
		}
		
		isCheckingDailyReward = false;
	}
}
