/*
 * Builds, in code, the objects and components the game's controllers run on, and gives a host one
 * handle, Scene, to drive and inspect them. SceneBuilder.Build calls PlayerLoop.Reset, seeds
 * Random when asked, sets the level number, creates every controller, links their fields to one
 * another, builds the prefabs and the booster bar, and returns a Scene with its references filled.
 * Scene then advances frames through PlayerLoop, presses and releases the pointer through
 * Input.SetMouse with one frame after each, waits for the board to go quiet, and renders the board
 * as text. Build must come before any Scene query, since those read the references it sets.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

/// <summary>
/// The objects of a built scene that the host and the tests reach for, and the host's part of the
/// engine: frames, the pointer and the board print.
/// </summary>
public class Scene
{
	/// <summary>
	/// Set by SceneBuilder.Build at its end; a Scene made with new keeps these references null.
	/// </summary>
	public GamePlayController gamePlayController;
	public MapController mapController;
	public TileSpawner tileSpawner;
	public GridSpawner gridSpawner;
	public TileManager tileManager;
	public PoolingManager poolingManager;
	public EffectController effectController;
	public PopsicleController popsicleController;
	public SoundController soundController;
	public AudioSource audioSource;
	public StarCounter starCounter;
	public TouchInputHandler touchInputHandler;
	public PopupStartController popupStartController;
	/// <summary>
	/// Holds the three types Build puts on the bar; Booster(type) and DragBooster throw
	/// KeyNotFoundException for any type not added here.
	/// </summary>
	public Dictionary<Booster.BoosterType, Booster> boosters = new Dictionary<Booster.BoosterType, Booster>();
	public GameObject hand;
	public GameObject introduce;
	public Text moveText;
	public Text scoreText;
	public GameObject prefabs;

	/// <summary>
	/// Seconds per frame; both the wait command and RunUntilIdle turn seconds into frames by
	/// dividing by this and rounding up, so 0.3 s comes to about 18 frames.
	/// </summary>
	public const float FRAME = 1f / 60;

	/// <summary>
	/// Last position given to Hold, starting at the origin; Release lets go at this spot.
	/// </summary>
	Vector3 pointer;

	public Booster Booster(Booster.BoosterType type)
	{
		return boosters[type];
	}

	/// <summary>
	/// gridList is read row by row with Contance.width cells a row: column 2, row 1 on an 8-wide
	/// board is index 1*8+2 = 10. There is no bounds check, so a column past the width lands in the
	/// next row, and an index past the list throws ArgumentOutOfRangeException.
	/// </summary>
	public Grid GridAt(int column, int row)
	{
		return mapController.gridList[row * Contance.width + column];
	}

	/// <summary>
	/// Gives null for a cell without a tile, the case CellText prints as '-'.
	/// </summary>
	public Tile TileAt(int column, int row)
	{
		return GridAt(column, row).GetTile();
	}

	#region Frames:
	/// <summary>
	/// Each frame is one PlayerLoop.Step of FRAME seconds; a count of zero or less runs nothing.
	/// </summary>
	public void Step(int frames = 1)
	{
		for (int i = 0; i < frames; i++) {
			PlayerLoop.Step(FRAME);
		}
	}

	/// <summary>
	/// Idle needs all of these at once: neither map flag set, no processing or empty grids queued,
	/// no gameplay interceptor counted, and no tile still moving. Null cells are skipped in the
	/// moving-tile check.
	/// </summary>
	public bool IsIdle()
	{
		if (mapController.isProcessing || mapController.isSwapping) {
			return false;
		}
		if (mapController.processingGrids.Count > 0 || mapController.emptyGrids.Count > 0) {
			return false;
		}
		if (gamePlayController.gameInterceptorCount > 0) {
			return false;
		}
		foreach (Grid grid in mapController.gridList) {
			if (grid != null && grid.GetTile() != null && grid.GetTile().isMoving) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Runs at least 0.3 s of frames (a swap's own delay), then until the board is idle. Returns
	/// false when it was still busy after maxSeconds.
	/// </summary>
	public bool RunUntilIdle(float maxSeconds = 30)
	{
		// Without this floor a swap would be reported idle on the very frame it was made.
		int minFrames = (int)System.Math.Ceiling(0.3f / FRAME);
		// A maxSeconds of zero or less gives no loop passes, so the result is just the current
		// IsIdle.
		int maxFrames = (int)System.Math.Ceiling(maxSeconds / FRAME);
		for (int frame = 0; frame < maxFrames; frame++) {
			if (frame >= minFrames && IsIdle()) {
				return true;
			}
			Step();
		}
		// One last check after the final frame, made even when fewer than minFrames ran.
		return IsIdle();
	}
	#endregion

	#region Pointer:
	/// <summary>
	/// The pointer held down at (x, y): a press, or a drag when it is down already.
	/// </summary>
	public void Hold(float x, float y)
	{
		// Sets the pointer down at the point and runs one frame before returning, so two calls in
		// a row make a press and then a move while held.
		pointer = new Vector3(x, y, 0);
		Input.SetMouse(pointer, true);
		Step();
	}

	public void Release()
	{
		// Lifts the pointer where the last Hold left it and runs one frame.
		Input.SetMouse(pointer, false);
		Step();
	}

	/// <summary>
	/// Press on the first cell, move to the second while held, then let go: three frames in all.
	/// GridSpawner.CreateGrid places each cell at world (column, row), so cell coordinates serve
	/// directly as pointer positions. No check is made here that the cells are neighbours.
	/// </summary>
	public void Swap(int column1, int row1, int column2, int row2)
	{
		Hold(column1, row1);
		Hold(column2, row2);
		Release();
	}

	public void Tap(int column, int row)
	{
		// Press and release on the same spot: two frames.
		Hold(column, row);
		Release();
	}

	/// <summary>
	/// Picks the booster up from its place on the bar, carries it over the cell and lets go.
	/// </summary>
	public void DragBooster(Booster.BoosterType type, int column, int row)
	{
		// The drag starts at the booster's world position on the bar, for instance (2, -2) for
		// COLUMN_BREAKER as Build lays it out. Each Step(2) keeps the pointer still for two
		// frames, so the whole drag takes 1+2+1+2+1 = 7 frames.
		Vector3 position = boosters[type].transform.position;
		Hold(position.x, position.y);
		Step(2);
		Hold(column, row);
		Step(2);
		Release();
	}
	#endregion

	#region Board print:
	/// <summary>
	/// A line a row, top row first: each cell its tile's sprite name ('-' for no tile, '.' for a
	/// null cell), "[overlay]" for the tile's enhance sprite and "/layer" for the cell's layers;
	/// then moves, score, stars, booster counts and the hint.
	/// </summary>
	public string PrintBoard()
	{
		// Cell strings are built in a first pass so each column can be padded to its widest entry;
		// the second pass writes rows from top to bottom.
		int width = Contance.width;
		int height = Contance.height;
		string[,] cells = new string[width, height];
		int[] columnWidth = new int[width];
		// Cells covered by any popsicle not yet collected, gathered once so CellText can tag them;
		// null popsicles are skipped.
		HashSet<Grid> popsicleGrids = new HashSet<Grid>();
		foreach (Popsicle popsicle in popsicleController.popsicles) {
			if (popsicle != null && !popsicle.isCollected) {
				popsicleGrids.UnionWith(popsicle.grids);
			}
		}
		for (int row = 0; row < height; row++) {
			for (int column = 0; column < width; column++) {
				string cell = CellText(GridAt(column, row), popsicleGrids);
				cells[column, row] = cell;
				columnWidth[column] = Mathf.Max(columnWidth[column], cell.Length);
			}
		}

		StringBuilder text = new StringBuilder();
		// Three spaces of indent, or four when the top row number has two digits; height 9 gives
		// top row 8, one digit, so three. Row numbers are padded to label.Length - 2 and followed
		// by two spaces, so they line up with this indent.
		string label = (height - 1).ToString().Length > 1 ? "    " : "   ";
		text.Append(label);
		for (int column = 0; column < width; column++) {
			// Header and cells of a column are both padded to that column's width plus one space,
			// which keeps them aligned.
			text.Append(column.ToString().PadRight(columnWidth[column] + 1));
		}
		text.Append('\n');
		for (int row = height - 1; row >= 0; row--) {
			text.Append(row.ToString().PadLeft(label.Length - 2)).Append("  ");
			for (int column = 0; column < width; column++) {
				text.Append(cells[column, row].PadRight(columnWidth[column] + 1));
			}
			// Each cell is padded past its length, so the row always ends in a space; this removes
			// it before the newline. The header line keeps its trailing space.
			text.Length--;
			text.Append('\n');
		}
		// GameManager.MOVE is static, so it holds whatever the last started level set.
		text.Append("moves ").Append(GameManager.MOVE);
		text.Append("  score ").Append(starCounter.score);
		text.Append("  stars ").Append(starCounter.stars).Append('\n');
		// Counts come from PlayerPrefs: BREAKER from numberitem3, COLUMN_BREAKER from numberitem2,
		// ROW_BREAKER from numberitem1; GetInt gives 0 for a key never set.
		text.Append("boosters BREAKER ").Append(PlayerPrefs.GetInt("numberitem3"));
		text.Append("  COLUMN_BREAKER ").Append(PlayerPrefs.GetInt("numberitem2"));
		text.Append("  ROW_BREAKER ").Append(PlayerPrefs.GetInt("numberitem1")).Append('\n');
		// The hint line is written only while the map shows help and both hint cells are set.
		if (mapController.isShowingHelp && mapController.helpGrid1 != null && mapController.helpGrid2 != null) {
			text.Append("hint ").Append(CellName(mapController.helpGrid1)).Append(" <-> ").Append(CellName(mapController.helpGrid2)).Append('\n');
		}
		return text.ToString();
	}

	static string CellName(Grid grid)
	{
		// Column first, then row, the order the swap and tap commands take.
		return grid.gridPosition.Column + " " + grid.gridPosition.Row;
	}

	static string CellText(Grid grid, HashSet<Grid> popsicleGrids)
	{
		// A missing cell or a NULL_GRID prints as '.', before its tile or layers are looked at.
		if (grid == null || grid.gridData.gridType == GridData.GridType.NULL_GRID) {
			return ".";
		}
		StringBuilder cell = new StringBuilder();
		Tile tile = grid.GetTile();
		if (tile == null) {
			cell.Append('-');
		}
		else {
			cell.Append(TileName(tile));
			// The overlay name appears only when its render exists, is enabled and holds a sprite;
			// MakeTilePrefab starts it disabled.
			if (tile.enhanceRender != null && tile.enhanceRender.enabled && tile.enhanceRender.sprite != null) {
				cell.Append('[').Append(tile.enhanceRender.sprite.name).Append(']');
			}
		}
		// Layers are appended in a fixed order (static, dynamic, portal, belt, popsicle), each
		// behind a '/'.
		AppendLayer(cell, grid.staticRender);
		AppendLayer(cell, grid.dynamicRender);
		if (grid.portal != null) {
			AppendLayer(cell, grid.portal.render);
		}
		if (grid.conveyor != null) {
			cell.Append("/belt").Append(BeltArrow(grid.conveyor.conveyorDirection));
		}
		if (popsicleGrids.Contains(grid)) {
			cell.Append("/popsicle");
		}
		return cell.ToString();
	}

	/// <summary>
	/// The main sprite's name; a watermelon part and a colour candy draw none of their own.
	/// </summary>
	static string TileName(Tile tile)
	{
		// A watermelon_I tile prints as melon+ whatever its renders hold.
		if (tile.tileData.tileModifierType == TileData.TileModifierType.watermelon_I) {
			return "melon+";
		}
		// A colour candy prints lit slots over total slots: six slots with two enabled gives
		// candy2/6.
		if (tile.sugar_scr != null) {
			int lit = 0;
			foreach (SpriteRenderer slot in tile.sugar_scr.slots) {
				if (slot.enabled) {
					lit++;
				}
			}
			return "candy" + lit + "/" + tile.sugar_scr.slots.Length;
		}
		// Without a main sprite, the tile type's enum name is printed.
		if (tile.mainRender.sprite == null) {
			return tile.tileData.tileType.ToString();
		}
		return tile.mainRender.sprite.name;
	}

	static void AppendLayer(StringBuilder cell, SpriteRenderer render)
	{
		if (render != null && render.enabled && render.sprite != null) {
			cell.Append('/').Append(render.sprite.name);
		}
	}

	static string BeltArrow(Conveyor.ConveyorDirection direction)
	{
		// Any direction other than LEFT, RIGHT or UP prints as 'v'.
		switch (direction) {
			case Conveyor.ConveyorDirection.LEFT:
				return "<";
			case Conveyor.ConveyorDirection.RIGHT:
				return ">";
			case Conveyor.ConveyorDirection.UP:
				return "^";
			default:
				return "v";
		}
	}
	#endregion
}

/// <summary>
/// Builds in code the scene the game's scripts expect, as the engine would load it from a scene
/// file: the controllers with their fields set, the bar of boosters, the texts, and the prefabs
/// under an inactive holder so that they never run until copied.
/// </summary>
public static class SceneBuilder
{
	/// <summary>
	/// Index i of every per-colour sprite set, and slot i of a colour candy, takes COLORS[i], so
	/// this order fixes them all. Six entries cap a candy at six slots.
	/// </summary>
	static readonly string[] COLORS = { "blue", "red", "green", "yellow", "purple", "orange" };

	public static Scene Build(int level, int? seed = null)
	{
		// Called before any object is created; everything below is made after it.
		PlayerLoop.Reset();
		// With no seed, Random's state is left as it was.
		if (seed.HasValue) {
			Random.InitState(seed.Value);
		}
		// NUMBER_LEVEL is static; GamePlayController.Start reads it to load Levels/level_N, so it
		// has to be set before any frame runs.
		Contance.NUMBER_LEVEL = level;

		Scene scene = new Scene();
		GameObject prefabs = new GameObject("Prefabs");
		// Only the holder is switched off; each object made under it stays active in itself, which
		// is what an Instantiate copy made outside the holder keeps.
		prefabs.SetActive(false);
		scene.prefabs = prefabs;

		Make("Main Camera").AddComponent<Camera>();
		GamePlayController gamePlay = Make("GamePlay").AddComponent<GamePlayController>();
		MapController map = Make("Map").AddComponent<MapController>();
		// The board root is made as a child of the map object.
		map.gridRoot = Make("Board", map.transform).transform;
		TileSpawner tileSpawner = Make("TileSpawner").AddComponent<TileSpawner>();
		GridSpawner gridSpawner = Make("GridSpawner").AddComponent<GridSpawner>();
		TileManager tileManager = Make("TileManager").AddComponent<TileManager>();
		// Parked tiles wait here, off the board.
		PoolingManager pooling = Make("PoolingManager", null, new Vector3(-10, -10, 0)).AddComponent<PoolingManager>();
		EffectController effect = Make("EffectController").AddComponent<EffectController>();
		PopsicleController popsicleController = Make("PopsicleController").AddComponent<PopsicleController>();
		StarCounter starCounter = Make("StarCounter").AddComponent<StarCounter>();
		TouchInputHandler touchInput = Make("TouchInput").AddComponent<TouchInputHandler>();

		GameObject ui = Make("UI");
		Text moveText = MakeText("Moves", ui.transform);
		// The score text belongs to the star counter; scene.scoreText later points at the same
		// object.
		starCounter.scoreText = MakeText("Score", ui.transform);

		// Starts hidden; GamePlayController.Start shows it only on level 0.
		GameObject introduce = Make("introduce", ui.transform);
		introduce.SetActive(false);

		// Links are made only after every object exists, because the controllers point at one
		// another: gameplay to map, map to star counter and touch input, pool to tile spawner.
		gamePlay.mapController = map;
		gamePlay.effectControll = effect;
		gamePlay.popsicleControll = popsicleController;
		gamePlay.introduce = introduce;
		gamePlay.moveText = moveText;

		map.tileSpawner = tileSpawner;
		map.gridSpawner = gridSpawner;
		map.tileManager = tileManager;
		map.countStar = starCounter;
		map.touchInputHandler = touchInput;

		// This mask and the layer MakeGridPrefab gives each cell use the same name, Grid; on level
		// 0 GamePlayController.Start swaps the mask for Tutorial.
		touchInput.touchInputMask = LayerMask.GetMask("Grid");
		tileManager.mapController = map;
		pooling.tileSpawner = tileSpawner;

		// Both spawners' prefabs and the dynamic effect are made under the inactive holder.
		SetTileSpawner(tileSpawner, map, prefabs.transform);
		SetGridSpawner(gridSpawner, map, prefabs.transform);
		effect.dynamicEffect = MakeEffect("dynamicEffect", prefabs.transform);

		SoundController sound = Make("Sound").AddComponent<SoundController>();
		// The audio source sits on the sound controller's own object.
		sound.audioSource = sound.gameObject.AddComponent<AudioSource>();
		sound.swapClip = new AudioClip("swap");
		sound.wrongSwapClip = new AudioClip("wrong_swap");
		sound.dropClip = new AudioClip("drop");

		PopupStartController popupStart = Make("PopupStart", ui.transform).AddComponent<PopupStartController>();
		popupStart.numberItem1 = MakeText("numberItem1", popupStart.transform);
		popupStart.numberItem2 = MakeText("numberItem2", popupStart.transform);
		popupStart.numberItem3 = MakeText("numberItem3", popupStart.transform);

		// One hand object, hidden at start, is shared by all three boosters.
		GameObject hand = Make("hand", ui.transform);
		hand.AddComponent<SpriteRenderer>().sprite = new Sprite("hand");
		hand.SetActive(false);

		// The bar sits below the board, off every cell.
		GameObject bar = Make("BoosterBar", ui.transform);
		Booster.BoosterType[] types = { Booster.BoosterType.BREAKER, Booster.BoosterType.COLUMN_BREAKER, Booster.BoosterType.ROW_BREAKER };
		string[] itemSprites = { "hammer", "col_hammer", "row_hammer" };
		for (int i = 0; i < types.Length; i++) {
			// Booster i sits at world (2i, -2): BREAKER at (0, -2), COLUMN_BREAKER at (2, -2),
			// ROW_BREAKER at (4, -2), one unit below row 0. Button, booster and its sprite all get
			// the same point, since Make sets world position after parenting.
			GameObject button = Make("Button_" + types[i], bar.transform, new Vector3(2 * i, -2, 0));
			button.AddComponent<Button>();
			GameObject boosterObject = Make(types[i].ToString(), button.transform, new Vector3(2 * i, -2, 0));
			// A 1x1 collider, the same size as a cell's, centred on the booster's spot.
			boosterObject.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
			Booster booster = boosterObject.AddComponent<Booster>();
			booster.type = types[i];
			booster.itemSprite = Make("itemSprite", boosterObject.transform, new Vector3(2 * i, -2, 0)).transform;
			booster.itemSprite.gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite(itemSprites[i]);
			booster.hand = hand;
			booster.popupStartController = popupStart;
			// The booster gets the same Grid mask as touch input.
			booster.touchInputMask = LayerMask.GetMask("Grid");
			booster.counterText = MakeText("counter", button.transform);
			// Stored by type, which Scene.Booster and DragBooster look up.
			scene.boosters[types[i]] = booster;
		}

		// Only scene.prefabs and scene.boosters were set above; the rest are filled here, just
		// before returning.
		scene.gamePlayController = gamePlay;
		scene.mapController = map;
		scene.tileSpawner = tileSpawner;
		scene.gridSpawner = gridSpawner;
		scene.tileManager = tileManager;
		scene.poolingManager = pooling;
		scene.effectController = effect;
		scene.popsicleController = popsicleController;
		scene.soundController = sound;
		scene.audioSource = sound.audioSource;
		scene.starCounter = starCounter;
		scene.touchInputHandler = touchInput;
		scene.popupStartController = popupStart;
		scene.hand = hand;
		scene.introduce = introduce;
		scene.moveText = moveText;
		scene.scoreText = starCounter.scoreText;
		return scene;
	}

	#region Spawners:
	static void SetTileSpawner(TileSpawner spawner, MapController map, Transform prefabs)
	{
		// Each sprite is a new Sprite named for what it draws, and those names are what PrintBoard
		// shows; ColorSprites("row_") gives row_blue, row_red and so on in COLORS order.
		spawner.mapController = map;
		spawner.tilePrefab = MakeTilePrefab(prefabs);
		spawner.waterMelon_O_tile = new List<Tile>();

		spawner.matchObjectSprite = ColorSprites("");
		spawner.rowBreakerSprite = ColorSprites("row_");
		spawner.columnBreakerSprite = ColorSprites("col_");
		spawner.bombBreakerSprite = ColorSprites("bomb_");
		spawner.xBreakerSprite = ColorSprites("x_");
		// Numbered from 1: sugar1 to sugar6.
		spawner.sugarSprite = NumberedSprites("sugar", 6);
		spawner.waterMelon = NumberedSprites("melon", 6);
		spawner.muffinSprite = NumberedSprites("muffin", 6);
		// Four levels a colour, in TileColor order.
		List<Sprite> fountain = new List<Sprite>();
		foreach (string color in COLORS) {
			// Colour-major layout, 24 sprites: colour c, level k (from 0) is at 4*c + k, so
			// fount_red1 is at index 4.
			fountain.AddRange(NumberedSprites("fount_" + color, 4));
		}
		spawner.fountainSprite = fountain.ToArray();
		spawner.coconutSprite = NumberedSprites("coco", 2);
		spawner.cowSprite = new Sprite[] { new Sprite("cow") };
		spawner.iceCageSprite = new Sprite("cage");
		spawner.beeSprite = new Sprite("bee");
		spawner.iceCubeSprite = new Sprite("icecube");
		spawner.yogurtCupSprite = new Sprite("cup");
		spawner.yogurtSprite = new Sprite("yogurt");
		spawner.rainbowSprite = new Sprite("rainbow");
		spawner.magnetSprite = new Sprite("magnet");
		spawner.xRainbowSprite = new Sprite("x_rainbow");
		spawner.bombRainbowSprite = new Sprite("bomb_rainbow");
		spawner.defaultMaterial = new Material("default");

		spawner.redeffect = MakeEffect("redeffect", prefabs);
		spawner.colorCircle = MakeEffect("colorCircle", prefabs);
		spawner.starseffect = MakeEffect("starseffect", prefabs);
		// Candies with five and six slots, using the first five or all six COLORS.
		spawner.sugar_C5 = MakeSugarColor("sugar_C5", 5, prefabs);
		spawner.sugar_C6 = MakeSugarColor("sugar_C6", 6, prefabs);
		spawner.cowPrefab = MakeCowPrefab(prefabs);
	}

	static void SetGridSpawner(GridSpawner spawner, MapController map, Transform prefabs)
	{
		spawner.mapController = map;
		// The cell prefab is built under the inactive holder, like all the others.
		spawner.gridPrefab = MakeGridPrefab(prefabs);

		GameObject border = Make("Border", prefabs);
		spawner.borderPrefab = border.AddComponent<Border>();
		// Border, portal and popsicle get their render on the same object; the conveyor's render
		// is on a child.
		spawner.borderPrefab.render = border.AddComponent<SpriteRenderer>();

		GameObject conveyor = Make("Conveyor", prefabs);
		spawner.conveyorPrefab = conveyor.AddComponent<Conveyor>();
		spawner.conveyorPrefab.render = MakeRender("render", conveyor.transform);

		GameObject portal = Make("Portal", prefabs);
		spawner.portalPrefab = portal.AddComponent<Portal>();
		spawner.portalPrefab.render = portal.AddComponent<SpriteRenderer>();

		GameObject popsicle = Make("Popsicle", prefabs);
		spawner.popsiclePrefab = popsicle.AddComponent<Popsicle>();
		spawner.popsiclePrefab.render = popsicle.AddComponent<SpriteRenderer>();

		spawner.gridSprite = new Sprite("cell");
		spawner.spawnerSprite = new Sprite("spawner");
		spawner.portalInSprite = new Sprite("portal_in");
		spawner.portalOutSprite = new Sprite("portal_out");
		// Five cracker and five ice sprites, crack1 to crack5 and ice1 to ice5; SetGridProperties
		// picks one by the layers left and clamps to the last.
		spawner.crackerSprite = NumberedSprites("crack", 5);
		spawner.honeySprite = new Sprite("honey");
		spawner.iceSprite = NumberedSprites("ice", 5);
		// In BorderData.BorderType order.
		spawner.borderSprite = new Sprite[] {
			new Sprite("corner_tl"), new Sprite("corner_tr"), new Sprite("corner_br"), new Sprite("corner_bl"),
			new Sprite("inner_tl"), new Sprite("inner_tr"), new Sprite("inner_br"), new Sprite("inner_bl"),
			new Sprite("border_top"), new Sprite("border_right"), new Sprite("border_bottom"), new Sprite("border_left"),
		};
		spawner.conveyorLineSprite = new Sprite("belt");
		spawner.conveyorCornerSprite = new Sprite("belt_corner");
		spawner.popsicleSprite = new Sprite("popsicle");
	}
	#endregion

	#region Prefabs:
	/// <summary>
	/// "Tile" (Tile) with "main" (mainRender) and "enhance" (enhanceRender, disabled).
	/// </summary>
	static Tile MakeTilePrefab(Transform prefabs)
	{
		GameObject root = Make("Tile", prefabs);
		Tile tile = root.AddComponent<Tile>();
		tile.mainRender = MakeRender("main", root.transform);
		tile.enhanceRender = MakeRender("enhance", root.transform);
		// Stays off until something enables it; CellText prints [name] only while it is on.
		tile.enhanceRender.enabled = false;
		return tile;
	}

	/// <summary>
	/// "Grid" (Grid, 1x1 collider, layer Grid) with "main" (mainRender), "static" and "dynamic"
	/// (each with its child 0 "render") and "borders".
	/// </summary>
	static Grid MakeGridPrefab(Transform prefabs)
	{
		GameObject root = Make("Grid", prefabs);
		// Cells go on the layer named Grid, the name Build's touch mask uses.
		root.layer = LayerMask.NameToLayer("Grid");
		// One unit square, matching the one-unit spacing of cells placed at (column, row).
		root.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
		Grid grid = root.AddComponent<Grid>();
		// Fresh data and position objects on the prefab; CreateGrid replaces connectedList and
		// calls SetGridPosition on each copy.
		grid.gridData = new GridData();
		grid.gridPosition = new GridPosition();
		grid.connectedList = new List<Grid>();
		grid.mainRender = MakeRender("main", root.transform);
		grid.staticComponents = Make("static", root.transform).transform;
		grid.staticRender = MakeRender("render", grid.staticComponents);
		grid.dynamicComponents = Make("dynamic", root.transform).transform;
		grid.dynamicRender = MakeRender("render", grid.dynamicComponents);
		grid.borders = Make("borders", root.transform).transform;
		return grid;
	}

	/// <summary>
	/// A colour candy's slots: one disabled render a colour, lit as the candy takes colours.
	/// </summary>
	static GameObject MakeSugarColor(string name, int count, Transform prefabs)
	{
		GameObject root = Make(name, prefabs);
		sugarColor candy = root.AddComponent<sugarColor>();
		candy.colors = new string[count];
		candy.slots = new SpriteRenderer[count];
		for (int i = 0; i < count; i++) {
			// count must not exceed COLORS.Length (six), since slot i takes COLORS[i].
			candy.colors[i] = COLORS[i];
			candy.slots[i] = MakeRender("slot_" + COLORS[i], root.transform, new Sprite("slot_" + COLORS[i]));
			// Slots start dark; TileName counts the enabled ones.
			candy.slots[i].enabled = false;
		}
		return root;
	}

	/// <summary>
	/// TileSpawner looks for the animation at the cow's child 0.
	/// </summary>
	static GameObject MakeCowPrefab(Transform prefabs)
	{
		GameObject root = Make("cow", prefabs);
		// The skeleton has to be root's first child, so it is added before anything else under
		// root.
		GameObject skeletonObject = Make("skeleton", root.transform);
		SkeletonAnimation skeleton = skeletonObject.AddComponent<SkeletonAnimation>();
		skeleton.AnimationName = "normal";
		skeletonObject.AddComponent<Character>().skeletonAnimation = skeleton;
		return root;
	}

	static GameObject MakeEffect(string name, Transform prefabs)
	{
		GameObject effect = Make(name, prefabs);
		// The effect's sprite carries the effect's own name.
		effect.AddComponent<SpriteRenderer>().sprite = new Sprite(name);
		return effect;
	}
	#endregion

	#region Helpers:
	static GameObject Make(string name, Transform parent = null, Vector3 position = default(Vector3))
	{
		// The parent is set before the position, and the position is in world space, so the object
		// ends up at the given point whatever its parent; the default puts it at the world origin.
		GameObject obj = new GameObject(name);
		if (parent != null) {
			obj.transform.SetParent(parent);
		}
		obj.transform.position = position;
		return obj;
	}

	static SpriteRenderer MakeRender(string name, Transform parent, Sprite sprite = null)
	{
		// Placed at the parent's world position, so each render sits on its owner; a null sprite
		// leaves it blank.
		SpriteRenderer render = Make(name, parent, parent.position).AddComponent<SpriteRenderer>();
		render.sprite = sprite;
		return render;
	}

	static Text MakeText(string name, Transform parent)
	{
		return Make(name, parent).AddComponent<Text>();
	}

	static Sprite[] ColorSprites(string prefix)
	{
		// One sprite per entry of COLORS, named prefix plus colour, e.g. "bomb_" gives bomb_blue
		// first.
		Sprite[] sprites = new Sprite[COLORS.Length];
		for (int i = 0; i < COLORS.Length; i++) {
			sprites[i] = new Sprite(prefix + COLORS[i]);
		}
		return sprites;
	}

	static Sprite[] NumberedSprites(string name, int count)
	{
		// Names run from name1 to name<count>; a count of zero gives an empty array.
		Sprite[] sprites = new Sprite[count];
		for (int i = 0; i < count; i++) {
			sprites[i] = new Sprite(name + (i + 1));
		}
		return sprites;
	}
	#endregion
}
