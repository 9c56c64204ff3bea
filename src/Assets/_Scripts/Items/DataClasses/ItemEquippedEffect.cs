/*
 * Equip-effect asset with a description and empty virtual apply and remove hooks.
 */
using UnityEngine;

public class ItemEquippedEffect : ScriptableObject
{
	[Multiline]
	public string effectDescription;
	
	public virtual void ApplyEffect(GameObject target)
	{
		
	}
	
	public virtual void RemoveEffect(GameObject target)
	{

	}
}
