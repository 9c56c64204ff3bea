/*
 * Gives the hero a new status instance built from newStatus, but only when the target is tagged
 * Hero.
 */
using UnityEngine;

public class ChangeStatusEffect : EventOptionEffect 
{
    public Status newStatus;

    public override void OnEffectApplied(GameObject target, GameObject src = null) 
    {
        base.OnEffectApplied(target, src);
        if (target.tag == "Hero") {
            HeroInstance hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
            hero.Status = new StatusInstance(newStatus);
        }
    }

    public override void OnEffectTick(GameObject target, GameObject src) 
    {
        // Each tick reapplies the effect, so every tick builds a fresh StatusInstance that
        // replaces the previous one.
        OnEffectApplied(target, src);
    }
}
