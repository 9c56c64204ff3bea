/*
 * Adds obstacle-breaking flags to a character while the effect lasts. Applying and each tick OR
 * the configured flags into obstacleBreakMask. Expiry and removal clear those bits with AND NOT.
 * The target must carry a BaseCharacterInstance.
 */
using UnityEngine;

public class ChangeObstacleBreakMask : Effect
{
    public ObstacleType obstacleBreakMask;
    public override void OnEffectApplied(GameObject target, GameObject src)
    {
		Debug.Log("warg");
        BaseCharacterInstance character = target.GetComponent<BaseCharacterInstance>();
		Debug.LogWarning(character.obstacleBreakMask + " + " + obstacleBreakMask + " = " + (character.obstacleBreakMask | obstacleBreakMask));
        // OR gives the same result when repeated, so ticks after the first leave the mask
        // unchanged. For example, mask 0b0001 with flags 0b0100 gives 0b0101.
        character.obstacleBreakMask |= obstacleBreakMask;
    }
    public override void OnEffectTick(GameObject target, GameObject src)
    {
		Debug.Log("warg");
        BaseCharacterInstance character = target.GetComponent<BaseCharacterInstance>();
		Debug.LogWarning(character.obstacleBreakMask + " + " + obstacleBreakMask + " = " + (character.obstacleBreakMask | obstacleBreakMask));
        character.obstacleBreakMask |= obstacleBreakMask;
    }
    public override void OnEffectExpiration(GameObject target, GameObject src)
    {
        BaseCharacterInstance character = target.GetComponent<BaseCharacterInstance>();
        // AND NOT clears the configured bits whatever their origin: 0b0101 becomes 0b0001, and a
        // bit the character held before the effect is cleared as well.
        character.obstacleBreakMask &= ~obstacleBreakMask;
    }
    public override void OnEffectRemoved(GameObject target, GameObject src)
    {
        BaseCharacterInstance character = target.GetComponent<BaseCharacterInstance>();
		Debug.LogWarning(character.obstacleBreakMask + " - " + obstacleBreakMask + " = " + ((int)character.obstacleBreakMask - (int)obstacleBreakMask));
        character.obstacleBreakMask &= ~obstacleBreakMask;
    }
}
