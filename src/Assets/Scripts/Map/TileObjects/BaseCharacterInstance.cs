/*
 * Base component holding a map character's stats, type masks, immunity flags and defence and
 * stealth lists; its virtual TakeDamage is empty here, so damage only has an effect where a
 * subclass overrides it.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseCharacterInstance : MonoBehaviour 
{
	public GameObject bulletPrefab;
	[CharacterMaskAttribute]
	public CharacterType typeMask;
	/// <summary>
	/// Hidden from the inspector; ResetTypeMask copies it back into typeMask, undoing any runtime
	/// change to that mask.
	/// </summary>
	[HideInInspector]
	public CharacterType baseTypeMask;
	
	public int health;
	public int maxHealth;
	public int attack;
	public int defense;
	public int evade;
	public bool isStationary = false;	//This is used to check to see if an enemy is rooted(Can't really attack like a normal enemy)
	
	public bool immuneToJump;
	public bool immuneToRoot;
	public bool immuneToTeleport;
	
	public int stealth;
	public bool playingAnimation = false;
	public ObstacleType obstacleBreakMask;
	
	public List<StealthData> stealthTable = new List<StealthData>();
	public List<DefenceModifier> defenceModifiers = new List<DefenceModifier>();
	public List<DefenceModifier> tempDefenceModifiers = new List<DefenceModifier>();
	
	public virtual void TakeDamage(AttackEvent attackEvent)
	{
	}
	
	public void ResetTypeMask()
	{
		typeMask = baseTypeMask;
	}
}
