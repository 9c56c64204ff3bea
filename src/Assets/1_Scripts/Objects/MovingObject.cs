/*
 * Moves a map object tile by tile while its logical grid position lives in LocatableObject,
 * separate from its transform. Init caches the map, renderer and enemy handler by tag. It also
 * builds a four-entry neighbour buffer that SetNeighbours overwrites in place; the open-neighbour
 * queries and the A* search both use it. A typical turn runs the A* coroutine, which fills the
 * path stack with the first step on top. MoveAlongPath then pops up to numberOfStepsPerTurn steps,
 * checks each for blockers and plays the Move coroutine per tile. isMoving is the shared guard
 * that MoveOnTile, MoveAlongPath and Jump check and set, and Stop clears.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/*
 * The MovingObject component should be used for an object that moves freely on the map.
 * It will use the LocatableObject component to set its corresponding map coordinates, and decouple its coordinates from
 * its actual in-game position.
 * 
 * To use, store a Stack<MapCoordinate> object that represents the path of the character to its destination. This component
 * will also require a LocatableObject component that is exclusive to the characters.
 */

#region Delegates
public delegate bool GoalFunction(MapCoordinate testCoordinates);
/// <summary>
/// A* orders its frontier by path cost plus this estimate of the remaining cost; GoalFunction
/// decides which coordinate ends the search.
/// </summary>
public delegate float HeuristicFunction(MapCoordinate testCoordinates);
#endregion

[AddComponentMenu("Shattered Planet/Moving Object")]
[RequireComponent(typeof(LocatableObject))]
public class MovingObject : MonoBehaviour
{
    #region Data States
    /// <summary>
    /// A* pushes the goal first and the first step last, so Pop yields steps in walking order; the
    /// origin tile itself is never on the stack.
    /// </summary>
    [HideInInspector]
    public Stack<MapCoordinate> path;
    /// <summary>
    /// The A* search expands this many frontier tiles, then yields a frame, which spreads a long
    /// search over several frames.
    /// </summary>
    public int pathfindingTilesExaminedPerFrame = 10;
    /// <summary>
    /// A* gives up once the smallest frontier score (steps so far plus heuristic) exceeds this;
    /// with 10, a goal whose best estimate is 11 leaves the path empty.
    /// </summary>
    public int maxPathLength = 10;
    
    /// <summary>
    /// Init overwrites this from the object's tag, so the inspector value has no lasting effect.
    /// </summary>
    public bool isPlayer = true;
    #endregion
    
    #region Instances
    private MapInstance mapInstance;
    private MapRenderer mapRenderer;
    private EnemyHandler enemyHandler;
    private LocatableObject locatable;
    
    private Transform thisTransform;
    
    /// <summary>
    /// These four MapCoordinate objects are reused on every SetNeighbours call, so anything keeping
    /// one of them sees it change on the next call.
    /// </summary>
    private MapCoordinate[] neighbours;
    #endregion
    
    #region Editor Variables
    /// <summary>
    /// Bitmask of movement modes; a tile is enterable only when this ANDed with the tile's mask is
    /// non-zero.
    /// </summary>
    [MovementMask]
    public MovementMode movementMask;
    /// <summary>
    /// Maximum tiles MoveAlongPath covers per call; leftover steps stay on the path for the next
    /// call.
    /// </summary>
    public int numberOfStepsPerTurn;
    /// <summary>
    /// Seconds the Move coroutine spends interpolating across one tile.
    /// </summary>
    public float timePerStep;
    /// <summary>
    /// Guard flag shared by MoveOnTile, MoveAlongPath and Jump; Move itself never sets it but ends
    /// by clearing it through Stop.
    /// </summary>
    public bool isMoving;
    /// <summary>
    /// Largest allowed sideways distance, in tiles, of a hero's path from the straight
    /// origin-to-goal line when that path crosses full fog.
    /// </summary>
    public float fogPathDeviationTolerance;
    public bool debug;
    #endregion
    
    #region Unity Methods
    void Start() {
        Init();
    }

    void OnDestroy() {
        StopAllCoroutines();
        path.Clear();
        path = null;
        mapInstance = null;
        mapRenderer = null;
        enemyHandler = null;
        locatable = null;
        thisTransform = null;
        neighbours = null;
    }

    public void Init() {
        // Every player check in this class (A* blocking rules, follower checks, fog scan) keys off
        // this tag-derived flag.
        isPlayer = gameObject.tag == "Hero";
        
        locatable = GetComponent<LocatableObject>();
        thisTransform = transform;

        // Grab references
        mapInstance = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
        // The renderer converts grid coordinates to world positions for all movement here.
        mapRenderer = mapInstance.GetComponent<MapRenderer>();
        enemyHandler = mapInstance.enemyHandler;

        // Initialize path to an empty stack
        path = new Stack<MapCoordinate>();
        
        // Initalize neighbours to an array of four empty coordinates
        neighbours = new MapCoordinate[4];
        // The entries are created once and only mutated afterwards by SetNeighbours.
        neighbours[0] = new MapCoordinate(0,0);
        neighbours[1] = new MapCoordinate(0,0);
        neighbours[2] = new MapCoordinate(0,0);
        neighbours[3] = new MapCoordinate(0,0);

        // Snap to position
        UpdatePosition();
    }

    public void UpdatePosition() {
        // The same half-unit backward offset is applied in Move and JumpMove, so snapped and
        // animated positions agree.
        thisTransform.position = mapRenderer.ConvertToRealPosition(locatable.location) - 0.5f * Vector3.forward;
    }
    
    public void SetPath(Stack<MapCoordinate> path) {
        // Stores the caller's stack reference, so later pops here also empty the caller's stack.
        this.path = path;
    }

    public void ClearPath() {
        // The string overload only stops coroutines started by name, which is how this class and
        // its callers start MoveAlongPath.
        StopCoroutine("MoveAlongPath");
        
        if (path != null) {
            path.Clear();
        }
    }
    #endregion
    
    /// <summary>
    /// Four-way neighbours only, in the order left, right, down, up: (5,5) gives (4,5), (6,5),
    /// (5,4), (5,6).
    /// </summary>
    private void SetNeighbours(MapCoordinate coords) {
        neighbours[0].x = coords.x - 1;
        neighbours[0].y = coords.y;
        
        neighbours[1].x = coords.x + 1;
        neighbours[1].y = coords.y;
        
        neighbours[2].x = coords.x;
        neighbours[2].y = coords.y - 1;
        
        neighbours[3].x = coords.x;
        neighbours[3].y = coords.y + 1;
    }
    
    #region Getters
    /// <summary>
    /// Returns a random enterable neighbour free of enemies and followers, or the input coords when
    /// none qualifies; callers can detect that by comparing with the input.
    /// </summary>
    public MapCoordinate GetOpenNeighbour(MapCoordinate coords) {
        SetNeighbours(coords);
        List<MapCoordinate> movableNeighbours = new List<MapCoordinate>();
        // LINQ Count() on the fixed four-entry buffer, so this always loops four times.
        for(int i = 0; i < neighbours.Count(); i++) {
            TileInstance tile = mapInstance.GetTile(neighbours[i]);
            if (tile == null || !CanEnterTile(tile) || enemyHandler.GetEnemy(tile.coordinates, false) != null || enemyHandler.GetFollower(tile.coordinates) != null) {
                continue;
            }
            movableNeighbours.Add(neighbours[i]);
        }
        
        if (movableNeighbours.Count > 0) {
            // Integer Random.Range excludes the upper bound, so every index from 0 to Count-1 can
            // be picked.
            MapCoordinate selectedNeighbour = movableNeighbours[Random.Range(0,movableNeighbours.Count)];
            return selectedNeighbour;
        }
        
        return coords;
    }
    
    /// <summary>
    /// Same filter as GetOpenNeighbour, but returns all survivors. The list holds the buffer's own
    /// objects, so a later SetNeighbours call changes its entries in place.
    /// </summary>
    public List<MapCoordinate> GetOpenNeighbours(MapCoordinate coords) {
        SetNeighbours(coords);
        List<MapCoordinate> movableNeighbours = new List<MapCoordinate>();
        for(int i = 0; i < neighbours.Count(); i++) {
            TileInstance tile = mapInstance.GetTile(neighbours[i]);
            if (tile == null || !CanEnterTile(tile) || enemyHandler.GetEnemy(tile.coordinates, false) != null || enemyHandler.GetFollower(tile.coordinates) != null) {
                continue;
            }
            movableNeighbours.Add(neighbours[i]);
        }
        
        return movableNeighbours;
    }

    public bool CanEnterTile(TileInstance tile) {
        if (tile == null) {
            Debug.Log("Null tile!");
        }
        
        // Get resultant stuff, chalk if 0
        int resultantMask = (int)movementMask & (int)tile.GetMovementMask(true);
        // A walking-only mover on a tile that allows only flying ANDs to 0 and is refused.
        if (resultantMask == 0) {
            return false;
        }
        
        // Good to step on
        return true;
    }
    #endregion
    
    #region Move Methods
    public IEnumerator Move(TileInstance nextTile) {
        // Get the original position in world space
        Vector3 originalPosition = mapRenderer.ConvertToRealPosition(locatable.location) - 0.5f * Vector3.forward;
        // Both endpoints are computed before the logical location changes, so the animation runs
        // from the old tile to the new one.
        Vector3 destinationPosition = mapRenderer.ConvertToRealPosition(nextTile.coordinates) - 0.5f * Vector3.forward;

        // Read before the location shift, so OnExit goes to the tile being left.
        TileInstance currentTile = mapInstance.GetTile(locatable.location);

        // Shift coords
        if (locatable.location != locatable.prevLocation) {
            locatable.prevLocation = locatable.location;
        }
        // The logical location switches at the start of the step, so lookups during the animation
        // already see the object on the new tile.
        locatable.location = nextTile.coordinates;

        // Animations
        SendMessage("SetFacing", destinationPosition - originalPosition, SendMessageOptions.DontRequireReceiver);
        SendMessage("PlayWalkAnimation", SendMessageOptions.DontRequireReceiver);

        // Move
        float t = 0f;
        while(t < 1f) {
            // With timePerStep 0.25 at 60 frames per second, t gains about 0.067 per frame and
            // passes 1 after about 15 frames. Lerp clamps any overshoot, and the snap below fixes
            // the end point.
            t += Time.deltaTime / timePerStep;
            if(gameObject.tag == "Hero") {
                SendMessage("FadePath", SendMessageOptions.DontRequireReceiver);
            }
            thisTransform.position = Vector3.Lerp(originalPosition, destinationPosition, t);
            yield return null;
        }
        
        // Snap to final position
        thisTransform.position = destinationPosition;
        
        // Unity's bool conversion on components is false for both null and destroyed tiles.
        if (currentTile) {
            currentTile.SendMessage("OnExit", gameObject, SendMessageOptions.DontRequireReceiver);
        }
        if(nextTile) {
            nextTile.SendMessage("OnEnter", gameObject, SendMessageOptions.DontRequireReceiver);
        }
        
        // This clears isMoving even when a caller such as MoveAlongPath is still running its step
        // loop.
        Stop();
    }
    
    public void Stop() {
        SendMessage("PlayIdleAnimation", SendMessageOptions.DontRequireReceiver);
        if (debug) {
            Debug.LogError("Stopping");
        }
        isMoving = false;
    }
    
    // Assumes bool checks have already been done
    public IEnumerator MoveOnTile(TileInstance nextTile) {
        // Returns without moving if another movement coroutine holds the guard.
        if (isMoving) {
            yield break;
        }
        
        isMoving = true;
        // MoveOnTile waits for Move to finish before it notifies the placeable on the target tile.
        yield return StartCoroutine("Move", nextTile);
        Stop();
        nextTile.placeableObjectInstance.SendMessage("OnMoveFinished", SendMessageOptions.DontRequireReceiver);
    }
    
    public IEnumerator MoveAlongPath() {
        EnemyInstance enemy = GetComponent<EnemyInstance>();
        // Waits while a spawned enemy's spawn animation is still running, so movement doesn't
        // start mid-animation.
        while(enemy != null && enemy.playingAnimation) {
            yield return null;
        }
        
        // If there is animation, wait for it to finish before messing with movement
        while(isMoving) {
            yield return null;
        }
        
        isMoving = true;
        
        // Enemies with at least a full turn of steps animate at 1.5× speed. Heroes have no
        // EnemyInstance and always get 1. For example, with 2 steps per turn an enemy with 3
        // queued steps gets 1.5.
        if (path.Count >= numberOfStepsPerTurn && enemy != null) {
            GetComponent<BaseAnimManager>().moveAnimSpeed = 1.5f;
        }
        else {
            GetComponent<BaseAnimManager>().moveAnimSpeed = 1f;
        }
        
        for(int step = 0; step < numberOfStepsPerTurn; step++) {
            MapCoordinate nextCoordinate;
            TileInstance nextTile;
            
            if (path.Count > 0) {
                // The step is popped before the checks, but every abort path below clears the rest
                // of the stack anyway.
                nextCoordinate = path.Pop();
                nextTile = mapInstance.GetTile(nextCoordinate);
                
                if (nextTile != null) {
                    // nextLocation is published before the blocking checks, so it can name a tile
                    // the object never reaches.
                    locatable.nextLocation = nextTile.coordinates;
                    
                    // HACK: Sound
                    if (gameObject.tag == "Hero") {
                        // The audio event name is the step prefix plus the terrain's sound name.
                        AudioManager.TriggerEvent("Play_HeroStep" + nextTile.terrainData.soundName, gameObject);
                    }
                }
            }
            else {
                // Running out of path ends the turn early.
                Stop();
                yield break;
            }
            
            // Do checks be interrupting movement
            if (nextTile == null) {
                ClearPath();
                Stop();
                yield break;
            }

            // Enemy in way
            EnemyInstance blockingEnemy = enemyHandler.GetEnemy(nextCoordinate, isPlayer);
            // Blocked by an enemy: the path is dropped and the blocking enemy is sent along with
            // OnPathBlockedByEnemy so the receiver can react.
            if (blockingEnemy != null) {
                ClearPath();
                Stop();
                SendMessage("OnPathBlockedByEnemy", blockingEnemy, SendMessageOptions.DontRequireReceiver);
                yield break;
            }
            // Follower in way
            if (!isPlayer && enemyHandler.GetFollower(nextCoordinate) != null) {
                ClearPath();
                Stop();
                yield break;
            }
            
            // Hero in way
            if (mapInstance.GetHero(nextCoordinate) != null) {
                ClearPath();
                Stop();
                yield break;
            }

            // Tile unwalkable, cancel the path
            if ((movementMask & nextTile.GetMovementMask(true)) == 0) {
                ClearPath();
                // For a hero, the UI is told the world position of the hero's intended
                // destination, not of the blocked tile.
                if (gameObject.tag == "Hero" && mapInstance.GetHero(nextCoordinate) == null) {
                    Debug.Log("Tile unwalkable");
                    {
                        // if you are too fast the y coordinate is going through the roof
                        Vector3 destination = mapRenderer.ConvertToRealPosition(GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().destination);
                        
                        GameObject UIRoot = GameObject.FindGameObjectWithTag("UIRoot");
                        if(UIRoot) {
                            // The blocked-path notice fires only if a UI root is present.
                            UIRoot.GetComponent<UIRootManager>().PathBlocked(destination);
                        }
                    }
                }
                Stop();
                yield break;
            }
            
            // Perform move
            yield return StartCoroutine("Move", nextTile);
        }

        // A hero that still has steps left skips Stop, so its idle animation isn't started between
        // turns; enemies always stop.
        if (path.Count <= 0 || enemy != null) {
            Stop();
        }
        
        // Cleared here because Move's own Stop call already ran, and a hero skipping Stop above
        // still needs the guard released.
        isMoving = false;
    }

    /// <summary>
    /// Facing maps to one grid axis each: BackRight +y, FrontRight +x, BackLeft −x, FrontLeft −y.
    /// Any other facing leaves the offset at zero, so the jump lands where it started.
    /// </summary>
    public IEnumerator Jump(int distance, Facing facing, bool lockFacing = false) {
        if (isMoving) {
            yield break;
        }
        isMoving = true;

        int x = 0, y = 0;
        switch (facing) {
            case Facing.BackRight:
                y = 1;
                break;
            case Facing.FrontRight:
                x = 1;
                break;
            case Facing.BackLeft:
                x = -1;
                break;
            case Facing.FrontLeft:
                y = -1;
                break;
            default:
                break;
        }

        // Cloned so that stepping coords below doesn't move the object's real location.
        MapCoordinate coords = locatable.location.Clone();
        TileInstance currentTile = mapInstance.GetTile(locatable.location);
        TileInstance destinationTile = currentTile;

        // Advances one tile per iteration and stops before an enemy, a hero or a placeable the
        // mask forbids. A missing tile doesn't stop it, so a jump can land off the map. Distance 3
        // with an enemy on the second tile lands on the first.
        for (int i = 0; i < distance; i++) {
            // Grab the tiles to compare first
            MapCoordinate tempCoords = new MapCoordinate(coords.x + x, coords.y + y);
            destinationTile = mapInstance.GetTile(tempCoords);

            if (destinationTile != null) {
                // Stop at enemies
                if (mapInstance.GetEnemy(tempCoords, false) != null) {
                    break;
                }
                // Stop at hero
                if (mapInstance.GetHero(tempCoords) != null) {
                    break;
                }
                // If it has a placeable, check the movement mask
                if (destinationTile.placeableObjectInstance != null) {
                    // Terrain alone never stops a jump; the mask check applies only when a
                    // placeable is on the tile.
                    if ((movementMask & destinationTile.GetMovementMask(true)) == 0) {
                        // Can't step on
                        break;
                    }
                }
            }

            // Update actual coords if we got here
            coords.x += x;
            coords.y += y;
        }
        // Re-read because destinationTile may still hold the tile that stopped the loop rather
        // than the landing tile.
        destinationTile = mapInstance.GetTile(coords);

        // Trigger events on exit for tile
        if(currentTile != null) {
            currentTile.SendMessage("OnExit", gameObject, SendMessageOptions.DontRequireReceiver);
        }

        // Fog Scan, only for heroes
        if (isPlayer) {
            // Fog is revealed around the landing tile before the jump animation plays.
            mapInstance.fog.ScanFog(coords, GetComponent<HeroInstance>().viewRange);
        }
        
        // Set coordinate, prevLocation, destination, and nextLocation
        if (locatable.location != locatable.prevLocation) {
            locatable.prevLocation = locatable.location;
        }
        locatable.location = coords;

        // prevLocation now holds the starting tile, so the arc runs from start to landing.
        yield return StartCoroutine(JumpMove(locatable.prevLocation, coords, 500f, 0.3f, lockFacing));
        
         // Only landing on a tile whose own mask, placeable excluded, allows walking counts as a
         // landing. Anything else, including no tile, makes non-players die by falling and heroes
         // run their Fall coroutine.
         if (destinationTile != null && (destinationTile.GetMovementMask(false) & MovementMode.Walking) != 0) {
            destinationTile.SendMessage("OnEnter", gameObject, SendMessageOptions.DontRequireReceiver);
        }
         else if (!isPlayer) {
                SendMessage("Die", DeathType.Fall, SendMessageOptions.DontRequireReceiver);
         }
         else {
             GetComponent<HeroInstance>().StartCoroutine("Fall");
         }
        
        // Released only after the landing outcome has been dispatched.
        isMoving = false;
        Singletone<GooglePlayManager>.instance.reportAchievementById("YOUR_ACHIEVEMENT_ID");
    }
    
    public IEnumerator JumpMove(MapCoordinate startCoord, MapCoordinate nextCoord, float jumpPower, float jumpTime, bool lockFacing = false) {
        Vector3 originalPosition = mapRenderer.ConvertToRealPosition(startCoord) - 0.5f * Vector3.forward;
        Vector3 destinationPosition = mapRenderer.ConvertToRealPosition(nextCoord) - 0.5f * Vector3.forward;
        
        float height = 0f;
        float verticalVelocity = jumpPower;
        
        float curTime = 0f;
        
        // Flight time is jumpTime × (world distance / 100, at least 3). A 200-unit jump gives 2,
        // which is raised to 3, so 0.3 × 3 = 0.9 s.
        float distance = Vector3.Distance(originalPosition, destinationPosition) / 100f;
        
        if (distance <= 3f)
            distance = 3f;

        // Animations
        if (!lockFacing) {
            // With lockFacing the facing vector is reversed, so the object looks back towards its
            // start while moving away.
            SendMessage("SetFacing", destinationPosition - originalPosition, SendMessageOptions.DontRequireReceiver);
        }
        else {
            SendMessage("SetFacing", originalPosition - destinationPosition, SendMessageOptions.DontRequireReceiver);
        }
      
        BaseCharacterInstance character = GetComponent<BaseCharacterInstance>();
        character.playingAnimation = true;
        SendMessage("PlayJumpAnimation", SendMessageOptions.DontRequireReceiver);

        // Exact type match: only HeroInstance itself waits for the jump animation to clear
        // playingAnimation before flying; others take off at once.
        if(character.GetType() == typeof(HeroInstance)) {
            while(character.playingAnimation) {
                yield return null;
            }
        }
        
        while(curTime < jumpTime * distance) {
            // Add time delta
            curTime += Time.deltaTime;
            
            // Add to height based on velocity
            height += verticalVelocity * Time.deltaTime;
            
            // Decrease velocity when reaching peak, increase when falling
            verticalVelocity = Mathf.Lerp(jumpPower, -jumpPower, curTime / (jumpTime * distance));
            
            // Horizontal travel and the velocity change share one progress fraction, so the peak
            // comes at the halfway point.
            Vector3 basePos = Vector3.Lerp(originalPosition, destinationPosition, curTime / (jumpTime * distance));
            Vector3 resultantPos = basePos + (Vector3.up * height);
            
            transform.position = resultantPos;
            yield return null;
        }

        SendMessage("PlayLandAnimation", SendMessageOptions.DontRequireReceiver);
    }
    #endregion

    #region Pathfinding
    public IEnumerator GetPathUsingAStar(MapCoordinate destination, bool canTraverseFog = true) {
        // The goal is an exact tile match (Manhattan distance 0). The heuristic is Chebyshev
        // distance, never more than the true four-way step count: from (0,0) to (3,4) it gives 4
        // against at least 7 steps.
        yield return StartCoroutine(
            GetPathUsingAStar(
                testCoords => { return destination.CalculateManhattanDistanceBetweenCoordinates(testCoords) == 0; },
                testCoords => { return destination.CalculateChebyshevDistanceBetweenCoordinates(testCoords); },
                canTraverseFog
            )
        );
    }
    
    /// <summary>
    /// Each step costs 1, and frontier scores are cost plus heuristic. The result goes into path,
    /// which stays empty when the search fails, hits maxPathLength or is cancelled for fog.
    /// </summary>
    public IEnumerator GetPathUsingAStar(GoalFunction goalFunction, HeuristicFunction heuristicFunction, bool canTraverseFog = true)
    {
        // Reset path
        ClearPath();
        
        MapCoordinate origin = locatable.location;

        // frontierSet maps open coordinates to their score, pathCosts holds steps from origin, and
        // linksBackToWhichTile records each tile's parent for rebuilding the path.
        Dictionary<MapCoordinate, float> frontierSet = new Dictionary<MapCoordinate, float>();
        List<MapCoordinate> closedSet = new List<MapCoordinate>();
        Dictionary<MapCoordinate, MapCoordinate> linksBackToWhichTile = new Dictionary<MapCoordinate, MapCoordinate>();
        Dictionary<MapCoordinate, float> pathCosts = new Dictionary<MapCoordinate, float>();

        pathCosts.Add(origin, 0);
        frontierSet.Add(origin, 0);

        MapCoordinate minimumCoords = null;
        
        FogSystem fog = mapInstance.fog;
        
        float maxPathDeviation = 0;
        float deviationFactor = 0;
        bool fogOnPath = false;
        
        // Read once, so the hero's position at the start of the search is what non-players avoid.
        MapCoordinate heroLocation = mapInstance.hero.GetComponent<LocatableObject>().location;
        
        while (frontierSet.Count > 0) {
            // When the frontier empties mid-batch, the scan below finds nothing, minimumValue
            // stays infinite, exceeds maxPathLength and ends the search.
            for(int iter = 0; iter < pathfindingTilesExaminedPerFrame; iter++) {
                float minimumValue = float.PositiveInfinity;

                // Linear scan for the lowest score; with strict < the first of several equal
                // scores wins.
                for (int i = 0; i < frontierSet.Count; i++) {
                    if (frontierSet[frontierSet.ElementAt(i).Key] < minimumValue) {
                        minimumCoords = frontierSet.ElementAt(i).Key;
                        minimumValue = frontierSet[frontierSet.ElementAt(i).Key];
                    }
                }
            
                // Exceeded maximum number of steps, quit the pathfinding
                if (minimumValue > maxPathLength) {
                    // The path was cleared at the start, so an early exit leaves no path.
                    yield break;
                }
            
                MapCoordinate currentlyExaminedCoords = minimumCoords;
            
                // Goal has been found
                if (goalFunction(currentlyExaminedCoords)) {
                    // Disambiguate each MapCoordinate
                    path = new Stack<MapCoordinate>();
                
                    Vector2 pathVector = new Vector2(currentlyExaminedCoords.x - origin.x, currentlyExaminedCoords.y - origin.y);
                    // For a goal at the origin the magnitude is 0, but the origin has no parent
                    // link, so the loop below never uses the factor.
                    deviationFactor = 1 / pathVector.magnitude;
                
                    // Walks parent links back to the origin, which has none, pushing each tile so
                    // the first step ends up on top.
                    while (linksBackToWhichTile.ContainsKey(currentlyExaminedCoords)) {
                        // Fog deviation check
                        if (isPlayer & canTraverseFog) {
                            // 2D cross product; times deviationFactor it is the tile's
                            // perpendicular distance from the origin-goal line. With origin (0,0),
                            // goal (4,0) and tile (2,1), z = 4 and the distance is 1.
                            float z = (currentlyExaminedCoords.y - origin.y) * pathVector.x - (currentlyExaminedCoords.x - origin.x) * pathVector.y;
                            float absoluteZ = z > 0 ? z : -z;
                            maxPathDeviation = Mathf.Max(maxPathDeviation, deviationFactor * absoluteZ);
                        }
                    
                        // Fog on path? (if so, potentially cancel)
                        fogOnPath |= fog.IsTotallyFoggedAtCoordinate(currentlyExaminedCoords);
                    
                        // Pushing before stepping to the parent keeps the goal in the path and
                        // leaves the origin out.
                        path.Push(currentlyExaminedCoords);
                        currentlyExaminedCoords = linksBackToWhichTile[currentlyExaminedCoords];
                    }
                
                    // Potentially cancel depending on whether fog was on the path and tolerance level
                    if (fogOnPath & maxPathDeviation > fogPathDeviationTolerance) {
                        // Cancels only when fog lies on the path and the path strays too far.
                        // Deviation is measured only for players allowed through fog, so for
                        // everyone else it stays 0.
                        ClearPath();
                    }
                    
                    yield break;
                }

                // Moving the tile to the closed list means it is never expanded twice.
                frontierSet.Remove(currentlyExaminedCoords);
                closedSet.Add(currentlyExaminedCoords);

                SetNeighbours(currentlyExaminedCoords);

                for (int i = 0; i < neighbours.Count(); i++) {
                    if (closedSet.Contains(neighbours[i])) {
                        continue;
                    }
                
                    // Fog check: String pull, mark as non-walkable if can't traverse fog
                    MapCoordinate assignableCoordinate;
                    // Tiles not fully fogged get full checks; missing or inactive tiles are
                    // closed. The clone is needed because the buffer entry is overwritten at the
                    // next expansion.
                    if (!fog.IsTotallyFoggedAtCoordinate(neighbours[i])) {
                        TileInstance neighbourTile = mapInstance.GetTile(neighbours[i]);
                        if (neighbourTile == null || !neighbourTile.gameObject.activeInHierarchy) {
                            closedSet.Add(neighbours[i].Clone());
                            continue;
                        }
                        // The tile's own coordinate object is used as the key, not the reused
                        // buffer entry.
                        assignableCoordinate = neighbourTile.coordinates;
                    
                        // Movement Mask
                        int resultantMovementMask = (int)movementMask & (int)neighbourTile.terrainData.movementTypeMask;
                        if (neighbourTile.placeableObjectInstance != null) {
                            resultantMovementMask &= (int)neighbourTile.placeableObjectInstance.movementMask;
                        }
                        
                        // Unwalkable, stop checking
                        if (resultantMovementMask == 0) {
                            closedSet.Add(assignableCoordinate);
                            continue;
                        }
                    
                        // Only for non-players
                        if (!isPlayer) {
                            // enemies block shortest path
                            EnemyInstance enemyFound = enemyHandler.GetEnemy(neighbours[i], isPlayer);
                            // For non-players, enemies, followers and the hero's start tile are
                            // all treated as walls.
                            if (enemyFound != null) {
                                closedSet.Add(assignableCoordinate);
                                continue;
                            }
                        
                            // Followers block shortest path
                            EnemyInstance followerFound = enemyHandler.GetFollower(neighbours[i]);
                            if (followerFound != null) {
                                closedSet.Add(assignableCoordinate);
                                continue;
                            }
                    
                            // Non-players avoid heroes
                            if (heroLocation == neighbours[i]) {
                                // The hero's tile is closed, so enemies path around the hero
                                // rather than onto it.
                                closedSet.Add(assignableCoordinate);
                                continue;
                            }
                        }
                    }
                    // Can traverse fog = true
                    else if (canTraverseFog) {
                        // Fully fogged tiles are assumed walkable when fog traversal is allowed,
                        // and cloned for the same buffer-reuse reason.
                        assignableCoordinate = neighbours[i].Clone();
                    }
                    else {
                        // Without fog traversal, unknown tiles are closed.
                        closedSet.Add(neighbours[i].Clone());
                        continue;
                    }
                
                    // Neighbour is not closed, is not in the frontierSet, and can be traversed
                    float newPathCost = pathCosts[currentlyExaminedCoords] + 1;
                
                    // A tile seen for the first time gets its cost, parent and score.
                    if (!frontierSet.ContainsKey(assignableCoordinate)) {
                        pathCosts[assignableCoordinate] = newPathCost;
                        linksBackToWhichTile[assignableCoordinate] = currentlyExaminedCoords;
                    
                        float heuristicValue = heuristicFunction(assignableCoordinate);
                    
                        frontierSet.Add(assignableCoordinate, newPathCost + heuristicValue);
                    }
                    // Neighbour's already in the frontierSet, and has already been timestamped with a cost
                    else if(newPathCost < pathCosts[assignableCoordinate]) {
                        // Changes only the path-cost part of the score and keeps the heuristic:
                        // score 9 with cost 5, reached now at cost 3, becomes 7.
                        frontierSet[assignableCoordinate] += newPathCost - pathCosts[assignableCoordinate];
                        pathCosts[assignableCoordinate] = newPathCost;
                        linksBackToWhichTile[assignableCoordinate] = currentlyExaminedCoords;
                    }
                }
            }
            // One frame passes per batch of pathfindingTilesExaminedPerFrame expansions.
            yield return null;
        }
        
    }

    #endregion
}
