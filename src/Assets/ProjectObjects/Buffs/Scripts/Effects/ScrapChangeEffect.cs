/*
 * Gives the Hero a random amount of scrap on apply and again on every tick; other targets are
 * ignored.
 */
using UnityEngine;

public class ScrapChangeEffect : Effect
{
    public int scrapChangeMin;
    public int scrapChangeMax;

    public GameObject headEffectParticle;

    public override void OnEffectApplied(GameObject target, GameObject src = null)
    {
        base.OnEffectApplied(target, src);

        if (target.tag == "Hero")
        {
            HeroInstance hi = target.GetComponent<HeroInstance>();

            // The max is exclusive for int Random.Range, so the +1 includes scrapChangeMax: min 2
            // and max 5 give 2 to 5, and negative bounds take scrap away.
            int amount = Random.Range(scrapChangeMin, scrapChangeMax + 1);
            hi.Scrap += amount;
        }
    }

    public override void OnEffectTick(GameObject target, GameObject src = null)
    {
        OnEffectApplied(target);
    }
}
