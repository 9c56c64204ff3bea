/*
 * Shows the hero's GekkoCredits, set in Start; OnHeroChanged tweens from the displayed number to
 * the new total when they differ.
 */
using UnityEngine;
using System.Collections;

public class GekkoListener : CurrencyListener {
    protected override void Start () {
        base.Start ();
        
        label.text = hero.GekkoCredits.ToString();
        lastAmount = hero.GekkoCredits;
    }

    public override void OnHeroChanged () {
        // The start value is parsed back from the label text, so the label must hold a plain
        // integer.
        lastAmount = int.Parse(label.text);
        
        if (lastAmount != hero.GekkoCredits) {
            StartCoroutine(TweenLabel(lastAmount, hero.GekkoCredits, displayDuration));
            label.enabled = true;
        }
    }

    public override IEnumerator TweenLabel (float currentValue, int actualValue, float duration) {
        return base.TweenLabel(currentValue, actualValue, duration);
    }
}
