/*
 * Grants a character stealth from a named effect and records each source in the character's
 * stealth table, so one effect name adds its amount at most once while its entry is present. Ticks
 * re-run the apply step, which the name check turns into a no-op. Expiration or removal subtracts
 * the amount, drops the entry and can restore visibility.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class StealthData : System.Collections.Generic.IComparer<StealthData>{
    public CharacterType type;
    public int amount;

    [HideInInspector]
    public string sourceName;

    /// <summary>
    /// Orders by amount, largest first: a.amount 5 against b.amount 3 returns -1, so larger stealth
    /// values sort ahead.
    /// </summary>
    public int Compare(StealthData a, StealthData b)
    {
        if (a.amount > b.amount)
            return -1;
        else if (a.amount < b.amount)
            return 1;
        else
            return 0;
    }


}

public class ChangeStealthEffect : Effect {

    public int amount;
    public bool turnTargetInvisible;
    public StealthData data;
    public override void OnEffectApplied(GameObject target, GameObject src)
    {
        base.OnEffectApplied(target, src);

        Debug.LogWarning("Applying " + name);

        BaseCharacterInstance character = target.GetComponent<BaseCharacterInstance>();

        // The effect's name keys the table, so a second apply with the same name neither stacks
        // stealth nor adds another entry.
        if (character.stealthTable.Find((StealthData s) => { return s.sourceName == name; }) == null)
        {
            Debug.LogWarning("Doesn't exist yet");
            character.stealth += amount;
            data.sourceName = name;
            character.stealthTable.Add(data);
        }
        else
        {
            Debug.LogWarning("already exists");
        }

        if (turnTargetInvisible)
        {
            target.GetComponent<BaseAnimManager>().BecomeInvisible();
        }
    }

    public override void OnEffectTick(GameObject target, GameObject src)
    {
        Debug.Log("Tick");
        // Each tick repeats the apply step, and the table check keeps the amount from being added
        // again.
        OnEffectApplied(target, src);
    }

    public override void OnEffectExpiration(GameObject target, GameObject src)
    {
        OnEffectRemoved(target, src);
    }

    public override void OnEffectRemoved(GameObject target, GameObject src)
    {
        BaseCharacterInstance character = target.GetComponent<BaseCharacterInstance>();
        character.stealth -= amount;

        StealthData foundStealthy = character.stealthTable.Find((StealthData s) => { return s.sourceName == name; });

        if (foundStealthy != null)
        {
            character.stealthTable.Remove(foundStealthy);
        }

        if (turnTargetInvisible)
        {
            target.GetComponent<BaseAnimManager>().BecomeVisible();
        }
    }
}
