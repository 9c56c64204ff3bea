/*
 * Defines a weapon's combat stats and its three effect paths: equip-time effects and buffs through
 * OnEquip, charge-spending activated ones through UseItemAbility, and on-hit ones through
 * AttackTarget. UseItem swaps the weapon on the target's HeroInstance, unequipping the old one
 * before the new one is installed and put through OnEquip. Buffs are sent to the target by
 * SendMessage, so a target without an AddBuff or RemoveBuff receiver silently ignores them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class WeaponData : ItemData
{
    public int attack;
    public int strength;
    public int wits;
    public int fate;

    public MeleeType meleeType = MeleeType.Slashing;
    public DamageType damageType = DamageType.Sharp;

    public string aniAtlasName;
    public string aniSpriteName;

    public string equipSound;

    #region OVERRIDE

    /// <summary>
    /// The target must carry a HeroInstance. OnUnEquip runs while the old weapon is still set, and
    /// the old weapon goes back into the inventory after the new one is removed from it.
    /// </summary>
    public override void UseItem(ItemInstance itemInstance, GameObject target, GameObject src)
    {
        HeroInstance hero = target.GetComponent<HeroInstance>();

        ItemInstance oldWeapon = null;

        if (hero.weapon.itemData != null)
        {
            oldWeapon = hero.weapon;
            ((WeaponData)oldWeapon.itemData).OnUnEquip(target);
        }
        hero.weapon = itemInstance;

        hero.RemoveFromInventory(itemInstance);
        if (oldWeapon != null)
        {
            hero.AddToInventory(oldWeapon, true);
        }
        DataLogManager.DiscoverWeapon(itemInstance.itemData.refID);

        OnEquip(target);
    }

    public List<Effect> onStrikeEffects;
    public List<BuffData> onStrikeBuffs;

    public List<Effect> activatedEffects;
    public List<BuffData> activatedBuffs;

    /// <summary>
    /// Stops before spending a charge if the target is invalid or CheckIfItemUsable fails.
    /// Otherwise it spends one charge, applies each activated effect and buff with src as the buff
    /// source, and reveals the item.
    /// </summary>
    public void UseItemAbility(ItemInstance itemInstance, GameObject target, GameObject src)
    {
        if (!IsValidTarget(target, true))
        {
            Debug.Log("Invalid target");
            return;
        }

        if (!itemInstance.CheckIfItemUsable())
        {
            Debug.Log("Unable to use item");
            return;
        }

        itemInstance.currentCharges--;

        for (int i = 0; i < activatedEffects.Count; i++)
        {
            activatedEffects[i].OnEffectApplied(target);
        }

        for (int i = 0; i < activatedBuffs.Count; i++)
        {
            Debug.Log("Adding buff " + activatedBuffs[i].buffName + " to " + target.name);
            target.SendMessage("AddBuff", new BuffInstance(activatedBuffs[i], target, src), SendMessageOptions.DontRequireReceiver);
        }
        if (!IsRevealed)
        {
            IsRevealed = true;
        }
    }

    public void OnEquip(GameObject target)
    {
        for (int i = 0; i < effects.Count; i++)
        {
            effects[i].OnEffectApplied(target);
        }

        //Apply buffs
        for (int i = 0; i < buffs.Count; i++)
        {
            // Equip buffs name the wearer as both target and source.
            target.SendMessage("AddBuff", new BuffInstance(buffs[i], target, target), SendMessageOptions.DontRequireReceiver);
        
            //Spawns particle effect for this buff
            buffs[i].InstantiateParticleEffect(target);
        }

        if (!IsRevealed)
        {
            IsRevealed = true;
        }
        AudioManager.TriggerEvent(equipSound, target);
    }

    /// <summary>
    /// Removes each equip buff except those the hero's current armor also lists, so a buff shared
    /// with the armor stays active after the weapon is taken off.
    /// </summary>
    public void OnUnEquip(GameObject target)
    {
        HeroInstance hero = target.GetComponent<HeroInstance>();
        for (int i = 0; i < buffs.Count; i++)
        {
            if (hero.armor.itemData != null)
            {
                if (hero.armor.itemData.buffs.Contains(buffs[i]))
                {
                    continue;
                }
            }
            target.SendMessage("RemoveBuff", buffs[i], SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// On a hit, applies the strike effects with the attacker passed through and adds each strike
    /// buff to the target with src as its source, spawning that buff's particle effect on the
    /// target.
    /// </summary>
    public void AttackTarget(GameObject src, GameObject target)
    {
        Debug.Log("Attacking target");
        //Attack the target
        for (int i = 0; i < onStrikeEffects.Count; i++)
        {
            onStrikeEffects[i].OnEffectApplied(target, src);
        }

        for (int i = 0; i < onStrikeBuffs.Count; i++)
        {
            target.SendMessage("AddBuff", new BuffInstance(onStrikeBuffs[i], target, src), SendMessageOptions.DontRequireReceiver);
        
            //Spawns particle effect for this buff
            onStrikeBuffs[i].InstantiateParticleEffect(target);
        }
    }
    #endregion
}
