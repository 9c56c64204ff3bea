/*
 * Keeps a label showing the hero's crystal count. Changes are animated by the base TweenLabel from
 * the displayed number, taking 2.5 times longer when the change exceeds 500.
 */
using UnityEngine;
using System.Collections;

public class CrystalListener : CurrencyListener {
	private static bool isAlreadyUpdated = false;
	
	protected override void Start()
	{
		base.Start();
		label.text = hero.Crystal.ToString();
	}

	void OnEnable()
	{
		if (hero != null)
		{
			lastAmount = hero.Crystal;
			label.text = lastAmount.ToString();
		}
	}
	
	public override void OnHeroChanged()
	{
		// The label text must parse as an integer, or int.Parse throws.
		lastAmount = int.Parse(label.text);
		if (lastAmount != hero.Crystal)
		{
			StopAllCoroutines();
			// Example: going from 100 to 700 differs by 600, so the longer duration is used.
			if (Mathf.Abs(hero.Crystal - lastAmount) > 500)
			{
				StartCoroutine(TweenLabel(lastAmount, hero.Crystal, displayDuration * 2.5f));
			}
			else
			{
				StartCoroutine(TweenLabel(lastAmount, hero.Crystal, displayDuration));
			}
			label.enabled = true;
		}
	}

	public override IEnumerator TweenLabel(float currentValue, int actualValue, float duration)
	{
		return base.TweenLabel(currentValue, actualValue, duration);
	}
}
