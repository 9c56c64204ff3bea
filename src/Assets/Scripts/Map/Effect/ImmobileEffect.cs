using UnityEngine;

public class ImmobileEffect : Effect 
{
	/// <summary>
	/// Only enemies are rooted, and heroes and other tags are left alone.
	/// </summary>
	public override void OnEffectApplied(GameObject target, GameObject src = null)
	{
		base.OnEffectApplied(target, src);
		
		//only affects enemies rn. not sure if necessary atm
		if (target.tag == Tags.hero)
		{
			return;
		}
		if (target.tag == Tags.enemy)
		{
			EnemyInstance inst = target.GetComponent<EnemyInstance>();
			//If the character is currently stationary or immune to root don't change the value
			if (!inst.isStationary && !inst.immuneToRoot)
			{
				inst.isStationary = true;
			}
		}
		//This doesn't do anything for neutral targets apparently
	}
	
	public override void OnEffectTick(GameObject target, GameObject src = null)
	{
		//we just need to make sure they stay rooted, so re-apply this buff below
		OnEffectApplied(target, null);
	}
	
	/// <summary>
	/// Expiry frees any enemy that is not immune to root.
	/// </summary>
	public override void OnEffectExpiration(GameObject target, GameObject src = null)
	{
		if(target.tag == Tags.enemy)
		{
			EnemyInstance inst = target.GetComponent<EnemyInstance>();
			//If the character is immune to root then this should all be ignored
			if(!inst.immuneToRoot)
			{
				inst.isStationary = false;
			}
		}
	}
}
