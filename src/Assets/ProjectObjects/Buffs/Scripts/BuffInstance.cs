using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BuffInstance
{
    public BuffData buffData;
    [HideInInspector]
    public GameObject source;
    public int turnsRemaining;
    public bool initialized;

    public BuffInstance()
    {

    }

    /// <summary>
    /// turnsRemaining starts at the full duration. initialized stays false, so the first Tick
    /// applies the effect.
    /// </summary>
    public BuffInstance(BuffData buffData, GameObject target, GameObject src)
    {
        this.buffData = buffData; 
        turnsRemaining = buffData.duration;
        source = src;
    }

    public void Tick(GameObject target)
    {
        // if the buff is permanent, then reapplyEffect flag must not be enabled, return
        if (initialized && buffData.isPermanent && !buffData.reapplyEffectEveryTick)
        {
            return;
        }

        // if the buff is not initialized, but isnt strike based. Hence it's not a have to apply effect. Initialize effect.
        if (!initialized && !buffData.applyOnStrike)
        {
            initialized = true;
            buffData.OnEffectTick(target, source);
        }
        // if the buff must reapply effects every tick, so long as the flag is enabled and buff is not a strike based buff.
        else if (buffData.reapplyEffectEveryTick)
        {
            buffData.OnEffectTick(target, source);
        }

        // we still want to reapply one more time if its an permanent buff, otherwise it wont be eligible for removal
        if (buffData.isPermanent)
        {
            return;
        }

        // Never goes below zero. Permanent buffs never count down.
        if (turnsRemaining > 0)
        {
            turnsRemaining--;
        }
    }

    /// <summary>
    /// Only refID and turnsRemaining are written. A deserialized buff has initialized false, so its
    /// effect applies again on the next Tick.
    /// </summary>
    public string SerializeToString()
    {
        string serializeString = "{";
        serializeString += "refID : " + buffData.refID + ", ";
        serializeString += "turnsRemaining : " + turnsRemaining;
        serializeString += "}";

        return serializeString;
    }

    public static BuffInstance DeserializeFromString(string serializedBuff)
    {
        BuffInstance buffInstance = new BuffInstance();
        Dictionary<string, string> content = JSONHelper.ConvertStringToDict(serializedBuff);

        buffInstance.buffData = ResourceCache.GetBuffData(content["refID"]);
        // The Dictionary indexer throws KeyNotFoundException if either key is missing.
        buffInstance.turnsRemaining = System.Convert.ToInt32(content["turnsRemaining"]);

        return buffInstance;
    }
}
