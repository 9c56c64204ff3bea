/*
 * Applies blight to a target. The hero is sent blight damage. An enemy reacts according to its
 * blightReaction: it ignores the blight, takes damage, becomes corrupted with a spawner animation,
 * or dies. A target without EnemyInstance is left unchanged. Damage is worked out by CombatManager
 * and delivered with SendMessage.
 */
using UnityEngine;

public class BlightReactionEffect : Effect {

	public bool playDamageAnim;
	public int healthChangeAmount = 1;
	public GameObject blightSpawnerAnim;


	public override void OnEffectApplied (GameObject target, GameObject src = null)
	{
		if(target.tag == "Hero")
		{
			// The amount is negated, so with healthChangeAmount 1 the attack event carries -1.
			target.SendMessage("TakeDamage", CombatManager.CalculateDamage(new AttackEvent(null,-healthChangeAmount,DamageType.Blight, playDamageAnim,false,false),target),SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			EnemyInstance enemy = target.GetComponent<EnemyInstance>();
			if(enemy != null)
			{
				switch(enemy.blightReaction)
				{
					case BlightReaction.Immune:
						return;
					case BlightReaction.TakesDamage:
						target.SendMessage("TakeDamage", CombatManager.CalculateDamage(new AttackEvent(null,-healthChangeAmount,DamageType.Blight, playDamageAnim,false,false),target),SendMessageOptions.DontRequireReceiver);

						break;
					case BlightReaction.Corrupt:
						// An enemy that is already corrupted is left alone, so applying the effect
						// again neither sends BecomeCorrupted a second time nor spawns another
						// animation.
						if(enemy.isCorrupted)
							return;
						target.SendMessage("BecomeCorrupted",SendMessageOptions.DontRequireReceiver);
						Instantiate(blightSpawnerAnim,target.transform.position,Quaternion.identity);
						break;
					case BlightReaction.Destroy:
						target.SendMessage("Die",DeathType.Blight,SendMessageOptions.DontRequireReceiver);
						break;
				}
			}

		}
	}
}
