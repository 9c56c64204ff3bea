/*
 * Draws a square minimap centred on the hero into a runtime texture, shown through a masked
 * material on a UITexture. Start builds the material and the texture, and UpdateMiniMap repaints
 * every cell around the hero. Each tile becomes one colour chosen by the hero marker, the fog
 * state, the teleporter, blight and crumble tiles, and that colour fills a block of scaleOfMap by
 * scaleOfMap pixels.
 */
using UnityEngine;
using System.Linq;

public class MiniMapLogic : MonoBehaviour {
	private Texture2D mapTexture;
	public Texture2D clipTexture;
	/// <summary>
	/// Pixels per tile along each side of the minimap.
	/// </summary>
	private int scaleOfMap = 3;
	private MapInstance map;
	private int mapWidth, mapHeight;
	private int minX,maxX,minY,maxY;
	private Color blightColor = new Color32(143, 96, 153, 255);
	private Color teleportColor = new Color32(0, 162, 232, 255);

	/// <summary>
	/// The drawn window runs from 16 tiles before the hero to 17 after on each axis, 34 tiles in
	/// all.
	/// </summary>
	private int mapRadius = 17;
	// Use this for initialization
	void Start() {
		map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
		
		minX = map.tiles.Min(kvp => kvp.Key.x);
		maxX = map.tiles.Max(kvp => kvp.Key.x);
		minY = map.tiles.Min(kvp => kvp.Key.y);
		maxY = map.tiles.Max(kvp => kvp.Key.y);
		
		mapWidth = (maxX - minX) + 2;
		mapHeight = (maxY - minY) + 2;

		// The material is created at runtime, so OnDestroy destroys it explicitly.
		GetComponent<UITexture>().material = new Material(Shader.Find("Custom/MaskedTexture"));

		if(GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().HUBMap)
		{
			gameObject.SetActive(false);
		}
		DestroyImmediate(mapTexture);
		// Size is (17 * 2 - 1) * 3 + 3 = 102 pixels, exactly the 34 tiles by 3 pixels that
		// UpdateMiniMap writes.
		mapTexture = new Texture2D((mapRadius * 2 - 1) * scaleOfMap + scaleOfMap, (mapRadius * 2 - 1) * scaleOfMap + scaleOfMap,TextureFormat.ARGB32, false);
		GetComponent<UITexture>().material.SetTexture("_Mask", clipTexture);
		UpdateMiniMap();
	}
	
	/// <summary>
	/// Textures and materials made with new are not freed by Unity on their own, so both are
	/// destroyed here.
	/// </summary>
	void OnDestroy()
	{
		DestroyImmediate(mapTexture);
		DestroyImmediate(GetComponent<UITexture>().material);
		mapTexture = null;
		clipTexture = null;
		map = null;
	}

	public void UpdateMiniMap()
	{
		MapCoordinate currentLocation = GameObject.FindGameObjectWithTag("Hero").GetComponent<LocatableObject>().location;
		FogSystem fogSystem = GameObject.FindGameObjectWithTag("Fog").GetComponent<FogSystem>();
		map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
		GameObject teleportObj = GameObject.FindGameObjectWithTag("Teleporter");
		
		for(int x = currentLocation.x - (mapRadius - 1); x < currentLocation.x + mapRadius + 1; x++)
		{
			for(int y = currentLocation.y - (mapRadius  - 1); y < currentLocation.y + mapRadius + 1; y++)
			{
				Color color = Color.clear;
				MapCoordinate mapCoord = new MapCoordinate(x, y);
				
				TileInstance tile = map.GetTile(mapCoord);
				
				if(map.tiles.ContainsKey(mapCoord))
				{
					// The hero marker is checked before fog, so it shows even on a fogged tile.
					if(currentLocation.x == x && currentLocation.y == y)
					{
						color = Color.red;
					}
					else if(fogSystem.IsFogAtCoordinate(mapCoord))
					{
						// Half-fogged tiles with a nonzero movementTypeMask are drawn grey, except
						// crumble tiles, which stay clear.
						if(fogSystem.GetFogTile(mapCoord).halfFog == true)
						{
							if(tile != null && tile.terrainData.movementTypeMask != 0)
							{
								if(tile.terrainData.isCrumbleTile)
								{
									color = Color.clear;
								}
								else
								{
									color = Color.gray;
								}
							}
						}
						else if(tile != null && tile.terrainData.movementTypeMask != 0)
						{
							// A fully fogged tile is drawn only if its fog tile is marked
							// revealed, and is then coloured like a visible tile.
							if(fogSystem.GetFogTile(mapCoord).revealed) // Objects are revealed when the fog tile is revealed
							{
								if(tile.terrainData.isCrumbleTile)
								{
									color = Color.clear;
								}
								else
								{
									color = Color.white;
									if(tile.blight != null)
									{
										color = blightColor;
									}
								}
							}
						}
					}
					else if(teleportObj != null && teleportObj.GetComponent<LocatableObject>().location.x == x && teleportObj.GetComponent<LocatableObject>().location.y == y)
					{
						// The teleporter only gets its colour on tiles without fog.
						color = teleportColor;
					}
					else
					{
						if(tile != null && tile.terrainData.movementTypeMask != 0)
						{
							if(tile.terrainData.isCrumbleTile)
							{
								color = Color.clear;
							}
							else
							{
								color = Color.white;
								if(tile.blight != null)
								{
									color = blightColor;
								}
							}
						}
					}
				}
				else
				{
					color = Color.clear;
				}
				
				for(int i = 0; i < scaleOfMap; i++)
				{
					for(int j = 0; j < scaleOfMap; j++)
					{
						if(mapTexture)
						{
							int pixelX = (x - (currentLocation.x - (mapRadius - 1))) * scaleOfMap + i;
							int pixelY = (y - (currentLocation.y - (mapRadius - 1))) * scaleOfMap + j;

							if(pixelX < mapTexture.width && pixelY < mapTexture.height && pixelX >= 0 && pixelY >= 0)
							{
								mapTexture.SetPixel(pixelX, pixelY , color);
							}
							else
							{
								mapTexture.SetPixel(pixelX, pixelY , Color.clear);
							}
						}
					}
				}
			}
		}
		if(mapTexture)
		{
			// Apply uploads the SetPixel changes to the GPU; without it the new colours would not
			// be shown.
			mapTexture.Apply();
		}
		GetComponent<UITexture>().mainTexture = mapTexture;
		// Resizes the widget to the texture's pixel size.
		GetComponent<UITexture>().MakePixelPerfect ();
	}
}
