/*
 * A loot container that, when the hero interacts with it, spreads the items from its loot table
 * onto the empty tiles around it and then destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Shattered Planet/Placeables/Loot Placeable")]
public class LootPlaceable : MonoBehaviour {

    public LootTable lootTable;
    public GameObject itemPlaceablePrefab;
    
    private MapInstance map; 

    void Start() {
        map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
    }

    public void OnInteract(GameObject interactor) {
        if (interactor.tag == "Hero") {
            
            List<ItemInstance> items = lootTable.GetItems();

            List<TileInstance> neighbours = map.GetNeighbouringTiles(GetComponent<PlaceableObjectInstance>().tile.coordinates);
            // Only empty neighbours are kept. Each item takes the first remaining tile, which is
            // then removed, so with 3 items and 2 free tiles the third item is never placed.
            neighbours.RemoveAll(tile => !map.IsTileEmpty(tile)); 

            foreach(ItemInstance item in items) {
                if (neighbours.Count == 0) break; // no free tile left for the rest
                GameObject placeable = Instantiate(itemPlaceablePrefab) as GameObject;
                placeable.GetComponent<ItemPlaceable>().item = item;
                placeable.GetComponent<LocatableObject>().location = neighbours[0].coordinates;
                placeable.transform.parent = neighbours[0].transform; 
                placeable.transform.localPosition = Vector3.zero; 
                neighbours.RemoveAt(0); 
            }
            Destroy(this.gameObject); 
        }
    }
}
