/*
 * Represents one map tile and what sits on it: its ground child, coordinates, owning map, terrain
 * asset, placeable object, ground effect, blight and current character. Start registers the tile
 * with the parent MapInstance unless the map was already assigned. Movement comes from the terrain
 * mask combined with the placeable object's mask. OnEnter and OnExit forward step events through
 * SendMessage. Tiles serialize to a terrain refID plus coordinates, and Shatter drops a tile away
 * with a coroutine before deactivating it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class TileInstance : MonoBehaviour {
    
    public GameObject tileObject;
    
    public MapCoordinate coordinates;
    
    [HideInInspector] public MapInstance map;

    public TerrainData terrainData;
    
    public PlaceableObjectInstance placeableObjectInstance;
    
    public GroundEffect groundEffect = null;
    
    public Blight blight = null;
    
    public BaseCharacterInstance characterOnTile = null;
    
    [HideInInspector] public bool isMoving = false;

    #region Unity

    /// <summary>
    /// Stops any running shatter coroutine before teardown, destroys the ground child at once and
    /// clears every reference the tile holds.
    /// </summary>
    void OnDestroy() {
        StopAllCoroutines();

        if (tileObject != null) {
            DestroyImmediate(tileObject);
        }
        coordinates = null;
        terrainData = null;
        tileObject = null;
        map = null;
        placeableObjectInstance = null;
        groundEffect = null;
        blight = null;
        characterOnTile = null;
    }

    void Start () {
        tileObject = transform.FindChild("Ground").gameObject;
        
        // Don't set these if the map generator has already been here.
        if (map == null) {
            // Assumes the parent holds a MapInstance and registers this tile with it under the
            // tile's coordinates.
            map =  transform.parent.GetComponent<MapInstance>();
            map.AddTileInstance(coordinates, this);
        }
    }

    #endregion

    #region Configuration

    /// <summary>
    /// An unrevealed glyph bridge on the tile blocks everything. Otherwise the terrain mask is
    /// used, and a placeable object either replaces it or is ANDed with it, so terrain bits 011
    /// with object bits 110 give 010. Passing false skips the object.
    /// </summary>
    public MovementMode GetMovementMask(bool checkPlaceableObject = true) {
        
        if (this.gameObject.GetComponent<GlyphBridgeFXHandler>() != null) {
            if (!this.gameObject.GetComponent<GlyphBridgeFXHandler>().isRevealed) {
                return MovementMode.Impassable;
            }
        }

        
        MovementMode combinedMask = terrainData.movementTypeMask;
        
        if (checkPlaceableObject && placeableObjectInstance != null) {
            if (placeableObjectInstance.overrideTileMovementMask) {
                combinedMask = placeableObjectInstance.movementMask;
            } else {
                combinedMask &= placeableObjectInstance.movementMask;
            }
        }
        
        return combinedMask;
    }
    #endregion

    #region Functionality

    // Callback when a GameObject steps into a tile.
    public void OnEnter(GameObject enteringObject) {
        // If the object is the hero, tell the map to reveal new tiles.
        if (enteringObject.tag == "Hero") {
            HeroInstance hero = enteringObject.GetComponent<HeroInstance>();
            map.fog.ScanFog(coordinates, hero.viewRange);

            // If the tile also holds a PlaceableObject, let that know about the interaction.
            // But, don't tell it if it's walkable, because walkable objects hand themselves
            // their own OnEnter events.
            if (placeableObjectInstance != null && !placeableObjectInstance.walkableInteractive) {
                placeableObjectInstance.SendMessage("OnInteract", enteringObject, SendMessageOptions.DontRequireReceiver);
            }
        }

        if (groundEffect != null) {
            groundEffect.SendMessage("OnEnter", enteringObject, SendMessageOptions.DontRequireReceiver);
        }
        
        if (blight != null) {
            blight.SendMessage("OnEnter", enteringObject, SendMessageOptions.DontRequireReceiver);
        }
        
        // GetComponent returns null for an entrant with no BaseCharacterInstance, so such an
        // entrant clears the field.
        characterOnTile = enteringObject.GetComponent<BaseCharacterInstance>();
    }


    // Callback when a GameObject steps out of a tile.
    public void OnExit(GameObject exitingObject) {
        if (groundEffect != null) {
            groundEffect.SendMessage("OnExit", exitingObject, SendMessageOptions.DontRequireReceiver);
        }

        if (blight != null) {
            blight.SendMessage("OnExit", exitingObject, SendMessageOptions.DontRequireReceiver);
        }
        characterOnTile = null;
    }

    #endregion

    #region Serialization

    public string SerializeToString() {
        // Produces text of the form {type : refID, location : coordinates}, which
        // DeserializeFromString reads back by the keys type and location.
        string str = "{";
        str += "type : " + terrainData.refID + ", ";
        str += "location : " + coordinates.ToString();
        str += "}";

        return str;
    }

    public static TileInstance DeserializeFromString(string serializedTile) {
        // Builds a fresh tile from the cached prefab and leaves map unset; a missing key in the
        // parsed dictionary throws KeyNotFoundException.
        TileInstance tile = ((GameObject) Instantiate(ResourceCache.GetTilePrefab())).GetComponent<TileInstance>();
        Dictionary<string, string> dict = JSONHelper.ConvertStringToDict(serializedTile);
        
        tile.terrainData = ResourceCache.GetTileData(dict["type"]);
        tile.coordinates = MapCoordinate.FromString(dict["location"]);
        return tile;
    }

    #endregion

    #region Shatter



    public void Shatter(float delay) {
        
     if (placeableObjectInstance!=null) {
            // Puts the object, and below it any enemy, on layer 9 with slightly different negative
            // local z values, -0.0002 and -0.0001; the enemy also dies with DeathType.Fall.
            SetLayerRecursively(placeableObjectInstance.gameObject, 9);
            placeableObjectInstance.transform.localPosition = new Vector3(placeableObjectInstance.transform.localPosition.x, placeableObjectInstance.transform.localPosition.y, -0.0002f);
        }
        EnemyInstance enemyTrap = map.GetEnemy(coordinates, false);
        if (enemyTrap!=null) {
            SetLayerRecursively(enemyTrap.gameObject, 9);
            enemyTrap.transform.localPosition = new Vector3(enemyTrap.transform.localPosition.x, enemyTrap.transform.localPosition.y, -0.0001f);
            enemyTrap.Die(DeathType.Fall);
        }
        
        if (gameObject.activeSelf) {
            // The coroutine is only started on an active object. The Vector2 packs a 2 second fall
            // duration and the delay into the single argument that a coroutine started by name
            // accepts.
            StartCoroutine("shatterTile", new Vector2(2.0f,delay));
        }
    }

    void SetLayerRecursively(GameObject obj, int newLayer) {
       obj.layer = newLayer;
        
        foreach (Transform child in obj.transform) {
            SetLayerRecursively (child.gameObject, newLayer);
        }
    }

    /// <summary>
    /// Waits delay seconds, then for duration seconds moves down at a speed that starts at 100 and
    /// rises 400 per second. Over 2 seconds that is about 100·2 + 200·2² = 1000 units before the
    /// tile is deactivated.
    /// </summary>
    IEnumerator shatterTile(Vector2 info) {
        float duration = info.x;
        float delay = info.y;
        float speed = 100f;
        
        float startTime = Time.time;
        Vector3 startLocation = transform.position;
		
        while(Time.time - startTime < delay){
            yield return null;
        }

        startTime = Time.time;

        while(Time.time - startTime < duration){
            
            speed += 400.0f*Time.deltaTime;
            transform.Translate(new Vector3(0,((Time.deltaTime*-speed)),0));
            yield return null; 
        }
        gameObject.SetActive(false);
    }

    #endregion
}
