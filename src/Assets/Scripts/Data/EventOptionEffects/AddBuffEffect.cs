/*
 * Adds a buff built from the event option's data, target and source to the Hero-tagged object,
 * whatever the target is.
 */
using UnityEngine;

public class AddBuffEffect : EventOptionEffect
{
	public BuffData buff;
	
	public override void OnEffectApplied(GameObject target, GameObject src = null)
	{
		base.OnEffectApplied(target, src);
		
		HeroInstance hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		
		hero.AddBuff(new BuffInstance(buff, target, src));
	}
}
