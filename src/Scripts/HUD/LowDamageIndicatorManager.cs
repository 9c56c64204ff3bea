/*
 * Pulses the top and bottom damage sprites while the hero's health is at or below a fraction of
 * max health, with a stronger pulse at lower health.
 */
using UnityEngine;

public class LowDamageIndicatorManager : MonoBehaviour
{
	public UISprite topDamage;
	public UISprite bottomDamage;
	
	public float percentOfHealthToAlert = .2f;
	private float maxAlpha = .45f;
	private float currentMaxAlpha;
	float timeCount = 0;
	private HeroInstance hero;
	bool showingLowDamage = false;
	public GameObject lowHealthAnimationGameObject;

	void Start()
	{
		hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		// Joins the hero's uiListeners so that OnHeroChanged below can recompute the warning.
		hero.uiListeners.Add(gameObject);
	}
	
	void Update()
	{
		if(showingLowDamage)
		{
			// PingPong turns the running time into a triangle wave from 0 to 1 and back every two
			// seconds, scaled by the strength set in OnHeroChanged.
			float alpha = Mathf.PingPong(timeCount, 1) * currentMaxAlpha;
			bottomDamage.alpha = alpha;
			topDamage.alpha = alpha;
			timeCount += Time.deltaTime;
		}
	}

	void OnHeroChanged()
	{
		float heroHealth = hero.health;
		float heroMaxHealth = hero.maxHealth;
		float healthPercent = heroHealth/heroMaxHealth;
		
		if(healthPercent <= percentOfHealthToAlert)
		{
			showingLowDamage = true;
		}
		else
		{
			showingLowDamage = false;
		}

		
		if(showingLowDamage)
		{
			float percentOfThreshold = healthPercent/percentOfHealthToAlert;
			// Strength grows as health falls below the threshold: with the alert at 0.2 and health
			// at 5/50 = 0.1, the ratio is 0.5 and the maximum alpha is 0.45 - 0.225 = 0.225,
			// reaching 0.45 at zero health.
			currentMaxAlpha = maxAlpha - (percentOfThreshold * maxAlpha);
		}
		else
		{
			// Update stops writing alpha once the warning is off, so the sprites are cleared here.
			topDamage.alpha = 0;
			bottomDamage.alpha = 0;
		}
	}
}
