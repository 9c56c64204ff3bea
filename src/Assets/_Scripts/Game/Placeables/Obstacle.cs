/*
 * Makes a map object breakable by the hero and turns its loot table into item drops on nearby
 * tiles. An OnInteract message starts the BreakObstacle coroutine. The coroutine turns the hero to
 * face the obstacle and checks the obstacle's type against the hero's break mask. On a match it
 * plays the hero's attack and takes one point of health; at zero it spawns the destroy effect,
 * destroys the object and calls DropLoot. isAnimating stops a second interaction from starting
 * another hit while one is in progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Obstacle : MonoBehaviour {
	public ObstacleType type;
	public int health;
	public LootTable lootTable;
	public GameObject itemPlaceablePrefab;
	public GameObject scrapPlaceablePrefab;
	public GameObject destroyFX;
	
	private bool isAnimating = false;
	
	void OnInteract() {
		Debug.Log(name + ": i'm being interacted with!");
		StartCoroutine("BreakObstacle");
	}
	
	IEnumerator BreakObstacle() {
		if (isAnimating) {
			yield break;
		}
		
		Debug.Log("is breaking");
		isAnimating = true;
		HeroInstance hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		hero.GetComponent<HeroAnimationManager>().SetFacing(GetComponent<LocatableObject>().location);
		ObstacleType breakMask = hero.obstacleBreakMask;
		
		// A hit lands when the two flag sets share any bit; otherwise the coroutine ends after
		// turning the hero.
		if ((type & breakMask) != ObstacleType.none) {
			hero.combatTarget = gameObject;
			hero.SendMessage("PlayAttackAnimation", SendMessageOptions.DontRequireReceiver);
			yield return new WaitForSeconds(0.5f);
			
			health--;
			if (health <= 0) {
				if (destroyFX) {
					GameObject destroyFXInst = Instantiate(destroyFX) as GameObject;
					destroyFXInst.transform.position = transform.position;
				}
				
				// Destroy takes effect at the end of the frame, so DropLoot, called after it, can
				// still read this object's components.
				Destroy(gameObject);
				DropLoot();
			}
		}
		
		isAnimating = false;
	}
	
	void DropLoot() {		
		// Drops happen only when both itemPlaceablePrefab and lootTable are set, even if every
		// item is currency.
		if (itemPlaceablePrefab != null && lootTable != null) {
			
			List<ItemInstance> itemList = lootTable.GetItems();
			List<TileInstance> tiles = new List<TileInstance>();
			LocatableObject locatableObj = GetComponent<LocatableObject>();
			// Ok so this thing we're busted. just let item stay here.
			if (locatableObj.tile == null) {
				return;
			}
			
			
			// The obstacle's own tile goes first, so the first item lands where the obstacle
			// stood.
			tiles.Add(locatableObj.tile);
			
			// Look for empty tiles around the obstacle;
			List<TileInstance> emptyTiles = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>().GetNeighbouringEmptyTiles(locatableObj.location, itemList.Count + 1);
			
			GameObject hero = GameObject.FindGameObjectWithTag("Hero");
			LocatableObject heroLocatable = hero.GetComponent<LocatableObject>();
			// Neighbours under the hero are skipped, and items beyond the number of collected
			// tiles are not dropped. For example, 3 items and 2 free neighbours, one of them under
			// the hero, give the tiles [own, other neighbour], so only 2 items drop.
			foreach (TileInstance tile in emptyTiles) {
				if (tile != heroLocatable.tile) {
					tiles.Add(tile);
				}
			}
			
			for (int i = 0; i < itemList.Count && i < tiles.Count; i++) {
				ItemInstance item = itemList[i];
				GameObject dropPrefab;
				GameObject drop;
				if (item.itemData.itemType == ItemType.Currency) {
					// A missing prefab returns from the whole method, so no later items drop
					// either.
					if (scrapPlaceablePrefab == null) {
						Debug.LogWarning("No scrap placeable prefab!");
						return;
					}
					dropPrefab = scrapPlaceablePrefab;
				} else {
					if (itemPlaceablePrefab == null) {
						Debug.LogWarning("No item placeable prefab!");
						return;
					}
					dropPrefab = itemPlaceablePrefab;
				}
				
				// The target tile's coordinates are written on the prefab itself before it is
				// cloned. The clone starts at the obstacle's position, and StartLootDropAnimation
				// receives the target tile's world position.
				dropPrefab.GetComponent<LocatableObject>().location = tiles[i].coordinates;
				
				drop = Instantiate(dropPrefab, gameObject.transform.position, Quaternion.identity) as GameObject;
				drop.GetComponent<ItemPlaceable>().item = item;
				drop.SendMessage("StartLootDropAnimation", tiles[i].transform.position);
				
			}
		}
	}
}
