/*
 * Flies an effect straight to a target point, turned to face it, then messages the source object
 * and destroys itself; Initialize starts the flight.
 */
using UnityEngine;
using System.Collections;

public class BulletFXHandler : MonoBehaviour 
{
    public void Initialize(Vector3 destination, GameObject src)
    {
        StartCoroutine(StartAnimation(destination, src));
    }

    public IEnumerator StartAnimation(Vector3 destination, GameObject src)
    {
        Transform thisTransform = transform;
        Vector3 startPosition = thisTransform.position;
        // Vector3.Angle only returns 0 to 180 degrees, so the sign is flipped below when the
        // target lies lower than the start.
        float angle = Vector3.Angle(Vector3.right, destination - startPosition);
        if (startPosition.y > destination.y)
        {
            angle *= -1;
        }

        thisTransform.localEulerAngles = new Vector3(thisTransform.localEulerAngles.x, thisTransform.localEulerAngles.y, angle);
        float t = 0;
        while (t < 1)
        {
            // At a rate of 3, t reaches 1 after about a third of a second, and Lerp clamps any
            // overshoot past 1.
            t += (Time.deltaTime * 3);
            thisTransform.position = Vector3.Lerp(startPosition, destination, t);
            yield return null;
        }
        src.SendMessage("OnAnimationFinished", SendMessageOptions.DontRequireReceiver);
        Destroy(this.gameObject);
    }
}
