/*
 * Adds a list of defence modifiers to a hero or an enemy, into either its temporary or its
 * permanent list depending on isTemporary. Expiry and removal take them out of the temporary list
 * only. Targets are recognised by tag, so an object tagged neither Hero nor Enemy only gets the
 * base sound. The Contains checks stop this effect from adding a modifier that the list already
 * holds.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefenceModifierChangeEffect : Effect{

	public List<DefenceModifier> defenceModifiers ;
	/// <summary>
	/// Permanent additions are never undone by this class: expiry returns early when this is false,
	/// and removal edits only the temporary lists.
	/// </summary>
	public bool isTemporary = true;

	public override void OnEffectApplied (GameObject target, GameObject src = null) {
		base.OnEffectApplied(target, src);
		if(target.tag == "Hero")
		{
			HeroInstance hero = target.GetComponent<HeroInstance>();
			if(isTemporary)
			{
				for(int i = 0; i < defenceModifiers.Count;i++)
				{
					if(!hero.tempDefenceModifiers.Contains(defenceModifiers[i]))
						hero.tempDefenceModifiers.Add(defenceModifiers[i]);
				}
			}
			else
			{
				for(int i = 0; i < defenceModifiers.Count;i++)
				{
					if(!hero.defenceModifiers.Contains(defenceModifiers[i]))
						hero.defenceModifiers.Add(defenceModifiers[i]);
				}
			}
		}
		else if(target.tag == "Enemy")
		{
			EnemyInstance enemy = target.GetComponent<EnemyInstance>();
			if(isTemporary)
			{
				for(int i = 0; i < defenceModifiers.Count;i++)
				{
					if(!enemy.tempDefenceModifiers.Contains(defenceModifiers[i]))
						enemy.tempDefenceModifiers.Add(defenceModifiers[i]);
				}
			}
			else
			{
				for(int i = 0; i < defenceModifiers.Count;i++)
				{
					if(!enemy.defenceModifiers.Contains(defenceModifiers[i]))
						enemy.defenceModifiers.Add(defenceModifiers[i]);
				}
			}
		}


	}

	public override void OnEffectTick (GameObject target, GameObject src = null)
	{
		// A tick runs apply again without src; because of the Contains checks it only re-adds
		// modifiers that are missing, and it replays the sound.
		OnEffectApplied(target);
	}

	public override void OnEffectExpiration (GameObject target, GameObject src = null)
	{
		if(!isTemporary)
			return;
		// Calling the base apply hook plays soundName on expiry.
		base.OnEffectApplied(target, src);

		if(target.tag == "Hero")
		{
			HeroInstance hero = target.GetComponent<HeroInstance>();
			
			for(int i = 0; i < defenceModifiers.Count;i++)
			{
				if((hero.tempDefenceModifiers.Contains(defenceModifiers[i])))
				{
					Debug.Log("Removing effect");
					// List.Remove takes out only the first matching entry.
					hero.tempDefenceModifiers.Remove(defenceModifiers[i]);
				}
			}
			
		}
		else if(target.tag == "Enemy")
		{
			EnemyInstance enemy = target.GetComponent<EnemyInstance>();
			for(int i = 0; i < defenceModifiers.Count;i++)
			{
				if(enemy.tempDefenceModifiers.Contains(defenceModifiers[i]))
				{
					Debug.Log("Removing effect");
					enemy.tempDefenceModifiers.Remove(defenceModifiers[i]);
				}
			}
		}
	}
	
	public override void OnEffectRemoved (GameObject target, GameObject src)
	{
		// Unlike expiry, removal does not check isTemporary and always runs, but it still touches
		// only the temporary lists.
		base.OnEffectRemoved(target, src);
		
		if(target.tag == "Hero")
		{
			HeroInstance hero = target.GetComponent<HeroInstance>();
			
			for(int i = 0; i < defenceModifiers.Count;i++)
			{
				if(hero.tempDefenceModifiers.Contains(defenceModifiers[i]))
				{
					Debug.Log("Removing effect");
					hero.tempDefenceModifiers.Remove(defenceModifiers[i]);
				}
			}
			
		}
		else if(target.tag == "Enemy")
		{
			EnemyInstance enemy = target.GetComponent<EnemyInstance>();
			for(int i = 0; i < defenceModifiers.Count;i++)
			{
				if(enemy.tempDefenceModifiers.Contains(defenceModifiers[i]))
				{
					Debug.Log("Removing effect");
					enemy.tempDefenceModifiers.Remove(defenceModifiers[i]);
				}
			}
		}
	}
}
