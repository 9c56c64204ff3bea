/*
 * Creates the inventor prefab under a parent when the scene starts.
 */
using UnityEngine;

public class HubLoadScreenHandler : MonoBehaviour 
{
	public GameObject inventorPrefab;
	public Transform inventorParent;
	
	void Start ()
	{
		GameObject inventor = Instantiate(inventorPrefab) as GameObject;
		inventor.transform.parent = inventorParent;
		// Resetting scale and position puts it at the parent's origin at the parent's scale.
		inventor.transform.localScale = Vector3.one;
		inventor.transform.localPosition = Vector3.zero;
	}

}
