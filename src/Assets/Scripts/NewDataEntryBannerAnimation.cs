using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The banner that slides in when a data log entry is discovered (DataLogUI): its name, picture, rarity and the crystals
// it gave, then slides out. justLeveledUpResearch tells whether that discovery raised the research level.
public partial class NewDataEntryBannerAnimation
{
	public static bool justLeveledUpResearch = false;

	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public UILabel crystalLabel;
	public tk2dSprite iconSprite;
	public Transform animationParent;
	public List<GameObject> rarityStars = new List<GameObject>();
	public TweenPosition slideTween;
	public float showTime = 2.5f;

	public DataEntryInfo info;

	private GameObject animationInstance;
	private int researchLevelBefore;

	void SetupDataEntry(DataEntryInfo newInfo)
	{
		info = newInfo;
		researchLevelBefore = DataLogManager.ResearchLevel();

		nameLabel.text = info.itemName;
		descriptionLabel.text = info.description;
		crystalLabel.text = "+" + info.crystalAmount.ToString();

		for(int i = 0; i < rarityStars.Count; i++)
		{
			rarityStars[i].SetActive(i < info.rarity);
		}

		if(animationInstance != null)
		{
			Destroy(animationInstance);
		}
		if(info.animated && info.aniPrefab != null)
		{
			iconSprite.gameObject.SetActive(false);
			animationInstance = Instantiate(info.aniPrefab) as GameObject;
			animationInstance.transform.parent = animationParent;
			animationInstance.transform.localPosition = Vector3.zero;
			animationInstance.transform.localScale = Vector3.one;
		}
		else
		{
			iconSprite.gameObject.SetActive(true);
			iconSprite.SetSprite(info.spriteName);
		}
	}

	void StartAnimation()
	{
		StopAllCoroutines();
		StartCoroutine(PlayBanner());
	}

	IEnumerator PlayBanner()
	{
		justLeveledUpResearch = false;
		slideTween.Reset();
		slideTween.Play(true);

		// DataLogUI marks the entry discovered right after starting the banner
		yield return null;
		justLeveledUpResearch = DataLogManager.ResearchLevel() > researchLevelBefore;

		yield return new WaitForSeconds(showTime);
		slideTween.Play(false);
		yield return new WaitForSeconds(slideTween.duration);
		gameObject.SetActive(false);
	}
}
