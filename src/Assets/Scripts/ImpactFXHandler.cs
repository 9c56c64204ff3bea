/*
 * Destroys the impact object delayTime seconds after Start, using a coroutine started by name.
 */
using UnityEngine;
using System.Collections;

public class ImpactFXHandler : MonoBehaviour {

    public float delayTime = 0.5f;

    void Start()
    {
        StartCoroutine("DestroyImpact");
    }

    IEnumerator DestroyImpact()
    {
        yield return new WaitForSeconds(delayTime);
        Destroy(gameObject);
    }
}
