/*
 * Asset that describes one buff: display data, duration flags and an ordered list of Effect
 * objects. Each lifecycle call (applied, tick, expiration, removed) is passed to every effect in
 * list order with the same target and source. Applying always tries to spawn the particle effect.
 * Ticks spawn it again only while initialized is false and spawnParticleOnlyOnce is off, and
 * nothing here sets initialized.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuffData : ScriptableObject
{
    public string refID;
    public string buffName;
    public string buffSpriteName;
    public string buffBackroundName;
    [HideInInspector]
    public int bgOption;

    [Multiline]
    public string description;

    public int duration;
    public bool isPermanent;
    public bool applyOnStrike;

    public bool reapplyEffectEveryTick = true;
    public bool initialized;
    public bool isHidden;

    public List<Effect> effects;
    public GameObject particleEffect;
    public bool spawnParticleOnlyOnce;
    
    public void OnEffectApplied(GameObject target, GameObject src = null)
    {
        // instantiate effect
        InstantiateParticleEffect(target);

        for (int i = 0; i < effects.Count; i++)
        {
            effects[i].OnEffectApplied(target, src);
        }
    }

    public void OnEffectTick(GameObject target, GameObject src = null)
    {
        // With spawnParticleOnlyOnce set, ticks never spawn particles, so only the copy from
        // OnEffectApplied remains.
        if (!initialized && !spawnParticleOnlyOnce)
        {
            // instantiate effect
            InstantiateParticleEffect(target);
        }

        for (int i = 0; i < effects.Count; i++)
        {
            effects[i].OnEffectTick(target, src);
        }
    }

    public void OnEffectExpiration(GameObject target, GameObject src = null)
    {
        for (int i = 0; i < effects.Count; i++)
        {
            effects[i].OnEffectExpiration(target, src);
        }
    }

    public void OnEffectRemoved(GameObject target, GameObject src = null)
    {
        for (int i = 0; i < effects.Count; i++)
        {
            effects[i].OnEffectRemoved(target, src);
        }
    }

    public void InstantiateParticleEffect(GameObject target)
    {
        // Skips spawning when no particle prefab is assigned or the target no longer exists.
        if (particleEffect == null || target == null)
        {
            return;
        }

        GameObject particle = Instantiate(particleEffect) as GameObject;
        particle.transform.parent = target.transform;

        // Parented to the target so it follows it, and placed 10 units toward negative z from the
        // target's position.
        particle.transform.position = target.transform.position + new Vector3(0, 0, -10);
    }
}
