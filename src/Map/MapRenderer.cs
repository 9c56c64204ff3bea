using UnityEngine;
using System.Collections;

public class MapRenderer : MonoBehaviour {
	public GameObject tileTemplate;
	public GameObject animationTemplate;
	private GameObject newGround;
	public Vector2 TileSize;
	public MapTileTypeAssigner tileTypeAssigner;
	public MapPlaceableGraphicAssigner placeableGraphicAssigner;
	
	/// <summary>
	/// Only children still named "Tile(Clone)" are placed, and any other child is skipped.
	/// </summary>
	public void OnMapGenerated(){
		foreach (Transform child in transform){
			if(child.name == "Tile(Clone)") {
				MapCoordinate coords = child.transform.GetComponent<TileInstance>().coordinates;
				Vector3 realPosition = ConvertToRealPosition(coords);
				child.position = realPosition;
				
				UpdateTileSprites(child);
			}
		}
	}
	
	public void UpdateTileSprites(Transform tile) {
		SpriteInfo assignedTile = new SpriteInfo();
		MapCoordinate coords = tile.GetComponent<TileInstance>().coordinates;
		Vector3 realPosition = ConvertToRealPosition(coords);
		// The position is reset to the grid point first, so the height Translate below never
		// accumulates across repeated calls.
		tile.position = realPosition;
		assignedTile = tileTypeAssigner.getSprite(tile.GetComponent<TileInstance>().terrainData);
		
		Transform groundObj = tile.FindChild("Ground");
		// The Ground child is created once. Later calls only swap its sprite and re-centre it.
		if(groundObj == null) {
			newGround = (GameObject)Instantiate(tileTemplate, tile.position, Quaternion.identity);
			newGround.GetComponent<tk2dSprite>().SetSprite(assignedTile.collection, assignedTile.name);
			newGround.name = "Ground";
			newGround.transform.parent = tile.transform;
			
			if (!tile.GetComponent<TileInstance>().terrainData.doNotRandFlip && Random.Range(0, 2) == 0){
				newGround.GetComponent<tk2dSprite>().FlipX = true;
			}
			
			// Locks grade spaces from being seen under floors
			if(tile.GetComponent<TileInstance>().placeableObjectInstance != null && tile.GetComponent<TileInstance>().placeableObjectInstance.GetComponent<LockPlaceable>() != null) {
				newGround.transform.localScale = tile.GetComponent<TileInstance>().placeableObjectInstance.transform.localScale;
			}
			
			groundObj = newGround.transform;
		}
		else {
			groundObj.GetComponent<tk2dSprite>().SetSprite(assignedTile.collection, assignedTile.name);
			groundObj.position = tile.position;
		}
		
		
		
		if (assignedTile.variableHeight){
			// Draws a new random offset between -heightOffset and +heightOffset on each call.
			tile.Translate(new Vector3(0,Random.Range(-assignedTile.heightOffset,assignedTile.heightOffset),0));	
		}
		else{
			tile.Translate(new Vector3(0,assignedTile.heightOffset,0));
		}
		
		// Should only need to kill generic scenery in the event it wasn't grabbed by the tile grabber
		if (tile.FindChild("Scenery(Clone)") != null) {
			Destroy(tile.transform.FindChild("Scenery(Clone)").gameObject);
		}
		if (tile.FindChild("SceneryAnimation(Clone)") != null) {
			Destroy(tile.transform.FindChild("SceneryAnimation(Clone)").gameObject);
		}
	}
	
	// "Calculates" the real world position given map coordinates
	public Vector3 ConvertToRealPosition(int x, int y){
		// in the end everything becomes a 2d vector, so might as well get it to that start with
		//		two sets of vectors, one defined by the x assignments, one by y assignments. The sum of these vectors
		//		is the tiles position
		Vector2 vx = new Vector2(TileSize.x/2 * x, -TileSize.y/2 * x);
		Vector2 vy = new Vector2(TileSize.x/2 * y, TileSize.y/2 * y);
		
		// With TileSize (2,1) and coords (3,1): vx (3,-1.5) plus vy (1,0.5) gives (4,-1,-0.01).
		return new Vector3(vx.x + vy.x, vx.y + vy.y, (vx.y+vy.y) / 100);// this last one ensures that parts of the map closer to the "bottom" always appear in front of the others
	}
	// ditto
	public Vector3 ConvertToRealPosition(MapCoordinate coordinates){
		Vector2 vx = new Vector2(TileSize.x/2 * coordinates.x, -TileSize.y/2 * coordinates.x);
		Vector2 vy = new Vector2(TileSize.x/2 * coordinates.y, TileSize.y/2 * coordinates.y);
		
		return new Vector3(vx.x + vy.x, vx.y + vy.y, (vx.y+vy.y) / 100);
	}
	
	public MapCoordinate ConvertToCoordinates(Vector3 position){
		// Inverse of ConvertToRealPosition, ignoring z and the height offset. With TileSize (2,1),
		// the point (4,-1) gives x = 2+1 = 3 and y = 2-1 = 1, each rounded to the nearest tile.
		return new MapCoordinate(Mathf.RoundToInt(position.x/TileSize.x - position.y/TileSize.y), Mathf.RoundToInt(position.x/TileSize.x + position.y/TileSize.y));
	}
	
	public Vector3 ConvertToUICoordinates(Vector3 position){
		Vector3 tempPos = Camera.main.WorldToScreenPoint(position);
		Debug.Log("Screen coords" + tempPos);
		Camera uiCamera = GameObject.FindGameObjectWithTag("UIRoot").transform.Find("Camera").camera;
		// Returns the pixel offset from the screen centre: on a 1920x1080 screen the centre maps
		// to (0,0).
		return tempPos - new Vector3(Screen.width/2, Screen.height/2, 0);
	}
	
	/// <summary>
	/// The first loop ends near r = 0.5, so the tile dips only about half of amount; with amount
	/// 0.2 it sinks about 0.1. Duration is the whole bob, and the coroutine stops quietly if the
	/// object is destroyed partway.
	/// </summary>
	public static IEnumerator TileBob(Transform obj, float duration, float amount) {
		float r = 0f;
		obj.transform.GetComponent<TileInstance>().isMoving = true;
		Vector3 original = obj.position;
		Vector3 offset = obj.position + new Vector3(0f, -amount, 0f);
		while (r < 0.5f) {
			r += Time.deltaTime / duration;
			if (obj != null) {
				obj.position = Vector3.Lerp(original, offset, r);
			}
			yield return 0;
		}
		
		while (r < 1f) {
			r += Time.deltaTime / duration;
			if (obj != null) {
				obj.position = Vector3.Lerp(offset, original, r);
			}
			yield return 0;
		}
		
		if (obj == null) {
			yield break;
		}
		obj.position = original;
		obj.transform.GetComponent<TileInstance>().isMoving = false;
		
	}
}
