using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Owns the tile dictionary keyed by coordinate and the placeable list, and switches tile,
/// placeable and fog objects on and off around the hero.
/// </summary>
public class MapInstance : MonoBehaviour {
	public Environment environment;
	public MapTheme themeAsset;
	public string theme;
	
	[HideInInspector]
	public Dictionary<MapCoordinate, TileInstance> tiles;
	public List<PlaceableObjectInstance> placeableObjects;
	[HideInInspector]
	public HeroInstance hero;
	[HideInInspector]
	public EnemyHandler enemyHandler;
	[HideInInspector]
	public EventHandler eventHandler;
	[HideInInspector]
	public FogSystem fog;
	public GameObject teleporter;
	private int viewDistance;
	private MovementMode movementMask = MovementMode.Walking;
	private int garbageCount = 0;
	public Stack<MapCoordinate> path;
	private int resultantMovementMask;
	private MapCoordinate[] neighbours;
	
	public void Awake(){
		// One tile per 120 screen pixels, rounded up: a 1920-pixel-wide screen gives 16.
		viewDistance = Mathf.CeilToInt(Screen.width / 120f);
		// Fields already filled before Awake, for example from the prefab, are kept rather than
		// replaced.
		if (tiles == null){
            tiles = new Dictionary<MapCoordinate, TileInstance>();
		}
		if (placeableObjects == null){
			placeableObjects = new List<PlaceableObjectInstance>();
		}
		
	}
	
	public string SerializeToString(){
		// a little string d'hoc serialization
		string serializedMap = "{";
		
		serializedMap += "tiles : [";
		foreach (TileInstance tile in tiles.Values){
			serializedMap += tile.SerializeToString() + ", ";
		}
		// Strips the separator after the last entry. With no entries the string ends in '[', so
		// nothing is removed.
		serializedMap = serializedMap.TrimEnd(new char[2]{',', ' '});
		serializedMap += "], ";
		
		serializedMap += "placeables : [";
		foreach (PlaceableObjectInstance placeable in placeableObjects){
			serializedMap += placeable.SerializeToString() + ", ";
		}
		serializedMap = serializedMap.TrimEnd(new char[2]{',', ' '});
		serializedMap += "], ";	
		
		serializedMap += "environment : " + environment.ToString();
		serializedMap += "}";
		return serializedMap;
	}
	
	
	public static MapInstance DeserializeFromString(string serializedMap){
		
		// Instantiate and configure the MapInstance gameobject that will be used to store map data
		MapInstance mapInstance = (Instantiate(ResourceCache.GetMapPrefab()) as GameObject).GetComponent<MapInstance>();
		
		// Perform d'hoc deserialization
		//  If there are any serialization changes (other than simple value changes), the deserialization must be manually updated to reflect that.
		Dictionary<string,string> serializedMapDict = JSONHelper.ConvertStringToDict(serializedMap);
		// Tiles must be added before placeables. AddPlaceableObject looks up the tile at the
		// placeable's location to parent it, and a placeable without a tile ends up under the map
		// itself.
		foreach (string serializedTile in JSONHelper.ConvertStringToList(serializedMapDict["tiles"])){
			TileInstance deserializedTile = TileInstance.DeserializeFromString(serializedTile);
			mapInstance.AddTileInstance(deserializedTile.coordinates, deserializedTile);
		}
		foreach (string serializedPlaceable in JSONHelper.ConvertStringToList(serializedMapDict["placeables"])){
			PlaceableObjectInstance deserializedPlaceable = PlaceableObjectInstance.DeserializeFromString(serializedPlaceable);
			mapInstance.AddPlaceableObject(deserializedPlaceable); // this also adds it as a child of the correct tile
		}
		
		// Environment is optional, and when it is absent the prefab's value stays. An unknown name
		// makes Enum.Parse throw.
		if (serializedMapDict.ContainsKey("environment")){
			mapInstance.environment = (Environment)System.Enum.Parse(typeof (Environment),serializedMapDict["environment"]);
		}
		
		return mapInstance;
	}
	
	/// <summary>
	/// A second tile at coordinates already taken is ignored: it is not stored, not linked to this
	/// map and not reparented.
	/// </summary>
	public void AddTileInstance(MapCoordinate coords, TileInstance tileInstance){
		// Make sure there isn't already a tile where you're trying to put one
		if (!tiles.ContainsKey(coords)){
			tiles.Add(coords,tileInstance);
			tileInstance.coordinates = coords;
			tileInstance.map = this;
			
			// Add the new tile as a child of this map
			tileInstance.transform.parent = this.transform;
		}
	}
	
	public TileInstance GetTile(MapCoordinate coords){
		if (tiles.ContainsKey(coords)){
			return tiles[coords];
		}
		return null;
	}
	
	/// <summary>
	/// Returns the four-way neighbours in the order left, right, down (y-1), up (y+1). Missing
	/// tiles are skipped, so the list holds 0 to 4 entries. It works on a clone, so the caller's
	/// coordinate is left unchanged.
	/// </summary>
	public List<TileInstance> GetNeighbouringTiles(MapCoordinate coords){
		List<TileInstance> neighbouringTiles = new List<TileInstance>();
		
		MapCoordinate tempCoords = coords.Clone();
		
		// Start to the left of c
		tempCoords.x -= 1;
		
		// Add those neighbours that exist (i.e. that have a corresponding tile)
		if (tiles.ContainsKey(tempCoords)){
			neighbouringTiles.Add(tiles[tempCoords]);
		}
		
		tempCoords.x += 2;
		if (tiles.ContainsKey(tempCoords)){
			neighbouringTiles.Add(tiles[tempCoords]);
		}
		
		tempCoords.x -= 1;
		tempCoords.y -= 1;
		if (tiles.ContainsKey(tempCoords)){
			neighbouringTiles.Add(tiles[tempCoords]);
		}
		
		tempCoords.y += 2;
		if (tiles.ContainsKey(tempCoords)){
			neighbouringTiles.Add(tiles[tempCoords]);
		}
		
		return neighbouringTiles;
	}
	
	/// <summary>
	/// Each axis is compared separately, so the view is a square. A target exactly viewDistance
	/// away on an axis still counts as in view.
	/// </summary>
	public bool TargetBeyondView(MapCoordinate target) {
		int viewDistX = Mathf.Abs(hero.gameObject.GetComponent<LocatableObject>().location.x - target.x);
		int viewDistY = Mathf.Abs(hero.gameObject.GetComponent<LocatableObject>().location.y - target.y);
		
		if(viewDistX > viewDistance || viewDistY > viewDistance) {
			return true;
		}
		else {
			return false;
		}
	}
	
	/// <summary>
	/// Breadth-first search outward from coords that returns up to count walkable empty tiles in
	/// order of discovery. The start tile itself is never returned. Occupied tiles are still
	/// expanded through, so empty tiles behind them can be found. Fewer than count come back when
	/// the connected tiles run out, and a count of 0 or less gives an empty list.
	/// </summary>
	public List<TileInstance> GetNeighbouringEmptyTiles(MapCoordinate coords, int count){
		List<TileInstance> emptyTiles = new List<TileInstance>();
		List<MapCoordinate> searchQueue = new List<MapCoordinate>();
		List<MapCoordinate> searchedQueue = new List<MapCoordinate>();
		List<TileInstance> neighbouringTiles = new List<TileInstance>();
		
		MapCoordinate tempCoords = coords.Clone();
		searchedQueue.Add(tempCoords);
		searchQueue.Add(tempCoords);
		
		while (emptyTiles.Count < count && searchQueue.Count > 0){
			tempCoords = searchQueue[0];
			searchQueue.Remove(tempCoords);
			searchedQueue.Add(tempCoords);
			
			neighbouringTiles = GetNeighbouringTiles(tempCoords);
			for (int i = 0; i < neighbouringTiles.Count; i++) {
				if(searchedQueue.Contains(neighbouringTiles[i].coordinates)) {
					continue;	
				}
				
				// Walkability is judged by GetMovementMask(true) sharing the Walking bit. Tiles
				// that fail are still queued for expansion.
				if (IsTileEmpty(neighbouringTiles[i]) && !emptyTiles.Contains(neighbouringTiles[i]) && (neighbouringTiles[i].GetMovementMask(true) & MovementMode.Walking) != 0){
					emptyTiles.Add(neighbouringTiles[i]);
				}
				searchQueue.Add(neighbouringTiles[i].coordinates);
			}
		}
		
		return emptyTiles;
	}
	
	// If given a set of coords, returns a hero gameobject if a hero occupies that space
	public HeroInstance GetHero(MapCoordinate coords){
		if (hero.GetComponent<LocatableObject>().location == coords){
			return hero;
		}
		return null;
		
	}
	
	/// <summary>
	/// Scans a square reaching two tiles past the view distance. Cells with both |x| and |y| below
	/// viewDistance are shown, and the ring out to viewDistance + 2 is hidden. With viewDistance 16
	/// the loop covers -18..18 and shows -15..15.
	/// </summary>
	public void updateVisibleObject(MapCoordinate centerPosition) {
		for(int x = -(viewDistance + 2); x < viewDistance + 3; x++) {
			for(int y = -(viewDistance +2); y < viewDistance + 3; y++) {
				TileInstance tile = GetTile(new MapCoordinate(centerPosition.x + x, centerPosition.y + y));
				if(Mathf.Abs(x) < viewDistance && Mathf.Abs(y) < viewDistance) {
					if(tile != null) {
						
						// The glyph bridge shouldn't be shown until its door is traveled over.
						if(tile.terrainData.refID == "Bridge" && tile.gameObject.GetComponent<GlyphBridgeFXHandler>() != null) {
							if(tile.gameObject.GetComponent<GlyphBridgeFXHandler>().isRevealed) {
								if(tile.gameObject.activeSelf == false) {
									tile.gameObject.SetActive(true);
								}
							}
							else {
								if(tile.gameObject.activeSelf == true) {
									tile.gameObject.SetActive(false);
								}
							}
						}
						else {
							if(tile.gameObject.activeSelf == false) {
								tile.gameObject.SetActive(true);
							}
							
							// This will show placeables, which is totally it's own thing.
							if(GetPlaceableObject(new MapCoordinate(centerPosition.x + x, centerPosition.y + y)) != null) {
								GetPlaceableObject(new MapCoordinate(centerPosition.x + x, centerPosition.y + y)).gameObject.SetActive(true);
							}
						}
					}
					
					// For this, we need to make sure it's not nil and look inside to see if it's revealed.
					if(fog.GetFogTile(new MapCoordinate(centerPosition.x + x, centerPosition.y + y)) != null) {
						if(fog.GetFogTile(new MapCoordinate(centerPosition.x + x, centerPosition.y + y)).revealed == false) {
							fog.GetFogTile(new MapCoordinate(centerPosition.x + x, centerPosition.y + y)).gameObject.SetActive(true);
						}
					}
				}
				else {
					if(tile != null) {
						// Allow tiles with active blight on them
						if(tile.blight != null && tile.blight.allowSpreading) {
							if(tile.gameObject.activeSelf == false) {
								tile.gameObject.SetActive(true);
							}
						}
						else {
							if(tile.gameObject.activeSelf == true) {
								tile.gameObject.SetActive(false);
							}
							
							// This still shows the teleporter and the tile under it
							if(GetPlaceableObject(new MapCoordinate(centerPosition.x + x, centerPosition.y + y)) != null) {
								if(GetPlaceableObject(new MapCoordinate(centerPosition.x + x, centerPosition.y + y)).gameObject.tag != "Teleporter") {
									GetPlaceableObject(new MapCoordinate(centerPosition.x + x, centerPosition.y + y)).gameObject.SetActive(false);
								}
								else {
									if(tile.gameObject.activeSelf == false) {
										tile.gameObject.SetActive(true);
									}
								}
							}
						}
					}
					
					// Regardless of what happens, we disable it when outside of the view distance.
					if(fog.GetFogTile(new MapCoordinate(centerPosition.x + x, centerPosition.y + y)) != null) {
						fog.GetFogTile(new MapCoordinate(centerPosition.x + x, centerPosition.y + y)).gameObject.SetActive(false);
					}
				}
			}
		}
		
		// I tried moving this, game ran slower. Reason for slow down unknown. This is currently the least evil option.. I think.
		garbageCount++;
		if(garbageCount > 10) {
			System.GC.Collect();
			garbageCount = 0;
		}
	}
	
	/// <summary>
	/// Start-of-map pass over every tile. It hides all tiles and placeables except tiles with
	/// spreading blight and the teleporter with its tile, using the same rules as the outer ring of
	/// updateVisibleObject.
	/// </summary>
	public void setupMapHiding() {
		foreach (TileInstance tile in tiles.Values) {
			PlaceableObjectInstance placeable = GetPlaceableObject(tile.coordinates);
			
			// Allow tiles with active blight on them
			if(tile.blight != null && tile.blight.allowSpreading) {
				if(tile.gameObject.activeSelf == false) {
					tile.gameObject.SetActive(true);
				}
			}
			else {
				if(tile.gameObject.activeSelf == true) {
					tile.gameObject.SetActive(false);
				}
			}
			
			// This still shows the teleporter and the tile under it
			if(placeable != null) {
				if(placeable.gameObject.tag != "Teleporter") {
					placeable.gameObject.SetActive(false);
				}
				else {
					if(tile.gameObject.activeSelf == false) {
						tile.gameObject.SetActive(true);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// With isPlayer set, followers are excluded. Null entries are skipped, and the first match is
	/// returned, or null if there is none.
	/// </summary>
	public EnemyInstance GetEnemy(MapCoordinate coords, bool isPlayer){
		if (isPlayer) {
			return enemyHandler.enemies.Find(enemy => enemy != null && !enemy.isFollower && enemy.GetComponent<LocatableObject>().location == coords);
		}
		
		return enemyHandler.enemies.Find(enemy => enemy != null && enemy.GetComponent<LocatableObject>().location == coords);
	}
	
	/// <summary>
	/// The list guard only stops duplicate entries. The tile link and parent are rewritten on every
	/// call, so calling again after a move links the placeable to the tile at its new location.
	/// </summary>
	public void AddPlaceableObject(PlaceableObjectInstance placeable){
		// Prevent duplicates
		if (!placeableObjects.Contains(placeable)){
			placeableObjects.Add(placeable);
		}
		
		TileInstance tile = GetTile(placeable.GetComponent<LocatableObject>().location);
		if (tile != null){
			tile.placeableObjectInstance = placeable;
			placeable.tile = tile;
			placeable.transform.parent = tile.transform;
		}
		else {
			placeable.transform.parent = this.transform;
		}
		
		// Ensure all placeables are infront of tiles. This might make things behind the gameObject transparent
		placeable.transform.localPosition = new Vector3(placeable.transform.localPosition.x, placeable.transform.localPosition.y, -.01f);
	}
	
	/// <summary>
	/// Precondition: a tile must exist at coords, otherwise GetTile returns null and this line
	/// throws.
	/// </summary>
	public PlaceableObjectInstance GetPlaceableObject(MapCoordinate coords) {
		return GetTile(coords).placeableObjectInstance;
	}
	
	public bool IsTileEmpty(TileInstance tile){
		// Uses non-short-circuit & so every lookup runs. A tile counts as empty only when it has
		// no placeable, enemy, hero or follower on it.
		return (
			tile.placeableObjectInstance == null &
			enemyHandler.GetEnemy(tile.coordinates, false) == null &
			GetHero(tile.coordinates) == null &
			enemyHandler.GetFollower(tile.coordinates) == null
		);
	}
	
	/// <summary>
	/// Same as IsTileEmpty, except that an item placeable does not count as blocking.
	/// </summary>
	public bool IsTileEmptyOfBlockables(TileInstance tile){
		return (
			(tile.placeableObjectInstance == null || tile.placeableObjectInstance.GetComponent<ItemPlaceable>() != null) &
			enemyHandler.GetEnemy(tile.coordinates, false) == null &
			GetHero(tile.coordinates) == null &
			enemyHandler.GetFollower(tile.coordinates) == null
		);
	}
	// for attacks like fireball
	public void ExplodeArea(MapCoordinate location, float radius, int damage, DamageType damageType, GameObject fxPrefab){
		
		// this creates a diamondish radius because of the way the tiles are laid out.
		//	If you were to draw a rectangle from the top tile to the left neighbour, to the bottom, and to the right you'd get a diamond
		//		the radius update keeps the area attack to radius sized diamonds.
		
		for (int x = -Mathf.FloorToInt(radius); x < Mathf.FloorToInt(radius)+1; x++){
			for (int y = -Mathf.FloorToInt(radius); y < Mathf.FloorToInt(radius)+1; y++){
				if (Vector2.Distance(new Vector2(x,y), new Vector2(0,0)) <= radius){
					MapCoordinate topleft = new MapCoordinate(location.x + x, location.y + y);
					if (tiles.ContainsKey(topleft)){
						StartCoroutine(spawnWithDelay(0.0f, fxPrefab, tiles[topleft].gameObject.transform.position));
					}
				}
			}
		}
		
		// hurt all the charactersWithin the blast, including hero and enemies
		List<BaseCharacterInstance> charactersWithin = GetCharactersWithinRadius(location, radius);
		foreach (BaseCharacterInstance target in charactersWithin){
			// Damage is credited to the hero's object, whoever is hit.
			target.TakeDamage(new AttackEvent(hero.gameObject,damage,damageType));
		}
		
		// destroy all the placeables, except teleporter. The teleporter is invincible
		List<PlaceableObjectInstance> destroyedPlaceables = GetPlaceablesWithinRadius(location, radius);
		// Works from the end of the list. The teleporter is dropped from the list but not
		// destroyed.
		while (destroyedPlaceables.Count > 0) {
			if (destroyedPlaceables[destroyedPlaceables.Count-1].gameObject.tag != "Teleporter") {
				Destroy(destroyedPlaceables[destroyedPlaceables.Count-1].gameObject);
			}
			destroyedPlaceables.RemoveAt(destroyedPlaceables.Count-1);
		}
	}
	
	// for about tempest spell
	public void ShatterArea(MapCoordinate location, float radius, int damage, DamageType damageType, GameObject fxPrefab) {
		// Setup scene for pathfinding
		List<MapCoordinate> teleporterPath = new List<MapCoordinate>();
		// FindPath fills neighbours through SetNeighbours and returns this field's contents when
		// no path exists, so both are reset before the search.
		path = new Stack<MapCoordinate>();
		neighbours = new MapCoordinate[4];
		neighbours[0] = new MapCoordinate(0,0);
		neighbours[1] = new MapCoordinate(0,0);
		neighbours[2] = new MapCoordinate(0,0);
		neighbours[3] = new MapCoordinate(0,0);
		
		// Damage is applied before any tile is removed, while characters can still be found
		// through their tiles.
		List<BaseCharacterInstance> charactersWithin = GetCharactersWithinRadius(location, radius);
		Debug.Log("NUMBERS!: " + charactersWithin.Count);
		for (int i=0; i<charactersWithin.Count; i++) {
			charactersWithin[i].TakeDamage(new AttackEvent(hero.gameObject,damage,damageType));
		}
		
		// The hero-to-teleporter path is found before any tile is removed, so it runs over the
		// intact map. If the teleporter is unreachable, the reset field makes this list empty and
		// no tile is kept for the path.
		teleporterPath = FindPath(hero.GetComponent<LocatableObject>().location, teleporter.GetComponent<LocatableObject>().location);
		
		for (int x = -Mathf.FloorToInt(radius); x < Mathf.FloorToInt(radius)+1; x++){
			for (int y = -Mathf.FloorToInt(radius); y < Mathf.FloorToInt(radius)+1; y++){
				if (Vector2.Distance(new Vector2(x,y), new Vector2(0,0)) <= radius){
					MapCoordinate topleft = new MapCoordinate(location.x + x, location.y + y);
					if (tiles.ContainsKey(topleft)){
						TileInstance tempTile = GetTile(topleft);
						
						// tiles further from the centre shatter later
						float tempDelay = Vector2.Distance(new Vector2(0f, 0f), new Vector2(x,y))/6f;
						StartCoroutine(spawnWithDelay(tempDelay, fxPrefab, tiles[topleft].gameObject.transform.position));
						
						bool originPortal = false;
						if (tempTile.blight != null) {
							if (tempTile.blight.isOrigin) {
								originPortal = true;
							}
						}
												
						// tiles on the path to the teleporter are kept and turned to bone
						if (!teleporterPath.Contains(topleft) && !originPortal){
							if (!tempTile.terrainData.indestructible) {
								// The tile leaves the dictionary at once, so lookups stop finding
								// it before the delayed shatter plays.
								tiles.Remove(tempTile.coordinates);
								tempTile.Shatter(tempDelay);
							}
						}
						else {
							// Terrain data changes immediately, and only the sprite swap waits for
							// the delay.
							tempTile.terrainData = Resources.Load("Map/TerrainData/Gen Bone") as TerrainData;
							StartCoroutine(changeToBoneWithDelay(tempDelay, tempTile.transform));
						}
					}
				}
			}
		}
		
		GooglePlayManager.instance.reportAchievementById("ACHIEVEMENT_ID_PLACEHOLDER");
			
	}
	
	private IEnumerator changeToBoneWithDelay(float delay, Transform tileTrans) {
		// UpdateTileSprites reads the terrain data after the wait, so it draws the bone terrain
		// that was set before the coroutine started.
		MapRenderer mapRenderer = FindObjectOfType(typeof(MapRenderer)) as MapRenderer;
				
		yield return new WaitForSeconds(delay);
		
		
		mapRenderer.UpdateTileSprites(tileTrans);
	}
	
	private IEnumerator spawnWithDelay(float delay, GameObject fxPrefab, Vector3 position) {
		yield return new WaitForSeconds(delay);
		
		// A z of -50 puts the effect in front of the map, whose depths are world y / 100.
		Instantiate(fxPrefab, position + new Vector3(0f,0f,-50f), Quaternion.identity);
	}
	
	// give a radius from a map coordinate, then it returns all placeable objects in order
	// 		1. Within the edges defined by randius, 2. Does have a placeable on the tile
	public List<PlaceableObjectInstance> GetPlaceablesWithinRadius(MapCoordinate location, float radius){
		List<PlaceableObjectInstance> placeables = new List<PlaceableObjectInstance>();
		
		for (int x = -Mathf.FloorToInt(radius); x < Mathf.FloorToInt(radius)+1; x++){
			for (int y = -Mathf.FloorToInt(radius); y < Mathf.FloorToInt(radius)+1; y++){
				if (Vector2.Distance(new Vector2(x,y), new Vector2(0,0)) <= radius){
					MapCoordinate topleft = new MapCoordinate(location.x + x, location.y + y);
					if (GetTile(topleft) != null){
						PlaceableObjectInstance currentPlaceable = GetPlaceableObject(topleft);
						if (currentPlaceable != null) {
							placeables.Add(currentPlaceable);
						}
					}
				}
			}
		}
		
		return placeables;
	}
	
	// use the same method as the GetPlaceablesWithinRadius method but for tiles. We want every tile (in diamond form because of the isometric view) in a radius
	public List<TileInstance> GetTilesWithinRadius(MapCoordinate location, float radius){
		List<TileInstance> tilesInRadius = new List<TileInstance>();
		
		for (int x = -Mathf.FloorToInt(radius); x < Mathf.FloorToInt(radius)+1; x++){
			for (int y = -Mathf.FloorToInt(radius); y < Mathf.FloorToInt(radius)+1; y++){
				if (Vector2.Distance(new Vector2(x,y), new Vector2(0,0)) <= radius){
					MapCoordinate topleft = new MapCoordinate(location.x + x, location.y + y);
					if (tiles.ContainsKey(topleft)){
						tilesInRadius.Add(tiles[topleft]);
					}
				}
			}
		}
		
		return tilesInRadius;
	}
	
	// use GetTilesWithinRadius to retrieve all of the characters loated within that radius. For this we only need the player an nemies. 
	public List<BaseCharacterInstance> GetCharactersWithinRadius(MapCoordinate location, float radius){
		List<BaseCharacterInstance> charactersInRadius = new List<BaseCharacterInstance>();
		
		List<TileInstance> tilesInRadius = GetTilesWithinRadius(location, radius);
		for (int i=0; i<tilesInRadius.Count;i++) {
			if (tilesInRadius[i].characterOnTile != null) {
				charactersInRadius.Add(tilesInRadius[i].characterOnTile);
			}
		}
		
		return charactersInRadius;
	}
	
	// only needed to reduce calculations in path finding
	private void SetNeighbours(MapCoordinate coords) {
		neighbours[0].x = coords.x - 1;		neighbours[0].y = coords.y;
		neighbours[1].x = coords.x + 1;		neighbours[1].y = coords.y;
		neighbours[2].x = coords.x;			neighbours[2].y = coords.y - 1;
		neighbours[3].x = coords.x;			neighbours[3].y = coords.y + 1;
	}
	
	// A* pathfinding to the portal. We ported in the components we needed from the enemy's move to attack method
	public List<MapCoordinate> FindPath(MapCoordinate origin, MapCoordinate destination) {
		List<MapCoordinate> path = new List<MapCoordinate>();
		
		Dictionary<MapCoordinate, float> openQueue = new Dictionary<MapCoordinate, float>();
		List<MapCoordinate> closedQueue = new List<MapCoordinate>();
		Dictionary<MapCoordinate, MapCoordinate> bestStep = new Dictionary<MapCoordinate, MapCoordinate>();
		Dictionary<MapCoordinate, float> travelCost = new Dictionary<MapCoordinate, float>();
		
		travelCost.Add(origin, 0);
		openQueue.Add(origin, 0);
		
		MapCoordinate choice;
		TileInstance neighbouringTile;
		MapCoordinate neighbour;
		float cost;
		float nextCost;
		
		MapCoordinate bestChoice = null;
		float leastCost;
		
		while (openQueue.Count > 0) {
			leastCost = Mathf.Infinity;
			foreach(KeyValuePair<MapCoordinate, float> pair in openQueue) {
				if(pair.Value < leastCost) { 
					bestChoice = pair.Key;
					leastCost = pair.Value;
				}
			}
			
			choice = bestChoice;
			
			// unwind path
			if(choice.x == destination.x && choice.y == destination.y) {
				this.path = new Stack<MapCoordinate>();
				path.Add(destination);
				
				while(bestStep.ContainsKey(choice)) {
					path.Add(choice);
					choice = bestStep[choice];
				}
				
				path.Add(origin);
				
				return path;
			}
			
			openQueue.Remove(choice);
			closedQueue.Add(choice);
			
			SetNeighbours(choice);
			
			for(int i = 0; i < 4; i++) {
				if (closedQueue.Contains(neighbours[i])) {
					continue;
				}
				
				neighbouringTile = GetTile(neighbours[i]);
				
				if (neighbouringTile == null) {
					// Cloned because neighbours[i] is overwritten by the next SetNeighbours call.
					closedQueue.Add(neighbours[i].Clone());
					continue;
				}
				
				// The tile's own coordinate is the key here for the same reason.
				neighbour = neighbouringTile.coordinates;

				// The Walking mask ANDed with the terrain's mask, further narrowed by a
				// non-blocking placeable. A result of 0 closes the tile.
				resultantMovementMask = (int)movementMask & (int)neighbouringTile.terrainData.movementTypeMask;
				
				if (neighbouringTile.placeableObjectInstance != null && !neighbouringTile.placeableObjectInstance.BlockingPlaceable) {
					resultantMovementMask &= (int)neighbouringTile.placeableObjectInstance.movementMask;
				}
				
				// No shared traversible mediums between the character and tile means they can't allow passage
				if (resultantMovementMask == 0){
					closedQueue.Add(neighbour);
					continue;
				}
				
				nextCost = travelCost[choice] + 1;
					
				if(!openQueue.ContainsKey(neighbour)) {
					travelCost[neighbour] = nextCost;
					bestStep[neighbour] = choice;
					
					cost = destination.CalculateChebyshevDistanceBetweenCoordinates(neighbour);
					openQueue.Add(neighbour, nextCost + cost);
				}
				else if(nextCost < travelCost[neighbour]) {
					// Shifts the stored score by the cost saved, keeping the heuristic part
					// already included.
					openQueue[neighbour] += nextCost - travelCost[neighbour];
					travelCost[neighbour] = nextCost;
					bestStep[neighbour] = choice;
				}
			}
		}
		
		// No path from origin to destination
		foreach(MapCoordinate c in this.path){
			path.Add(c);	
		}
		
		return path;
	}
}
