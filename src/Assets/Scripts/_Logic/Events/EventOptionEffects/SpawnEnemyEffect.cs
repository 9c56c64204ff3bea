/*
 * Spawns a copy of the enemy prefab on the target's own tile or, failing that, on a neighbouring
 * tile. The target's tile is inserted at the front of the list, so it is tried first. A tile
 * qualifies when it holds no blockables and its movement mask shares a bit with the enemy's. The
 * spawn becomes an ordinary enemy or a companion. If the hero already has a companion, the spawn
 * is handed to the companion panel, which EventHandler opens later. At most one enemy is spawned,
 * and none if no tile qualifies.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnEnemyEffect : EventOptionEffect 
{
    public EnemyInstance enemy;
    public bool addAsCompanion;
    [HideInInspector] public CompanionInstance companionInstance;
    public GameObject spawnEffect;

    public override void OnEffectApplied(GameObject target, GameObject src = null) 
    {    
        base.OnEffectApplied(target, src);
        HeroInstance hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
        MapInstance map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
        List<TileInstance> neighbors = map.GetNeighbouringTiles(target.GetComponent<LocatableObject>().location);
        neighbors.Insert(0, target.GetComponent<LocatableObject>().tile);
        foreach (TileInstance tile in neighbors) 
        {
            // Null entries in the tile list are skipped.
            if (tile == null)
                continue;

            if (enemy == null) {Debug.LogError ("Enemy is null!"); return;}

            if (map.IsTileEmptyOfBlockables(tile)
                & (tile.GetMovementMask(true) & enemy.GetComponent<MovingObject>().movementMask) != 0) {
                GameObject spawnedEnemy = Instantiate(enemy.gameObject) as GameObject;
                spawnedEnemy.GetComponent<LocatableObject>().location = tile.coordinates;
                if (addAsCompanion) {
                    if (hero.companion != null) {
                        GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().companionPanel.GetComponent<CompanionPanelHandler>().companionObject = spawnedEnemy;
                    } else {
                        hero.AddCompanion(spawnedEnemy);
                        GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().EnemyHandler.follower = spawnedEnemy.GetComponent<EnemyInstance>();
                        
                    }
                } else {
                    GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().EnemyHandler.AddEnemy(spawnedEnemy.GetComponent<EnemyInstance>());
                }

                ItemPlaceable itemSpawner = target.GetComponent<ItemPlaceable>();
                // When the target is an item placeable with a spawnParent, the new enemy is
                // recorded in that parent's spawnList.
                if (itemSpawner != null && itemSpawner.spawnParent != null)
                {
                    itemSpawner.spawnParent.GetComponent<EnemyInstance>().spawnList.Add(spawnedEnemy);
                }

                if (spawnEffect != null) {
                    GameObject mapObject = GameObject.FindGameObjectWithTag("Map");
                    Instantiate(spawnEffect, mapObject.GetComponent<MapRenderer>().ConvertToRealPosition(tile.coordinates), Quaternion.identity);
                }

                // Stopping after the first spawn caps the effect at one enemy.
                return;
            }
        }
    }
}
