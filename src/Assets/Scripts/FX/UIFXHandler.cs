/*
 * Plays UI feedback effects from pools of preplaced objects. Each pooled request takes the first
 * inactive object in its array, activates it and starts it. If every object is already active, the
 * request plays nothing. Ground pickups stagger their effects 0.2 s apart through coroutines. Item
 * pickups set up an ItemCollectFXLogic with a listener, destination, sprite and localized name
 * before starting it.
 */
using UnityEngine;
using System.Collections;

public class UIFXHandler : MonoBehaviour {

	public GameObject[] scrapCollectFX;
	public GameObject[] crystalCollectFX;
	public GameObject[] gekkoCollectFX;
	public GameObject scrapLossFX;
	public GameObject currencyPanel;
	public GameObject strIncreaseFX;
	public GameObject witsIncreaseFX;
	public GameObject healthIncreaseFX;
	
	public ItemCollectFXLogic[] itemCollectFX;
	public ItemUseFXLogic itemUseFX;
	public UIItemHandler itemHandler;
	public bool isShowingNewItemFX = false;
		
	/// <summary>
	/// Only one scrap effect starts per call, using the first free slot.
	/// </summary>
	public void CollectScrap() {
		for(int i = 0; i < scrapCollectFX.Length; i++) {
			if(!scrapCollectFX[i].transform.gameObject.activeSelf) {
				scrapCollectFX[i].transform.gameObject.SetActive(true);
				scrapCollectFX[i].SendMessage("StartFX", new Vector3(0, 0, -20), SendMessageOptions.DontRequireReceiver);
				break;
			}
		}
	}
		
	/// <summary>
	/// Schedules one delayed effect per currently inactive slot, up to `times`. For example, times
	/// 3 gives delays of 0, 0.2 and 0.4 s. If fewer slots are free, fewer effects play. Each
	/// coroutine picks its own free slot when it fires, not the slot counted here.
	/// </summary>
	public void CollectGekkoFromGround(int times) {
		int count = 0;
		
		for(int i = 0; i < gekkoCollectFX.Length; i++) {
			if(!gekkoCollectFX[i].transform.gameObject.activeSelf) {
				StartCoroutine(showGekko(count * 0.2f, new Vector3(0, 0, -20), true));
				count++;
			}
			
			if(count >= times) {
				break;
			}
		}
	}
		
	/// <summary>
	/// After the delay, claims whichever gekko object is inactive at that moment. The z value is
	/// forced to -120, and with randomize the x and y are jittered by up to ±90.
	/// </summary>
	IEnumerator showGekko(float delay, Vector3 origin, bool randomize) {
		yield return new WaitForSeconds(delay);
		
		origin.z = -120;
		
		for(int i = 0; i < gekkoCollectFX.Length; i++) {
			if(!gekkoCollectFX[i].transform.gameObject.activeSelf) {
				gekkoCollectFX[i].transform.gameObject.SetActive(true);
				
				if(randomize) {
					gekkoCollectFX[i].SendMessage("StartFX", new Vector3(origin.x + Random.Range(-90f, 90f), origin.y + Random.Range(-90f, 90f), origin.z), SendMessageOptions.DontRequireReceiver);
				}
				else {
					// Unlike the randomized branch, this call has no DontRequireReceiver, so a
					// target without StartFX triggers an error.
					gekkoCollectFX[i].SendMessage("StartFX", origin);
				}
				
				break;
			}		
		}
	}
	
	
	/// <summary>
	/// Always schedules three crystal effects from a fixed point at 0, 0.2 and 0.4 s. showCrystal
	/// overwrites the z of -200 with -120.
	/// </summary>
	public void CollectCrystal() {
		Debug.Log("COLLECT CRYSTAL");
		for(int i = 0; i < 3; i++) {
			StartCoroutine(showCrystal(0.2f * i, new Vector3(335, -275, -200), true));
		}
	}
	
	/// <summary>
	/// Same counting scheme as CollectGekkoFromGround, drawing on the crystal pool.
	/// </summary>
	public void CollectCrystalFromGround(int times) {
		int count = 0;
		
		for(int i = 0; i < crystalCollectFX.Length; i++) {
			if(!crystalCollectFX[i].transform.gameObject.activeSelf) {
				StartCoroutine(showCrystal(count * 0.2f, new Vector3(0, 0, -20), true));
				count++;
			}
			
			if(count >= times) {
				break;
			}
		}
	}
	
	IEnumerator showCrystal(float delay, Vector3 origin, bool randomize) {
		yield return new WaitForSeconds(delay);
		
		origin.z = -120;
		
		for(int i = 0; i < crystalCollectFX.Length; i++) {
			if(!crystalCollectFX[i].transform.gameObject.activeSelf) {
				crystalCollectFX[i].transform.gameObject.SetActive(true);
				
				if(randomize) {
					crystalCollectFX[i].SendMessage("StartFX", new Vector3(origin.x + Random.Range(-90f, 90f), origin.y + Random.Range(-90f, 90f), origin.z), SendMessageOptions.DontRequireReceiver);
				}
				else {
					crystalCollectFX[i].SendMessage("StartFX", origin);
				}
				
				break;
			}		
		}
	}
	
	/// <summary>
	/// Meta items use their own destination object, so the destination is not treated as screen
	/// space and the item index is passed as 0.
	/// </summary>
	public void CollectMetaItemFromScreenPos(GameObject listener, bool useStarburst, string spriteName, GameObject target, GameObject destinationObject, string itemID) {
		Vector3 startPos = UIRootManager.GetScreenPos(target);
		CollectItem(listener, useStarburst, spriteName, startPos, destinationObject, false, 0, itemID);
	}
	
	/// <summary>
	/// Reads the sprite name, destination slot and refID from itemHandler.itemList[itemIndex], so
	/// the index must be in range.
	/// </summary>
	public void CollectItemFromScreenPos(GameObject listener, int itemIndex, bool useStarburst, GameObject target) {
		Vector3 startPos = UIRootManager.GetScreenPos(target);
		CollectItem(listener, useStarburst, itemHandler.itemList[itemIndex].itemStack.itemData.spriteName, startPos, itemHandler.itemList[itemIndex].gameObject, true, itemIndex, itemHandler.itemList[itemIndex].itemStack.itemData.refID);
	}
	
	/// <summary>
	/// Same as the overload above, with the item handler's own object as the listener.
	/// </summary>
	public void CollectItemFromScreenPos(int itemIndex, bool useStarburst, GameObject target) {
		Vector3 startPos = UIRootManager.GetScreenPos(target);
		CollectItem(itemHandler.gameObject, useStarburst, itemHandler.itemList[itemIndex].itemStack.itemData.spriteName, startPos, itemHandler.itemList[itemIndex].gameObject, true, itemIndex, itemHandler.itemList[itemIndex].itemStack.itemData.refID);
	}
	
	/// <summary>
	/// Converts a world position to UI units as an offset from the hero, scaled by manualHeight /
	/// Screen.height. For example, with manualHeight 640 and Screen.height 1280 the factor is 0.5,
	/// so an item 100 units right of the hero starts at x = 50, z = -20.
	/// </summary>
	public void CollectItemFromWorldPos(int itemIndex, bool useStarburst, Vector3 startPos) {
		Transform heroTransform = GameObject.FindGameObjectWithTag("Hero").transform;
		UIRoot uiRoot = GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRoot>();
		float adjustment = (float)uiRoot.manualHeight / (float)Screen.height;
		startPos = new Vector3((startPos.x - heroTransform.position.x) * adjustment, (startPos.y - heroTransform.position.y) * adjustment, -20f);
		
		CollectItem(itemHandler.gameObject, useStarburst, itemHandler.itemList[itemIndex].itemStack.itemData.spriteName, startPos, itemHandler.itemList[itemIndex].gameObject, true, itemIndex, itemHandler.itemList[itemIndex].itemStack.itemData.refID);
	}
	
	void CollectItem(GameObject listener, bool useStarburst, string spriteName, Vector3 startPos, GameObject destinationObject, bool destinationInScreenSpace, int itemIndex, string itemID) {
		// The flag is set even when no free slot is found.
		isShowingNewItemFX = useStarburst;

		for(int i = 0; i < itemCollectFX.Length; i++) {
			// All fields are assigned before activation and StartFX, so the effect already has its
			// listener, destination and index when it starts. The label text comes from the
			// localization key itemID + "_name".
			if(!itemCollectFX[i].transform.gameObject.activeSelf) {
				itemCollectFX[i].itemHandler = itemHandler;
				itemCollectFX[i].listener = listener;
				itemCollectFX[i].destinationObject = destinationObject;
				itemCollectFX[i].itemIndex = itemIndex;
				itemCollectFX[i].sprite.SetSprite(spriteName);
				itemCollectFX[i].gameObject.SetActive(true);
				itemCollectFX[i].newItemLabel.text = Localization.instance.Get(itemID + "_name");
				itemCollectFX[i].StartFX(startPos, useStarburst, destinationInScreenSpace);
				break;
			}
		}
	}
	
	/// <summary>
	/// There is a single use effect with no pool, so a second call while it runs reconfigures and
	/// restarts the same object. The sprite is copied by id from the handler's slot.
	/// </summary>
	public void UseItem(int itemIndex, Vector3 location, Vector3 scale, GameObject listener) {
		UIRoot uiRoot = GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRoot>();
		float adjustment = (float)uiRoot.manualHeight / (float)Screen.height;

		itemUseFX.itemHandler = itemHandler;
		itemUseFX.itemIndex = itemIndex;
		itemUseFX.listener = listener;
		itemUseFX.sprite.SetSprite(itemHandler.itemList[itemIndex].sprite.spriteId);
		itemUseFX.gameObject.SetActive(true);
		itemUseFX.StartFX(location, scale);
	}
	
	public void LoseScrap() {
		// This is a single object, so a repeat call restarts the running effect.
		scrapLossFX.SetActive(true);
		scrapLossFX.SendMessage("StartFX", new Vector3(0, 0, -20), SendMessageOptions.DontRequireReceiver);
	}
	
	public void StrIncrease() {
		strIncreaseFX.SetActive(true);
		// Restarts the effect at its current local position, leaving it in place.
		strIncreaseFX.SendMessage("StartFX", strIncreaseFX.transform.localPosition, SendMessageOptions.DontRequireReceiver);
	}
	
	public void WitsIncrease() {
		witsIncreaseFX.SetActive(true);
		witsIncreaseFX.SendMessage("StartFX", witsIncreaseFX.transform.localPosition, SendMessageOptions.DontRequireReceiver);

	}
	
	public void HealthIncrease() {
		healthIncreaseFX.SetActive(true);
		healthIncreaseFX.SendMessage("StartFX", healthIncreaseFX.transform.localPosition, SendMessageOptions.DontRequireReceiver);
	}
}
