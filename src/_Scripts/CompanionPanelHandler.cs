/*
 * Asks the player whether to keep a companion. ShowWindow fills the prompt with the companion's
 * enemy name and follower sprite, then opens the panel. Yes hands the object to the hero that
 * Start found by the "Hero" tag; no clears its follower flag and sends it Die. Both answers hide
 * the panel.
 */
using UnityEngine;

public class CompanionPanelHandler : MonoBehaviour {
	public UILabel questionLabel;
	public tk2dSprite companionSprite;
	public GameObject companionObject;

	HeroInstance hero;

	void Start()
	{
		hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
	}

	void CloseWindow()
	{
		gameObject.SetActive(false);
	}

	public void ShowWindow()
	{
		// With no companion set, the panel stays hidden.
		if (companionObject == null)
		{
			return;
		}

		EnemyInstance companion = companionObject.GetComponent<EnemyInstance>();
		gameObject.SetActive(true);
		questionLabel.text = Localization.instance.Get("companion_question")
			.Replace("[companionName]", companion.enemyName);
		companionSprite.SetSprite(companion.followerSpriteName);
		companionSprite.scale = new Vector3(1,1,1);
	}

	void OnYesClick()
	{
		Debug.Log("Adding companion to hero");
		hero.AddCompanion(companionObject);
		CloseWindow();
	}

	void OnNoClick()
	{
		companionObject.GetComponent<EnemyInstance>().isFollower = false;
		companionObject.SendMessage("Die", DeathType.Normal, SendMessageOptions.DontRequireReceiver);
		CloseWindow();
	}
}
