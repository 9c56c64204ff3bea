using UnityEngine;
using System.Collections;

// A companion's idle behaviour (EnemyInstance.followerBehaviour's kind): walks back next to the hero. Enemies it sees turn it Alert, to its attack behaviour.
public class FollowHeroAI : BaseAIBehaviour {
    public int followDistance = 1;

    public override IEnumerator ProcessAI(EnemyInstance enemy) {
        MovingObject mover = enemy.GetComponent<MovingObject>();
        MapCoordinate heroLocation = GameObject.FindGameObjectWithTag("Hero").GetComponent<LocatableObject>().location.Clone();
        if (enemy.GetComponent<LocatableObject>().location.CalculateManhattanDistanceBetweenCoordinates(heroLocation) <= followDistance) {
            yield break;
        }
        yield return mover.StartCoroutine(mover.GetPathUsingAStar(
            delegate(MapCoordinate coords) { return heroLocation.CalculateManhattanDistanceBetweenCoordinates(coords) <= followDistance; },
            delegate(MapCoordinate coords) { return heroLocation.CalculateChebyshevDistanceBetweenCoordinates(coords); },
            true));
        yield return mover.StartCoroutine("MoveAlongPath");
    }
}
