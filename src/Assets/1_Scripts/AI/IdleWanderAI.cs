using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IdleWanderAI : BaseAIBehaviour {
    public override IEnumerator ProcessAI(EnemyInstance enemy) {
        MovingObject mover = enemy.GetComponent<MovingObject>();
        LocatableObject locatableObj = enemy.GetComponent<LocatableObject>();
        
        MapCoordinate coords = locatableObj.location;
        MapCoordinate nextCoords = locatableObj.location;
        
        List<MapCoordinate> openNeighbours = mover.GetOpenNeighbours(coords);
        
        // Two or more choices, don't just backtrack by default
        if (openNeighbours.Count > 1) {
            while (nextCoords == coords) { // do until we actually go somewhere
                MapCoordinate neighbour = openNeighbours[Random.Range(0, openNeighbours.Count)];
                // Skip if it results in backtracking
                if (neighbour == locatableObj.prevLocation) {
                    continue;
                }
                else {
                    nextCoords = neighbour;
                }
            }
            
            // If we didn't actually select anything, stop
            if (nextCoords == locatableObj.location) {
                yield break;
            }
        }
        // Only one choice, just take it
        else if (openNeighbours.Count == 1) {
            nextCoords = openNeighbours[0];
        }
        else {
            yield break;
        }
        
        // Get the path, and move
        yield return mover.StartCoroutine(mover.GetPathUsingAStar(nextCoords, true));
        yield return mover.StartCoroutine("MoveAlongPath");
    }
}
