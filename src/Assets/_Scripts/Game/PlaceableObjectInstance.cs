/*
 * Gives a map object its runtime behaviour: on Start it registers with the tagged Map's
 * MapInstance and, outside the hub map, adds a shadow sprite, and on destruction it unlinks itself
 * from its tile and from the map's list. Two coroutines play a death effect and then destroy the
 * object. SerializeToString writes the refID, location and movement mask, plus component strings
 * gathered by a SendMessage call. DeserializeFromString rebuilds an instance from a prefab looked
 * up by refID and passes each component string back through another SendMessage. The
 * serializationStrings list created in Awake is shared between those component messages and the
 * serializer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Shattered Planet/Placeables/Placeable Object Instance")]
[RequireComponent(typeof(LocatableObject))]
public class PlaceableObjectInstance : MonoBehaviour {
	/// <summary>
	/// Key DeserializeFromString uses to fetch the prefab from ResourceCache.
	/// </summary>
	public string refID;
	public TileInstance tile;
	
	[MovementMaskAttribute]
	public MovementMode movementMask;
	
	public tk2dSprite sprite;
	public tk2dSprite shadow;
	public bool overrideTileMovementMask = false;
	
	[HideInInspector]
	public List<string> serializationStrings;
	
	public bool BlockingPlaceable;
	
	public GameObject deathFirePrefab;
	
	public bool walkableInteractive;
	
	/// <summary>
	/// The list is created here rather than in Start, so it exists as soon as the object is
	/// instantiated, before Start runs.
	/// </summary>
	private void Awake() {
		serializationStrings = new List<string>();
	}

	// Use this for initialization
	void Start () {
		gameObject.AddComponent<Deletetk2dMaterial>();
		MapInstance map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
		map.AddPlaceableObject(this);
		sprite = GetComponent<tk2dSprite>();
		// A shadow is created only when none was assigned and the scene loader's HUBMap flag is
		// off. It is parented 5 units below the sprite and 0.2 further along z.
		if (shadow == null && !GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().HUBMap) {
			GameObject shadowObject = Instantiate(Resources.Load("PlaceableObjects/PlaceableObject Prefabs/ShadowSprite")) as GameObject;
			shadowObject.transform.parent = transform;
			shadowObject.transform.localPosition = new Vector3(0, -5, 0.2f);
			shadow = shadowObject.GetComponent<tk2dSprite>();
		}
	}
	
	/// <summary>
	/// Over 0.4 s the object widens, flattens, sinks and fades. Lerp clamps its factor to 0..1, so
	/// each part runs on its own schedule. With f = t/0.4: width stays 1 until f = 0.25 and reaches
	/// 2 at f = 0.75, height reaches 0.01 and the 30-unit drop finishes at f = 0.5, and alpha hits
	/// 0 near f = 0.67. z scale shrinks toward 0 over the whole run, and the object is destroyed
	/// once t reaches the duration.
	/// </summary>
	public IEnumerator DeathTeleport() {
		Vector3 startPos = transform.localPosition;
		float t = 0;
		const float duration = 0.4f;
		
		float xScale = 1;
		float yScale = 1;
		
		while (t < duration) {
			xScale = Mathf.Lerp(1, 2, (t / duration)*2 - 0.5f);
			yScale = Mathf.Lerp(1, 0.01f, (t / duration)*2);
			transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(xScale, yScale, 0), t / duration);
			
			transform.localPosition = Vector3.Lerp(startPos, startPos - new Vector3(0, 30, 0), t*2/duration);
			sprite.color = Color.Lerp(Color.white, new Color(1, 1, 1, 0), (t*1.5f) / duration);
			t += Time.deltaTime;
			yield return null;
		}
		
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Spawns deathFirePrefab as a child and hides this object's own renderer so only the fire
	/// shows. It waits one length of the fire's animation clip, then destroys the object together
	/// with the child.
	/// </summary>
	public IEnumerator DeathFire() {
		GameObject deathFireAnim = Instantiate(deathFirePrefab) as GameObject;
		deathFireAnim.transform.parent = transform;
		deathFireAnim.transform.localScale = Vector3.one;
		deathFireAnim.transform.localPosition = Vector3.zero;
		
		renderer.enabled = false;
		
		float t = 0;
		while (t < deathFireAnim.animation.clip.length) {
			t += Time.deltaTime;
			yield return null;
		}
		
		Destroy(gameObject);
	}
	
	// CODE FOR SERIALIZATION
	public string SerializeToString() {
		// Have components serialize
		serializationStrings.Clear();
		// SendMessage runs receivers synchronously, so anything they add to serializationStrings
		// during this call is in the list when the loop below reads it. Clearing first keeps out
		// entries left from an earlier call.
		SendMessage("SerializeComponentToString", this, SendMessageOptions.DontRequireReceiver);
		
		string strBuilder = "{";
		strBuilder = strBuilder + "refID : " + refID + ", ";
		strBuilder = strBuilder + "location : " + GetComponent<LocatableObject>().location + ", ";
		strBuilder = strBuilder + "movementMask : " + ((int)movementMask).ToString() + ", ";
		strBuilder += "components : [";
		
		for (int i = 0; i < serializationStrings.Count; i++) {
			strBuilder = strBuilder + serializationStrings[i] + ", ";
		}
		
		// Strips the separator after the last component. With no components the string ends in
		// '[', nothing is trimmed, and the result is "components : []". A component string that
		// itself ends in commas or spaces loses those too.
		strBuilder = strBuilder.TrimEnd(new char[]{',', ' '});
		
		strBuilder += "]";
		
		strBuilder += "}";
		
		return strBuilder;
	}
	
	public static PlaceableObjectInstance DeserializeFromString(string serializedPlaceable) {
		// Load the placeable prefab
		// Deserialize the components
		// Return instance
		Dictionary<string, string> dict = JSONHelper.ConvertStringToDict(serializedPlaceable);
		// Each key read from dict must be present, or the Dictionary indexer throws
		// KeyNotFoundException.
		GameObject prefab = ResourceCache.GetPlaceablePrefab(dict["refID"]);
		// Awake has run by the time Instantiate returns, but Start, and with it map registration,
		// comes later.
		GameObject objInstance = Instantiate(prefab) as GameObject;
		PlaceableObjectInstance instance = objInstance.GetComponent<PlaceableObjectInstance>();
		instance.GetComponent<LocatableObject>().location = MapCoordinate.FromString(dict["location"]);
		instance.movementMask = (MovementMode) System.Convert.ToInt32(dict["movementMask"]);
		
		List<string> components = JSONHelper.ConvertStringToList(dict["components"]);
		foreach (string component in components) {
			Dictionary<string, string> compDict = JSONHelper.ConvertStringToDict(component);
			// Each component entry is parsed into a dictionary and offered to every component on
			// the object; components without a DeserializeComponent method ignore it.
			instance.SendMessage("DeserializeComponent", compDict, SendMessageOptions.DontRequireReceiver);
		}
		
		return instance;
	}
	
	public void OnClicked(HeroInstance hero) {
		hero.SetInteractAction(this);
	}
	
	private void OnDestroy() {
		StopAllCoroutines();
		if (tile != null) {
			// The tile's link is cleared only if it still points here, so another placeable that
			// has since taken the tile stays linked.
			if (tile.placeableObjectInstance == this) {
				tile.placeableObjectInstance = null;
			}
		}
		
		// The Map object may already be gone, so the lookup is checked before this object is
		// removed from placeableObjects.
		GameObject mapGObj = GameObject.FindGameObjectWithTag("Map");
		if (mapGObj != null) {
			mapGObj.GetComponent<MapInstance>().placeableObjects.Remove(this);
		}
		
		tile = null;
		sprite = null;
		shadow = null;
		
		serializationStrings.Clear();
		serializationStrings = null;
		
		deathFirePrefab = null;
	}
}
