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
	private HeroInstance heroInstance;
	public GameObject lowHealthAnimationGameObject;

	void Start()
	{
		hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		hero.uiListeners.Add(gameObject);
	}
	
	void Update()
	{
		if(showingLowDamage)
		{
			float calpha = Mathf.PingPong(timeCount, 1) * currentMaxAlpha;
			bottomDamage.alpha = calpha;
			topDamage.alpha = calpha;
			timeCount += Time.deltaTime;
		}
	}

	void OnHeroChanged()
	{
		float theHeroHealth = hero.health;
		float heroMaxHealth = hero.maxHealth;
		float healthPercent = theHeroHealth/heroMaxHealth;
		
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
			float percentofThreshold = healthPercent/percentOfHealthToAlert;
			currentMaxAlpha = maxAlpha - (percentofThreshold * maxAlpha);
		}
		else
		{
			topDamage.alpha = 0;
			bottomDamage.alpha = 0;
		}
	}
}
