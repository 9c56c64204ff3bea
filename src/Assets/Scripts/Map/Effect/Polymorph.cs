using UnityEngine;

public class Polymorph : Effect 
{
	public GameObject animPrefab;
	public CharacterType type;
	
	public override void OnEffectApplied(GameObject target, GameObject src)
	{
		base.OnEffectApplied(target, src);

		//only affects heroes rn
		if (target.tag == Tags.hero)
		{
			//we need to get a reference to the specific animation to interchange
			HeroAnimationManager animManager = target.GetComponent<HeroAnimationManager>();
			if (animManager.HeroAnimationPrefab.name != animPrefab.name)
			{
				animManager.SetPolymorphedAnimation(animPrefab.name);
			}
		}
	}
	
	public override void OnEffectTick(GameObject target, GameObject src)
	{
		base.OnEffectTick(target, src);
		//we just need to make sure they stay polymorphed, so re-apply this buff below
		//Check if the prefab has been changed since the player could change weapons
		if (target.tag == Tags.hero)
		{
			HeroAnimationManager animManager = target.GetComponent<HeroAnimationManager>();
			if (animManager.HeroAnimationPrefab.name != animPrefab.name)
			{
				animManager.SetPolymorphedAnimation(animPrefab.name);
			}
		}
	}
	
	public override void OnEffectExpiration(GameObject target, GameObject src)
	{
		Debug.Log("Effect expiring");
		if(target.tag == Tags.hero)
		{
			HeroAnimationManager animManager = target.GetComponent<HeroAnimationManager>();
			animManager.SetDefaultAnimation();
		}
	}
	
	public override void OnEffectRemoved(GameObject target, GameObject src)
	{
		Debug.Log("Effect being removed");
		if(target.tag == Tags.hero)
		{
			HeroAnimationManager animManager = target.GetComponent<HeroAnimationManager>();
			animManager.SetDefaultAnimation();
		}
	}
}
