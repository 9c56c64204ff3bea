using UnityEngine;

public class EnemyAIManager : MonoBehaviour 
{
	public EnemyInstance enemyRequestingCommand;
	private BaseAIBehaviour aiBehaviour;
	public BaseAIBehaviour idleBehaviour;
	public BaseAIBehaviour aggressiveBehaviour;
	public BaseAIBehaviour corruptBehaviour;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	
	/*
	 * Each enemy has an AI component that tells them what to do every turn.
	 *
	 * NOTE: We need to make this abstract so that we can have robust AI systems depending on the level of enemy
	 */
	private void ProcessAI()
	{
		aiBehaviour.ProcessAI(enemyRequestingCommand);
	}
	
	private void CheckSight()
	{
		MapCoordinate myLocation = enemyRequestingCommand.gameObject.GetComponent<LocatableObject>().location;
		MapCoordinate heroLocation = enemyRequestingCommand.target.GetComponent<LocatableObject>().location;
		int distance = 0;
		
		//if in state of 'idle'
		if (enemyRequestingCommand.aiState == EnemyAIState.Unaware)
		{
			distance = myLocation.CalculateManhattanDistanceBetweenCoordinates(heroLocation);
			
			if (distance <= enemyRequestingCommand.sightRadius)
			{
				CheckAggroCondition();
			}
		}
	}
	
	private void CheckAggroCondition()
	{
		//set alert true
		ChangeAIScript(EnemyAIState.Alert);
	}
	
	private void CheckIdleCondition()
	{
		ChangeAIScript(EnemyAIState.Unaware);
	}

	public void ChangeAIScript(EnemyAIState state)
	{
		enemyRequestingCommand.aiState = state;
		
		switch (state) {
		case EnemyAIState.Unaware:
			aiBehaviour = idleBehaviour;
			break;
		case EnemyAIState.Alert:
			aiBehaviour = aggressiveBehaviour;
			break;
		case EnemyAIState.Following:
			aiBehaviour = idleBehaviour;
			break;
		case EnemyAIState.Corrupted:
			aiBehaviour = corruptBehaviour;
			break;
		default:
			break;
		}
	}
}
