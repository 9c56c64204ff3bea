/*
 * Runs turns. Each hero action is awaited, and then the follower, the enemies, the OnTick
 * listeners and the ground effects are started in that order. This repeats while the hero still
 * has an action, and turnStillProcessing keeps a second run from starting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TurnHandler : MonoBehaviour 
{
	[HideInInspector]
	public HeroInstance hero;
	public List<GameObject> listeners = new List<GameObject>();
	public bool lockTurn;
	
	[HideInInspector]
	public GroundEffectManager groundEffectManager;
	[HideInInspector]
	public EventHandler eventHandler;
	[HideInInspector]
	public EnemyHandler enemyHandler;
	public bool turnStillProcessing = false;
	private int turnCounter;
	
	public void AdvanceTurn()
	{
		// A call made while a turn is running is dropped, not queued.
		if(!turnStillProcessing)
			StartCoroutine("ProcessMoves");
		else
			return;
	}
	
	public IEnumerator ProcessMoves()
	{
		turnCounter++;
		// This works as an if: with no hero action, or with a turn in progress, the coroutine
		// exits at once.
		while(hero.actionType == HeroActionType.None || turnStillProcessing) // Waiting for user input or turn already being processed
			yield break;
		
		turnStillProcessing = true;
		
		while(hero.actionType != HeroActionType.None)
		{
			yield return hero.StartCoroutine("TakeTurn");
			
			if(!hero.autoAttack)
			{
				// The others act only after lockTurn clears. Their TakeTurn and Tick coroutines
				// are started, not awaited, so they overlap, and with autoAttack they are skipped
				// entirely.
				while (lockTurn)
					yield return null;
				// Take enemy turns
				if(enemyHandler.follower != null)
					enemyHandler.follower.StartCoroutine("TakeTurn");
				for(int i = 0; i < enemyHandler.enemies.Count; i++)
				{
					if(enemyHandler.enemies[i] != null)
						enemyHandler.enemies[i].StartCoroutine("TakeTurn");
				}
				
				for(int i = 0; i < listeners.Count; i++)
				{
					if(listeners[i] != null)
						listeners[i].SendMessage("OnTick", SendMessageOptions.DontRequireReceiver);
				}
				
				// Do ground effects last
				groundEffectManager.StartCoroutine("Tick");
			
				yield return null;
			}
		}
		
		turnStillProcessing = false;
	}
	
	public void InterruptTurnHandling()
	{
		// The ProcessMoves loop ends after its current pass.
		hero.actionType = HeroActionType.None;
	}
}
