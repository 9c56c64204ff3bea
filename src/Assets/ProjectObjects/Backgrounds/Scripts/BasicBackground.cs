/*
 * On start, attaches this background under the Hero's Ground Camera child and places it either at
 * the camera's centre or at the camera's origin.
 */
using UnityEngine;

public class BasicBackground : MonoBehaviour
{
    public bool setPosToCameraCenter = true;

	// Use this for initialization
	private void Start ()
    {
        transform.parent = GameObject.FindGameObjectWithTag("Hero").transform.FindChild("Ground Camera");
        tk2dCamera camera = transform.parent.GetComponent<tk2dCamera>();

        if (setPosToCameraCenter)
        {
            // Centre of the scaled resolution, pushed back to local z 1200; for example, 1024x768
            // gives (512, 384, 1200).
            transform.localPosition = new Vector3(camera.ScaledResolution.x / 2, camera.ScaledResolution.y / 2, 1200);
        }
        else
        {
            transform.localPosition = Vector3.zero;
        }
	}
}
