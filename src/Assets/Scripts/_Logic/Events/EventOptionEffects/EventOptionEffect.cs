/*
 * Base for event option effects; application simply forwards to Effect.
 */
using UnityEngine;

public class EventOptionEffect : Effect 
{
    public override void OnEffectApplied(GameObject target, GameObject src = null) 
    {    
        base.OnEffectApplied(target, src);
    }
}
