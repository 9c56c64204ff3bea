/*
 * Holds only a health bar prefab reference, set in the inspector.
 */
using UnityEngine;

public class UIHealthBarManager : MonoBehaviour {
	
	
	public GameObject HealthBarPrefab;
}
