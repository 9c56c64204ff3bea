/*
 * Runs a turn-based spawner that periodically creates a copy of its spawn prefab on a free tile
 * next to itself. Init and each successful spawn draw a random countdown between the enemy's min
 * and max turns. Every ProcessAI call first counts the spawns still alive. Once the cap is
 * reached, the countdown freezes until one of them is gone. SpawnEnemy finds the map by tag and
 * picks a random empty adjacent tile. It starts the new object at the spawner's world position and
 * plays an animation towards that tile. It then records the object in spawnList, which the next
 * ProcessAI call counts.
 */
using UnityEngine;
using System.Collections;

public class IdleSpawnEnemy : BaseAIBehaviour {
    public override void Init(EnemyInstance enemy) {
        base.Init(enemy);
        // Integer Random.Range excludes its upper bound, so the +1 makes max inclusive: min 2 and
        // max 4 give 2, 3 or 4 turns.
        enemy.turnsTillSpawn = Random.Range(enemy.minTurnsTillSpawn, enemy.maxTurnsTillSpawn + 1);
    }
    
    public override IEnumerator ProcessAI(EnemyInstance enemy) {
        // Count spawn
        int spawnCount = 0;
        // Destroyed Unity objects compare equal to null, so this drops dead spawns and the loop
        // below counts only the living ones.
        enemy.spawnList.RemoveAll(item => item == null);
        foreach (GameObject spawn in enemy.spawnList) {
            if (spawn != null) {
                spawnCount++;
            }
        }
        
        // Max spawn limit reached
        if (spawnCount >= enemy.maxSpawn) {
            // Returning before currentTurn is incremented pauses the countdown while the cap
            // holds, rather than letting it run on.
            yield break;
        }
        
        // Still not enough turns
        enemy.currentTurn++;
        // With turnsTillSpawn 3, the first two calls raise currentTurn to 1 and 2 with no spawn;
        // the third reaches 3, spawns and resets.
        if (enemy.currentTurn >= enemy.turnsTillSpawn) {
            // Spawn
            SpawnEnemy(enemy);
            
            // Reset turn count
            enemy.currentTurn = 0;
            enemy.turnsTillSpawn = Random.Range(enemy.minTurnsTillSpawn, enemy.maxTurnsTillSpawn + 1);
        }
        
        yield break;
    }
    
    private void SpawnEnemy(EnemyInstance enemy) {
        // Get map coordinates
        MapInstance map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
        
        // Get the coords of where to put the enemy
        System.Collections.Generic.List<TileInstance> neighbours = map.GetNeighbouringEmptyTiles(enemy.GetComponent<LocatableObject>().location, 1);
        // With no free neighbour nothing spawns, yet ProcessAI still resets the countdown
        // afterwards, so the attempt counts as a spent cycle.
        if (neighbours.Count == 0) {
            return;
        }
        TileInstance spawnTile = neighbours[Random.Range(0, neighbours.Count)];
        
        // Set the location of the monster
        enemy.spawnPrefab.GetComponent<LocatableObject>().location = spawnTile.coordinates;
        
        // Instantite the monster
        GameObject spawnObj = Object.Instantiate(enemy.spawnPrefab) as GameObject;
        // The clone appears on the spawner itself; its logical location is already the chosen
        // tile, and the animation receives that tile's position as its target.
        spawnObj.transform.position = enemy.transform.position;
        
        if(spawnObj.GetComponent<EnemyInstance>()) {
            // Add enemy instance
            EnemyInstance spawnEnemy = spawnObj.GetComponent<EnemyInstance>();
            // Registering with the enemy handler makes the new enemy visible to the handler's tile
            // lookups.
            map.enemyHandler.AddEnemy(spawnEnemy);
            
            // Play spawn animation
            spawnEnemy.playingAnimation = true;
            // playingAnimation stays true until the receiver clears it; MovingObject.MoveAlongPath
            // waits on that flag before moving.
            spawnObj.SendMessage("PlaySpawnAnimation", spawnTile.transform.position, SendMessageOptions.DontRequireReceiver);
        }
        else if(spawnObj.GetComponent<ItemPlaceable>()) {
            // Placeable items get a loot-drop animation towards the tile instead of the spawn
            // animation.
            spawnObj.GetComponent<ItemPlaceable>().StartLootDropAnimation(spawnTile.transform.position);
        }
        
        // Add to spawn list
        enemy.spawnList.Add(spawnObj);
        
        // Set spawner as parent object
        ItemPlaceable spawnPlaceable = spawnObj.GetComponent<ItemPlaceable>();
        // Only objects with an ItemPlaceable get a back-reference to the spawner that created
        // them.
        if(spawnPlaceable) {
            spawnPlaceable.spawnParent = enemy.gameObject;
        }
    }
}
