/*
 * Fills two labels with the current mission's localized title and the hero's level depth, after
 * adding this object to the hero's uiListeners.
 */
using UnityEngine;

public class HeroInfoPanel : MonoBehaviour
{
	public UILabel MissionNameLabel;
	public UILabel LevelDepthLabel;

	private HeroInstance hero;

	void Start ()
	{
		hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		hero.uiListeners.Add(this.gameObject);

		OnHeroChanged();
	}

	void OnHeroChanged ()
	{
		// With no current mission, the title shows a placeholder instead of a localized key.
		MissionNameLabel.text = MissionSelectorManager.currentMissionInfo == null ? "??????" : Localization.Localize(MissionSelectorManager.currentMissionInfo.refID + "_title");
		LevelDepthLabel.text = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().levelDepth.ToString();
	}
}
