/*
 * Applies a chance-based knockback or pull: after a successful roll it picks a facing, then starts
 * the target's MovingObject jump unless the target's hero or enemy instance is immune to jumps.
 */
using UnityEngine;

public class Jump : Effect 
{
	public enum Direction
	{
		Target,
		Self,
		Predefined
	}
	
	public Facing facing;
	public Direction direction;
	public int jumpDistance = 3;
	public bool faceAway;		//face away when expelling, towards when pulling
	public int percentChance = 50;
	
	public override void OnEffectApplied(GameObject target, GameObject src = null)
	{
		// Integer Random.Range excludes its upper bound, so rolls run 0 to 99; percentChance 50
		// passes on 50 values, and 100 always passes.
		if (Random.Range(0, 100) < percentChance)
		{
			base.OnEffectApplied(target, src);
			
			switch (direction)
			{
				case Direction.Target:
					facing = target.GetComponent<BaseAnimManager>().facing;
					break;
				case Direction.Self:
					facing = src.GetComponent<BaseAnimManager>().facing;
					break;
				// Keeps the facing set on this component; the other cases overwrite that field.
				case Direction.Predefined:
					break;
				default:
					break;
			}
			
			MovingObject mover = target.GetComponent<MovingObject>();
			if (mover != null)
			{
				if(target.tag != Tags.hero && !target.GetComponent<EnemyInstance>().immuneToJump)
				{
					mover.StartCoroutine(mover.Jump(jumpDistance, facing, faceAway));
				}
				else if (target.tag == Tags.hero && !target.GetComponent<HeroInstance>().immuneToJump)
				{
					mover.StartCoroutine(mover.Jump(jumpDistance, facing, faceAway));
				}
			}
		}
	}
}
