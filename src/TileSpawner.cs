/*
 * Creates tile objects, gives them their sprites and refills the board with tiles after clears,
 * working on the grids of mapController. CreateNewTile and ReSetTileData copy a P_Object, resolve
 * its color through GetRandomTileColor, then call SetTileMainRender and SetTileEnhanceRender. For
 * refilling, InitProcessData must run first because it builds the grid index lists and the scratch
 * lists. After that, ShrinkTiles pulls existing tiles along gravity into empty grids and
 * SpawnTiles fills what is left from spawner grids; both return the longest animation time so the
 * caller can wait for it. Sugar tiles with watermelon or color modifiers keep state between
 * renders through isDone, waterMelon_O_tile, isProcessMagicBoom and magicxmagic.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
public class TileSpawner : MonoBehaviour
{
    /// <summary>
    /// Provides gridList, both condition checkers and tileManager; every board operation below
    /// reads grids through it.
    /// </summary>
    public MapController mapController;
    public Tile tilePrefab;
    /// <summary>
    /// Indexed by (int)tileColor, so it needs an entry for every color value; the three breaker
    /// arrays below are indexed the same way.
    /// </summary>
    public Sprite[] matchObjectSprite;
    public Sprite[] bombBreakerSprite;
    public Sprite[] rowBreakerSprite;
    public Sprite[] columnBreakerSprite;
    public Sprite[] xBreakerSprite;
    /// <summary>
    /// Indexed by data - 1 for positive data, or by data itself when it is 0 or less.
    /// </summary>
    public Sprite[] sugarSprite;
    /// <summary>
    /// Indexed with the same sugar index as sugarSprite, for watermelon origin and inner tiles.
    /// </summary>
    public Sprite[] waterMelon;  
    /// <summary>
    /// Created under a color-modifier sugar tile when its sugar index is 4 (data 5); sugar_C6 is
    /// used for index 5 (data 6).
    /// </summary>
    public GameObject sugar_C5;
    public GameObject sugar_C6;
    /// <summary>
    /// Set by the first color sugar tile that reaches data 0 or below, so only that tile fires the
    /// circle effect and MagicBomb; nothing in this class clears it again.
    /// </summary>
    public bool isProcessMagicBoom =false;
    /// <summary>
    /// Watermelon origin tiles are added here, once each, only while isDone is false.
    /// </summary>
    public List<Tile> waterMelon_O_tile;
    public Sprite[] muffinSprite;
    /// <summary>
    /// Four sprites per color: the index is 4 * color + (data - 1).
    /// </summary>
    public Sprite[] fountainSprite;
    public Sprite[] coconutSprite;
    public Sprite[] cowSprite;
    public GameObject cowPrefab;
    public Sprite iceCageSprite;
    public Sprite beeSprite;
    public Sprite iceCubeSprite;
    public Sprite yogurtCupSprite;
    public Sprite yogurtSprite;
    public Sprite rainbowSprite;
    public Sprite magnetSprite;
    public Sprite xRainbowSprite;
    public Sprite bombRainbowSprite;
		public Material defaultMaterial;

    /// <summary>
    /// While false, rendering a watermelon origin tile registers it and lowers its data for the
    /// duration of that render.
    /// </summary>
    public bool isDone = false;
    /// <summary>
    /// Latch for MagicBomb, so CombineBooster.MagicXMagic runs at most once until something else
    /// clears the flag.
    /// </summary>
    public bool magicxmagic =false;
    bool oneTimeSugar_Color = false;
    /// <summary>
    /// Pool of colors for names that start with "random"; each new name removes one entry, so
    /// different names get different colors until the pool runs out.
    /// </summary>
    public List<string> randomTileColorList = new List<string>();
    /// <summary>
    /// Maps each "random..." name to the color it drew, so all tiles with the same name share a
    /// color.
    /// </summary>
    public Dictionary<string, string> randomTileColorDict = new Dictionary<string, string>();
    public GameObject redeffect;
    public GameObject colorCircle;
    public GameObject starseffect;
    // Process data
    public List<Grid> processingGroup;
    /// <summary>
    /// Indices into gridList of the grids at the gravity end; SetStartedGrids marks them isBottom
    /// and SpawnTiles starts its walks from them.
    /// </summary>
    public List<int> startedIndexList;
    /// <summary>
    /// Visiting order for ShrinkTiles, built by MapUtilities from the started indices and the
    /// gravity direction.
    /// </summary>
    public List<int> indexList;
    /// <summary>
    /// Read only by ConfigureIndexLists, so a change takes effect on the next InitProcessData.
    /// </summary>
    public Grid.Direction gravitationDirection = Grid.Direction.BOTTOM;

    // Internal data
    List<Grid> predefinedGrids;
    /// <summary>
    /// SpawnTiles skips grids in this list; InitProcessData creates it empty, and SpawnTiles throws
    /// if it has not been created.
    /// </summary>
    List<Grid> ignoredGrids;

		#region Tile operations:
		/// <summary>
		/// Instantiates the prefab at the origin with no parent and no tile data; the caller must
		/// set data and renders.
		/// </summary>
		public Tile CreateNewTile()
		{
			GameObject tileObject = GameObject.Instantiate(tilePrefab.gameObject, Vector3.zero, Quaternion.identity);
			if (tileObject != null)
			{
				Tile tile = tileObject.GetComponent<Tile>();
				return tile;
			}
			return null;
		}

		/// <summary>
		/// Returns null when grid is null or the object type is empty; otherwise the new tile is
		/// parented under grid.dynamicComponents.
		/// </summary>
		public Tile CreateNewTile(Grid grid, P_Object pObject,Vector3 position)
		{
			if (grid != null && !string.IsNullOrEmpty(pObject.type_Object))
			{
				GameObject tileObject = GameObject.Instantiate(tilePrefab.gameObject, position, Quaternion.identity);
				if (tileObject != null)
				{
					tileObject.transform.SetParent(grid.dynamicComponents);
					Tile tile = tileObject.GetComponent<Tile>();
					if (tile != null)
					{
						// Works on a field-by-field copy, so resolving the color does not change
						// the caller's pObject.
						P_Object _data = new P_Object();
                        _data.row_Object = pObject.row_Object;
                        _data.col_Object = pObject.col_Object;
                        _data.type_Object = pObject.type_Object;
                        _data.modifierType_Object = pObject.modifierType_Object;
                        _data.color_Object = pObject.color_Object;
                        _data.data_Object = pObject.data_Object;

                        // A color such as "random1" resolves to the same color for every tile that
                        // carries "random1", because of the name cache.
                        _data.color_Object = GetRandomTileColor(pObject.color_Object);
                        tile.SetTileData(_data);
                        SetTileMainRender(tile);
                        SetTileEnhanceRender(tile);

                        return tile;
					}
				}
			}
			return null;
		}

        /// <summary>
        /// Trims the name, then chooses one of three paths. Empty or "any" draws a fresh uniform
        /// color from Contance.LIST_COLOR on every call. Names starting with "random" are sticky:
        /// the first call draws from randomTileColorList and caches the result, and later calls
        /// read the cache. Any other name is returned trimmed as a literal color. Matching is case
        /// sensitive, so "Any" counts as a literal. When the pool is empty, Random.Range(0, 0)
        /// returns 0 and the indexing throws; the exception is logged and an empty string is
        /// returned.
        /// </summary>
        public string GetRandomTileColor(string randomName = "")
        {
            string color = string.Empty;
            int index = 0;
            try
            {
                if (!string.IsNullOrEmpty(randomName))
                {
                    randomName = randomName.Trim();
                }

                if (string.IsNullOrEmpty(randomName) || randomName.Equals("any") || randomName.StartsWith("random"))
                {
                    if (string.IsNullOrEmpty(randomName) || randomName.Equals("any"))
                    {
                        index = Random.Range(0, Contance.LIST_COLOR.Count);
                        color = Contance.LIST_COLOR[index].color;
                    }
                    else
                    {
                        if (randomTileColorDict.ContainsKey(randomName))
                        {
                            color = randomTileColorDict[randomName];
                        }
                        else
                        {
                            index = Random.Range(0, randomTileColorList.Count);
                            color = randomTileColorList[index];
                            randomTileColorList.RemoveAt(index);
                            randomTileColorDict.Add(randomName, color);
                        }
                    }
                }
                else
                {
                    return randomName;
                }
            }
            catch (System.Exception e)
            {
                VGDebug.LogError(e.Message);
            }
            return color;
        }

		/// <summary>
		/// Same copy and color resolution as CreateNewTile, but it reuses the tile already on the
		/// grid; it does nothing if the grid has no tile.
		/// </summary>
		public void ReSetTileData(Grid grid, P_Object pObject)
		{
			if (grid != null && grid.GetTile() != null && !string.IsNullOrEmpty(pObject.type_Object))
			{
				P_Object _data = new P_Object();
                _data.row_Object = pObject.row_Object;
                _data.col_Object = pObject.col_Object;
                _data.type_Object = pObject.type_Object;
                _data.modifierType_Object = pObject.modifierType_Object;
                _data.color_Object = pObject.color_Object;
                _data.data_Object = pObject.data_Object;

                _data.color_Object = GetRandomTileColor(pObject.color_Object);
                grid.GetTile().SetTileData(_data);
                SetTileMainRender(grid.GetTile());
                SetTileEnhanceRender(grid.GetTile());
            }
		}
    /// <summary>
    /// Puts the main render back at zero offset and unit scale and zeroes the tile's world
    /// rotation; watermelon sugar tiles override the offset and scale afterwards.
    /// </summary>
    public void SetTranformTile(Tile _tile)
    {
        _tile.mainRender.transform.localPosition = Vector3.zero;
        _tile.mainRender.transform.localScale = Vector3.one;
        _tile.transform.eulerAngles = new Vector3(0,0,0);
    }
    public void MagicBomb()
    {
      // Only the first call reaches MagicXMagic; later calls return with no effect while
      // magicxmagic stays true.
      if(!magicxmagic)
      {
        magicxmagic = true;
        CombineBooster.MagicXMagic(mapController, null, null);
     
      }
     
    }

    public void ShowStarsEffect(Tile tile)
    {
        // Spawns the star effect on the tile, grows it to 1.2x and fades its alpha to 1 over 0.15
        // s, then destroys it 0.05 s after the tween ends.
        GameObject twinkles = Instantiate(starseffect);
        twinkles.transform.position = tile.transform.position;
        LeanTween.scale(twinkles, twinkles.transform.localScale * 1.2f, 0.15f).setLoopOnce();
        LeanTween.alpha(twinkles, 1, 0.15f).setLoopOnce().setOnComplete(() =>
        {
            LeanTween.cancel(twinkles);
            Destroy(twinkles, 0.05f);
        });
    }

        /// <summary>
        /// Resets the material, then picks a sprite by tile type; _color is used only by
        /// color-modifier sugar tiles. Most cases first call SetTranformTile so that offsets left
        /// from an earlier type are cleared.
        /// </summary>
        public void SetTileMainRender(Tile tile, string _color = null)
		{
			if (tile != null)
			{
            // Replaces any material other than defaultMaterial before the sprite is set.
            if (tile.mainRender.sharedMaterial != defaultMaterial)
                tile.mainRender.material = defaultMaterial;
                switch (tile.tileData.tileType)
				{
					case TileData.TileType.match_object:
					SetTranformTile(tile);
					tile.SetMainRender(matchObjectSprite[(int)tile.tileData.tileColor]);
					break;
                        
					case TileData.TileType.sugar:
					SetTranformTile(tile);
					// For example, data 3 gives sprite index 2, and data 0 gives index 0.
					int i = tile.tileData.data > 0 ? tile.tileData.data - 1 : tile.tileData.data;
                     
                    // The modifier checks are separate ifs, but a tile has only one modifier
                    // value, so at most one branch runs.
                    if (tile.tileData.tileModifierType == TileData.TileModifierType.NONE)
						 {
							  tile.SetMainRender(sugarSprite[i]);
						 }
                    // Origin cell of a watermelon. With isDone false and no pending match, data
                    // drops by one at 221 and rises again at 236, so data 3 stays 3 and shows
                    // waterMelon[2]. With a pending match, the drop is kept: data 3 becomes 2,
                    // every inner tile is set to 2, a red effect plays and isMatch is cleared.
                    // With isDone true, a pending match only copies data to the inner tiles, and a
                    // render with no match adds one to data.
                    if (tile.tileData.tileModifierType == TileData.TileModifierType.watermelon_O)
						 {
                          if(isDone == false)
                           {
                           if(!waterMelon_O_tile.Contains(tile))
                           {
                            waterMelon_O_tile.Add(tile);
                           }
						        tile.SetMainRender(waterMelon[i]);
                                // Moves the sprite half a cell on both axes and scales it to 0.79.
                                tile.mainRender.transform.localPosition = new UnityEngine.Vector3(0.5f, 0.5f, 0);
                                tile.mainRender.transform.localScale = new UnityEngine.Vector3(0.79f, 0.79f, 1);
                                tile.tileData.data -= 1;
                           }
                           if(tile.isMatch)
								 {
                                tile.SetMainRender(waterMelon[i]);
                                foreach (Tile _tile in tile.watermelon_I)
                                 {
                                 _tile.tileData.data = tile.tileData.data;
                                 }
                                GameObject red = Instantiate(redeffect, tile.mainRender.transform.position, Quaternion.identity);
                                Destroy(red, 0.45f);
                                tile.isMatch = false;
                            }
                           else
                           {
								        tile.tileData.data += 1;   
								 }
								 // Applied on every path, because SetTranformTile at the top of
								 // this case has just reset the offset and scale.
								 tile.mainRender.transform.localPosition = new UnityEngine.Vector3(0.5f, 0.5f, 0);
								 tile.mainRender.transform.localScale = new UnityEngine.Vector3(0.79f, 0.79f, 1);

                     
                        }
                     // Inner cell of a watermelon that is linked to its origin. It acts only when
                     // its data is below the origin's. If the origin has a pending match, the
                     // origin takes the inner value, shows the sprite for this tile's index, plays
                     // the red effect and pushes the value to all its inner tiles. Otherwise this
                     // tile's data moves up by one toward the origin's value.
                     if (tile.tileData.tileModifierType == TileData.TileModifierType.watermelon_I && tile.watermelon_Org != null)
                     {
                     if(tile.tileData.data < tile.watermelon_Org.tileData.data)
                        {
                            if(tile.watermelon_Org.isMatch)
                            {
                            tile.watermelon_Org.isMatch = false;
                            tile.watermelon_Org.tileData.data = tile.tileData.data;
                            tile.watermelon_Org.SetMainRender(waterMelon[i]);
                            {
                                GameObject red = Instantiate(redeffect, tile.watermelon_Org.mainRender.transform.position, Quaternion.identity);
                                Destroy(red, 0.45f);
                            }
                            foreach (Tile _tile in tile.watermelon_Org.watermelon_I)
                               {
                                 _tile.tileData.data = tile.watermelon_Org.tileData.data;
                               }
                            }
                            else
                            {
                             tile.tileData.data += 1;
                            }
                             
                        }

                    }
                            // On the first render, a sugarColor child is created only for index 4
                            // or 5; for other indexes sugar_scr stays null and the next render
                            // tries again. On later renders, SetandShow gets _color, and a false
                            // result adds one back to data. Once data reaches 0 or below, the
                            // child is destroyed and the tile is cleared; only the first such tile
                            // also plays the circle effect and calls MagicBomb.
                            if (tile.tileData.tileModifierType == TileData.TileModifierType.color)
						 {  
								  if (tile.sugar_scr == null)
								  {
										GameObject _obj = null;
										if (i == 4)
										 {
											 _obj = Instantiate(sugar_C5);
										 }
										 if (i == 5)
										 {
											 _obj = Instantiate(sugar_C6);
										 }
                                            if (_obj != null)
                                            {
                                                _obj.transform.SetParent(tile.mainRender.transform);  
                                                tile.sugar_scr = _obj.GetComponent<sugarColor>();
                                            }
                                    }
								 else
								 {
                                  if (i >= 0)
                                  {
                                        bool isSet = tile.sugar_scr.SetandShow(_color);
                                        if (!isSet)
                                        {
                                            tile.tileData.data += 1;
                                            i += 1;
                                        }
                                    }
                                    if (tile.tileData.data <= 0)
									   {
                                    
                                    if (isProcessMagicBoom == false)
										{
											// GetChild(0) expects the sugar color object to be the
											// main render's first child. DestroyImmediate removes
											// it before OnClear runs.
											DestroyImmediate(tile.mainRender.transform.GetChild(0).gameObject);
											tile.OnClear();
                                            // This goes through the GamePlayController singleton's
                                            // spawner and not through this instance's field
                                            // directly.
                                            GamePlayController.gamePlayController.mapController.tileSpawner.isProcessMagicBoom = true;

                                            EffectSugarColor(tile);
                                            GamePlayController.gamePlayController.mapController.tileSpawner.MagicBomb();
                                            
                                        }
									   else
									   {
											DestroyImmediate(tile.mainRender.transform.GetChild(0).gameObject);
											tile.OnClear();
										}
									   }
								 }
						 }
                    	 // Every sugar render clears the hit flag, whatever the modifier.
                    	 tile.isHit =false;
                        break;
					case TileData.TileType.bee:
					SetTranformTile(tile);
					tile.SetMainRender(beeSprite);
					break;
					case TileData.TileType.ice_cube:
					SetTranformTile(tile);
					tile.SetMainRender(iceCubeSprite);
					break;
					case TileData.TileType.muffin:
					SetTranformTile(tile);
					// Same index rule as sugar: data - 1 when positive, otherwise data.
					int id_muffin = tile.tileData.data > 0 ? tile.tileData.data - 1 : tile.tileData.data;
					tile.SetMainRender(muffinSprite[id_muffin]);
					break;

					case TileData.TileType.cow:
					SetTranformTile(tile);
					// Always shows the first cow sprite; the animated body is added by
					// SetTileEnhanceRender.
					tile.SetMainRender(cowSprite[0]);

                    
					break;

					case TileData.TileType.fountain:
					SetTranformTile(tile);
					// Data of 0 or below is raised to 1 and written back. For example, color 2
					// with data 3 gives index 4 * 2 + 2 = 10; data above 4 reaches into the next
					// color's block.
					int id_fountain = tile.tileData.data > 0 ? tile.tileData.data : 1;
					tile.tileData.data = id_fountain;
					tile.SetMainRender(fountainSprite[4 * (int)tile.tileData.tileColor + (id_fountain - 1)]);
					break;

					case TileData.TileType.coconut_1:
					SetTranformTile(tile);
					tile.SetMainRender(coconutSprite[0]);
					break;
					case TileData.TileType.coconut_2:
					SetTranformTile(tile);
					tile.SetMainRender(coconutSprite[1]);
					break;

					case TileData.TileType.yogurt_cup:
					SetTranformTile(tile);
					tile.SetMainRender(yogurtCupSprite);
					break;

					case TileData.TileType.yogurt:
					SetTranformTile(tile);
					tile.SetMainRender(yogurtSprite);
					break;

					case TileData.TileType.row_breaker:
					SetTranformTile(tile);
					tile.SetMainRender(rowBreakerSprite[(int)tile.tileData.tileColor]);
					break;
					case TileData.TileType.column_breaker:
					SetTranformTile(tile);
					tile.SetMainRender(columnBreakerSprite[(int)tile.tileData.tileColor]);
					break;
					case TileData.TileType.bomb_breaker:
					SetTranformTile(tile);
					tile.SetMainRender(bombBreakerSprite[(int)tile.tileData.tileColor]);
					break;

					case TileData.TileType.rainbow:
					SetTranformTile(tile);
					tile.SetMainRender(rainbowSprite);
					break;
					case TileData.TileType.x_breaker:
					SetTranformTile(tile);
					tile.SetMainRender(xBreakerSprite[(int)tile.tileData.tileColor]);
					break;
					case TileData.TileType.magnet:
					SetTranformTile(tile);
					tile.SetMainRender(magnetSprite);
					break;
					case TileData.TileType.x_rainbow:
					SetTranformTile(tile);
					tile.SetMainRender(xRainbowSprite);
					break;
					case TileData.TileType.bomb_rainbow:
					SetTranformTile(tile);
					tile.SetMainRender(bombRainbowSprite);
					break;

					// Types without a case keep their current sprite; only the transform is reset.
					default:
					SetTranformTile(tile);
					break;
				}
			}
		}

        void EffectSugarColor(Tile tile)
        {
            // The circle starts at 0.1 scale on the tile, grows to 3 over one second, and is then
            // hidden and destroyed.
            GameObject rainbowCircle = Instantiate(colorCircle);
            rainbowCircle.transform.position = tile.transform.position;
            rainbowCircle.transform.localScale = Vector3.one * 0.1f;

            LeanTween.scale(rainbowCircle, Vector3.one * 3, 1f).setLoopOnce().setOnComplete(() =>
            {
                rainbowCircle.SetActive(false);
                LeanTween.cancel(rainbowCircle);
                Destroy(rainbowCircle);
            });
        }
		/// <summary>
		/// Resets the enhance material, adds the cow animation when needed, then applies the ice
		/// cage overlay.
		/// </summary>
		public void SetTileEnhanceRender(Tile tile)
		{
			if (tile != null)
			{
            if (tile.enhanceRender.sharedMaterial != defaultMaterial)
                tile.enhanceRender.material = defaultMaterial;
                switch (tile.tileData.tileType)
				{
					case TileData.TileType.cow:
					try
					 {
						 // If a SkeletonAnimation already sits at the expected child path, the
						 // method returns at once, which also skips the modifier switch below. A
						 // missing child makes GetChild throw; the exception is logged and a new
						 // cow is created.
						 SkeletonAnimation _anim = tile.enhanceRender.transform.GetChild(0).GetChild(0).GetComponent<SkeletonAnimation>();
						 if (_anim != null)
							return;
					 }
					 catch (System.Exception e)
					 {
						 Debug.Log(e.Message);
					 }

					 // The cow prefab is placed at zero local offset and unit scale under the
					 // enhance render.
					 GameObject cowObj = Instantiate(cowPrefab, Vector3.zero, Quaternion.identity);
					 cowObj.transform.SetParent(tile.enhanceRender.transform);
					 cowObj.transform.localPosition = Vector3.zero;
					 cowObj.transform.localScale = Vector3.one;
					break;

					default:
					break;
				}

				switch (tile.tileData.tileModifierType)
				{
					case TileData.TileModifierType.ice_cage:
					// The ice cage sprite goes on the enhance render, layered over whatever sprite
					// the main render shows.
					tile.SetEnhanceRender(iceCageSprite, true);
					break;

					default:
					break;
				}
			}
		}
		#endregion

		#region Init Map data:

			// Check if the map has any match, and if any, resetup board

			public bool CheckInitialMatch()
			{
				// Returns true when the board is not acceptable. That happens when any grid
				// already has a hit under the normal or the 2x2 checker, or, failing that, when
				// neither checker finds an available move.
				for (int i = 0; i < mapController.gridList.Count; i++)
				{
					Grid grid = mapController.gridList[i];
					if (mapController.mapConditionChecker.CheckHitInGrid(grid) || mapController.mapConditionCheckerMatch2x2.CheckHitInGrid(grid)) return true;
				}
				// Make sure that CheckAvailableMove() method be executed
				return !(mapController.mapConditionChecker.CheckAvailableMove() || mapController.mapConditionCheckerMatch2x2.CheckAvailableMove());
			}

			// Try to not match any tile, give up after 200 attempts
			public void ResetBoard(List<Grid> swappableGrids)
			{
				// Shuffles once, then shuffles again after each failed check. After the 201st
				// failed check it sets noAnyMove and keeps the last shuffle, so at most 201
				// shuffles happen.
				int i = 0;
				RandomSwapTiles(swappableGrids);
				while (CheckInitialMatch())
				{
					i++;
					if (i > 200)
					{
						Debug.Log("ResetBoard:::::::: No any move");
						GamePlayController.gamePlayController.noAnyMove = true;
						break;
					}
					RandomSwapTiles(swappableGrids);
				}
			}

			// Randomize tiles by swapping them
			public void RandomSwapTiles(List<Grid> swappableGrids)
			{
				// Does (n + 1) / 2 random pair swaps, for example 5 swaps for 9 grids; the two
				// picks can be the same grid, and an empty list does nothing. Null tiles are
				// swapped like any other tile.
				for (int i = 0; i < (swappableGrids.Count + 1) / 2; i++)
				{
					Grid tempGrid1 = swappableGrids[Random.Range(0, swappableGrids.Count)];
					Grid tempGrid2 = swappableGrids[Random.Range(0, swappableGrids.Count)];
					Tile temp1 = tempGrid1.GetTile();
					Tile temp2 = tempGrid2.GetTile();
					tempGrid1.SetTile(temp2, false);
					tempGrid2.SetTile(temp1, false);
				}
			}

		#endregion

		#region Tile processing:

			public void InitProcessData()
			{
				// Must run before SpawnTiles or ShrinkTiles, which read these lists and the index
				// lists without null checks.
				predefinedGrids = new List<Grid>();
				ignoredGrids = new List<Grid>();
				processingGroup = new List<Grid>();
				ConfigureIndexLists();
			}

			private void ConfigureIndexLists()
			{
				// These empty lists are replaced at once by the MapUtilities results.
				startedIndexList = new List<int>();
				indexList = new List<int>();
				startedIndexList = MapUtilities.GetStartedIndexList(mapController.gridList, gravitationDirection);
				// Marks the started grids as bottom grids before the visiting order is built. The
				// method only sets flags and never clears them, so grids marked by an earlier call
				// stay marked.
				SetStartedGrids(startedIndexList);
				indexList = MapUtilities.GetIndexListFromStartedIndex(mapController.gridList, startedIndexList, gravitationDirection);
			}

			private void SetStartedGrids(List<int> idList)
			{
				for (int i = 0; i < idList.Count; i++)
				{
					mapController.gridList[idList[i]].isBottom = true;
				}
			}

        #region SpawnTiles:
        /// <summary>
        /// Despite its local name, indexList here is startedIndexList: each bottom grid starts one
        /// patch walk. NULL grids and grids in ignoredGrids are skipped, and the largest patch time
        /// is returned.
        /// </summary>
        public float SpawnTiles(Grid.Direction direction)
        {
            float maxTime = 0;
            List<int> indexList = startedIndexList;
            for (int i = 0; i < indexList.Count; i++)
            {
                Grid grid = mapController.gridList[indexList[i]];

                if (grid == null || grid.gridData.gridType == GridData.GridType.NULL_GRID) continue;

                if (ignoredGrids.Contains(grid)) continue;

                float time = SpawnTileAtGridPatch(grid, direction);
                maxTime = maxTime > time ? maxTime : time;
            }
            return maxTime;
        }

        float SpawnTileAtGridPatch(Grid rootGrid, Grid.Direction direction, bool skipQueued = false)
        {
            // Builds processingGroup by walking against gravity from rootGrid, then fills the
            // empty tail of that patch with new tiles.
            float maxTime = 0;

            processingGroup.Clear();
            processingGroup.Add(rootGrid);

            Grid.Direction opposedDir = Grid.GetOpposedDir(direction);
            
            // When the root is itself a spawner, the patch is just that grid.
            if (rootGrid.gridData.gridStaticType == GridData.GridStaticType.SPAWNER_GRID) { } // Spawner grid
            else
            {
            // Grid patch incl. only grid without tile
            Grid grid1 = rootGrid.GetGridInDir(opposedDir);
            // The walk stops at a null grid, at a return to the root or at another bottom grid; it
            // also breaks after adding a spawner, and an outlet portal jumps to its matched grid.
            while (grid1 != null && grid1 != rootGrid && !grid1.isBottom)
            {
                processingGroup.Add(grid1);

                if (grid1.gridData.gridStaticType == GridData.GridStaticType.SPAWNER_GRID) break; // Spawner grid

                if (grid1.gridData.gridStaticType == GridData.GridStaticType.PORTAL_GRID && grid1.portal != null && grid1.portal.portalType == Portal.PortalType.OUTLET && grid1.portal.portalMatched != null && grid1.portal.portalMatched.grid != null)
                {
                    grid1 = grid1.portal.portalMatched.grid;
                }
                else
                {
                    grid1 = grid1.GetGridInDir(opposedDir);
                }

                // Ignore all grid under spawner grid
                if (grid1 != null && grid1.isBottom)
                {
                    // When the walk reaches another bottom grid, the NULL grids just past it along
                    // gravity are dropped from the patch.
                    Grid temp = grid1.GetGridInDir(direction);
                    while (temp != null && temp.gridData.gridType == GridData.GridType.NULL_GRID)
                    {
                        processingGroup.Remove(temp);
                        temp = temp.GetGridInDir(direction);
                    }
                }
            }
            }


            bool isHavePortal = false;
            Grid portalInGrid = null;
            Grid portalOutGrid = null;
            int portalSpawnPos = 0;
            bool isLeftAvailableGrid = false;

            int lineOfSkySpawnPos = 0;
            // Tiles are spawned only when the patch ends in a spawner grid. A patch that ends
            // anywhere else leaves isLeftAvailableGrid false and spawns nothing.
            if (processingGroup[processingGroup.Count-1].gridData.gridStaticType != GridData.GridStaticType.SPAWNER_GRID) // no sky spawner at the end of the patch
            {
                isLeftAvailableGrid = false;
            }
            else // sky spawner at the end of the patch
            {
                // Check for lefting grids that have sky spawner
                for (int i = 0; i < processingGroup.Count; i++)
                {
                    // Finds the first empty grid after which every grid in the patch is empty. For
                    // example, in [empty, empty, tile, empty, spawner], positions 0 and 1 fail
                    // because of the tile at 2, position 2 is skipped, and position 3 passes, so
                    // tiles are created at 3 and at the spawner. Outlet portals seen during the
                    // scan, up to the first tile found, are recorded as the portal used for
                    // spawning.
                    Grid _grid = processingGroup[i];
                    if (_grid.GetTile() != null) continue;

                    if (_grid.gridData.gridStaticType == GridData.GridStaticType.PORTAL_GRID && _grid.portal != null && _grid.portal.portalType == Portal.PortalType.OUTLET && _grid.portal.portalMatched != null && _grid.portal.portalMatched.grid != null)
                    {
                        portalSpawnPos = i;
                        portalOutGrid = _grid;
                        portalInGrid = _grid.portal.portalMatched.grid;
                    }

                    bool isFreeLeft = true;
                    for (int j = i + 1; j < processingGroup.Count; j++)
                    {
                        Grid _grid2 = processingGroup[j];
                        Tile t = _grid2.GetTile();
                        if (_grid2.gridData.gridStaticType == GridData.GridStaticType.PORTAL_GRID && _grid2.portal != null && _grid2.portal.portalType == Portal.PortalType.OUTLET && _grid2.portal.portalMatched != null && _grid2.portal.portalMatched.grid != null)
                        {
                            portalSpawnPos = j;
                            portalOutGrid = _grid2;
                            portalInGrid = _grid2.portal.portalMatched.grid;
                        }
                        if (t != null) {
                            isFreeLeft = false;
                            break;
                        }
                    }

                    if (isFreeLeft)
                    {
                        isLeftAvailableGrid = true;
                        lineOfSkySpawnPos = i;
                        break;
                    }
                }
            }

            if (isLeftAvailableGrid)
            {
                // Tile creation
                int additionalId = 0;
                // The spawner grid is always the last entry of the patch here, because
                // isLeftAvailableGrid is only set when the last entry is a SPAWNER_GRID.
                Grid spawnerGrid = processingGroup[processingGroup.Count - 1];
                // Each non-NULL grid from that position to the spawner gets a pooled tile with
                // data from the tile manager for the spawner grid.
                for (int i = lineOfSkySpawnPos; i < processingGroup.Count; i++)
                {
                    // A tile passes through the recorded portal only if the portal sits at or
                    // beyond its target position.
                    if (portalOutGrid != null && portalSpawnPos >= i)
                    {
                        isHavePortal = true;
                    }
                    else
                    {
                        isHavePortal = false;
                    }

                    Grid grid = processingGroup[i];
                    if (grid != null && grid.gridData.gridType != GridData.GridType.NULL_GRID)
                    {
                        Tile t = PoolingManager.poolingManager.GetTile();
                        TileData d = mapController.tileManager.GetTileData(spawnerGrid);
                        t.SetTileData(d);
                        // When every grid in the range is valid, id stays at Count -
                        // lineOfSkySpawnPos: with 5 grids from position 3, both tiles get id 2.
                        int id = processingGroup.Count - i + additionalId;
                        Vector3 startPosition = Grid.GetMapStepWithDirection(opposedDir) * id;
                        t.UpdateTileDisplay();
                        grid.SetTile(t, false);
                        float time1 = 0f;
                        // When gravity is CENTER, tiles wait 0.3 s and then grow in place.
                        if (direction == Grid.Direction.CENTER)
                        {
                            time1 = 0.3f;
                            time1 += grid.MoveTileToCenter(time1, Tile.MoveFinishType.GROW);
                        }
                        else
                        {
                            // Offset from the target grid to the cell one row above the spawner;
                            // for example, spawner row 7 and target row 4 in the same column give
                            // (0, 4).
                            Vector3 spawnerPosition = new Vector3(spawnerGrid.gridPosition.Column, spawnerGrid.gridPosition.Row + 1) - new Vector3(grid.gridPosition.Column, grid.gridPosition.Row);
                            if (isHavePortal)
                            {
                                // The tile waits this long before it appears at spawnerPosition;
                                // then it falls to the cell below the inlet, jumps to the cell
                                // above the outlet and moves to its grid.
                                float time_move_waitPortal = (id - Mathf.Abs(spawnerGrid.gridPosition.Row - (portalInGrid.gridPosition.Row - 1)) - Mathf.Abs((grid.gridPosition.Row) - (portalOutGrid.gridPosition.Row + 1))) * 0.1f * Grid.GetDropTimeModifierWithDirection(direction);
                                Vector3 portalInPosition = new Vector3(portalInGrid.gridPosition.Column, portalInGrid.gridPosition.Row - 1) - new Vector3(grid.gridPosition.Column, grid.gridPosition.Row);
                                Vector3 portalOutPosition = new Vector3(portalOutGrid.gridPosition.Column, portalOutGrid.gridPosition.Row + 1) - new Vector3(grid.gridPosition.Column, grid.gridPosition.Row);
                                float timeToInPortal = Mathf.Abs(spawnerGrid.gridPosition.Row + 1 - (portalInGrid.gridPosition.Row - 1)) * 0.1f * Grid.GetDropTimeModifierWithDirection(direction);
                                float timeToMoveCenterGrid = Mathf.Abs((grid.gridPosition.Row) - (portalOutGrid.gridPosition.Row + 1)) * 0.1f * Grid.GetDropTimeModifierWithDirection(direction);
                                time1 = time_move_waitPortal + timeToInPortal + timeToMoveCenterGrid;
                                bool isFirstTile = i == lineOfSkySpawnPos;
                                LeanTween.delayedCall(time_move_waitPortal, () =>
                                {
                                    if (grid.GetTile() != null)
                                    {
                                        grid.GetTile().transform.localPosition = spawnerPosition;
                                        if (isFirstTile)
                                        {
                                            grid.MoveTileThroughPortal(portalInPosition, portalOutPosition, timeToInPortal, timeToMoveCenterGrid, Tile.MoveFinishType.BOUNCE, true);
                                        }
                                        else
                                        {
                                            grid.MoveTileThroughPortal(portalInPosition, portalOutPosition, timeToInPortal, timeToMoveCenterGrid, Tile.MoveFinishType.BOUNCE, false);
                                        }
                                    }
                                });
                            }
                            else
                            {
                                // spawnerPosition.y equals spawner row + 1 - grid row, so the two
                                // times add up to id * 0.1 * the drop modifier; with id 2 and
                                // modifier 1, that is 0.2 s before the time MoveTileFromSpawner
                                // adds.
                                float timeToSpawnInGrid = (id - spawnerPosition.y) * 0.1f * Grid.GetDropTimeModifierWithDirection(direction);
                                float timeToMoveGridBelow = (spawnerGrid.gridPosition.Row + 1 - grid.gridPosition.Row) * 0.1f * Grid.GetDropTimeModifierWithDirection(direction);
                                // Only the first tile of the patch gets true as the last argument.
                                if (i == lineOfSkySpawnPos)
                                {
                                    time1 = timeToSpawnInGrid + timeToMoveGridBelow + grid.MoveTileFromSpawner(spawnerPosition, timeToSpawnInGrid, timeToMoveGridBelow, Tile.MoveFinishType.BOUNCE, true);
                                }
                                else
                                {
                                    time1 = timeToSpawnInGrid + timeToMoveGridBelow + grid.MoveTileFromSpawner(spawnerPosition, timeToSpawnInGrid, timeToMoveGridBelow, Tile.MoveFinishType.BOUNCE, false);
                                }
                            }
                        }
                        // The patch reports its slowest tile, so the caller waits for the whole
                        // column.
                        maxTime = maxTime > time1 ? maxTime : time1;
                        additionalId++;
                    }
                }

            }


            return maxTime;
        }
        #endregion

        #region ShrinkTiles:
        /// <summary>
        /// The diagonal branch slides idle, droppable tiles sideways; the normal branch visits each
        /// empty grid in indexList order and pulls the nearest tile down against gravity. Either
        /// way the longest move time is returned. The portal flag from ShrinkTileAtGrid is not used
        /// here.
        /// </summary>
        public float ShrinkTiles(Grid.Direction direction, bool diagonalDrop = false)
        {
            float maxTime = 0;
            List<int> indexList = this.indexList;

            if (diagonalDrop) // Drop tile to diagonal direction (using on Bomb breaker booster)
            {
                for (int i = 0; i < indexList.Count; i++)
                {
                    Grid grid = mapController.gridList[indexList[i]];

                    if (grid == null || grid.gridData.gridType == GridData.GridType.NULL_GRID) continue;
                    Tile t = grid.GetTile();
                    if (t == null || !t.isDroppable || t.isMoving || t.isOnClearingProcess) continue;

                    float time = ShrinkTileAtGridDiagonal(grid, direction);
                    maxTime = maxTime > time ? maxTime : time;
                }
            }
            else
            {
                for (int i = 0; i < indexList.Count; i++)
                {
                    Grid grid = mapController.gridList[indexList[i]];

                    if (grid == null || grid.gridData.gridType == GridData.GridType.NULL_GRID) continue;
                    if (grid.GetTile() != null) continue;

                    bool dropByPortal = false; // for portal
                    float time = ShrinkTileAtGrid(grid, direction, ref dropByPortal);
                    maxTime = maxTime > time ? maxTime : time;
                }
            }

            return maxTime;
        }

        float ShrinkTileAtGrid(Grid rootGrid, Grid.Direction direction, ref bool hasDropPortal)
        {
            // A CENTER or NULL direction has no column to pull along, so nothing moves.
            if (direction == Grid.Direction.CENTER || direction == Grid.Direction.NULL) return 0;

            float maxTime = 0;

            Grid.Direction opposedDir = Grid.GetOpposedDir(direction);

            bool isDropByPortal = false;
            Grid nextGrid = null;
            Grid tempPortalIn = null;
            Grid tempPortalOut = null;
            // When the root is an outlet portal, the search continues from the matched grid, and
            // the move is animated through the portal.
            if (rootGrid.gridData.gridStaticType == GridData.GridStaticType.PORTAL_GRID && rootGrid.portal != null && rootGrid.portal.portalType == Portal.PortalType.OUTLET && rootGrid.portal.portalMatched != null && rootGrid.portal.portalMatched.grid != null)
            {
                isDropByPortal = true;
                tempPortalOut = rootGrid;
                tempPortalIn = rootGrid.portal.portalMatched.grid;
                nextGrid = rootGrid.portal.portalMatched.grid;
            }
            else
            {
                nextGrid = rootGrid.GetGridInDir(opposedDir);
            }

            Grid validGrid = null;
            int distance = 1;
            // Counts one step of distance per empty grid passed and follows outlet portals. It
            // stops at the first tile, at a bottom grid, at a null grid or on returning to the
            // root. A tile that cannot drop, is moving or is being cleared blocks the pull.
            while (nextGrid != null && nextGrid != rootGrid && !nextGrid.isBottom)
            {
                Tile t = nextGrid.GetTile();
                if (t == null)
                {
                    if (nextGrid.gridData.gridStaticType == GridData.GridStaticType.PORTAL_GRID && nextGrid.portal != null && nextGrid.portal.portalType == Portal.PortalType.OUTLET && nextGrid.portal.portalMatched != null && nextGrid.portal.portalMatched.grid != null)
                    {
                        isDropByPortal = true;
                        tempPortalOut = nextGrid;
                        tempPortalIn = nextGrid.portal.portalMatched.grid;
                        nextGrid = nextGrid.portal.portalMatched.grid;
                    }
                    else
                    {
                        nextGrid = nextGrid.GetGridInDir(opposedDir);
                    }

                    distance++;
                    continue;
                }
                else
                {
                    // Tile is moving
                    if (!t.isDroppable || t.isMoving || t.isOnClearingProcess)
                        break;

                    if (t.isDroppable)
                    {
                        validGrid = nextGrid;
                        break;
                    }

                    nextGrid = nextGrid.GetGridInDir(opposedDir);
                    distance++;
                }
            }

            // nextGrid is validGrid whenever validGrid is set, so this reads the tile that is
            // about to fall.
            if (validGrid != null && validGrid.gridData.gridType != GridData.GridType.NULL_GRID && !nextGrid.GetTile().isMoving)
            {
                // The tile changes owner before its animation starts, so later searches in the
                // same pass see the root as filled and the source as empty.
                rootGrid.SetTile(validGrid.GetTile(), false);
                validGrid.SetTile(null, false);

                int id = distance;
                float time = 0;
                if (isDropByPortal)
                {
                    Vector3 portalInPosition = new Vector3(tempPortalIn.gridPosition.Column, tempPortalIn.gridPosition.Row - 1) - new Vector3(rootGrid.gridPosition.Column, rootGrid.gridPosition.Row);
                    Vector3 portalOutPosition = new Vector3(tempPortalOut.gridPosition.Column, tempPortalOut.gridPosition.Row + 1) - new Vector3(rootGrid.gridPosition.Column, rootGrid.gridPosition.Row);
                    float timeToInPortal = Mathf.Abs(validGrid.gridPosition.Row - (tempPortalIn.gridPosition.Row - 1)) * 0.1f * Grid.GetDropTimeModifierWithDirection(direction);
                    float timeToMoveCenterGrid = Mathf.Abs((rootGrid.gridPosition.Row) - (tempPortalOut.gridPosition.Row + 1)) * 0.1f * Grid.GetDropTimeModifierWithDirection(direction);
                    time = timeToInPortal + timeToMoveCenterGrid + rootGrid.MoveTileThroughPortal(portalInPosition, portalOutPosition, timeToInPortal, timeToMoveCenterGrid, Tile.MoveFinishType.BOUNCE, false);
                }
                else
                {
                    // For example, an empty root with two empty grids and then a tile above it
                    // gives distance 3, which waits 0.3 s times the drop modifier before moving to
                    // the center.
                    time = id * 0.1f * Grid.GetDropTimeModifierWithDirection(direction);
                    time += rootGrid.MoveTileToCenter(time, Tile.MoveFinishType.BOUNCE);
                }
                maxTime = time;
            }
            // Reports through the ref flag whether the move went through a portal.
            hasDropPortal = isDropByPortal;
            return maxTime;
        }

        /// <summary>
        /// This method will drop tile from rootGrid to another grid that is not a direction of rootGrid
        /// e.g: Matched form V (or reverse V) from direction Left Up and Left Down, when diagonal Right direction will be activated drop tiles that placed at Left direction toward to Right
        /// </summary>
        float ShrinkTileAtGridDiagonal(Grid rootGrid, Grid.Direction direction)
        {
            // Tries each droppable diagonal from Grid.GetDroppableDiagonalDirections and moves the
            // tile on at most one of them. A target is rejected when it is NULL or already holds a
            // tile. It is also rejected when the grid above it, against gravity, holds a droppable
            // tile that will fall straight in. Finally, a moving tile anywhere in the run of grids
            // below the target along gravity rules it out.
            if (direction == Grid.Direction.CENTER || direction == Grid.Direction.NULL) return 0;

            float maxTime = 0;

            Grid.Direction opposedDir = Grid.GetOpposedDir(direction);

            List<Grid.Direction> dirList = Grid.GetDroppableDiagonalDirections(direction);
            for (int i = 0; i < dirList.Count; i++)
            {
                Grid.Direction diagonalDir = dirList[i];

                Grid grid = rootGrid.GetGridInDir(diagonalDir);
                if (grid == null || grid.gridData.gridType == GridData.GridType.NULL_GRID) continue;

                Grid grid1 = grid.GetGridInDir(opposedDir);
                if (grid1 != null && grid1.gridData.gridType != GridData.GridType.NULL_GRID && grid1.GetTile() != null && grid1.GetTile().isDroppable) continue;

                Grid grid2 = grid.GetGridInDir(direction);
                if (grid2 != null && grid2.gridData.gridType != GridData.GridType.NULL_GRID)
                {
                    if (grid2.GetTile() != null && grid2.GetTile().isMoving) continue;

                    Grid grid3 = grid2.GetGridInDir(direction);
                    bool freeLeft = true;
                    while (grid3 != null && grid3.gridData.gridType != GridData.GridType.NULL_GRID)
                    {
                        if (grid3.GetTile() != null && grid3.GetTile().isMoving)
                        {
                            freeLeft = false;
                            break;
                        }
                        grid3 = grid3.GetGridInDir(direction);
                    }
                    if (!freeLeft) continue;
                }

                if (grid.GetTile() != null) continue;

                // The target takes the tile first and the root is emptied, matching the ownership
                // order used in ShrinkTileAtGrid.
                grid.SetTile(rootGrid.GetTile(), false);
                rootGrid.SetTile(null, false);

                int id = 1;
                // A one-cell slide: 0.1 s times the modifier for the diagonal direction, plus the
                // time MoveTileToCenter returns.
                float time = id * 0.1f * Grid.GetDropTimeModifierWithDirection(diagonalDir);
                time += grid.MoveTileToCenter(time, Tile.MoveFinishType.NO_ACTION_DIAGONAL);
                maxTime = time / 2;
                break;
            }

            // Half the slide time, so ShrinkTiles waits on diagonal slides.
            return maxTime;
        }
        #endregion
    #endregion

}
