/*
 * The first time this object is interacted with, it reports a named analytics event through
 * FlurryReporter. The event carries the hero's level and stats, the refIDs of the equipped armor
 * and weapon, the mission title and SceneLoader.version. eventAlreadyTriggered stops each instance
 * from reporting more than once.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlaceableFlurryTrigger: MonoBehaviour {
	public string TriggerEventName;

	private bool eventAlreadyTriggered = false;

	public void OnInteract(GameObject interactor) {
		if (eventAlreadyTriggered) {
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		HeroInstance hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		data.Add("Level", hero.level.ToString());
		// Gear counts as absent and is reported as "None" when the slot is null or its amount is
		// zero.
		if (hero.armor != null && hero.armor.amount > 0) {
			data.Add("Armor", hero.armor.itemData.refID);
		} else {
			data.Add("Armor", "None");
		}
		
		if (hero.weapon != null && hero.weapon.amount > 0) {
			data.Add("Weapon", hero.weapon.itemData.refID);
		} else {
			data.Add("Weapon", "None");
		}

		data.Add("Strength", hero.strength.ToString());
		data.Add("Wits", hero.wits.ToString());
		data.Add("Fate", hero.fate.ToString());
		data.Add("Mission Name", GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().missionInfo.title);
		data.Add("GlobalVarsVersion", SceneLoader.version.ToString());

		FlurryReporter.LogEvent(TriggerEventName, data, false);
		eventAlreadyTriggered = true;
	}
}
