using UnityEngine;

// A damage number waiting in DamageIndicatorManager's queue: where, how much, of what type, and whether the target was immune, evaded or took a critical hit.
public class DamageIndicatorData
{
	public Vector3 position;
	public int damage;
	public DamageType damageType;
	public bool targetIsImmune;
	public bool targetIsEvading;
	public bool attackIsCritical;

	public DamageIndicatorData(Vector3 position, int damage, DamageType damageType, bool targetIsImmune, bool targetIsEvading, bool attackIsCritical)
	{
		this.position = position;
		this.damage = damage;
		this.damageType = damageType;
		this.targetIsImmune = targetIsImmune;
		this.targetIsEvading = targetIsEvading;
		this.attackIsCritical = attackIsCritical;
	}
}
