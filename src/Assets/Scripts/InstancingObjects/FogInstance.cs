/*
 * Holds one fog tile on the map grid. FadeFogAway slides the tile toward a neighbouring tile while
 * fading it out, then tells its parent to DeleteFog for its coordinates and destroys itself.
 * EdgeFog and EdgeFogInstant set the tile to a 0.3 alpha half-tone. Tiles are written to and
 * rebuilt from a small key/value string.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FogInstance : MonoBehaviour {

	public MapCoordinate coordinates;
	public bool revealed = false;
	private tk2dSprite sprite;
	public bool halfFog = false;
	private float halfToneAmount = 0.3f;
	
	/// <summary>
	/// Direction 0 targets y + 1, 1 targets x + 1, 2 targets y - 1 and 3 targets x - 1. Any other
	/// value leaves the target at the zero vector.
	/// </summary>
	public void FadeFogAway(int direction) {
		this.halfFog = false;
		MapRenderer renderer = GameObject.FindGameObjectWithTag("Map").GetComponent<MapRenderer>();
		Vector3 endPosition = new Vector3();
		
		switch(direction) {
			case 0:
				endPosition = renderer.ConvertToRealPosition(new MapCoordinate(coordinates.x, coordinates.y + 1));			
				break;
			case 1:
				endPosition = renderer.ConvertToRealPosition(new MapCoordinate(coordinates.x + 1, coordinates.y));			
				break;
			case 2:
				endPosition = renderer.ConvertToRealPosition(new MapCoordinate(coordinates.x, coordinates.y - 1));
				break;
			case 3:
				endPosition = renderer.ConvertToRealPosition(new MapCoordinate(coordinates.x - 1, coordinates.y));
				break;
		}
		// Stopping by name before starting by name keeps only one FadeAway running. This works
		// only because both calls use the string form.
		StopCoroutine("FadeAway");
		StartCoroutine("FadeAway", endPosition);
	}
	
	void Awake() {
		sprite = GetComponent<tk2dSprite>();
	}
	
	public IEnumerator FadeAway(Vector3 endTilePositon) {
		float t = 0;
		Vector3 originalPosition = transform.position;
		
		while(t < 1.0f) {
			// Interpolates from the current position each frame, so the motion eases toward the
			// target. Since t grows by 2.5 per second, the fade lasts about 0.4 s.
			transform.position = Vector3.Lerp(transform.position, endTilePositon, t);
			GetComponent<tk2dSprite>().color = Color.Lerp(new Color(1.0f, 1.0f, 1.0f, halfToneAmount), new Color(1.0f, 1.0f, 1.0f, 0.0f), t);
			t += Time.deltaTime * 2.5f;
			yield return null;
		}
		
		// The parent is told first, while the tile and its coordinates still exist.
		transform.parent.gameObject.SendMessage("DeleteFog", coordinates, SendMessageOptions.DontRequireReceiver);
		DestroyImmediate(transform.gameObject);
	}
	
	public void EdgeFog() {
		this.halfFog = true;
		StartCoroutine("FadeEdgeTile");
	}
	
	/// <summary>
	/// Destroys the renderer's material only if Awake cached a sprite.
	/// </summary>
	public void OnDestroy() {
		StopAllCoroutines();
		
		if(sprite != null) {
			DestroyImmediate(GetComponent<tk2dSprite>().renderer.material);
		}
		
		sprite = null;
		coordinates = null;
	}
	
	public void EdgeFogInstant() {
		this.halfFog = true;
		
		sprite.color = new Color(1.0f, 1.0f, 1.0f, halfToneAmount);		
	}
	
	public void SetEnabled(bool enabled) {
		StopAllCoroutines();
		gameObject.SetActive(enabled);
	}
	
	public IEnumerator FadeEdgeTile() {
		float t = 0;		
		Color originalColor = sprite.color;
		
		while(t < 1) {
			sprite.color = Color.Lerp(originalColor, new Color(1, 1, 1, halfToneAmount), t);
			// Since t grows by 5 per second, the fade takes about 0.2 s. The assignment after the
			// loop lands the alpha exactly on the half-tone value.
			t += Time.deltaTime * 5;
			yield return null;
		}
		
		sprite.color = new Color(1, 1, 1, halfToneAmount);		
	}
	
	public string SerializeToString() {
		// Produces the form {location : ..., revealed : ...}, which DeserializeFromString reads
		// back through JSONHelper.
		return "{location : " + this.coordinates.ToString() + ", revealed : " + this.revealed.ToString() + "}";
	}
	
	public static FogInstance DeserializeFromString( string serializedTile) {
		// Instantiates a new tile from the cached prefab before parsing. A missing "location" or
		// "revealed" key makes the dictionary indexer throw.
		FogInstance newTile = (Object.Instantiate(ResourceCache.GetFogTilePrefab()) as GameObject).GetComponent<FogInstance>();

		Dictionary<string, string> properties = JSONHelper.ConvertStringToDict(serializedTile);
		
		newTile.coordinates = MapCoordinate.FromString(properties["location"]);
		newTile.revealed = System.Convert.ToBoolean(properties["revealed"]);

		return newTile;
	}
}
