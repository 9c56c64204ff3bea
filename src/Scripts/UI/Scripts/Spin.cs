using UnityEngine;

public class Spin : MonoBehaviour {
    private float speed = 200.0f;

    // Update is called once per frame
    private void Update() {
        transform.Rotate(Vector3.forward, speed * Time.deltaTime);
    }
}
