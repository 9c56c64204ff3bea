/*
 * Plans one enemy turn: settle on a target, then attack it or walk toward it. The target is the
 * last attacker, or the current target if it is a character, or whatever a CheckSight message
 * leaves; with none the enemy turns Unaware. Reach is Manhattan distance against attackRange.
 * Orthogonal attackers must share a row or column, and with hitFirstAvailableTarget they retarget
 * to the first enemy, follower or blocking object on the tiles toward the target. In range, a
 * random roll may pick a special attack, else AttackTarget runs; out of range, a non-stationary
 * enemy runs A* and then MoveAlongPath.
 */
using UnityEngine;
using System.Collections;

public class SimpleEnemyAttackAI : BaseAIBehaviour
{
	/// <summary>
	/// When true, this behaviour never moves the enemy; attacks within range still happen.
	/// </summary>
	public bool isStationary;
	
	/// <summary>
	/// Looked up again by the "Map" tag on every ProcessAI call, then used for the tile scans.
	/// </summary>
	public MapInstance map;
	
	// Use this for initialization
	void Start () {
	}
	
	public override IEnumerator ProcessAI (EnemyInstance enemyRequestingCommand)
	{
		map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
		
		// A last attacker always takes over as target, with no sight check.
		if(enemyRequestingCommand.lastAttacker != null)
			enemyRequestingCommand.target = enemyRequestingCommand.lastAttacker;
		else if(enemyRequestingCommand.target == null || enemyRequestingCommand.target.GetComponent<BaseCharacterInstance>() == null)
		{
			// CheckSight is sent as a message, so the target is read again afterwards; with no
			// receiver nothing changes and the enemy goes Unaware.
			enemyRequestingCommand.SendMessage("CheckSight", SendMessageOptions.DontRequireReceiver);
			
			if(enemyRequestingCommand.target == null)
			{
				enemyRequestingCommand.aiState = EnemyAIState.Unaware;
				yield break;
			}
			else if(enemyRequestingCommand.target.GetComponent<LocatableObject>() == null)
			{
				enemyRequestingCommand.target = null;
				enemyRequestingCommand.aiState = EnemyAIState.Unaware;
				yield break;
			}
		}
		
		MapCoordinate enemyLocation = enemyRequestingCommand.GetComponent<LocatableObject>().location;
		MapCoordinate targetLocation = enemyRequestingCommand.target.GetComponent<LocatableObject>().location;
		
		int distanceToTarget = 0;
		targetLocation = enemyRequestingCommand.target.GetComponent<LocatableObject>().location;
		
		// Example: enemy at (2,3) and target at (4,4) give 2 + 1 = 3, which is then compared with
		// attackRange.
		distanceToTarget = enemyLocation.CalculateManhattanDistanceBetweenCoordinates(targetLocation);
		
		if(distanceToTarget <= enemyRequestingCommand.attackRange) // If they are within attack range
		{
			// Orthogonal attackers act only along a shared column or row; a diagonal target ends
			// the turn with no attack and no move.
			if(enemyRequestingCommand.orthogonal) // we only want orthogonal attacks
			{
				if(targetLocation.x == enemyLocation.x) // Target is vertically aligned with attacker
				{
					// Without hitFirstAvailableTarget the target is left as it is and the attack
					// below goes ahead.
					if(enemyRequestingCommand.hitFirstAvailableTarget) // See if there is a square that can be hit
					{
						// The scan runs from the tile next to the attacker up to and including the
						// target's tile: enemy at y=2 and target at y=5 checks y=3, 4, 5. On each
						// tile an enemy wins over a follower, which wins over a placeable object
						// without the Walking movement bit; the first hit becomes the new target.
						if(targetLocation.y > enemyLocation.y) // Going up
						{
							for(int i = enemyLocation.y + 1; i <= targetLocation.y; i++)
							{
								// Look for enemy
								EnemyInstance enemy = map.GetEnemy(new MapCoordinate(targetLocation.x, i), false);
								if(enemy)
									{ enemyRequestingCommand.target = enemy.gameObject; break; }
								else
								{
									// Look for follower
									EnemyInstance follower = map.enemyHandler.GetFollower(new MapCoordinate(targetLocation.x, i));
									if(follower)
										{ enemyRequestingCommand.target = follower.gameObject; break; }
									else
									{
										// Set to obstructing tile
										TileInstance tile = map.GetTile(new MapCoordinate(targetLocation.x, i));
										if(tile != null && tile.placeableObjectInstance != null && (tile.placeableObjectInstance.movementMask & MovementMode.Walking) == 0)
										{
											enemyRequestingCommand.target = tile.gameObject;
											break;
										}
									}
								}
							}
						}
						else //Going down
						{
							// targetLocation.y <= enemyLocation.y
							for(int i = enemyLocation.y - 1; i >= targetLocation.y; i--)
							{
								// Look for enemy
								EnemyInstance enemy = map.GetEnemy(new MapCoordinate(targetLocation.x, i), false);
								if(enemy)
									{ enemyRequestingCommand.target = enemy.gameObject; break; }
								else
								{
									// Look for follower
									EnemyInstance follower = map.enemyHandler.GetFollower(new MapCoordinate(targetLocation.x, i));
									if(follower)
										{ enemyRequestingCommand.target = follower.gameObject; break; }
									else
									{
										// Set to obstructing tile
										TileInstance tile = map.GetTile(new MapCoordinate(targetLocation.x, i));
										if(tile != null && tile.placeableObjectInstance != null &&(tile.placeableObjectInstance.movementMask & MovementMode.Walking) == 0)
										{
											enemyRequestingCommand.target = tile.gameObject;
											break;
										}
									}
								}
							}
						}
					}
				}
				else if(targetLocation.y == enemyLocation.y) // Target is horizontally aligned with attacker
				{
					if(targetLocation.x > enemyLocation.x) // target right of attacker
					{
						if(enemyRequestingCommand.hitFirstAvailableTarget)
						{
							for(int i = enemyLocation.x + 1; i <= targetLocation.x; i++)
							{
								Debug.Log(i);
								// Look for enemy
								EnemyInstance enemy = map.GetEnemy(new MapCoordinate(i, targetLocation.y), false);
								if(enemy)
									{ enemyRequestingCommand.target = enemy.gameObject; break; }
								else
								{
									// Look for follower
									EnemyInstance follower = map.enemyHandler.GetFollower(new MapCoordinate(i, targetLocation.y));
									if(follower)
										{ enemyRequestingCommand.target = follower.gameObject; break; }
									else
									{
										// Set to obstructing tile
										TileInstance tile = map.GetTile(new MapCoordinate(i, targetLocation.y));
										if(tile != null && tile.placeableObjectInstance != null && (tile.placeableObjectInstance.movementMask & MovementMode.Walking) == 0)
										{
											enemyRequestingCommand.target = tile.gameObject;
											break;
										}
									}
								}
							}
						}
					}
					else // target left of attacker
					{
						// targetLocation.x <= enemyLocation.x
						if(enemyRequestingCommand.hitFirstAvailableTarget)
						{
							// Leftward scan with the same per-tile priority: enemy at x=6 and
							// target at x=3 checks x=5, 4, 3.
							for(int i = enemyLocation.x - 1; i >= targetLocation.x; i--)
							{
								// Look for enemy
								EnemyInstance enemy = map.GetEnemy(new MapCoordinate(i, targetLocation.y), false);
								if(enemy)
									{ enemyRequestingCommand.target = enemy.gameObject; break; }
								else
								{
									// Look for follower
									EnemyInstance follower = map.enemyHandler.GetFollower(new MapCoordinate(i, targetLocation.y));
									if(follower)
										{ enemyRequestingCommand.target = follower.gameObject; break; }
									else
									{
										// Set to obstructing tile
										TileInstance tile = map.GetTile(new MapCoordinate(i, targetLocation.y));
										if(tile != null && tile.placeableObjectInstance != null && (tile.placeableObjectInstance.movementMask & MovementMode.Walking) == 0)
										{
											enemyRequestingCommand.target = tile.gameObject;
											break;
										}
									}
								}
							}
						}
					}
				}
				else // Not orthogonal! Don't do attacking
				{
					yield break;
				}
			}
			// The roll is 0 to 99 against running totals: with chances 10 and 30, a roll of 25
			// skips the first (10 is not above 25) and picks the second (40 is); a roll of 45
			// picks neither, so the plain attack runs.
			int random = Random.Range(0, 100);
			int cumulativePercentage = 0;
			
			for(int i = 0; i < enemyRequestingCommand.enemySpecialAttacks.Count; i++)
			{
				cumulativePercentage += enemyRequestingCommand.enemySpecialAttacks[i].activationChance;
				if(cumulativePercentage > random)
				{
					// The special attack is started but not awaited, so ProcessAI ends while it
					// plays.
					enemyRequestingCommand.StartCoroutine("UseSpecialAttack", enemyRequestingCommand.enemySpecialAttacks[i]);
					yield break;
				}
			}
			// ProcessAI finishes only after AttackTarget does.
			yield return enemyRequestingCommand.StartCoroutine("AttackTarget");
		}
		else if(!isStationary && !enemyRequestingCommand.isStationary)
		{
			// Out of range, the enemy moves only when this behaviour and the enemy are both
			// non-stationary; otherwise the turn passes with no action.
			MovingObject mover = enemyRequestingCommand.GetComponent<MovingObject>();
			// The A* goal is any tile within Manhattan attackRange of the target. The heuristic is
			// Chebyshev distance minus range, so a tile 5 away with range 2 gives an estimate of
			// 3.
			yield return mover.StartCoroutine(mover.GetPathUsingAStar(
				delegate(MapCoordinate coordinates) { return targetLocation.CalculateManhattanDistanceBetweenCoordinates(coordinates) <= enemyRequestingCommand.attackRange; },
				delegate(MapCoordinate coords) { return targetLocation.CalculateChebyshevDistanceBetweenCoordinates(coords) - enemyRequestingCommand.attackRange; },
				true));
		    // Movement starts only after the path search coroutine has returned.
		    yield return mover.StartCoroutine("MoveAlongPath");
		}
	}
}
