/*
 * Picks a weighted random graphic for a placeable object on Start. The graphic is applied either
 * as a tk2d sprite or as a spawned, playing bone animation. getGraphic returns a copy of the
 * chosen entry, and PlaceableGraphicInfo holds one candidate with its weight.
 */
using UnityEngine;

public class MapPlaceableGraphicAssignerElement : MonoBehaviour {
    public PlaceableGraphicInfo[] placeableGraphicInfo;
    
    private GameObject aniSpawner; 
    void Start() {
        tk2dSprite sprite = this.GetComponent<tk2dSprite>();
		
		if (sprite == null) {
			// Falls back to a child named Sprite when this object has no tk2dSprite of its own.
			sprite = transform.Find("Sprite").GetComponent<tk2dSprite>(); 
		}

        PlaceableGraphicInfo info = getGraphic();

        // Local position is set to (0, 20, -0.1) whichever graphic is chosen.
        transform.localPosition = new Vector3(0,20,-0.1f); 
		
        if (info.animated) {
            aniSpawner = (GameObject)Instantiate(info.animationPrefab, this.transform.position, Quaternion.identity);
            aniSpawner.transform.parent = this.transform;
            aniSpawner.GetComponent<SmoothMoves.BoneAnimation>().Play();
            // While the animation plays, the static sprite is set to the collection's empty entry.
            sprite.SetSprite(info.collection, "empty");
        } else {
           sprite.SetSprite(info.collection, info.sprite); 
		}
    }

    public PlaceableGraphicInfo getGraphic() {
        int i = 0;
        float totalWeight = 0.0f;
        
        for (int c = 0; c < placeableGraphicInfo.Length; ++c) {
			totalWeight += placeableGraphicInfo[c].weight;
        }
        // Example: weights 0.2, 0.5, 0.3 give a total of 1.0. A roll of 0.6 passes the running
        // sums 0.2 and 0.7 and selects index 1. If all weights are zero, no entry matches and
        // index 0 is kept.
        float rng = Random.Range(0.0f, totalWeight);
        float curWeight = 0.0f;

        for (int c = 0; c < placeableGraphicInfo.Length; ++c) {
            curWeight += placeableGraphicInfo[c].weight;
            if (rng < curWeight) {
                i = c;
                break;
            }
        }

        PlaceableGraphicInfo info = new PlaceableGraphicInfo() {
            collection = placeableGraphicInfo[i].collection,
            sprite = placeableGraphicInfo[i].sprite,
            animationPrefab = placeableGraphicInfo[i].animationPrefab,
            animated = placeableGraphicInfo[i].animated
        };

        return info;
    }
}

[System.Serializable]
public class PlaceableGraphicInfo {
    public bool animated;
    public tk2dSpriteCollectionData collection;
    public string sprite;
    public GameObject animationPrefab;
    [Range(0.0f, 1.0f)]
    public float weight;
}
