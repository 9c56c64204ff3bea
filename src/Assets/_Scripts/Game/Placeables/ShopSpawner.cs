/*
 * Shop placeable that decides in Awake whether it stays in a HUB scene, then opens a shop panel
 * when the hero interacts. Crystal shops on a HUB map are removed until the HUB tutorial is
 * finished. They show heart decorations during the vday event. A Gekko event shop is also removed
 * when the Gekko event is off. On interaction, regular shops get the crystal loot table and a
 * setup message before being shown, while Gekko shops use the separate Gekko panel.
 */
using UnityEngine;

public class ShopSpawner : MonoBehaviour {
	
	public bool isCrystalShop;
	public bool isGekkoEventShop;
	public LootTable CrystalShopLootTable;
	public GameObject heartsParts;
	
	public void Awake () {
		if(GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().HUBMap && isCrystalShop) {
			if(!TutorialManagerLogic.CheckForHUBFinished()) {
				// Destroy takes effect at the end of the frame, so the checks below still run this
				// frame.
				Destroy(gameObject);
			}
			
			if(SceneLoader.currentSpecialEvent == "vday") {
				heartsParts.SetActive(true);
			}
			
			Debug.Log(SceneLoader.gekkoEventOn);
			
			// Trim lets a value with surrounding whitespace, such as " no ", still count as the
			// event being off.
			if (isGekkoEventShop && SceneLoader.gekkoEventOn.Trim() == "no") {
				Debug.Log("GETS HERE");
				Destroy(gameObject);
			}
		}
	}
	
	public void OnInteract(GameObject interactor) {
		if (interactor.tag == "Hero") {
			if (!isGekkoEventShop) {
				// The loot table is assigned before SetupShop is sent, so setup runs with the
				// table already in place.
				GameObject.Find("Shop Panel").GetComponent<ShopPanelManager>().randomCrystalLootTable = CrystalShopLootTable;
				GameObject.Find("Shop Panel").SendMessage("SetupShop", isCrystalShop, SendMessageOptions.DontRequireReceiver);
				GameObject.Find("Shop Panel").SendMessage("ShowShop", SendMessageOptions.DontRequireReceiver);
			} else {
				
				GameObject.Find("Gekko Shop Panel").GetComponent<ShopPanelManager>().SetupShop2(isCrystalShop,isGekkoEventShop);
				GameObject.Find("Gekko Shop Panel").SendMessage("ShowShop", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
