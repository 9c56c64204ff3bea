/*
 * Runs a spreading blight ground effect that grows on one tile through the Spore, Splotch, Carpet
 * and Spawner stages, moving one stage per countdown. Each Tick decrements currentTurnsLeft and
 * calls Spread, which pushes blight onto at most one neighbour. When the countdown reaches zero,
 * Tick calls Evolve and then ResetCounter, and spawns a monster if the stage is Spawner. Visual
 * changes go through SetTileColor, whose colour tween ends by calling SetSprite, so the sprite
 * switches to the new stage only after the 0.2 second fade. Spread draws cards from growthDeck,
 * which Start fills, so Start must run before the first Tick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Blight : GroundEffect
{
	/// <summary>
	/// Stages in growth order; Evolve only moves forward, and Carpet and Spawner do not change
	/// further.
	/// </summary>
	public enum State
	{
		Spore,
		Splotch,
		Carpet,
		Spawner
	}

	private MapInstance map;

	public TileInstance tile;

	public tk2dSprite sprite;

	public tk2dSprite spawnerSprite;

	public tk2dSprite tileSprite;

	public GameObject blightMonster;

	public GameObject blightSpawnerAnim;

	public GameObject blightCorruptAnim;

	public Blight.State blightState;

	[MovementMask]
	public MovementMode blightSpreadMask;

	public bool isOrigin;

	private List<TileInstance> neighbours;

	/// <summary>
	/// Counts the neighbours that could not take blight during the current Spread call.
	/// </summary>
	private int failCount;

	public bool debug;

	/// <summary>
	/// Global switch checked at the top of Tick; while it is false, no blight counts down, spreads
	/// or evolves.
	/// </summary>
	public static bool Active = true;

	/// <summary>
	/// Cards drawn by Spread in the Splotch and Carpet stages: a drawn 1 means spread this tick, a
	/// drawn 0 means skip.
	/// </summary>
	public Stack<int> growthDeck = new Stack<int>();

	public int sporeEvolutionTurns = 2;

	public int splotchEvolutionTurns = 4;

	public int blightMonsterSpawnTurns = 10;

	public int splotchSpreadChance = 75;

	public int carpetSpreadChance = 100;

	public int spreadDeckSize = 4;

	public int spawnerChance = 15;

	public bool allowSpreading = true;

	void Start()
	{
		this.map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
		this.tile = base.transform.parent.GetComponent<TileInstance>();
		this.sprite = base.GetComponent<tk2dSprite>();
		this.spawnerSprite = base.transform.Find("Sprite").GetComponent<tk2dSprite>();
		this.spawnerSprite.gameObject.SetActive(false);
		this.tileSprite = this.tile.transform.Find("Ground").GetComponent<tk2dSprite>();
		this.blightState = Blight.State.Spore;
		this.SetSprite();
		this.SetTileColor();
		if (this.tile.placeableObjectInstance != null && this.tile.tag != "Teleporter" && this.tile.placeableObjectInstance.GetComponent<tk2dSprite>() != null)
		{
			base.StartCoroutine(this.TweenColor(this.tile.placeableObjectInstance.GetComponent<tk2dSprite>(), Color.white, new Color(0.8f, 0.8f, 0.8f, 1f)));
		}
		this.ResetCounter();
		// Builds four rounds of spreadDeckSize cards, each round holding a single 1 at a random
		// slot. With the default of 4 the deck has 16 cards with four 1s, so a Splotch or Carpet
		// spreads on about one tick in four.
		for (int i = 0; i < 4; i++)
		{
			int growthSlot = UnityEngine.Random.Range(0, this.spreadDeckSize);
			for (int j = 0; j < this.spreadDeckSize; j++)
			{
				if (j == growthSlot)
				{
					this.growthDeck.Push(1);
				}
				else
				{
					this.growthDeck.Push(0);
				}
			}
		}
	}

	/// <summary>
	/// Spore and Splotch are harmless to step on; only Carpet and Spawner pass the event on to the
	/// base effect.
	/// </summary>
	public override void OnEnter(GameObject target)
	{
		if (this.blightState != Blight.State.Carpet)
		{
			if (this.blightState != Blight.State.Spawner)
			{
				return;
			}
		}
		base.OnEnter(target);
	}

	/// <summary>
	/// Uses the same stage gate as OnEnter, so standing on a young blight has no effect.
	/// </summary>
	public override void OnStay(GameObject target)
	{
		if (this.blightState != Blight.State.Carpet)
		{
			if (this.blightState != Blight.State.Spawner)
			{
				return;
			}
		}
		base.OnStay(target);
	}

	public override void Tick()
	{
		if (!Blight.Active)
		{
			return;
		}
		this.isProcessingTick = true;
		this.hasBeenEntered = false;
		this.currentTurnsLeft--;
		if (this.allowSpreading)
		{
			this.Spread();
		}
		// Carpet has a countdown of zero, so it enters this block on every later tick, where
		// Evolve does nothing and ResetCounter sets zero again. A Spawner reaches this block every
		// blightMonsterSpawnTurns ticks and spawns.
		if (this.currentTurnsLeft <= 0)
		{
			this.Evolve();
			this.ResetCounter();
			if (this.blightState == Blight.State.Spawner)
			{
				this.Spawn();
			}
		}
		this.isProcessingTick = false;
	}

	/// <summary>
	/// The origin blight ignores extinguishing; blight it spread to is removed normally.
	/// </summary>
	public override void Extinguish()
	{
		if (!this.isOrigin)
		{
			base.Extinguish();
		}
	}

	private void Evolve()
	{
		switch (this.blightState)
		{
		// Darkens any placed object from the 0.8 grey set in Start to 0.4.
		case Blight.State.Spore:
			this.blightState = Blight.State.Splotch;
			if (this.tile.placeableObjectInstance != null && this.tile.tag != "Teleporter" && this.tile.placeableObjectInstance.GetComponent<tk2dSprite>() != null)
			{
				base.StartCoroutine(this.TweenColor(this.tile.placeableObjectInstance.GetComponent<tk2dSprite>(), new Color(0.8f, 0.8f, 0.8f, 1f), new Color(0.4f, 0.4f, 0.4f, 1f)));
			}
			this.SetTileColor();
			break;
		case Blight.State.Splotch:
			// A Spawner needs a walkable tile and then appears with spawnerChance percent odds (15
			// by default); otherwise the tile becomes Carpet.
			if ((this.tile.GetMovementMask(true) & MovementMode.Walking) != MovementMode.None && UnityEngine.Random.Range(0, 100) < this.spawnerChance)
			{
				this.blightState = Blight.State.Spawner;
			}
			else
			{
				this.blightState = Blight.State.Carpet;
			}
			this.SetTileColor();
			if (this.tile.placeableObjectInstance != null)
			{
				// Event, shop, item and lock placeables are destroyed outright when the blight
				// matures; any other placeable is darkened to 0.1 grey instead.
				if (this.tile.placeableObjectInstance.GetComponent<EventSpawner>() == null && this.tile.placeableObjectInstance.GetComponent<ShopSpawner>() == null && this.tile.placeableObjectInstance.GetComponent<ItemPlaceable>() == null && this.tile.placeableObjectInstance.GetComponent<LockPlaceable>() == null)
				{
					if (this.tile.tag != "Teleporter" && this.tile.placeableObjectInstance.GetComponent<tk2dSprite>() != null)
					{
						base.StartCoroutine(this.TweenColor(this.tile.placeableObjectInstance.GetComponent<tk2dSprite>(), new Color(0.4f, 0.4f, 0.4f, 1f), new Color(0.1f, 0.1f, 0.1f, 1f)));
					}
				}
				else
				{
					UnityEngine.Object.Destroy(this.tile.placeableObjectInstance.gameObject);
				}
			}
			if (this.tile.groundEffect != null)
			{
				UnityEngine.Object.Destroy(this.tile.groundEffect.gameObject);
			}
			// Applies the stay effect at once to whatever is standing here, since the new stage
			// now lets OnStay reach the base effect.
			if (this.stayingObject != null)
			{
				this.OnStay(this.stayingObject);
			}
			break;
		case Blight.State.Carpet:
			break;
		case Blight.State.Spawner:
			break;
		default:
			return;
		}
	}

	/// <summary>
	/// Sets maxDuration for the current stage and restarts currentTurnsLeft from it; it runs after
	/// Evolve, so it reads the new stage.
	/// </summary>
	private void ResetCounter()
	{
		switch (this.blightState)
		{
		case Blight.State.Spore:
		{
			// Shrinks the spore countdown by 0.96 per level of depth and floors it at 4 before
			// rounding up. With the default of 2 the floor wins: at depth 5, 2 × 0.96^5 ≈ 1.63,
			// which is raised to 4.
			float duration = this.sporeEvolutionTurns;
			int levelDepth = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().levelDepth;
			for (int i = 0; i < levelDepth; i++)
			{
				duration *= 0.96f;
			}
			if (duration < 4f)
			{
				duration = 4f;
			}
			this.maxDuration = Mathf.CeilToInt(duration);
			break;
		}
		case Blight.State.Splotch:
		{
			this.maxDuration = this.splotchEvolutionTurns;
			List<TileInstance> neighbouringTiles = this.map.GetNeighbouringTiles(this.tile.coordinates);
			int blightedNeighbours = 0;
			foreach (TileInstance neighbour in neighbouringTiles)
			{
				if (neighbour.blight != null && neighbour.blight.blightState != Blight.State.Spore)
				{
					blightedNeighbours++;
				}
			}
			// Neighbours past Spore shorten the splotch countdown. With the default of 4, some but
			// not all blighted gives 2, all blighted gives 0, and none keeps 4. A tile with no
			// neighbours counts as all blighted, since 0 equals the count.
			if (blightedNeighbours > 0 && blightedNeighbours < neighbouringTiles.Count)
			{
				this.maxDuration -= 2;
			}
			else if (blightedNeighbours == neighbouringTiles.Count)
			{
				this.maxDuration -= 4;
			}
			break;
		}
		case Blight.State.Carpet:
			this.maxDuration = 0;
			break;
		case Blight.State.Spawner:
			this.maxDuration = this.blightMonsterSpawnTurns;
			break;
		}
		this.currentTurnsLeft = this.maxDuration;
	}

	/// <summary>
	/// Spawner reuses the carpet sprite and also turns on the separate spawner child sprite.
	/// </summary>
	private void SetSprite()
	{
		switch (this.blightState)
		{
		case Blight.State.Spore:
			this.sprite.SetSprite("BlightS");
			break;
		case Blight.State.Splotch:
			this.sprite.SetSprite("BlightM");
			break;
		case Blight.State.Carpet:
			this.sprite.SetSprite("BlightCarpet");
			break;
		case Blight.State.Spawner:
			this.sprite.SetSprite("BlightCarpet");
			if (!this.spawnerSprite.gameObject.activeSelf)
			{
				this.spawnerSprite.gameObject.SetActive(true);
			}
			break;
		}
	}

	private void SetTileColor()
	{
		// The tween starts from the tile's current colour, so repeated calls such as the one in
		// OnEnable fade from where the tile is now instead of snapping.
		Color32 startColor = this.tileSprite.color;
		Color32 endColor = startColor;
		switch (this.blightState)
		{
		case Blight.State.Spore:
			endColor = new Color(0.85f, 0.85f, 0.85f, 1f);
			break;
		case Blight.State.Splotch:
			endColor = new Color(0.55f, 0.55f, 0.55f, 1f);
			break;
		case Blight.State.Carpet:
		case Blight.State.Spawner:
			endColor = new Color(0.2f, 0.2f, 0.2f, 1f);
			break;
		}
		base.StartCoroutine(this.TweenColor(this.tileSprite, startColor, endColor));
	}

	/// <summary>
	/// Lerps by accumulated frame time over 0.2 seconds; Color32.Lerp clamps the factor, so a final
	/// step past 1 lands on endColor. SetSprite runs only after the loop finishes.
	/// </summary>
	private IEnumerator TweenColor(tk2dSprite targetSprite, Color32 startColor, Color32 endColor)
	{
		float endTime = 0.2f;
		float currentTime = 0f;
		while (endTime > currentTime)
		{
			currentTime += Time.deltaTime;
			targetSprite.color = Color32.Lerp(startColor, endColor, currentTime / endTime);
			yield return null;
		}
		this.SetSprite();
	}

	private void Spread()
	{
		// Spore never spreads, and Splotch and Carpet spread only on a drawn 1. A Spawner spreads
		// unless it stands on swimmable terrain, and only when it wins a carpetSpreadChance
		// percent roll; at the default of 100 it always wins.
		switch (this.blightState)
		{
		case Blight.State.Spore:
			return;
		case Blight.State.Splotch:
			if (this.growthDeck.Pop() != 1)
			{
				return;
			}
			break;
		case Blight.State.Carpet:
			// A Carpet stops spreading once its deck is empty.
			if (this.growthDeck.Count < 1)
			{
				return;
			}
			if (this.growthDeck.Pop() != 1)
			{
				return;
			}
			break;
		case Blight.State.Spawner:
			if ((this.tile.terrainData.movementTypeMask & MovementMode.Swimming) != MovementMode.None)
			{
				return;
			}
			if (UnityEngine.Random.Range(0, 100) >= this.carpetSpreadChance)
			{
				return;
			}
			break;
		}
		// isOrigin is false while AddGroundEffect receives this object, and is restored after the
		// loop.
		bool wasOrigin = this.isOrigin;
		this.isOrigin = false;
		this.neighbours = this.map.GetNeighbouringTiles(this.tile.coordinates);
		GroundEffectManager groundEffectManager = this.map.gameObject.GetComponent<GroundEffectManager>();
		this.failCount = 0;
		// Walks the neighbours in the order the map returns them and stops after the first one
		// that accepts blight, so each call changes at most one tile.
		foreach (TileInstance neighbour in this.neighbours)
		{
			// A neighbour is eligible when it has no blight and shares a movement mode with this
			// effect's movementMask.
			if (neighbour.blight == null && (neighbour.GetMovementMask(false) & this.movementMask) != MovementMode.None)
			{
				// Crumble tiles never receive a blight object. One already darkened to 0.2 grey
				// counts as a failure and the search moves on; otherwise its ground is darkened
				// and the spread ends there.
				if (neighbour.terrainData.isCrumbleTile)
				{
					tk2dSprite groundSprite = neighbour.transform.Find("Ground").GetComponent<tk2dSprite>();
					if (groundSprite.color == new Color(0.2f, 0.2f, 0.2f, 1f))
					{
						this.failCount++;
						continue;
					}
					groundSprite.color = new Color(0.2f, 0.2f, 0.2f, 1f);
					break;
				}
				// Creates the new blight through the manager, then removes any ground effect the
				// neighbour already had and makes sure the tile object is active.
				groundEffectManager.AddGroundEffect(this.source, base.gameObject, neighbour.coordinates, 0f, false);
				if (neighbour.groundEffect != null)
				{
					UnityEngine.Object.Destroy(neighbour.groundEffect.gameObject);
				}
				if (!neighbour.gameObject.activeSelf)
				{
					neighbour.gameObject.SetActive(true);
				}
				break;
			}
			if (this.debug)
			{
				UnityEngine.Debug.Log("Not spreading to " + neighbour.coordinates);
			}
			this.failCount++;
		}
		this.isOrigin = wasOrigin;
		// failCount equals the neighbour count only when no neighbour was darkened or blighted;
		// spreading is then switched off on this blight for good.
		if (this.failCount == this.neighbours.Count)
		{
			this.allowSpreading = false;
		}
	}

	private void OnEnable()
	{
		// tileSprite is set in Start, so the first enable before Start skips the colour tween.
		if (this.tileSprite != null)
		{
			this.SetTileColor();
		}
		base.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	/// <summary>
	/// Spawns only on an empty tile that is not swimmable. The monster is parented to the tile so
	/// that the local offset (0, 4, -0.5) places it above the tile. It is then registered with the
	/// enemy handler and unparented.
	/// </summary>
	private void Spawn()
	{
		if (!this.map.IsTileEmpty(this.tile) || (this.tile.terrainData.movementTypeMask & MovementMode.Swimming) != MovementMode.None)
		{
			return;
		}
		GameObject monster = UnityEngine.Object.Instantiate(this.blightMonster) as GameObject;
		monster.transform.parent = base.transform.parent;
		monster.GetComponent<LocatableObject>().location = base.transform.parent.GetComponent<TileInstance>().coordinates;
		monster.SendMessage("Init", SendMessageOptions.DontRequireReceiver);
		monster.transform.localPosition = new Vector3(0f, 4f, -0.5f);
		GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>().enemyHandler.AddEnemy(monster.GetComponent<EnemyInstance>());
		UnityEngine.Object.Instantiate(this.blightSpawnerAnim, base.transform.position, Quaternion.identity);
		monster.transform.parent = null;
	}

	private void PlayCorruptAnim()
	{
		UnityEngine.Object.Instantiate(this.blightCorruptAnim, base.transform.position, Quaternion.identity);
	}
}
