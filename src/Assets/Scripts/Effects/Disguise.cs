/*
 * Adds the typeToNotAggro flags to a character's typeMask on apply and on every tick. On expiry or
 * removal it asks the target to run ResetTypeMask instead of clearing the bits itself.
 */
using UnityEngine;

public class Disguise : Effect {

    [CharacterMaskAttribute]
    public CharacterType typeToAggro;
    [CharacterMaskAttribute]
    public CharacterType typeToNotAggro;

    public override void OnEffectApplied(GameObject target, GameObject src)
    {
        base.OnEffectApplied(target,src);
        BaseCharacterInstance character = target.GetComponent<BaseCharacterInstance>();
        character.typeMask |= typeToNotAggro;
    }

    public override void OnEffectTick(GameObject target, GameObject src)
    {
        OnEffectApplied(target, src);
    }

    public override void OnEffectExpiration(GameObject target, GameObject src)
    {
        // The reset is sent with SendMessage, so a target with no ResetTypeMask method keeps the
        // added flags.
        target.SendMessage("ResetTypeMask", SendMessageOptions.DontRequireReceiver);
    }

    public override void OnEffectRemoved(GameObject target, GameObject src)
    {
        target.SendMessage("ResetTypeMask", SendMessageOptions.DontRequireReceiver);
    }
}
