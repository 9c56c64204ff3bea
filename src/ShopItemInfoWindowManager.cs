/*
 * Fills the item info window from either a held item or a bare item definition. Both overloads set
 * the name, the description, the type icon and the rarity stars; they differ in where the text
 * comes from and whether an amount is shown.
 */
using UnityEngine;

public class ShopItemInfoWindowManager : MonoBehaviour
{
	/// <summary>
	/// A held item shows its count, for example "x3" for an amount of 3, and takes its text from
	/// localization keys refID + "_desc" and refID + "_name".
	/// </summary>
	public void ShowItemInfo(ItemInstance item)
	{
		if (item == null)
		{
			return;
		}
		this.amountLabel.enabled = true;
		this.amountLabel.text = "x" + item.amount.ToString();
		this.descriptionLabel.text = Localization.Localize(item.itemData.refID + "_desc");
		this.itemNameLabel.text = Localization.Localize(item.itemData.refID + "_name");
		if (this.itemTypeIcon != null)
		{
			switch (item.itemData.itemType)
			{
			case ItemType.Weapon:
				this.itemTypeIcon.spriteName = "SkillWeaponIcon";
				break;
			case ItemType.Armor:
				this.itemTypeIcon.spriteName = "SkillHelmetIcon";
				break;
			case ItemType.Throwable:
				this.itemTypeIcon.spriteName = "ItemThrowableIcon";
				break;
			case ItemType.Gun:
				this.itemTypeIcon.spriteName = "ItemGunIcon";
				break;
			case ItemType.Pet:
				this.itemTypeIcon.spriteName = "ItemCompanionIcon";
				break;
			// Types without their own icon fall back to the throwable icon.
			default:
				this.itemTypeIcon.spriteName = "ItemThrowableIcon";
				break;
			}
		}
		// The star count comes from DataLogManager.FindRarity applied to the item's base value,
		// and the stars object must have a SetRarityLevel receiver.
		this.starsPrefab.SendMessage("SetRarityLevel", DataLogManager.FindRarity(item.itemData.baseItemValue), SendMessageOptions.RequireReceiver);
	}

	public void ShowItemInfo(ItemData itemData)
	{
		if (itemData == null)
		{
			return;
		}
		// A bare definition has no count, so the amount label is hidden, and its name and
		// description are shown as stored, without localization.
		this.amountLabel.enabled = false;
		this.descriptionLabel.text = itemData.itemDescription;
		this.itemNameLabel.text = itemData.itemName;
		if (this.itemTypeIcon != null)
		{
			switch (itemData.itemType)
			{
			case ItemType.Weapon:
				this.itemTypeIcon.spriteName = "SkillWeaponIcon";
				break;
			case ItemType.Armor:
				this.itemTypeIcon.spriteName = "SkillHelmetIcon";
				break;
			case ItemType.Throwable:
				this.itemTypeIcon.spriteName = "ItemThrowableIcon";
				break;
			case ItemType.Gun:
				this.itemTypeIcon.spriteName = "ItemGunIcon";
				break;
			case ItemType.Pet:
				this.itemTypeIcon.spriteName = "ItemCompanionIcon";
				break;
			default:
				this.itemTypeIcon.spriteName = "ItemThrowableIcon";
				break;
			}
		}
		this.starsPrefab.SendMessage("SetRarityLevel", DataLogManager.FindRarity(itemData.baseItemValue), SendMessageOptions.RequireReceiver);
	}

	public UILabel amountLabel;

	public UILabel descriptionLabel;

	public UILabel itemNameLabel;

	public UISprite itemTypeIcon;

	public GameObject starsPrefab;
}
