/*
 * When destroyed, frees the attached sprite's renderer material and unloads the attached UI
 * texture's main texture, if either component is present.
 */
using UnityEngine;

public class Deletetk2dMaterial : MonoBehaviour {

	void OnDestroy () {
        if(GetComponent<tk2dSprite>()!=null)
            DestroyImmediate(GetComponent<tk2dSprite>().renderer.material);
        
        if(GetComponent<UITexture>()!=null)
            Resources.UnloadAsset(GetComponent<UITexture>().material.mainTexture);
	}
}
