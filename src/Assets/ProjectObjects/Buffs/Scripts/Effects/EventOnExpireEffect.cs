/*
 * When its buff expires, this can start an event on the map, change the target's health and
 * reactivate Blight.
 */
using UnityEngine;

public class EventOnExpireEffect : Effect
{
    public EventData eventData;
    public int healthChangeAmount;

    public int blightUnfreeze;

    public override void OnEffectExpiration(GameObject target, GameObject src = null)
    {
        // Added so that the event from this is added to the map.
        if (eventData != null)
        {
            GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>().eventHandler.StartEvent(eventData);
        }
        
        if (healthChangeAmount > 0)
        {
            // Positive amounts are added straight to health and skip the combat calculation.
            target.GetComponent<BaseCharacterInstance>().health += healthChangeAmount;
        }
        else if (healthChangeAmount < 0)
        {
            // Negative amounts become damage dealt as if by the Hero and pass through
            // CombatManager, so defence and fate can change them; for example, -15 starts as 15
            // damage.
            AttackEvent attackEvent = CombatManager.CalculateDamage(
                new AttackEvent(GameObject.FindGameObjectWithTag("Hero"), healthChangeAmount * -1, DamageType.None, true, false, false), target);

            target.SendMessage("TakeDamage", attackEvent, SendMessageOptions.DontRequireReceiver);
        }

        // Any positive value switches Blight back on, reversing BlightFreezeEffect.
        if (blightUnfreeze > 0)
        {
            Blight.Active = true;
        }
    }
}
