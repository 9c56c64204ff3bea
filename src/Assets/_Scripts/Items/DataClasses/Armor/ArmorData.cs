/*
 * Lets armor be worn and, separately, fired as an ability. UseItem swaps the piece into the hero's
 * armor slot. Before that it calls OnUnEquip on the old piece so its buffs come off, then puts the
 * old piece back into the inventory and calls OnEquip for the new one. UseItemAbility does not
 * touch the slot. It checks the target against abilityTargetMask, checks the charges, spends one
 * charge and applies activatedEffects and activatedBuffs. The armor's own buffs come off on
 * unequip unless the equipped weapon grants the same buff.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArmorData : ItemData
{
    public List<DefenceModifier> defenceModifiers;
    public int strength;
    public int wits;
    public int fate;

    public string aniAtlasNameFront = "HatF_atlas";
    public string aniAtlasNameBack = "HatB_atlas";
    public string aniSpriteName = "empty";

    public List<ItemEquippedEffect> equipEffects;

    public List<Effect> activatedEffects;
    public List<BuffData> activatedBuffs;

    public string equipSound;
    #region OVERRIDE

    public override void UseItem(ItemInstance itemInstance, GameObject target, GameObject src)
    {
        HeroInstance hero = target.GetComponent<HeroInstance>();

        ItemInstance oldArmor = null;

        // An empty armor slot is an instance whose itemData is null, so hero.armor itself must not
        // be null. The old piece's buffs are removed while its data is still in the slot.
        if(hero.armor.itemData != null)
        {
            oldArmor = hero.armor;
            ((ArmorData)hero.armor.itemData).OnUnEquip(target);
        }
        hero.armor = itemInstance;

        // The new piece leaves the inventory before the old one is added back, so the slot and the
        // inventory never hold the same instance.
        hero.RemoveFromInventory(itemInstance);
        if(oldArmor != null)
        {
            hero.AddToInventory(oldArmor, true);
        }
        DataLogManager.DiscoverArmor(itemInstance.itemData.refID);

        OnEquip(target);
    }

    public void UseItemAbility(ItemInstance itemInstance, GameObject target, GameObject src)
    {
        // The ability path checks abilityTargetMask instead of the wear-time targetMask.
        if(!IsValidTarget(target, true))
        {
            Debug.Log("Invalid target");
            return;
        }

        if (!itemInstance.CheckIfItemUsable())
        {
            Debug.Log("Unable to use item");
            return;
        }

        // One charge is spent per activation, after both checks pass and before any effect runs.
        itemInstance.currentCharges--;

        foreach (Effect e in activatedEffects)
        {
            e.OnEffectApplied(target);
        }

        foreach (BuffData b in activatedBuffs)
        {
            target.SendMessage("AddBuff", new BuffInstance(b, target, src), SendMessageOptions.DontRequireReceiver);
        }

        if(!IsRevealed)
        {
            IsRevealed = true;
        }
    }

    public void OnEquip(GameObject target)
    {
        //Apply buffs
        foreach (BuffData b in buffs)
        {
            // The wearer is both target and source of each equip buff.
            target.SendMessage("AddBuff", new BuffInstance(b, target, target), SendMessageOptions.DontRequireReceiver);
        
            //Spawns particle effect for this buff
            b.InstantiateParticleEffect(target);
        }

        if (!IsRevealed)
        {
            IsRevealed = true;
        }
        AudioManager.TriggerEvent(equipSound, target);
    }

    public void OnUnEquip(GameObject target)
    {
        HeroInstance hero = target.GetComponent<HeroInstance>();
        foreach(BuffData b in buffs)
        {
            // Only the weapon slot is checked. If the weapon also lists this BuffData, removing it
            // here would strip the weapon's buff too, so it is left in place.
            if(hero.weapon.itemData != null)
            {
                if (hero.weapon.itemData.buffs.Contains(b))
                {
                    //Don't remove buff since another item will have the same buff
                    continue;
                }
            }
            target.SendMessage("RemoveBuff", b, SendMessageOptions.DontRequireReceiver);
        }
    }

	#endregion
}
