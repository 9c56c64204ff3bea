/*
 * Builds a procedural tile map for one mission. It rolls a shuffled list of room types from the
 * theme, puts the first room at the origin, chains the critical-path rooms off one another and
 * hangs side rooms off any room but the first, joining each new room to its parent with a straight
 * bridge. CreateRoom shapes each room through SetRoomTilePositions, paints terrain, lakes and
 * obstacles, then clears obstacles until every free tile and door is reachable. GenerateMap then
 * places the hero, teleporter, items, events, enemies and glyph locks with their keys, copies all
 * tiles into the MapInstance, and adds connection bridges and crumbly edge tiles before calling
 * the base generator. The shared rooms and bridges lists are filled in creation order, so
 * bridges[k] leads into rooms[k+1]. Room sets hold coordinates relative to a room's
 * startingPosition, while tile dictionaries and the map use world coordinates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Keeps per-run state in fields that GenerateMap clears or overwrites at the start of each run.
/// Public fields are serialized by Unity and can be tuned per generator in the inspector.
/// </summary>
public class BasicMapGenerator : MapGenerator
{
    MapTheme theme;
    /// <summary>
    /// Prefab cloned for every tile. GenerateMap sets it first, and CreateRoom and DrawBridgeLine
    /// read it from here, so those two must only run inside a GenerateMap call.
    /// </summary>
    GameObject tilePrefab;
    /// <summary>
    /// Recreated without a seed on each GenerateMap call and used for most rolls. A few picks
    /// (fallback parents, side offsets, connection targets, cell seeding) use UnityEngine.Random
    /// instead.
    /// </summary>
    System.Random rnd;
    /// <summary>
    /// Rooms in creation order: index 0 is the start room, indices 1 to lengthOfCriticalPath - 1
    /// are the main route, and the rest are side rooms.
    /// </summary>
    List<Room> rooms = new List<Room>();
    /// <summary>
    /// One bridge per room except the start room, added in the same call that creates its
    /// destination room, so bridges[k] always ends in rooms[k+1].
    /// </summary>
    List<Bridge> bridges = new List<Bridge>();

    /// <summary>
    /// Inclusive range for the empty gap between a parent's bounding box and a new room's box.
    /// CreateRoom rolls one value per placement, e.g. 2 to 4 gives gaps of 2, 3 or 4 tiles.
    /// </summary>
    public int bridgeLengthMin = 2;
    public int bridgeLengthMax = 4;
    /// <summary>
    /// Overwritten with a fresh roll on every CreateRoom call that has a parent, so its value only
    /// lasts for one placement.
    /// </summary>
    int newRoomOffsetAmount = 3;

    /// <summary>
    /// Rooms on the main route, the start room included. The rolled room-type list must hold at
    /// least this many entries, and the teleporter and key logic read rooms down to index
    /// lengthOfCriticalPath - 2.
    /// </summary>
    public int lengthOfCriticalPath;
    /// <summary>
    /// Probability that a cell of a room grid starts filled before smoothing. At 0.5 about half the
    /// cells start filled.
    /// </summary>
    [Range(0, 1)]
    public float seedRoomDensity = 0.5f;
    /// <summary>
    /// How many cellular smoothing sweeps SetRoomTilePositions runs over each room grid. More
    /// passes give rounder, more solid shapes.
    /// </summary>
    public int numberOfSmoothingPasses = 2;

    /// <summary>
    /// Room types for the current run, one entry per room to build. The position of an entry in the
    /// list decides whether that room becomes the start, a main-route room or a side room.
    /// </summary>
    List<RoomType> roomTypesToPlace = new List<RoomType>();
    /// <summary>
    /// Depth of the rectangle searched in front of a door for a connection partner, and also its
    /// width centred on the door. The bounds are exclusive, so 10 gives 4 tiles to either side and
    /// 8 rows ahead.
    /// </summary>
    public int connectionBridgeSearchLength = 10;
    
    /// <summary>
    /// The order of steps matters. Tiles stay inside rooms and bridges until all placement is done,
    /// because the connection-bridge and crumbly passes test mapInstance.tiles for occupancy. The
    /// hero and teleporter claim their tiles before items, events and enemies are spread over the
    /// remaining free tiles.
    /// </summary>
    public override void GenerateMap(MapInstance mapInstance, EnemyHandler enemyHandler, HeroInstance hero, MapTheme theme, GameObject tilePrefab)
    {
        Debug.Log("Starting map gen");

        rnd = new System.Random();
        this.tilePrefab = tilePrefab;
        this.theme = theme;
        mapInstance.theme = theme.refID;
        mapInstance.environment = theme.environment;

        List<RoomType> rawRoomTypes = theme.roomTypeData.roomTypes;
        roomTypesToPlace.Clear();
        int numOfRoomsToPlace;
        foreach (RoomType roomType in rawRoomTypes) {
            // The upper bound is passed as max + 1 because Next excludes it, so a type with min 1
            // and max 3 adds one, two or three entries.
            numOfRoomsToPlace = rnd.Next(roomType.minNumRooms, roomType.maxNumRooms + 1);
            for (int i = 0; i < numOfRoomsToPlace; i++) {
                roomTypesToPlace.Add(roomType);
            }
        }
        // Shuffles in place from the end. Because rnd.Next(0, i) excludes i, slot i is always
        // swapped with an earlier slot. The result decides which type becomes the start room and
        // which types land on the main route.
        for (int i = roomTypesToPlace.Count - 1; i > 0; i--) {
            int j = rnd.Next(0, i);
            RoomType temp = roomTypesToPlace[i];
            roomTypesToPlace[i] = roomTypesToPlace[j];
            roomTypesToPlace[j] = temp;
        }

        // Total number of rooms this run will build. Everything from index lengthOfCriticalPath
        // onward becomes a side room.
        int numberOfRoomsToPlace = roomTypesToPlace.Count;

        rooms.Clear();
        bridges.Clear();

        // Splits the theme's biomes by their offCriticalPath flag. Main-route rooms draw only from
        // the first list and side rooms only from the second, so each list needs at least one
        // biome when rooms of that kind exist.
        List<RoomBiome> biomePlacementList = new List<RoomBiome>();
        List<RoomBiome> biomeOffCPPlacementList = new List<RoomBiome>();
        
        foreach (RoomBiome biome in theme.roomBiomes)
        {
            if (biome.offCriticalPath)
                //OFF CRITICAL PATH BIOMES
                biomeOffCPPlacementList.Add(biome);
            else
                //CRITICAL PATH BIOMES
                biomePlacementList.Add(biome);
        }
        

        //CREATION OF ROOM    FIRST&CRITICALPATH, CRITICALPATH, OFF CRITICALPATH
        Room currentParent = CreateRoom(roomTypesToPlace[0], null, biomePlacementList[rnd.Next(biomePlacementList.Count)]);
        // With no parent, CreateRoom places the room at the origin and never returns null, so
        // rooms[0] is always the start room.
        rooms.Add(currentParent);

        // Each main-route room is first tried against the room created just before it, so the
        // route normally forms a chain out from the start.
        for (int i = 1; i < lengthOfCriticalPath; i++) {
            currentParent = CreateRoom(roomTypesToPlace[i], currentParent, biomePlacementList[rnd.Next(biomePlacementList.Count)]);
            // The fallback parent can be any room so far, the start room included, and the new
            // room still gets its bridge from whichever parent accepted it.
            while (currentParent == null) {
                // No side of the last room is free: the path goes on from one of the rooms placed so far
                currentParent = CreateRoom(roomTypesToPlace[i], rooms[UnityEngine.Random.Range(0, rooms.Count)], biomePlacementList[rnd.Next(biomePlacementList.Count)]);
            }
            rooms.Add(currentParent);
        }

        // UnityEngine.Random.Range(1, rooms.Count) excludes index 0, so no side room hangs
        // directly off the start room. Side rooms may attach to main-route rooms or to other side
        // rooms, and attempts repeat until some side fits.
        for(int i = lengthOfCriticalPath; i < numberOfRoomsToPlace; i++) {
            do {
                currentParent = CreateRoom(roomTypesToPlace[i], rooms[UnityEngine.Random.Range(1, rooms.Count)], biomeOffCPPlacementList[rnd.Next(biomeOffCPPlacementList.Count)]);
            } while (currentParent == null);
            rooms.Add(currentParent);
        }
        
        Debug.Log("rooms built");

        // rooms[0] sits at the origin, so its room-local free coordinates equal world coordinates.
        // The hero lands on one of them, and that tile then leaves the free set so nothing else is
        // put there.
        hero.GetComponent<LocatableObject>().location = rooms[0].freeTileCoordinates.ElementAt(rnd.Next(rooms[0].freeTileCoordinates.Count));
        rooms[0].freeTileCoordinates.Remove(hero.GetComponent<LocatableObject>().location - rooms[0].startingPosition);

        // The teleporter is created on every run. teleportToHub only decides whether it is the
        // final teleporter and whether it starts active.
        GameObject teleporterGameObject = Instantiate(theme.teleporter.gameObject) as GameObject;
        PlaceableObjectInstance teleporterInstance = teleporterGameObject.GetComponent<PlaceableObjectInstance>();

        if (theme.teleportToHub) {
            TeleportLogic teleporterController = teleporterGameObject.GetComponent<TeleportLogic>();
            teleporterController.isFinalTeleporter = true;
            if (MissionSelectorManager.currentMissionInfo.HasRequiredObjective)
            // this teleport is turned off by default if there is an objective and only finishing the objective will turn it on
                teleporterGameObject.SetActive(false);
            else
                teleporterController.ActivateByEvent();
        }

        // The map keeps the teleporter object so other code can reach it later, for example to
        // turn it on when it starts inactive.
        mapInstance.teleporter = teleporterGameObject;

        // The teleporter goes on the last main-route room, on a blockable spot, meaning an
        // obstacle tile beside a free tile. If that room has no such spot, the room before it on
        // the route is used.
        Room roomToPlaceTeleporter = rooms[lengthOfCriticalPath - 1];
        if (roomToPlaceTeleporter.freeBlockablePlaceableCoordinates.Count == 0) {
            roomToPlaceTeleporter = rooms[lengthOfCriticalPath - 2];
        }
        // A room-local coordinate plus startingPosition gives the world coordinate that keys the
        // room's tiles dictionary.
        MapCoordinate teleporterPlaceableCoord = roomToPlaceTeleporter.startingPosition + roomToPlaceTeleporter.freeBlockablePlaceableCoordinates.ElementAt(rnd.Next(roomToPlaceTeleporter.freeBlockablePlaceableCoordinates.Count));
        if (roomToPlaceTeleporter.freeTileCoordinates.Contains(teleporterPlaceableCoord))
            Debug.Log("Teleporter spawned on free tile");
        TileInstance teleporterTile = roomToPlaceTeleporter.tiles[teleporterPlaceableCoord];
        // A blockable spot normally holds an obstacle, which is destroyed so the teleporter takes
        // over the tile.
        if (teleporterTile.placeableObjectInstance != null) {
            GameObject.Destroy(teleporterTile.placeableObjectInstance.gameObject);
        }
        teleporterTile.placeableObjectInstance = teleporterInstance;
        teleporterInstance.GetComponent<LocatableObject>().location = teleporterTile.coordinates;
        // The room's coordinate sets are room-local, so the world coordinate is turned back by
        // subtracting startingPosition before removal.
        roomToPlaceTeleporter.freeBlockablePlaceableCoordinates.Remove(teleporterTile.coordinates - roomToPlaceTeleporter.startingPosition);
        if (roomToPlaceTeleporter.freeTileCoordinates.Contains(teleporterTile.coordinates - roomToPlaceTeleporter.startingPosition))
            roomToPlaceTeleporter.freeTileCoordinates.Remove(teleporterTile.coordinates - roomToPlaceTeleporter.startingPosition);

        // PLACEABLES ITEMS AND TRIGGERS
        if (theme.criticalPathItems != null) {
            // The main route is rooms[0 .. lengthOfCriticalPath - 1] and the side rooms are the
            // rest. Each category of placeables is only spread over its own group of rooms.
            PlacePlaceables(mapInstance, theme.criticalPathItems, rooms.GetRange(0, lengthOfCriticalPath));
        }
        if (theme.criticalPathEvents != null) {
            // Passing true places a single randomly chosen entry of the events list, once, instead
            // of every entry.
            PlacePlaceables(mapInstance, theme.criticalPathEvents, rooms.GetRange(0, lengthOfCriticalPath), true);
        }
        if (theme.nonCriticalPathItems != null) {
            PlacePlaceables(mapInstance, theme.nonCriticalPathItems, rooms.GetRange(lengthOfCriticalPath, rooms.Count - lengthOfCriticalPath));
        }
        if (theme.nonCriticalPathEvents != null) {
            PlacePlaceables(mapInstance, theme.nonCriticalPathEvents, rooms.GetRange(lengthOfCriticalPath, rooms.Count - lengthOfCriticalPath), true);
        }

        if (theme.criticalPathEnemies != null) {
            // Enemies come after items and events, so they only use tiles those placements left
            // free.
            PlaceEnemies(theme.criticalPathEnemies, rooms.GetRange(0, lengthOfCriticalPath), enemyHandler);
        }
        if (theme.nonCriticalPathEnemies != null) {
            PlaceEnemies(theme.nonCriticalPathEnemies, rooms.GetRange(lengthOfCriticalPath, rooms.Count - lengthOfCriticalPath), enemyHandler);
        }

        // Every room but the first is the destination of exactly one bridge, so Add never meets a
        // repeated key. The map lets a room's chain of parents be walked back to the start room.
        Dictionary<Room, Room> destinationToSource = new Dictionary<Room, Room>();

        foreach (Bridge bridge in bridges) {
            destinationToSource.Add(bridge.destination, bridge.source);
        }

        List<Room> roomsLeadingFromStart = new List<Room>();

        // LOCKS AND GLYPHS
        // Only an off critical path bridge into a room that no bridge leaves can take a lock (see the loop below)
        int numberOfLocks = Math.Min(rnd.Next(theme.minimumLocks, theme.maximumLocks + 1), bridges.Skip(lengthOfCriticalPath - 1).Count(b => !bridges.Exists(o => o.source == b.destination)));
        
        // The loop also stops when the theme runs out of glyph keys, since lockNum indexes
        // glyphKeys.
        for (int lockNum = 0; lockNum < numberOfLocks && lockNum < theme.glyphKeys.Length; lockNum++) {
            Bridge bridge;
            int bridgesFromDestination = 0;
            // Draws only from side-room bridges. numberOfLocks never exceeds the count of bridges
            // into leaf rooms, and each pass glyphs one of them, so an eligible bridge is left
            // whenever the loop runs.
            do {
                // Ignore critical path bridges
                bridge = bridges[rnd.Next(lengthOfCriticalPath - 1, bridges.Count)];

                // Make sure we don't glyph door another glyphed room... it gets weird
                bridgesFromDestination = 0;
                foreach (Bridge otherBridge in bridges) {
                    if (otherBridge.source == bridge.destination) {
                        bridgesFromDestination++;
                    }
                }


            } while (bridge.isGlyphed || bridgesFromDestination > 0);

            // Starts as the bridge's source room and is walked back toward the start room below.
            Room lockRoom = bridge.source;

            GameObject lockGameObject = Instantiate(theme.glyphDoor.gameObject) as GameObject;
            PlaceableObjectInstance lockInstance = lockGameObject.GetComponent<PlaceableObjectInstance>();
            LockPlaceable lockPlaceable = lockInstance.GetComponent<LockPlaceable>();

            // The lock sits on the first bridge tile, next to the source room's door, and that
            // tile takes the source biome's bridge terrain.
            TileInstance lockTile = bridge.tiles[0];
            lockTile.terrainData = bridge.source.biome.bridgeTileType;
            lockTile.placeableObjectInstance = lockInstance;
            lockInstance.GetComponent<LocatableObject>().location = lockTile.coordinates;

            // Put the item in a room along the critical path before that point
            roomsLeadingFromStart.Clear();
            // Key candidates are the main-route rooms between the start and the last room, plus
            // each room on the parent chain from the lock's source back to the start room, the
            // start room excluded. Glyphed bridges only lead into leaf rooms, so none of these
            // candidates is the destination of a glyphed bridge.
            roomsLeadingFromStart.AddRange(rooms.GetRange(1, lengthOfCriticalPath - 2));
            while (destinationToSource.ContainsKey(lockRoom)) {
                roomsLeadingFromStart.Add(lockRoom);
                lockRoom = destinationToSource[lockRoom];
            }

            Room keyRoom = roomsLeadingFromStart[rnd.Next(roomsLeadingFromStart.Count)];

            // The key goes on a random free tile of the chosen room, and that tile then leaves the
            // room's free set.
            MapCoordinate keyPlaceableCoord = keyRoom.startingPosition + keyRoom.freeTileCoordinates.ElementAt(rnd.Next(keyRoom.freeTileCoordinates.Count));
            TileInstance keyTile = keyRoom.tiles[keyPlaceableCoord];

            // The key prefab index follows lockNum, so each lock in this run uses its own
            // glyphKeys entry. The sprite the key's item data picks is shown on the lock, and the
            // lock is bound to that same item data.
            GameObject keyGameObject = Instantiate(theme.glyphKeys[lockNum].gameObject) as GameObject;
            ItemData keyItemData = keyGameObject.GetComponent<ItemPlaceable>().item.itemData;

            string spriteName = keyItemData.AssignSprite();

            lockPlaceable.SetGlyph(spriteName);
            lockPlaceable.key = keyItemData;

            PlaceableObjectInstance keyInstance = keyGameObject.GetComponent<PlaceableObjectInstance>();

            keyTile.placeableObjectInstance = keyInstance;
            keyInstance.GetComponent<LocatableObject>().location = keyTile.coordinates;

            keyRoom.freeTileCoordinates.Remove(keyTile.coordinates - keyRoom.startingPosition);

            // flip the door is necessary
            MapCoordinate direction = bridge.tiles[1].coordinates - bridge.tiles[0].coordinates;
            // The direction runs from the first bridge tile to the second. A non-zero x means the
            // bridge runs sideways, and the door sprite is then mirrored on x. This reads
            // tiles[1], so a glyphed bridge needs at least two tiles.
            if (direction.x != 0) {
                lockPlaceable.transform.localScale = new Vector3(-1f, 1f, 1f);
            }

            // Marking the destination as a glyph room makes AddConnectionBridges skip its doors,
            // so no connection bridge starts or ends there.
            bridge.isGlyphed = true;
            bridge.destination.glyphRoom = true;
            // Alternates per hidden tile, so the tiles along the bridge get false, true, false and
            // so on.
            bool slideFromRight = false;
            // Make the the other tiles you just made invisible and give each a copy of the glyph fx script
            foreach (TileInstance additionalBridgeTile in bridge.tiles.GetRange(1, bridge.tiles.Count - 1)) {
                // Every bridge tile after the lock starts hidden and gets its own effect handler
                // with the bridge direction. Each tile is also registered as a listener of the
                // lock.
                additionalBridgeTile.gameObject.SetActive(false);
                GlyphBridgeFXHandler bridgeFXHandler = additionalBridgeTile.gameObject.AddComponent<GlyphBridgeFXHandler>();
                bridgeFXHandler.direction = direction;
                bridgeFXHandler.slideFromRight = slideFromRight;
                additionalBridgeTile.terrainData = lockRoom.biome.bridgeTileType;
                lockPlaceable.listeners.Add(additionalBridgeTile.gameObject);
                // flip for alternating slide directions
                slideFromRight = !slideFromRight;
            }
         }

        // Tiles reach the map only at this point. The connection-bridge and crumbly passes that
        // follow test mapInstance.tiles for occupancy, so they depend on this copy having happened
        // first.
        Debug.Log("Adding tiles");

        // add all tiles to the map instance
        foreach (Room room in rooms) {
            foreach (TileInstance tileInstance in room.tiles.Values) {
                mapInstance.AddTileInstance(tileInstance.coordinates, tileInstance);
            }
        }
        foreach (Bridge bridge in bridges) {
            foreach (TileInstance tileInstance in bridge.tiles) {
                mapInstance.AddTileInstance(tileInstance.coordinates, tileInstance);
            }
        }


        // CONNECTION BRIDGES
        AddConnectionBridges(mapInstance, bridges[0].tiles[0].terrainData);

        // CRUMBLY CLIFFS
        Dictionary<MapCoordinate, TileInstance> crumblyTiles = new Dictionary<MapCoordinate, TileInstance>();
        // Every tile whose terrain is not named Gen Bridge may spawn a crumbly tile in each empty
        // four-way neighbour, giving room edges a broken fringe.
        foreach (var entry in mapInstance.tiles) {
            // Skips bridge terrain by its asset name, so bridges drawn with that terrain get no
            // crumbly tiles along their sides.
            if (entry.Value.terrainData.name != "Gen Bridge") {
                MapCoordinate[] surroundings = new MapCoordinate[4];
                surroundings[0] = new MapCoordinate(entry.Key.x, entry.Key.y + 1);
                surroundings[1] = new MapCoordinate(entry.Key.x + 1, entry.Key.y);
                surroundings[2] = new MapCoordinate(entry.Key.x, entry.Key.y - 1);
                surroundings[3] = new MapCoordinate(entry.Key.x - 1, entry.Key.y);
                
                foreach (MapCoordinate coord in surroundings) {
                    // A gap that already got a crumbly tile is skipped, so two room tiles sharing
                    // an empty neighbour cannot both fill it.
                    if (!mapInstance.tiles.ContainsKey(coord) && !crumblyTiles.ContainsKey(coord)) {

                        // Finds the owning room by the tile's world coordinate. Tiles outside
                        // every room, such as bridge tiles, find none and are skipped.
                        Room tileRoom = rooms.Find(delegate (Room room) { 
                            return room.tiles.ContainsKey(entry.Key); 
                        });
                        
                        if (tileRoom == null) {
                            continue;
                        }
                        
                        if (tileRoom.biome.primaryCrumbleType == null && tileRoom.biome.secondaryCrumbleType == null) {
                            continue;
                        }

                        // rnd.Next(0, 100) yields 0 to 99 and only 0 to 30 go on, so each gap
                        // fills with a chance of 31 in 100.
                        if (rnd.Next(0,100) > 30) {
                            continue;
                        }

                        GameObject tileGameObject = Instantiate(tilePrefab) as GameObject;
                        TileInstance tileInstance = tileGameObject.GetComponent<TileInstance>();
                        // The crumble type follows the edge tile. Primary terrain takes the
                        // primary crumble and secondary terrain the secondary one. Other terrain,
                        // or a missing matching type, takes a random pick when both exist,
                        // otherwise whichever one exists.
                        if (entry.Value.terrainData == tileRoom.biome.primaryTileType && tileRoom.biome.primaryCrumbleType != null) {
                            tileInstance.terrainData = tileRoom.biome.primaryCrumbleType;
                        } else if (entry.Value.terrainData == tileRoom.biome.secondaryTileType && tileRoom.biome.secondaryCrumbleType != null) {
                            tileInstance.terrainData = tileRoom.biome.secondaryCrumbleType;
                        } else if (tileRoom.biome.primaryCrumbleType != null && tileRoom.biome.secondaryCrumbleType != null) {
                            tileInstance.terrainData = (rnd.Next(0,2) == 0) ? tileRoom.biome.primaryCrumbleType : tileRoom.biome.secondaryCrumbleType;
                        } else {
                            tileInstance.terrainData = (tileRoom.biome.primaryCrumbleType != null) ? tileRoom.biome.primaryCrumbleType : tileRoom.biome.secondaryCrumbleType;
                        }
                        
                        
                        tileInstance.coordinates = coord;
                        // Kept in a separate dictionary and added after the loop, so
                        // mapInstance.tiles is not changed while it is being enumerated.
                        crumblyTiles.Add(coord, tileInstance);
                    }
                }
            }
            
        }
        // Crumbly tiles are added only now, so none of them counts as a room tile that could spawn
        // further crumbly tiles.
        foreach (var entry in crumblyTiles) {
            mapInstance.AddTileInstance(entry.Key, entry.Value);
        }

            // The base generator runs last, after every tile and placeable of this pass is in the
            // map.
            base.GenerateMap(mapInstance, enemyHandler, hero, theme, tilePrefab);

        Debug.Log("Map gen finished");
    }

    /// <summary>
    /// Adds extra corridors between doors of rooms other than the start and glyph rooms, giving the
    /// room tree loops. Doors are collected first, then paired with doors inside a rectangle in
    /// front of them, then joined by a bent bridge. GenerateMap passes the terrain of bridges[0]'s
    /// first tile. When the main route has at least two rooms, that bridge leaves the start room,
    /// is never locked and keeps the start biome's primary terrain.
    /// </summary>
    private void AddConnectionBridges(MapInstance mapInstance, TerrainData terrainD) {
        List<Door> listOfDoors = new List<Door>();
        List<Door> connectingDoors = new List<Door>();

        //dont add bridges to the starting room
        for (int r = 1; r < rooms.Count; r++) {
            if (!rooms[r].glyphRoom){
                for (int i = 0; i < 4; i++) { // Add 1 tile outward from each door to the door list
                    // Door index matches side: 0 steps +y, 1 steps +x, 2 steps -y and 3 steps -x.
                    // The stored coordinate is the room-local door plus startingPosition plus that
                    // step. A door whose outward tile is already taken, for example by a tree
                    // bridge, is left out.
                    switch (i) {
                        case 0:
                            // If the tile coord in the given direction is already taken, don't include it
                            if (!mapInstance.tiles.ContainsKey(rooms[r].doorCoordinates[i] + rooms[r].startingPosition + new MapCoordinate(0, 1)))
                                listOfDoors.Add(new Door(rooms[r].doorCoordinates[i] + rooms[r].startingPosition + new MapCoordinate(0, 1), i));
                            break;
                        case 1:
                            if (!mapInstance.tiles.ContainsKey(rooms[r].doorCoordinates[i] + rooms[r].startingPosition + new MapCoordinate(1, 0)))
                                listOfDoors.Add(new Door(rooms[r].doorCoordinates[i] + rooms[r].startingPosition + new MapCoordinate(1, 0), i));
                            break;
                        case 2:
                            if (!mapInstance.tiles.ContainsKey(rooms[r].doorCoordinates[i] + rooms[r].startingPosition + new MapCoordinate(0, -1)))
                                listOfDoors.Add(new Door(rooms[r].doorCoordinates[i] + rooms[r].startingPosition + new MapCoordinate(0, -1), i));
                            break;
                        case 3:
                            if (!mapInstance.tiles.ContainsKey(rooms[r].doorCoordinates[i] + rooms[r].startingPosition + new MapCoordinate(-1, 0)))
                                listOfDoors.Add(new Door(rooms[r].doorCoordinates[i] + rooms[r].startingPosition + new MapCoordinate(-1, 0), i));
                            break;
                    }
                }
            } 
        }

        // For each door, find other doors within a certain range that are not in the same direction, and add them to a list
        foreach (Door door in listOfDoors) {
            // Builds the search rectangle ahead of the door: connectionBridgeSearchLength deep in
            // the door's direction and half that to each side.
            MapCoordinate topLeftCorner = new MapCoordinate(0, 0);
            MapCoordinate bottomRightCorner = new MapCoordinate(0, 0);
            switch (door.direction) {
                case 0:
                    topLeftCorner = new MapCoordinate(door.coord.x - connectionBridgeSearchLength / 2, door.coord.y + 1);
                    bottomRightCorner = new MapCoordinate(door.coord.x + connectionBridgeSearchLength / 2, door.coord.y + connectionBridgeSearchLength);
                    break;
                case 1:
                    topLeftCorner = new MapCoordinate(door.coord.x + 1, door.coord.y - connectionBridgeSearchLength / 2);
                    bottomRightCorner = new MapCoordinate(door.coord.x + connectionBridgeSearchLength, door.coord.y + connectionBridgeSearchLength / 2);
                    break;
                case 2:
                    topLeftCorner = new MapCoordinate(door.coord.x - connectionBridgeSearchLength / 2, door.coord.y - connectionBridgeSearchLength);
                    bottomRightCorner = new MapCoordinate(door.coord.x + connectionBridgeSearchLength / 2, door.coord.y - 1);
                    break;
                case 3:
                    topLeftCorner = new MapCoordinate(door.coord.x - connectionBridgeSearchLength, door.coord.y - connectionBridgeSearchLength / 2);
                    bottomRightCorner = new MapCoordinate(door.coord.x - 1, door.coord.y + connectionBridgeSearchLength / 2);
                    break;
            }

            List<Door> doorsInRange = new List<Door>();
            foreach (Door otherDoor in listOfDoors) {
                // A partner must differ from the door in both x and y, lie strictly inside the
                // rectangle, and face another way. With search length 10, a side-0 door at (0,0)
                // accepts partners with x from -4 to 4 and y from 2 to 9.
                if (door.coord.x != otherDoor.coord.x && door.coord.y != otherDoor.coord.y && otherDoor.coord.x > topLeftCorner.x && otherDoor.coord.x < bottomRightCorner.x && otherDoor.coord.y > topLeftCorner.y && otherDoor.coord.y < bottomRightCorner.y && otherDoor.direction != door.direction) {
                    doorsInRange.Add(otherDoor);
                }
            }
            if (doorsInRange.Count > 0) {
                // Doors without any partner are dropped here, so the last loop only sees doors
                // that can connect.
                connectingDoors.Add(new Door(door.coord, door.direction, doorsInRange));
            }
        }

        // Get some random target from the valid ones and draw a bridge from source to destination
        foreach (Door door in connectingDoors) {
            // Each door with partners draws its own bridge. When two doors pick each other, the
            // second attempt meets the tiles laid by the first, so DrawBridgeLine adds nothing.
            Door target = door.validTargets[UnityEngine.Random.Range(0, door.validTargets.Count)];
            DrawBridgeLine(door, target, mapInstance, terrainD);
        }
    }

    /// <summary>
    /// Lays a corridor from sourceDoor.coord to targetDoor.coord. It runs straight out from the
    /// source, crosses sideways at the step given by oppositeCoordinate, and then runs straight to
    /// the target. All coordinates are built first and instantiated only if none is already a map
    /// tile, so a bridge is placed whole or not at all. Returns whether tiles were added.
    /// </summary>
    private bool DrawBridgeLine(Door sourceDoor, Door targetDoor, MapInstance mapInstance, TerrainData terrainD) {
        List<MapCoordinate> appendageTileCoordinates = new List<MapCoordinate>();
        int oppositeCoordinate = 0;
        int spanX = Mathf.Abs(sourceDoor.coord.x - targetDoor.coord.x) + 1;
        int spanY = Mathf.Abs(sourceDoor.coord.y - targetDoor.coord.y) + 1;
        bool pastCrossing = false;
        switch (sourceDoor.direction) {
            // Worked case: source (0,0) and target (3,6) give spanX 4, spanY 7 and
            // oppositeCoordinate (6 + 1) / 2 = 3. That yields (0,0) to (0,2), the crossing row
            // (0,3) to (3,3), then (3,4) to (3,6), ending on the target.
            case 0:
                oppositeCoordinate = Mathf.Abs(targetDoor.coord.y - sourceDoor.coord.y + 1) / 2;
                for (int i = 0; i < spanY; i++) {
                    if (i == oppositeCoordinate) {
                        pastCrossing = true;
                        for (int j = 0; j < spanX; j++) {
                            // The crossing row always starts at the smaller x, so it links both
                            // vertical legs whichever side the target is on.
                            if (sourceDoor.coord.x - targetDoor.coord.x > 0)
                                appendageTileCoordinates.Add(new MapCoordinate(targetDoor.coord.x + j, sourceDoor.coord.y + i));
                            else
                                appendageTileCoordinates.Add(new MapCoordinate(sourceDoor.coord.x + j, sourceDoor.coord.y + i));
                        }
                    }
                    else if (pastCrossing) { appendageTileCoordinates.Add(new MapCoordinate(targetDoor.coord.x, sourceDoor.coord.y + i)); }
                    else { appendageTileCoordinates.Add(new MapCoordinate(sourceDoor.coord.x, sourceDoor.coord.y + i)); }
                }
                break;
            // Same shape along x. Source (0,0) and target (6,-2) give oppositeCoordinate 3, so the
            // tiles are (0,0) to (2,0), then the column (3,-2) to (3,0), then (4,-2) to (6,-2).
            case 1:
                oppositeCoordinate = Mathf.Abs(targetDoor.coord.x - sourceDoor.coord.x + 1) / 2;
                for (int i = 0; i < spanX; i++) {
                    if (i == oppositeCoordinate) {
                        pastCrossing = true;
                        for (int j = 0; j < spanY; j++) {
                            if (sourceDoor.coord.y - targetDoor.coord.y > 0)
                                appendageTileCoordinates.Add(new MapCoordinate(sourceDoor.coord.x + i, targetDoor.coord.y + j));
                            else
                                appendageTileCoordinates.Add(new MapCoordinate(sourceDoor.coord.x + i, sourceDoor.coord.y + j));
                        }
                    }
                    else if (pastCrossing) { appendageTileCoordinates.Add(new MapCoordinate(sourceDoor.coord.x + i, targetDoor.coord.y)); }
                    else { appendageTileCoordinates.Add(new MapCoordinate(sourceDoor.coord.x + i, sourceDoor.coord.y)); }
                }
                break;
            // Mirror of case 0 going toward -y. The vertical legs step down from the source while
            // the crossing row still spans the smaller to the larger x.
            case 2:
                oppositeCoordinate = Mathf.Abs(targetDoor.coord.y - sourceDoor.coord.y + 1) / 2;
                for (int i = 0; i < spanY; i++) {
                    if (i == oppositeCoordinate) {
                        pastCrossing = true;
                        for (int j = 0; j < spanX; j++) {
                            if (sourceDoor.coord.x - targetDoor.coord.x > 0)
                                appendageTileCoordinates.Add(new MapCoordinate(targetDoor.coord.x + j, sourceDoor.coord.y - i));
                            else
                                appendageTileCoordinates.Add(new MapCoordinate(sourceDoor.coord.x + j, sourceDoor.coord.y - i));
                        }
                    }
                    else if (pastCrossing) { appendageTileCoordinates.Add(new MapCoordinate(targetDoor.coord.x, sourceDoor.coord.y - i)); }
                    else { appendageTileCoordinates.Add(new MapCoordinate(sourceDoor.coord.x, sourceDoor.coord.y - i)); }
                }
                break;
            // Mirror of case 1 going toward -x. The horizontal legs step left while the crossing
            // column spans the smaller to the larger y.
            case 3:
                oppositeCoordinate = Mathf.Abs(targetDoor.coord.x - sourceDoor.coord.x + 1) / 2;
                for (int i = 0; i < spanX; i++) {
                    if (i == oppositeCoordinate) {
                        pastCrossing = true;
                        for (int j = 0; j < spanY; j++) {
                            if (sourceDoor.coord.y - targetDoor.coord.y > 0)
                                appendageTileCoordinates.Add(new MapCoordinate(sourceDoor.coord.x - i, targetDoor.coord.y + j));
                            else
                                appendageTileCoordinates.Add(new MapCoordinate(sourceDoor.coord.x - i, sourceDoor.coord.y + j));
                        }
                    }
                    else if (pastCrossing) { appendageTileCoordinates.Add(new MapCoordinate(sourceDoor.coord.x - i, targetDoor.coord.y)); }
                    else { appendageTileCoordinates.Add(new MapCoordinate(sourceDoor.coord.x - i, sourceDoor.coord.y)); }
                }
                break;
        }

        // Any existing tile on the path cancels the bridge before anything is created. Repeated
        // coordinates are dropped so no tile is instantiated twice.
        List<MapCoordinate> notDuplicateCoordinates = new List<MapCoordinate>();
        foreach (MapCoordinate tileCoord in appendageTileCoordinates) {
            if (mapInstance.tiles.ContainsKey(tileCoord))
                return false;
            if (!notDuplicateCoordinates.Contains(tileCoord))
                notDuplicateCoordinates.Add(tileCoord);
        }


        foreach (MapCoordinate tileCoord in notDuplicateCoordinates) {
            GameObject tileGameObject = Instantiate(tilePrefab) as GameObject;
            TileInstance tileInstance = tileGameObject.GetComponent<TileInstance>();
            tileInstance.terrainData = terrainD;
            tileInstance.coordinates = tileCoord;
            mapInstance.AddTileInstance(tileCoord, tileInstance);
        }
        return true;
    }


    /// <summary>
    /// Builds one room of the given type and biome. With a parent, it also positions the room
    /// beside the parent and records the joining bridge. It returns null, without touching rooms or
    /// bridges, when no side of the parent fits, and the caller adds the returned room to rooms.
    /// freeTileCoordinates, obstaclesCoordinates, freeBlockablePlaceableCoordinates and
    /// doorCoordinates are room-local, while tiles is keyed by world coordinates.
    /// </summary>
    Room CreateRoom(RoomType roomType, Room parent, RoomBiome biome) {
        Room newRoom = new Room();
        // The grid takes the type's maximum size. Width and height then act as the room's bounding
        // box for placement and overlap checks, even where cells are empty.
        newRoom.width = roomType.maxWidth;
        newRoom.height = roomType.maxHeight;

        newRoom.biome = biome;


        MapCoordinate[] surroundings = new MapCoordinate[4];
        List<MapCoordinate> validTiles = SetRoomTilePositions(newRoom, roomType);

        newRoom.freeTileCoordinates = new HashSet<MapCoordinate>();
        newRoom.obstaclesCoordinates = new HashSet<MapCoordinate>();
        newRoom.freeBlockablePlaceableCoordinates = new HashSet<MapCoordinate>();
        foreach (MapCoordinate coord in validTiles)
            newRoom.freeTileCoordinates.Add(coord.Clone());
        // Doors stay tiles but leave the free set, so nothing placed from the free set lands on a
        // doorway.
        newRoom.freeTileCoordinates.RemoveWhere(delegate (MapCoordinate coord) {
            return newRoom.doorCoordinates.Contains(coord);
        });


        int doorToUse = 0;

        // If the parent is null, this is the first room
        if (parent == null) {
            newRoom.startingPosition = new MapCoordinate(0, 0);
        } else {
            // Find somewhere to put the newly created room to the side of the parent with the least intersections
            newRoom.startingPosition = new MapCoordinate(0, 0);
            // Sides are numbered like doors: 0 above, 1 right, 2 below, 3 left. The shuffle draws
            // from i to the end, so any order of sides can come out.
            int[] tryOrder = new int[] { 0, 1, 2, 3 };

            // shuffle it for random chances each time
            int rndVal;
            int swapVal;
            for (int i = 0; i < tryOrder.Length; i++) {
                rndVal = rnd.Next(i, tryOrder.Length);
                swapVal = tryOrder[i];
                tryOrder[i] = tryOrder[rndVal];
                tryOrder[rndVal] = swapVal;
            }
            bool found = false;
            // One gap per call, shared by all four sides. Integer UnityEngine.Random.Range
            // excludes its upper bound, hence the + 1.
            newRoomOffsetAmount = UnityEngine.Random.Range(bridgeLengthMin, bridgeLengthMax + 1);
            foreach (int side in tryOrder) {
                newRoom.startingPosition.x = parent.startingPosition.x;
                newRoom.startingPosition.y = parent.startingPosition.y;
                switch (side) {
                    // Side 0 lines the new bottom door up with the parent's top door on x.
                    // Example: parent at (0,0) with height 8, parent top door local (3,7), new
                    // bottom door local (5,0) and gap 3 give start (0 + 3 - 5, 0 + 8 + 3) = (-2,
                    // 11), putting the new door at world (3,11).
                    case 0:
                        newRoom.startingPosition.x += parent.doorCoordinates[0].x - newRoom.doorCoordinates[2].x;
                        newRoom.startingPosition.y += parent.height + newRoomOffsetAmount;
                        break;
                    // Side 1 lines the new left door up with the parent's right door on y and
                    // starts the new box parent.width + gap to the right.
                    case 1:
                        newRoom.startingPosition.y += parent.doorCoordinates[1].y - newRoom.doorCoordinates[3].y;
                        newRoom.startingPosition.x += parent.width + newRoomOffsetAmount;
                        break;
                    // Side 2 goes below the parent, so the offset subtracts the new room's own
                    // height plus the gap.
                    case 2:
                        newRoom.startingPosition.x += parent.doorCoordinates[2].x - newRoom.doorCoordinates[0].x;
                        newRoom.startingPosition.y -= newRoom.height + newRoomOffsetAmount;
                        break;
                    case 3:
                        newRoom.startingPosition.y += parent.doorCoordinates[3].y - newRoom.doorCoordinates[1].y;
                        newRoom.startingPosition.x -= newRoom.width + newRoomOffsetAmount;
                        break;
                }

                // The first side whose bounding box clears every placed room wins, and doorToUse
                // remembers it for the bridge.
                if (!DoesRoomOverlap(newRoom)) {
                    doorToUse = side;
                    found = true;
                    break;
                }
            }

            if (found == false) {
                return null;
            }
        }

        // Tile objects are created only after a position is found, so a failed placement leaves no
        // game objects behind.
        newRoom.tiles = new Dictionary<MapCoordinate, TileInstance>();
        GameObject tileGameObject;
        TileInstance tileInstance;
        List<KeyValuePair<MapCoordinate, float>> tilesToGenerate = new List<KeyValuePair<MapCoordinate, float>>();

        float noiseValue;
        bool wasAdded;
        // Random offsets move the noise sample window, so rooms of the same shape get different
        // terrain patterns.
        int xOffset = rnd.Next(0, 100);
        int yOffset = rnd.Next(0, 100);
        // Insertion builds a list sorted by ascending noise. The 0.2 scale gives smooth, broad
        // noise, so the lowest values form connected patches.
        foreach (MapCoordinate coord in validTiles) {
            noiseValue = Mathf.PerlinNoise(xOffset + 0.2f * coord.x, yOffset + 0.2f * coord.y);
            wasAdded = false;
            for (int j = 0; j < tilesToGenerate.Count; j++) {
                if (noiseValue < tilesToGenerate[j].Value) {
                    tilesToGenerate.Insert(j, new KeyValuePair<MapCoordinate, float>(coord, noiseValue));
                    wasAdded = true;
                    break;
                }
            }
            if (!wasAdded) {
                tilesToGenerate.Add(new KeyValuePair<MapCoordinate, float>(coord, noiseValue));
            }
        }

        // The lowest-noise share becomes primary terrain and the rest secondary. For example, 40
        // tiles with proportionOfRoomPrimary 0.25 give the 10 lowest-noise tiles primary terrain.
        int primaryTilesToGenerate = Mathf.RoundToInt(validTiles.Count * newRoom.biome.proportionOfRoomPrimary);

        for (int i = 0; i < primaryTilesToGenerate; i++) {
            tileGameObject = Instantiate(tilePrefab) as GameObject;
            tileInstance = tileGameObject.GetComponent<TileInstance>();
            tileInstance.coordinates = newRoom.startingPosition + tilesToGenerate[i].Key;
            tileInstance.terrainData = newRoom.biome.primaryTileType;
            newRoom.tiles.Add(tileInstance.coordinates, tileInstance);
        }
        for (int i = primaryTilesToGenerate; i < validTiles.Count; i++) {
            tileGameObject = Instantiate(tilePrefab) as GameObject;
            tileInstance = tileGameObject.GetComponent<TileInstance>();
            tileInstance.coordinates = newRoom.startingPosition + tilesToGenerate[i].Key;
            tileInstance.terrainData = newRoom.biome.secondaryTileType;
            newRoom.tiles.Add(tileInstance.coordinates, tileInstance);
        }
        

        // A primary tile with a secondary tile directly above, below, right or left becomes
        // transition terrain. Changed tiles are neither primary nor secondary, so the change does
        // not spread. surroundingCoord is reused only as a lookup key and is never stored.
        if (newRoom.biome.transitionTileType != null) {
            TileInstance checkInstance;
            MapCoordinate surroundingCoord = new MapCoordinate(0, 0);
            foreach (KeyValuePair<MapCoordinate, TileInstance> entry in newRoom.tiles) {
                checkInstance = entry.Value;
                if (checkInstance.terrainData == newRoom.biome.primaryTileType) {
                    surroundingCoord.x = entry.Key.x;
                    surroundingCoord.y = entry.Key.y + 1;
                    if (newRoom.tiles.TryGetValue(surroundingCoord, out checkInstance)) {
                        if (checkInstance.terrainData == newRoom.biome.secondaryTileType) {
                            entry.Value.terrainData = newRoom.biome.transitionTileType;
                            continue;
                        }
                    }
                    surroundingCoord.y = entry.Key.y - 1;
                    if (newRoom.tiles.TryGetValue(surroundingCoord, out checkInstance)) {
                        if (checkInstance.terrainData == newRoom.biome.secondaryTileType) {
                            entry.Value.terrainData = newRoom.biome.transitionTileType;
                            continue;
                        }
                    }
                    surroundingCoord.x = entry.Key.x + 1;
                    surroundingCoord.y = entry.Key.y;
                    if (newRoom.tiles.TryGetValue(surroundingCoord, out checkInstance)) {
                        if (checkInstance.terrainData == newRoom.biome.secondaryTileType) {
                            entry.Value.terrainData = newRoom.biome.transitionTileType;
                            continue;
                        }
                    }
                    surroundingCoord.x = entry.Key.x - 1;
                    if (newRoom.tiles.TryGetValue(surroundingCoord, out checkInstance)) {
                        if (checkInstance.terrainData == newRoom.biome.secondaryTileType) {
                            entry.Value.terrainData = newRoom.biome.transitionTileType;
                            continue;
                        }
                    }
                }
            }
        }

        // Inner tiles are those whose whole 3x3 neighbourhood exists in the room, so a lake never
        // reaches the room's edge.
        if (roomType.hasLake && newRoom.biome.lakeTileType != null) {
            HashSet<TileInstance> innerTileOptions = new HashSet<TileInstance>();
            MapCoordinate surrounding = new MapCoordinate(0, 0);
            bool isOnEdge = false;
            foreach (TileInstance tile in newRoom.tiles.Values) {
                isOnEdge = false;
                for (int x = tile.coordinates.x - 1; x <= tile.coordinates.x + 1; x++) {
                    for (int y = tile.coordinates.y - 1; y <= tile.coordinates.y + 1; y++) {
                        surrounding.x = x;
                        surrounding.y = y;
                        if (!newRoom.tiles.ContainsKey(surrounding)) {
                            isOnEdge = true;
                        }
                    }
                }
                if (!isOnEdge) {
                    innerTileOptions.Add(tile);
                }
            }

            // The lake target is 3 to 9 tiles, grown breadth-first from a random inner tile
            // through inner tiles only. Growth stops at the target or when no inner neighbour is
            // left. Only inner tiles are enqueued, so their four neighbours always exist and the
            // tiles lookup finds each one.
            int lakeGenAmount = rnd.Next(3, 10);
            Queue<TileInstance> tilesToFill = new Queue<TileInstance>();
            HashSet<TileInstance> alreadyFilled = new HashSet<TileInstance>();
            tilesToFill.Enqueue(innerTileOptions.ElementAt(rnd.Next(innerTileOptions.Count)));
            MapCoordinate[] lakeSurroundings = new MapCoordinate[4];
            lakeSurroundings[0] = new MapCoordinate(0,0);
            lakeSurroundings[1] = new MapCoordinate(0, 0);
            lakeSurroundings[2] = new MapCoordinate(0, 0);
            lakeSurroundings[3] = new MapCoordinate(0, 0);
            while (tilesToFill.Count > 0 && lakeGenAmount > alreadyFilled.Count) {
                TileInstance instance = tilesToFill.Dequeue();
                instance.terrainData = newRoom.biome.lakeTileType;
                alreadyFilled.Add(instance);
                // Lake tiles leave the free set, so nothing is placed on them. The reachability
                // search later only crosses them if their terrain reports Walking.
                newRoom.freeTileCoordinates.Remove(instance.coordinates - newRoom.startingPosition);
                surrounding = instance.coordinates;
                lakeSurroundings[0].x = surrounding.x;
                lakeSurroundings[0].y = surrounding.y + 1;
                lakeSurroundings[1].x = surrounding.x + 1;
                lakeSurroundings[1].y = surrounding.y;
                lakeSurroundings[2].x = surrounding.x;
                lakeSurroundings[2].y = surrounding.y - 1;
                lakeSurroundings[3].x = surrounding.x - 1;
                lakeSurroundings[3].y = surrounding.y;
                TileInstance lakeTile;
                foreach (MapCoordinate coord in lakeSurroundings) {
                    lakeTile = newRoom.tiles[coord];
                    if (innerTileOptions.Contains(lakeTile) && !alreadyFilled.Contains(lakeTile)) {
                        tilesToFill.Enqueue(lakeTile);
                    }
                }
            }
        }


        // A second noise field with fresh offsets and a much higher frequency of 2.5 per tile
        // scatters obstacles instead of clumping them. Free tiles are again sorted by ascending
        // noise.
        xOffset = rnd.Next(0, 10000);
        yOffset = rnd.Next(0, 10000);
        tilesToGenerate.Clear();
        foreach (MapCoordinate coord in newRoom.freeTileCoordinates) {
            noiseValue = Mathf.PerlinNoise(xOffset + 2.5f * coord.x, yOffset + 2.5f * coord.y);
            wasAdded = false;
            for (int j = 0; j < tilesToGenerate.Count; j++) {
                if (noiseValue < tilesToGenerate[j].Value) {
                    tilesToGenerate.Insert(j, new KeyValuePair<MapCoordinate, float>(coord, noiseValue));
                    wasAdded = true;
                    break;
                }
            }
            if (!wasAdded) {
                tilesToGenerate.Add(new KeyValuePair<MapCoordinate, float>(coord, noiseValue));
            }
        }

        // Obstacles go on round(proportionOfRoomObstacles * free tiles) of the lowest-noise free
        // tiles. For example, 0.1 of 42 free tiles gives 4.
        int obstaclesToGenerate = Mathf.RoundToInt(newRoom.biome.proportionOfRoomObstacles * newRoom.freeTileCoordinates.Count);
        TileInstance obstacleTile;
        for (int i = 0; i < obstaclesToGenerate; i++) {
            obstacleTile = newRoom.tiles[newRoom.startingPosition + tilesToGenerate[i].Key];
            GameObject placeableGameObject;
            // Tiles on any terrain other than secondary, transition included, take a primary
            // obstacle.
            if (obstacleTile.terrainData != newRoom.biome.secondaryTileType) {
                placeableGameObject = Instantiate(newRoom.biome.primaryObstacles[rnd.Next(0, newRoom.biome.primaryObstacles.Count)].gameObject) as GameObject;
            } else {
                placeableGameObject = Instantiate(newRoom.biome.secondaryObstacles[rnd.Next(0, newRoom.biome.secondaryObstacles.Count)].gameObject) as GameObject;
            }

            PlaceableObjectInstance placeableInstance = placeableGameObject.GetComponent<PlaceableObjectInstance>();
            obstacleTile.placeableObjectInstance = placeableInstance;
            placeableInstance.GetComponent<LocatableObject>().location = obstacleTile.coordinates;
            // The coordinate moves from the free set to obstaclesCoordinates, both room-local.
            newRoom.freeTileCoordinates.Remove(tilesToGenerate[i].Key);
            newRoom.obstaclesCoordinates.Add(tilesToGenerate[i].Key);
        }

        // A flood fill from the top door over free tiles and doors collects every coordinate
        // reachable without crossing an obstacle. The queue check keeps a coordinate from being
        // enqueued twice.
        HashSet<MapCoordinate> navigatableSet = new HashSet<MapCoordinate>();
        Queue<MapCoordinate> queue = new Queue<MapCoordinate>();
        queue.Enqueue(newRoom.doorCoordinates[0]);

        surroundings[0] = new MapCoordinate(0, 0);
        surroundings[1] = new MapCoordinate(0, 0);
        surroundings[2] = new MapCoordinate(0, 0);
        surroundings[3] = new MapCoordinate(0, 0);
        MapCoordinate current;
        while (queue.Count > 0) {
            current = queue.Dequeue();
            navigatableSet.Add(current.Clone());
            surroundings[0].x = current.x;
            surroundings[0].y = current.y + 1;
            surroundings[1].x = current.x + 1;
            surroundings[1].y = current.y;
            surroundings[2].x = current.x;
            surroundings[2].y = current.y - 1;
            surroundings[3].x = current.x - 1;
            surroundings[3].y = current.y;
            foreach (MapCoordinate surrounding in surroundings) {
                if (navigatableSet.Contains(surrounding)) {
                    continue;
                }
                if (queue.Contains(surrounding)) {
                    continue;
                }
                if (newRoom.freeTileCoordinates.Contains(surrounding)) {
                    // surroundings holds four reused objects that are overwritten on each step, so
                    // they are cloned before going into the queue.
                    queue.Enqueue(surrounding.Clone());
                }
                if (newRoom.doorCoordinates.Contains(surrounding)) {
                    queue.Enqueue(surrounding.Clone());
                }
            }
        }

        // Each free tile or door the flood fill missed is joined to the reachable area by clearing
        // a path of obstacles.
        HashSet<MapCoordinate> closedSet = new HashSet<MapCoordinate>();
        Dictionary<MapCoordinate, int> openSet = new Dictionary<MapCoordinate, int>();
        Dictionary<MapCoordinate, MapCoordinate> pathPrevious = new Dictionary<MapCoordinate, MapCoordinate>();
        int currentGScore;
        MapCoordinate nextCoord;
        TileInstance nextLookup;
        PlaceableObjectInstance oldPlaceable;
        List<MapCoordinate> obstaclesToPath = new List<MapCoordinate>();
        foreach (MapCoordinate item in newRoom.freeTileCoordinates) {
            obstaclesToPath.Add(item);
        }
        obstaclesToPath.AddRange(newRoom.doorCoordinates);
        obstaclesToPath.RemoveAll(coord => navigatableSet.Contains(coord));
        
        foreach (MapCoordinate unreachablePlaceable in obstaclesToPath) {
            // An earlier carved path may already have connected this tile, so it is checked again
            // before searching.
            if (navigatableSet.Contains(unreachablePlaceable)) {
                continue;
            }
            //then run astar with all possible obstacle points as endpoint.
            //for each tile with placeable on it in the path, destroy PlaceableObjectInstance's gameobject, set tile to remove placeable. then break
            openSet.Clear();
            closedSet.Clear();
            pathPrevious.Clear();
            // The search starts at the unreachable tile with cost 0. Stepping onto a free tile or
            // door keeps the cost, while stepping onto another tile costs 1, so paths crossing
            // fewer obstacles are expanded first.
            openSet.Add(unreachablePlaceable, 0);
            while (openSet.Count > 0)
            {
                // Picks the open entry with the lowest cost, looking only at costs under 100.
                currentGScore = 100;
                current = null;
                foreach (KeyValuePair<MapCoordinate, int> a in openSet)
                {
                    if (a.Value < currentGScore)
                    {
                        currentGScore = a.Value;
                        current = a.Key;
                    }
                }

                // Reaching any tile in the reachable set ends the search. The path is walked back
                // through pathPrevious to the start tile, destroying each placeable on it,
                // dropping it from the obstacles, and marking it reachable and free. Doors stay
                // out of the free set.
                if (navigatableSet.Contains(current))
                {
                    while (pathPrevious.ContainsKey(current))
                    {
                        oldPlaceable = newRoom.tiles[newRoom.startingPosition + current].placeableObjectInstance;
                        if (oldPlaceable != null)
                        {
                            GameObject.Destroy(oldPlaceable.gameObject);
                            newRoom.tiles[newRoom.startingPosition + current].placeableObjectInstance = null;
                        }
                        nextCoord = current.Clone();
                        newRoom.obstaclesCoordinates.Remove(nextCoord);
                        navigatableSet.Add(nextCoord);
                        if (!newRoom.doorCoordinates.Contains(nextCoord))
                        {
                            newRoom.freeTileCoordinates.Add(nextCoord);
                        }
                        current = pathPrevious[current];
                    }
                    // The start tile has no pathPrevious entry, so the walk stops before it and it
                    // is marked reachable here.
                    navigatableSet.Add(current.Clone());
                    break;
                }

                openSet.Remove(current);
                closedSet.Add(current);

                surroundings[0].x = current.x;
                surroundings[0].y = current.y + 1;
                surroundings[1].x = current.x + 1;
                surroundings[1].y = current.y;
                surroundings[2].x = current.x;
                surroundings[2].y = current.y - 1;
                surroundings[3].x = current.x - 1;
                surroundings[3].y = current.y;
                foreach (MapCoordinate surrounding in surroundings)
                {
                    if (closedSet.Contains(surrounding) | openSet.ContainsKey(surrounding))
                    {
                        continue;
                    }
                    // Free tiles and doors join at the current cost. Any other room tile joins at
                    // one more only if its terrain reports Walking in GetMovementMask(false), so
                    // tiles with non-walkable terrain stay walls.
                    if (newRoom.freeTileCoordinates.Contains(surrounding) | newRoom.doorCoordinates.Contains(surrounding))
                    {
                        nextCoord = surrounding.Clone();
                        openSet.Add(nextCoord, currentGScore);
                        pathPrevious.Add(nextCoord, current.Clone());
                    }
                    else if (newRoom.tiles.TryGetValue (newRoom.startingPosition + surrounding, out nextLookup) && (nextLookup.GetMovementMask(false) & MovementMode.Walking) != 0)
                    {
                        nextCoord = surrounding.Clone();
                        openSet.Add(nextCoord, currentGScore + 1);
                        pathPrevious.Add(nextCoord, current.Clone());
                    }
                }
            }
        }

        // An obstacle with at least one free four-way neighbour becomes a blockable spot, unless
        // it is a door. A blocking placeable such as the teleporter may replace the obstacle there
        // and still be reached from the free tile beside it.
        foreach (MapCoordinate obstacle in newRoom.obstaclesCoordinates) {
            surroundings[0].x = obstacle.x;
            surroundings[0].y = obstacle.y + 1;
            surroundings[1].x = obstacle.x + 1;
            surroundings[1].y = obstacle.y;
            surroundings[2].x = obstacle.x;
            surroundings[2].y = obstacle.y - 1;
            surroundings[3].x = obstacle.x - 1;
            surroundings[3].y = obstacle.y;

            foreach(MapCoordinate surrounding in surroundings) {
                if(newRoom.freeTileCoordinates.Contains(surrounding))
                {
                    if (!newRoom.doorCoordinates.Contains(obstacle))
                    {
                        newRoom.freeBlockablePlaceableCoordinates.Add(obstacle);
                    }
                    break;
                }
            }
            
        }
        
        // The bridge runs from the parent's door on the chosen side to the facing door of the new
        // room. Its tiles use the parent's primary terrain and stay in the bridge until
        // GenerateMap copies them into the map.
        if (parent != null) {
            Bridge bridge = new Bridge();
            bridge.source = parent;
            bridge.destination = newRoom;
            bridge.tiles = new List<TileInstance>();
            bridge.sourceDoorLocation = parent.doorCoordinates[doorToUse];

            validTiles = SetBridgeTilePositions(parent, newRoom, doorToUse);

            foreach (MapCoordinate coord in validTiles) {
                tileGameObject = Instantiate(tilePrefab) as GameObject;
                tileInstance = tileGameObject.GetComponent<TileInstance>();
                tileInstance.coordinates = coord;
                tileInstance.terrainData = parent.biome.primaryTileType;
                bridge.tiles.Add(tileInstance);
            }

            bridges.Add(bridge);
        }

        return newRoom;
    }

    /// <summary>
    /// Treats each room as a width by height box from its startingPosition and reports a clash when
    /// the boxes overlap or touch on both axes. For example, a room at row 0 with height 8 covers
    /// rows 0 to 7; a room starting at row 8 clashes while one at row 9 does not, so at least one
    /// empty row separates them. Only rooms already in rooms are checked.
    /// </summary>
    bool DoesRoomOverlap(Room room) {
        MapCoordinate coordDifference;
        bool mightContain;
        foreach (Room roomInQuestion in rooms) {
            coordDifference = room.startingPosition - roomInQuestion.startingPosition;
            mightContain = false;
            if (coordDifference.y >= 0 & coordDifference.y < roomInQuestion.height + 1) {
                mightContain = true;
            }
            if (coordDifference.y < 0 & coordDifference.y > -room.height - 1) {
                mightContain = true;
            }
            if (mightContain) {
                if (coordDifference.x >= 0 & coordDifference.x < roomInQuestion.width + 1) {
                    return true;
                }
                if (coordDifference.x < 0 & coordDifference.x > -room.width - 1) {
                    return true;
                }
            }
        }
        return false;
    }

    List<MapCoordinate> SetRoomTilePositions(Room room, RoomType roomType)
    {
        // Our twoDimensionalMap being initialised
        int[,] twoDimensionalMap = new int[room.width, room.height];
        // Holds each smoothing pass's output, so cells in one pass are judged only on the previous
        // pass's values.
        int[,] smoothedMap = new int[room.width, room.height];

        for (int x = 0; x < room.width; x++)
        {
            for (int y = 0; y < room.height; y++)
            {
                // Generating a fully random map with seedRoomDensity as percent chance of a tile in each spot
                float randValue = UnityEngine.Random.value;
                // UnityEngine.Random.value lies between 0 and 1, so a cell is filled with a chance
                // of about seedRoomDensity.
                if (randValue > seedRoomDensity)
                {
                    twoDimensionalMap[x, y] = 0;
                }
                else
                {
                    twoDimensionalMap[x, y] = 1;
                }
            }
        }

        // Generating large clump to guarantee min size is met
        int clumpStartX = rnd.Next(0, room.width - roomType.minWidth);
        // A solid minWidth by minHeight block is stamped at a random spot, and Next excludes its
        // upper bound. Width 10 and minWidth 4 give block starts 0 to 5. With both minimums at
        // least 2, every block cell sees at least four block cells in its 3x3 window, so smoothing
        // never removes the block.
        int clumpStartY = rnd.Next(0, room.height - roomType.minHeight);
        for (int i = clumpStartX; i < clumpStartX + roomType.minWidth; i++)
        {
            for (int j = clumpStartY; j < clumpStartY + roomType.minHeight; j++)
            {
                twoDimensionalMap[i, j] = 1;
            }
        }

        int surroundingCount;
        // Each pass counts filled cells in the 3x3 window around a cell, the cell included and
        // clipped at the grid edge. The cell is filled when the count is 4 or more, whatever its
        // current state, since both branches apply the same rule. Edge windows hold 6 cells and
        // corner windows 4, so edges need a larger filled share to survive.
        for (int i = 0; i < numberOfSmoothingPasses; i++)
        {
            // looping through each tile in the map
            for (int x = 0; x < room.width; x++)
            {
                for (int y = 0; y < room.height; y++)
                {
                    surroundingCount = 0;
                    for (int ny = Math.Max(0, y - 1); ny <= Math.Min(y + 1, room.height - 1); ny++)
                    {
                        for (int nx = Math.Max(0, x - 1); nx <= Math.Min(x + 1, room.width - 1); nx++)
                        {
                            if (twoDimensionalMap[nx, ny] == 1) {
                                surroundingCount++;
                            }
                        }
                    }

                    if (twoDimensionalMap[x, y] == 1) {
                        if (surroundingCount >= 4) {
                            smoothedMap[x, y] = 1;
                        }
                        else {
                            smoothedMap[x, y] = 0;
                        }
                    }
                    else {
                        if (surroundingCount >= 4) {
                            smoothedMap[x, y] = 1;
                        }
                        else {
                            smoothedMap[x, y] = 0;
                        }
                    }
                }
            }
            // Copies the pass result back so the next pass and the door search read the smoothed
            // grid.
            System.Array.Copy(smoothedMap, twoDimensionalMap, smoothedMap.Length);
        }

        List<MapCoordinate> validTiles = new List<MapCoordinate>();

        for (int i = 0; i < room.width; i++) {
            for (int j = 0; j < room.height; j++) {
                if (twoDimensionalMap[i, j] == 1) {
                    validTiles.Add(new MapCoordinate(i, j));
                }
            }
        }

        //Door Generation
        List<MapCoordinate> topDoorOptions = new List<MapCoordinate>();
        List<MapCoordinate> rightDoorOptions = new List<MapCoordinate>();
        List<MapCoordinate> bottomDoorOptions = new List<MapCoordinate>();
        List<MapCoordinate> leftDoorOptions = new List<MapCoordinate>();
        room.doorCoordinates = new List<MapCoordinate>();

        // The top door is a random filled cell of the highest row that has any. The right, bottom
        // and left doors come from the rightmost column, lowest row and leftmost column. The list
        // order is 0 top, 1 right, 2 bottom, 3 left, matching the side numbers used by CreateRoom
        // and the bridge code.
        for (int j = room.height - 1; j >= 0; j--) {
            for (int i = 0; i < room.width; i++) {
                if (twoDimensionalMap[i, j] == 1) {
                    topDoorOptions.Add(new MapCoordinate(i, j));
                }
            }
            if (topDoorOptions.Count > 0) {
                break;
            }
        }
        room.doorCoordinates.Add(topDoorOptions[rnd.Next(0, topDoorOptions.Count)]);

        for (int i = room.width - 1; i >= 0; i--) {
            for (int j = 0; j < room.height; j++) {
                if (twoDimensionalMap[i, j] == 1) {
                    rightDoorOptions.Add(new MapCoordinate(i, j));
                }
            }
            if (rightDoorOptions.Count > 0) {
                break;
            }
        }
        room.doorCoordinates.Add( rightDoorOptions[rnd.Next(0, rightDoorOptions.Count)]);
        
        for (int j = 0; j < room.height; j++) {
            for (int i = 0; i < room.width; i++) {
                if (twoDimensionalMap[i, j] == 1) {
                    bottomDoorOptions.Add(new MapCoordinate(i, j));
                }
            }
            if (bottomDoorOptions.Count > 0) {
                break;
            }
        }
        room.doorCoordinates.Add( bottomDoorOptions[rnd.Next(0, bottomDoorOptions.Count)]);

        for (int i = 0; i < room.width; i++) {
            for (int j = 0; j < room.height; j++) {
                if (twoDimensionalMap[i, j] == 1) {
                    leftDoorOptions.Add(new MapCoordinate(i, j));
                }
            }
            if (leftDoorOptions.Count > 0) {
                break;
            }
        }
        room.doorCoordinates.Add(leftDoorOptions[rnd.Next(0, leftDoorOptions.Count)]);
        

        return validTiles;
    }

    /// <summary>
    /// Returns the world coordinates strictly between the source door and the destination's facing
    /// door along one axis. CreateRoom already lined these doors up on the other axis, so the line
    /// is straight. In the side-0 example, source door (3,7) and destination door (3,11) give
    /// (3,8), (3,9) and (3,10).
    /// </summary>
    List<MapCoordinate> SetBridgeTilePositions(Room source, Room destination, int direction) {
        List<MapCoordinate> validTiles = new List<MapCoordinate>();

        switch (direction) {
            case 0:
                int x = source.startingPosition.x + source.doorCoordinates[0].x;
                int y = source.startingPosition.y + source.doorCoordinates[0].y + 1;
                while (y < destination.startingPosition.y + destination.doorCoordinates[2].y) {
                    validTiles.Add(new MapCoordinate(x, y));
                    y++;
                }
                break;

            case 1:
                y = source.startingPosition.y + source.doorCoordinates[1].y;
                x = source.startingPosition.x + source.doorCoordinates[1].x + 1;
                while (x < destination.startingPosition.x + destination.doorCoordinates[3].x) {
                    validTiles.Add(new MapCoordinate(x, y));
                    x++;
                }
                break;

            case 2:
                x = source.startingPosition.x + source.doorCoordinates[2].x;
                y = source.startingPosition.y + source.doorCoordinates[2].y - 1;
                while (y > destination.startingPosition.y + destination.doorCoordinates[0].y) {
                    validTiles.Add(new MapCoordinate(x, y));
                    y--;
                }
                break;

            case 3:
                y = source.startingPosition.y + source.doorCoordinates[3].y;
                x = source.startingPosition.x + source.doorCoordinates[3].x - 1;
                while (x > destination.startingPosition.x + destination.doorCoordinates[1].x) {
                    validTiles.Add(new MapCoordinate(x, y));
                    x--;
                }
                break;

        }

        return validTiles;
    }


    /// <summary>
    /// Places every entry of the list, rather than one random entry.
    /// </summary>
    void PlacePlaceables(MapInstance mapInstance, PlaceablesList placeableList, List<Room> selectedRooms) {
        PlacePlaceables(mapInstance, placeableList, selectedRooms, false);
    }

    /// <summary>
    /// Spreads list entries over rooms drawn from a list weighted by free tiles, removing used
    /// coordinates from the room sets and registering each placeable with the map. Blocking
    /// placeables take blockable obstacle spots, replacing the obstacle there. Others take free
    /// tiles.
    /// </summary>
    void PlacePlaceables(MapInstance mapInstance, PlaceablesList placeableList, List<Room> selectedRooms, bool oneRandomPlaceable) {
        // Returns early because StratifyRoomsByFreeTileSize gives null for an empty list.
        if (selectedRooms.Count == 0) {
            return;
        }
        List<Room> roomOrder = StratifyRoomsByFreeTileSize(selectedRooms);

        GameObject placeableGameObject;
        PlaceableObjectInstance placeableInstance = null;
        TileInstance randomTileInstance = null;
        Room room;
        int numberToPlace;
        MapCoordinate newLocation;

        PlaceablesList listBeingIterated = new PlaceablesList();
        listBeingIterated.placeables = new List<PlaceablesListElement>();
        if (oneRandomPlaceable) {
            PlaceablesListElement addingElement = placeableList.placeables[UnityEngine.Random.Range(0, placeableList.placeables.Count)];
            listBeingIterated.placeables.Add(addingElement);
        } else {
            foreach (PlaceablesListElement placeableElement in placeableList.placeables) {
                listBeingIterated.placeables.Add(placeableElement);
            }
        }

        foreach (PlaceablesListElement placeableElement in listBeingIterated.placeables) {
            // The count is rolled inclusive of maximumToAppear. With oneRandomPlaceable it is
            // forced to 1 further down, after the room order has been padded.
            numberToPlace = rnd.Next(placeableElement.minimumToAppear, placeableElement.maximumToAppear + 1);

            // if something is a guaranteed appearance, allow for multiple placements in the same room, by not persisting removal of rooms from contention
            bool deleteRoom = true;
            // Pads the room order with fresh weighted draws until it has a slot for each
            // placement, so one room can receive several placeables.
            while (roomOrder.Count < numberToPlace) {
                roomOrder.AddRange(StratifyRoomsByFreeTileSize(selectedRooms));
            }
            if (oneRandomPlaceable) {
                numberToPlace = 1;
            }
            for (int i = 0; i < numberToPlace; i++) {
                placeableGameObject = Instantiate(placeableElement.placeable.gameObject) as GameObject;
                placeableInstance = placeableGameObject.GetComponent<PlaceableObjectInstance>();
                room = roomOrder[i];

                // A blocking placeable takes the first room in the order that still has a
                // blockable spot, and that room is removed from the order on the spot.
                if (placeableElement.placeable.GetComponent<PlaceableObjectInstance>().BlockingPlaceable)
                {
                    for (int o = 0; o < roomOrder.Count; o++)
                    {
                        if (roomOrder[o].freeBlockablePlaceableCoordinates.Count > 0)
                        {
                            room = roomOrder[o];
                            roomOrder.RemoveAt(o);
                            deleteRoom = false;
                            break;
                        }
                    }
                    if (room.freeBlockablePlaceableCoordinates.Count > 0)
                    {
                        newLocation = room.startingPosition + room.freeBlockablePlaceableCoordinates.ElementAt(rnd.Next(room.freeBlockablePlaceableCoordinates.Count));
                    }
                    else
                    {
                        Destroy(placeableGameObject);
                        // No room in the order has a blockable spot left, so the instance is
                        // destroyed and the rest of this entry is skipped.
                        break;
                    }
                    
                }
                else
                {
                    newLocation = room.startingPosition + room.freeTileCoordinates.ElementAt(rnd.Next(room.freeTileCoordinates.Count));
                }
                randomTileInstance = room.tiles[newLocation];
                // Only blocking placeables replace what stands on the tile, which is normally the
                // obstacle that made the spot blockable.
                if (placeableElement.placeable.GetComponent<PlaceableObjectInstance>().BlockingPlaceable && randomTileInstance.placeableObjectInstance != null) {
                    GameObject.Destroy(randomTileInstance.placeableObjectInstance.gameObject);
                }
                randomTileInstance.placeableObjectInstance = placeableInstance;
                placeableInstance.GetComponent<LocatableObject>().location = randomTileInstance.coordinates;
                if (placeableElement.placeable.GetComponent<PlaceableObjectInstance>().BlockingPlaceable) {
                    if (room.freeTileCoordinates.Contains(randomTileInstance.coordinates - room.startingPosition)) {
                        room.freeTileCoordinates.Remove(randomTileInstance.coordinates - room.startingPosition);
                    }
                    room.freeBlockablePlaceableCoordinates.Remove(randomTileInstance.coordinates - room.startingPosition);
                } else {
                    room.freeTileCoordinates.Remove(randomTileInstance.coordinates - room.startingPosition);
                }
                
                mapInstance.AddPlaceableObject(placeableGameObject.GetComponent<PlaceableObjectInstance>());
            }
            // Used rooms are dropped from the front so the next entry starts with other rooms.
            // This is skipped when a blocking placement already removed its room.
            if (deleteRoom)
                roomOrder.RemoveRange(0, numberToPlace); // Remove used rooms from contention
        }
    }

    /// <summary>
    /// Spreads enemies over rooms in the same weighted way as placeables, each on a random free
    /// tile. Used rooms are dropped after every entry, so different entries tend to land in
    /// different rooms.
    /// </summary>
    void PlaceEnemies(EnemiesList enemiesList, List<Room> selectedRooms, EnemyHandler enemyHandler) {
        if (selectedRooms.Count == 0) {
            return;
        }
        List<Room> roomOrder = StratifyRoomsByFreeTileSize(selectedRooms);

        GameObject enemyGameObject;
        EnemyInstance enemyInstance;
        MapCoordinate randomCoordinate;
        Room room;
        int numberToPlace;
        int index;
        
        int nameDisambiguator = 0;
        foreach (EnemiesListElement enemyElement in enemiesList.enemyList) {
            numberToPlace = rnd.Next(enemyElement.minimumToAppear, enemyElement.maximumToAppear + 1);

            while (roomOrder.Count < numberToPlace) {
                roomOrder.AddRange(StratifyRoomsByFreeTileSize(selectedRooms));
            }
            for (int i = 0; i < numberToPlace; i++) {
                enemyGameObject = Instantiate(enemyElement.enemy.gameObject) as GameObject;
                enemyInstance = enemyGameObject.GetComponent<EnemyInstance>();
                room = roomOrder[i];
                index = rnd.Next(room.freeTileCoordinates.Count);
                randomCoordinate = room.freeTileCoordinates.ElementAt(index);
                // The enemy gets the world coordinate, while the room's free set stays room-local.
                enemyInstance.GetComponent<LocatableObject>().location = room.startingPosition + randomCoordinate;
                enemyHandler.AddEnemy(enemyInstance);

                // Temp bump for debugging
                enemyGameObject.name = enemyGameObject.name + nameDisambiguator;
                // The counter runs across all entries of this call, so every enemy spawned here
                // gets a distinct name suffix.
                nameDisambiguator++;

                // Remove tile just this once for enemies so they stack in monster ghosted rooms
                room.freeTileCoordinates.Remove(room.freeTileCoordinates.ElementAt(index));
            }
            // Drops the rooms just used so the next enemy entry starts further along the order.
            roomOrder.RemoveRange(0, numberToPlace); // Remove used rooms from contention
        }
    }

    /// <summary>
    /// Returns a shuffled list in which each room appears freeTiles / roomCount times, using
    /// integer division, so rooms with more free tiles are picked more often. For example, rooms
    /// with 30, 10 and 2 free tiles among three rooms appear 10, 3 and 0 times. Returns null for an
    /// empty input.
    /// </summary>
    List<Room> StratifyRoomsByFreeTileSize(List<Room> roomsToStratify) {
        if (roomsToStratify.Count == 0) {
            return null;
        }

        List<Room> stratifiedRooms = new List<Room>();

        foreach (Room room in roomsToStratify) {
            for (int i = 0; i < room.freeTileCoordinates.Count / roomsToStratify.Count; i++) {
                stratifiedRooms.Add(room);
            }
        }
        // Randomly shuffle to give a fair order
        for (int i = 0; i < stratifiedRooms.Count; i++) {
            // Each slot swaps with a random slot from itself to the end, so every order of the
            // weighted entries can come out.
            int j = rnd.Next(i, stratifiedRooms.Count);
            Room temp = stratifiedRooms[i];
            stratifiedRooms[i] = stratifiedRooms[j];
            stratifiedRooms[j] = temp;
        }

        return stratifiedRooms;
    }
}
