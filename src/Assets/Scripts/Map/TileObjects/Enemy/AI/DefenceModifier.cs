using System;
using UnityEngine;
/*
 * This class specifies how a particular enemy type deals with different damage types.
 * 
 * In the future this may just be an array associating damage types to defence types but
 * will remain this way until i figure that code out :p
 */
[Serializable]
public class DefenceModifier
{
	public DamageType damageType;
	public DefenceType defenceType;
	
	/// <summary>
	/// None and any unlisted defence type return 0. Values run from +0.5 for Sensitive to -1.5 for
	/// Absorb, the only one below -1.
	/// </summary>
	public float GetModifier()
	{
		switch(defenceType)
		{
			case DefenceType.Sensitive:
				return 0.5f;
			case DefenceType.Resistant:
				return -0.5f;
			case DefenceType.Immune:
				return -1.0f;
			case DefenceType.Absorb:
				return -1.5f;
			case DefenceType.None:
				return 0.0f;
		}
		return 0.0f;
	}
}
