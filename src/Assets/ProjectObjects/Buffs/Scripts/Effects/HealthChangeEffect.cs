/*
 * Applies a health change to every character returned by GetCharactersWithinRadius for the target
 * whose type mask overlaps characterType. A positive amount heals heroes and enemies directly, a
 * negative amount becomes an attack through CombatManager, and zero changes no health; in all
 * three cases a head particle is spawned if one is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class HealthChangeEffect : Effect
{
    public int healthChangeAmount;
    public DamageType damageType;

    public GameObject headEffectParticle;
    public bool isUnavoidable;

    [CharacterMaskAttribute]
    public CharacterType characterType = CharacterType.ALL;

    public bool playDamageAnim = true;

    public override void OnEffectApplied(GameObject target, GameObject src = null)
    {
        base.OnEffectApplied(target, src);

        List<BaseCharacterInstance> affectedCharacters = GetCharactersWithinRadius(target);

        for (int i = 0; i < affectedCharacters.Count; i++)
        {
            if(affectedCharacters[i] == null)
            {
                continue;
            }

            // Characters whose typeMask shares no bit with characterType are skipped.
            if ((affectedCharacters[i].typeMask & characterType) == 0)
            {
                continue;
            }

            if (healthChangeAmount > 0)
            {
                // The exact runtime type is compared, so only HeroInstance and EnemyInstance
                // objects are healed.
                if (affectedCharacters[i].GetType() == typeof(HeroInstance))
                {
                    (affectedCharacters[i] as HeroInstance).Health += healthChangeAmount;
                }
                else if (affectedCharacters[i].GetType() == typeof(EnemyInstance))
                {
                    (affectedCharacters[i] as EnemyInstance).Health += healthChangeAmount;
                }
            }
            else if (healthChangeAmount < 0)
            {
                // The amount is negated into a positive damage value, e.g. -15 becomes 15, and
                // CalculateDamage adjusts it for the target before TakeDamage receives the result.
                AttackEvent attackEvent = CombatManager.CalculateDamage(
                    new AttackEvent(src, (healthChangeAmount * -1), damageType, playDamageAnim, isUnavoidable, false), 
                    affectedCharacters[i]);

                affectedCharacters[i].SendMessage("TakeDamage", attackEvent, SendMessageOptions.DontRequireReceiver);
            }

            // spawn particle effect
            if (headEffectParticle != null)
            {
                GameObject headParticle = Instantiate(headEffectParticle) as GameObject;
                headParticle.transform.position = affectedCharacters[i].transform.position;
                // Raises the particle 90 units above the character and shifts it 10 units lower on
                // z.
                headParticle.transform.position = new Vector3(headParticle.transform.position.x, headParticle.transform.position.y + 90, headParticle.transform.position.z - 10);
                headParticle.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Each tick repeats the full application, including the radius search and the particle.
    /// </summary>
    public override void OnEffectTick(GameObject target, GameObject src = null)
    {
        OnEffectApplied(target, src);
    }
}
