/*
 * Base class for a label that shows a hero amount. Start registers this GameObject in
 * hero.uiListeners and caches its UILabel, and subclasses fill in OnHeroChanged.
 */
using UnityEngine;
using System.Collections;

public class CurrencyListener : MonoBehaviour {

	protected HeroInstance hero;
	protected UILabel label;
	protected int lastAmount;
	protected float displayTime;
	protected float displayDuration = 0.8f;

	protected virtual void Start () {
		hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		hero.uiListeners.Add(gameObject);
		label = GetComponent<UILabel>();
	}
	
	public virtual void OnHeroChanged()
	{

	}

	public virtual IEnumerator TweenLabel(float currentValue, int actualValue, float duration)
	{
		float t = 0;
		while (t < 1f)
		{
			t += Time.deltaTime / duration;
			// Mathf.Lerp clamps t to 1, so the last frame shows exactly actualValue.
			int tempValue = Mathf.FloorToInt(Mathf.Lerp(lastAmount, actualValue, t));
			label.text = tempValue.ToString();
			yield return null;
		}
	}
}
