/*
 * On start, spawns the buff effect as a child at this object's origin, swaps its empty atlas
 * texture for the chosen symbol texture, and plays it.
 */
using UnityEngine;
using SmoothMoves;

public class DynamicBuffFXHandler : MonoBehaviour {

    public GameObject buffFX;
    private BoneAnimation boneAnimation;

    public string symbolTextureName = "empty";

	void Start () {

        
        
        GameObject bfx = Instantiate(buffFX) as GameObject;
        bfx.transform.parent = this.transform;
        bfx.transform.localPosition = Vector3.zero;

        boneAnimation = bfx.GetComponent<BoneAnimation>();
        boneAnimation.SwapTexture("Effects_atlas", "empty", "Effects_atlas", symbolTextureName);

        boneAnimation.Play();
    }
	
}
