/*
 * Static damage resolution for one attack against a target character. It rolls evasion, sums the
 * base and temporary defence modifiers for the damage type, adds the Hero's fate bonus and crit
 * roll, then scales the damage by defence. The same AttackEvent is changed and returned, and null
 * comes back when the target has no BaseCharacterInstance.
 */
using UnityEngine;

public class CombatManager : MonoBehaviour
{
    public static AttackEvent CalculateDamage(AttackEvent attackEvent, GameObject target)
    {
        return CalculateDamage(attackEvent, target.GetComponent<BaseCharacterInstance>());
    }

    public static AttackEvent CalculateDamage(AttackEvent attackEvent, BaseCharacterInstance target)
    {
        if(target == null)
        {
            return null;
        }

        // Evasion chance equals the evade percent: with evade 25, any roll from 75 up evades and
        // the damage is zeroed.
        if (!attackEvent.unavoidable && Random.Range(0f, 100f) >= 100 - target.evade)
        {
            attackEvent.targetIsEvading = true;
            attackEvent.damage = 0;

            return attackEvent;
        }

        BaseCharacterInstance bc = target.GetComponent<BaseCharacterInstance>();

        float baseDefBonus = 0f;
        float tempDefBonus = 0f;
        float defMultiplier = 1.0f;

        DefenceModifier bcBaseModifier = bc.defenceModifiers.Find(dm => dm.damageType == attackEvent.damageType);
        if (bcBaseModifier != null)
        {
            baseDefBonus = bcBaseModifier.GetModifier();

            // Immunity only flags the event; damage is still computed from the multiplier below.
            if (bcBaseModifier.defenceType == DefenceType.Immune)
            {
                attackEvent.targetIsImmune = true;
            }
        }

        DefenceModifier bcTempModifier = bc.tempDefenceModifiers.Find(dm => dm.damageType == attackEvent.damageType);
        if (bcTempModifier != null)
        {
            tempDefBonus = bcTempModifier.GetModifier();

            if (bcTempModifier.defenceType == DefenceType.Immune)
            {
                attackEvent.targetIsImmune = true;
            }
        }

        // Modifiers add to 1.0, so bonuses of -0.5 and 0.25 give a multiplier of 0.75.
        defMultiplier += (baseDefBonus + tempDefBonus);

        int critMultiplier = 2;
        int critMod = 1; // if its not crt

        if (attackEvent.source != null && attackEvent.source.tag == "Hero" && attackEvent.randomizeDamage)
        {
            HeroInstance heroInst = attackEvent.source.GetComponent<HeroInstance>();
            // Int Random.Range excludes the max, so this adds 0 to fate-1 damage; the crit chance
            // equals the fate percent, so fate 10 crits on rolls 90 to 99.
            attackEvent.damage += Random.Range(0, heroInst.fate);

            if (Random.Range(0, 100) >= 100 - heroInst.fate)
            {
                critMod = critMultiplier;
                attackEvent.attackIsCritical = true;
                Debug.Log("It's a crit! " + critMod + "X");
            }
        }

        // Defence scales damage by 40/(40+defense): damage 20, defense 40 and multiplier 1 give
        // 10, or 20 on a crit, because rounding happens before the crit multiplier.
        attackEvent.damage = (Mathf.RoundToInt(attackEvent.damage *
            (40f / (40f + bc.defense) * defMultiplier))) * critMod;

        return attackEvent;
    }
}
