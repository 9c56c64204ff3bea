/*
 * Each frame, a fresh primary-button press is turned into at most one hero action and one turn
 * advance. It is ignored while the turn is locked, a cover UI is open, the hero is dead, or the
 * tap cooldown is running. Precedence: a selected item first, then an enemy or follower on the
 * tile, then a placeable object, then a move.
 */
using UnityEngine;

// Turns a touch on the map into the hero's action for the turn. Sits on the hero's "Map Camera".
public class InputHandler : MonoBehaviour
{
	[HideInInspector]
	public HeroInstance heroInstance;
	[HideInInspector]
	public MapInstance map;
	[HideInInspector]
	public MapRenderer mapRenderer;
	[HideInInspector]
	public TurnHandler turnHandler;
	[HideInInspector]
	public EnemyHandler enemyHandler;
	
	public float delayAmount = 0.2f;	// seconds between two taps
	private float nextTapTime;
	
	void Update()
	{
		if(heroInstance == null || !Input.GetMouseButtonDown(0))
		{
			return;
		}
		
		if(turnHandler.lockTurn || UIRootManager.CoverUIOpen || heroInstance.isDead || Time.time < nextTapTime)
		{
			return;
		}
		
		// Uses this object's own camera if it has one, otherwise the main camera.
		Camera cam = camera != null ? camera : Camera.main;
		MapCoordinate coords = mapRenderer.ConvertToCoordinates(cam.ScreenToWorldPoint(Input.mousePosition));
		TileInstance tile = map.GetTile(coords);
		if(tile == null)
		{
			return;
		}
		
		// The cooldown starts only for taps that land on a tile, so taps off the map start no
		// delay.
		nextTapTime = Time.time + delayAmount;
		
		// A Manhattan distance of 0 means the hero's own tile was tapped.
		bool onHero = heroInstance.GetComponent<LocatableObject>().location.CalculateManhattanDistanceBetweenCoordinates(coords) == 0;
		EnemyInstance enemy = enemyHandler.GetEnemy(coords, false);
		if(enemy == null)
		{
			enemy = enemyHandler.GetFollower(coords);
		}
		
		ItemInstance selectedItem = heroInstance.SelectedItem;
		if(selectedItem != null)
		{
			GameObject target = onHero ? heroInstance.gameObject : (enemy != null ? enemy.gameObject : tile.gameObject);
			// The second argument is true when the selected item is the equipped weapon or armor.
			if(!selectedItem.itemData.IsValidTarget(target, selectedItem == heroInstance.weapon || selectedItem == heroInstance.armor))
			{
				// An invalid target drops the selection without advancing the turn, but the
				// cooldown has already started.
				heroInstance.SelectedItem = null;
				return;
			}
			heroInstance.itemTarget = target;
			heroInstance.actionType = HeroActionType.UseItem;
		}
		else if(enemy != null)
		{
			enemy.OnClicked(heroInstance);
		}
		else if(tile.placeableObjectInstance != null && !onHero)
		{
			// An object on the hero's own tile is not clicked; that tap falls through to a move
			// onto the hero's own tile.
			tile.placeableObjectInstance.OnClicked(heroInstance);
		}
		else
		{
			heroInstance.SetMoveAction(coords);
		}
		
		turnHandler.AdvanceTurn();
	}
}
