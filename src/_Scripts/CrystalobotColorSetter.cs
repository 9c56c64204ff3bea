using UnityEngine;
using SmoothMoves;

public class CrystalobotColorSetter : MonoBehaviour {


	// Use this for initialization
	void Start () {

		if (SceneLoader.currentSpecialEvent == "vday")
		{
			BoneAnimation boneAnim = this.GetComponent<BoneAnimation>();
			boneAnim.mMeshColor = new Color32(255, 94, 172, 255);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
