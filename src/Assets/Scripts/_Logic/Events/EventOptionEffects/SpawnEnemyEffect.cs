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
        neighbors.Insert(0, target.gameObject.GetComponent<LocatableObject>().tile);
        foreach (TileInstance tile in neighbors) 
        {
            if (tile == null)
                continue;

            if (enemy == null) {Debug.LogError ("Enemy is null!"); return;}

            if (map.IsTileEmptyOfBlockables(tile)
                & (tile.GetMovementMask(true) & enemy.GetComponent<MovingObject>().movementMask) != 0) {
                GameObject enemyInstance = Instantiate(enemy.gameObject) as GameObject;
                enemyInstance.GetComponent<LocatableObject>().location = tile.coordinates;
                if (addAsCompanion) {
                    if (hero.companion != null) {
                        GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().companionPanel.GetComponent<CompanionPanelHandler>().companionObject = enemyInstance;
                    } else {
                        hero.AddCompanion(enemyInstance);
                        GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().EnemyHandler.follower = enemyInstance.GetComponent<EnemyInstance>();
                        
                    }
                } else {
                    GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().EnemyHandler.AddEnemy(enemyInstance.GetComponent<EnemyInstance>());
                }

                ItemPlaceable itemSpawner = target.GetComponent<ItemPlaceable>();
                if (itemSpawner != null && itemSpawner.spawnParent != null)
                {
                    itemSpawner.spawnParent.GetComponent<EnemyInstance>().spawnList.Add(enemyInstance);
                }

                if (spawnEffect != null) {
                    GameObject mapObject = GameObject.FindGameObjectWithTag("Map");
                    map = mapObject.GetComponent<MapInstance>();
                    Instantiate(spawnEffect, mapObject.GetComponent<MapRenderer>().ConvertToRealPosition(tile.coordinates), Quaternion.identity);
                }

                return;
            }
        }
    }
}
