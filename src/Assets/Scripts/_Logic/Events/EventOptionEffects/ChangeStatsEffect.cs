/*
 * Adds the configured deltas to the hero's temporary strength, wits and fate and to its XP.
 */
using UnityEngine;

public class ChangeStatsEffect : EventOptionEffect 
{
    public int strengthChange;
    public int witsChange;
    public int fateChange;
    public int xpChange;

    public override void OnEffectApplied(GameObject target, GameObject src = null) 
    {
       base.OnEffectApplied(target, src); 
       // The hero is found by tag rather than taken from target, so target does not choose who
       // changes.
       HeroInstance hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
       hero.tempStrength += strengthChange;
       hero.tempWits += witsChange;
       hero.tempFate += fateChange;
       hero.XP += xpChange;
    }
}
