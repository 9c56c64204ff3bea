/*
 * Shows the hero's Scrap, set in Start; OnHeroChanged tweens from the displayed number to the new
 * Scrap total when they differ, parsing the label text as an integer.
 */
using UnityEngine;
using System.Collections;

public class GoldListener : CurrencyListener {
    protected override void Start () {
        base.Start ();

        label.text = hero.Scrap.ToString();
        lastAmount = hero.Scrap;
    }
    
    public override void OnHeroChanged () {
        lastAmount = int.Parse(label.text);

        if (lastAmount != hero.Scrap) {
            StartCoroutine(TweenLabel(lastAmount, hero.Scrap, displayDuration));
            label.enabled = true;
        }
    }

    public override IEnumerator TweenLabel (float currentValue, int actualValue, float duration) {
        return base.TweenLabel(currentValue, actualValue, duration);
    }
}
