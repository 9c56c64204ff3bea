/*
 * Effect that switches Blight off when applied and again on every tick, keeping it frozen while
 * the buff lasts.
 */
using UnityEngine;

public class BlightFreezeEffect : Effect
{
    public override void OnEffectApplied(GameObject target, GameObject src = null)
    {
        base.OnEffectApplied(target, src);
        Blight.Active = false;
    }

    public override void OnEffectTick(GameObject target, GameObject src = null)
    {
        base.OnEffectApplied(target, src);
        OnEffectApplied(target);
    }
}
