/*
 * Carries one attack's source, damage and damage type into a character's TakeDamage, along with
 * flags for how the hit resolves.
 */
using System;
using UnityEngine;

[Serializable]
public class AttackEvent
{
	public GameObject 	source;
	public int 			damage;
	public DamageType 	damageType;
	public bool			playAnim;		//play a hurt animation when damaged
	public bool			unavoidable;
	public bool			targetIsImmune;
	public bool			targetIsEvading;
	public bool			randomizeDamage;	//damage varies by a bit
	public bool			attackIsCritical;
	
	/// <summary>
	/// Sets only the source, damage, type and three flags; the immunity, evasion and critical flags
	/// start false.
	/// </summary>
	public AttackEvent(GameObject src, int damage, DamageType type, bool playAnim = true, bool isUnavoidable = false, bool randomizeDamage = false)
	{
		source = src;
		this.damage = damage;
		this.playAnim = playAnim;
		unavoidable = isUnavoidable;
		damageType = type;
		this.randomizeDamage = randomizeDamage;
	}
}
