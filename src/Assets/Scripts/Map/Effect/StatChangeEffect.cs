/*
 * Clears a hero's stat overrides when an Override-type change ends, whether by expiry or by
 * removal; non-hero targets are ignored.
 */
using UnityEngine;

public class StatChangeEffect : Effect 
{
	public StatChangeType type;
	public int strengthChange;
	public int witsChange;
	public int fateChange;
	
	public override void OnEffectApplied(GameObject target, GameObject src = null)
	{
		base.OnEffectApplied(target, src);
		
		HeroInstance instance = target.GetComponent<HeroInstance>();
		if(instance == null) return;
	}
	
	public override void OnEffectTick(GameObject target, GameObject src)
	{
		OnEffectApplied(target, src);
	}
	
	public override void OnEffectExpiration(GameObject target, GameObject src)
	{
		// Only overrides this effect touched are reset: a zero change leaves that stat's override
		// as it was, e.g. witsChange 0 keeps witsOverride.
		if (type == StatChangeType.Override)
		{
			HeroInstance instance = target.GetComponent<HeroInstance>();
			if (instance == null) return;
			if (strengthChange != 0)
			{
				instance.strengthOverride = 0;
			}
			if (witsChange != 0)
			{
				instance.witsOverride = 0;
			}
			if (fateChange != 0)
			{
				instance.fateOverride = 0;
			}
		}
	}
	
	public override void OnEffectRemoved(GameObject target, GameObject src)
	{
		// Removal resets the overrides exactly as expiry does.
		OnEffectExpiration(target, src);
	}
}
