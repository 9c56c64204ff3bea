/*
 * Keeps a health slider and a "current/max" label in step with the hero. Start sets both directly,
 * and OnHeroChanged starts coroutines only when health differs from the last seen value.
 */
using System.Collections;
using UnityEngine;

public class HealthListener : MonoBehaviour
{
	private HeroInstance hero;
	private UISlider slider;
	private UILabel label;
	
	private int lastHealth;
	
	private float displayTime;
	private float displayDuration = 1.3f;

	private void Start ()
	{
		hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		hero.uiListeners.Add(this.gameObject);

		// The slider may be a child named Slider or sit on this object itself.
		Transform foundSlider = transform.Find("Slider");

		if(foundSlider != null)
		{
			slider = foundSlider.GetComponent<UISlider>();
		}
		else
		{
			slider = GetComponent<UISlider>();
		}

		slider.sliderValue = (float)hero.health / (float)hero.maxHealth;

		label = transform.Find("Label").GetComponent<UILabel>();
		label.text = hero.health + "/" + hero.maxHealth;
		lastHealth = hero.health;
	}

	public void OnHeroChanged ()
	{
		if(lastHealth != hero.health)
		{
			StartCoroutine(TweenHealthBar(slider.sliderValue, 0.2f));
			// Example: moving from 40 to 30 eases the slider over 0.2 seconds, while the label
			// counts down from 40 to 30 over 0.5 seconds, with values floored.
			StartCoroutine(TweenLabel(lastHealth, 0.5f));
			lastHealth = hero.health;

			displayTime = 0f;
			label.enabled = true;
		}
	}

	public IEnumerator TweenLabel(float currentValue, float duration)
	{
	    float t = 0;
		while (t < 1)
		{
			t += Time.deltaTime / duration;
			int tempValue = Mathf.FloorToInt(Mathf.Lerp(currentValue, hero.health, t));
			label.text = tempValue + "/" + hero.maxHealth;
			yield return null;
	    }

		lastHealth = hero.health;
	}

	public IEnumerator TweenHealthBar(float currentValue, float duration)
	{
	    float t = 0;
		while (t < 1)
		{
			t += Time.deltaTime / duration;
			slider.sliderValue = Mathf.Lerp(currentValue, (float)hero.health / (float)hero.maxHealth, t);
			yield return 0;
	    }
	}
}
