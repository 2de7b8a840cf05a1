/*
 * Builds the board from a level description and runs each turn until the board settles. CreateMap
 * fills a row-major grid list and links each grid to its neighbours. It then applies cell data,
 * portals, conveyors, popsicles, borders and tiles, and rerolls the free gems until no match
 * stands. StartProcessingPhase starts a coroutine that waits while tiles clear or move, lets tiles
 * fall and spawn, and resolves cascades. It then ends the turn and reshuffles when no move is
 * left. processId ties each coroutine to one run, so bumping it stops a stale one. Upgrades,
 * special blasts, booster swaps and the hint pulse share the same grid list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapController : MonoBehaviour
{
	/// <summary>
	/// Row-major: the grid at (row, column) sits at index row * width + column, and GetGrid depends
	/// on CreateMap adding grids in that order.
	/// </summary>
	public List<Grid> gridList = new List<Grid>();
	/// <summary>
	/// While this or emptyGrids holds any grid, IsBoardBusy keeps ProcessBoard waiting.
	/// </summary>
	public List<Grid> processingGrids = new List<Grid>();
	/// <summary>
	/// Tile.OnClear adds its grid here when it starts clearing, and the grid leaves the list once
	/// the clear finishes.
	/// </summary>
	public List<Grid> emptyGrids = new List<Grid>();
	public bool isSwapping = false;
	public bool isProcessing = false;

	public TileSpawner tileSpawner;
	public GridSpawner gridSpawner;
	public TileManager tileManager;
	public StarCounter countStar;
	public TouchInputHandler touchInputHandler;
	public Transform gridRoot;

	/// <summary>
	/// These four are created in CreateMap and are null until it runs.
	/// </summary>
	public IGameInputProcessor gameInputProcessor;
	public IGameInputControl gameInputControl;
	public IMapConditionChecker mapConditionChecker;
	public IMapConditionChecker mapConditionCheckerMatch2x2;

	/// <summary>
	/// The two grids of the suggested swap; ShowHelp pulses their tiles.
	/// </summary>
	public Grid helpGrid1;
	public Grid helpGrid2;
	public bool isShowingHelp = false;
	/// <summary>
	/// Seconds that HideHelp writes back into the controller's helpDelay on every call.
	/// </summary>
	public float helpTime = 5f;

	int width;
	int height;
	/// <summary>
	/// Each ProcessBoard run takes ++processId and stops once the value moves on, either from
	/// FinishProcessingPhase or from a newer run.
	/// </summary>
	int processId = 0;
	/// <summary>
	/// Requests that arrive during one run are OR-ed together, so the grids' OnTurnEnded sees a
	/// finished turn at most once per run.
	/// </summary>
	bool isFinishTurn = false;
	/// <summary>
	/// Set by OnTileFinishedMoving when no grid is left in processingGrids; it ends ProcessBoard's
	/// extra wait early.
	/// </summary>
	bool tilesLanded = false;
	/// <summary>
	/// helpTiles and helpActionIds are parallel lists: entry i holds the tween id of the pulse
	/// running on tile i.
	/// </summary>
	List<Tile> helpTiles = new List<Tile>();
	List<int> helpActionIds = new List<int>();

	#region Board:
	public void CreateMap(P_Level level)
	{
		width = level.width;
		height = level.height;
		// Contance receives static copies of the size and colours for other code to read.
		Contance.width = width;
		Contance.height = height;
		Contance.LIST_COLOR = level.colors;
		// The spawner's colour list and dictionary are cleared so the new level draws only from
		// its own colours.
		tileSpawner.randomTileColorList.Clear();
		tileSpawner.randomTileColorDict.Clear();
		foreach (P_Color color in level.colors)
		{
			tileSpawner.randomTileColorList.Add(color.color);
		}

		// Rows form the outer loop, which gives the row-major order that GetGrid expects.
		for (int row = 0; row < height; row++)
		{
			for (int column = 0; column < width; column++)
			{
				gridList.Add(gridSpawner.CreateGrid(row, column, gridRoot));
			}
		}
		// Every direction index except CENTER gets a link. The step's y is a row offset and its x
		// a column offset, and a step that leaves the board yields null.
		for (int i = 0; i < gridList.Count; i++)
		{
			for (int dir = (int)Grid.Direction.BOTTOM_LEFT; dir < Grid.DIR_NUM; dir++)
			{
				if (dir != (int)Grid.Direction.CENTER)
				{
					Vector3 step = Grid.GetMapStepWithDirection((Grid.Direction)dir);
					gridList[i].connectedList[dir] = GetGrid(gridList[i].gridPosition.Row + (int)step.y, gridList[i].gridPosition.Column + (int)step.x);
				}
			}
		}

		// Every grid is reset to default data first, so only the cells listed in level.grids
		// differ from a plain cell.
		foreach (Grid grid in gridList)
		{
			gridSpawner.SetGridProperties(grid, new GridData());
		}
		foreach (P_Grid pGrid in level.grids)
		{
			GridData data = new GridData();
			// Empty or unknown type names fall back to NORMAL_GRID.
			data.SetGridData(ParseEnum(pGrid.type, GridData.GridType.NORMAL_GRID), ParseEnum(pGrid.staticType, GridData.GridStaticType.NORMAL_GRID), ParseEnum(pGrid.dynamicType, GridData.GridDynamicType.NORMAL_GRID));
			data.gridDynamicData = pGrid.dynamicData;
			gridSpawner.SetGridProperties(GetGrid(pGrid.row, pGrid.col), data);
		}

		// Each portal entry makes an inlet and an outlet and links them to each other.
		foreach (P_Portal pPortal in level.portals)
		{
			Portal inlet = gridSpawner.CreatePortal(GetGrid(pPortal.inRow, pPortal.inCol), Portal.PortalType.INLET);
			Portal outlet = gridSpawner.CreatePortal(GetGrid(pPortal.outRow, pPortal.outCol), Portal.PortalType.OUTLET);
			inlet.portalMatched = outlet;
			outlet.portalMatched = inlet;
		}

		List<Conveyor> conveyors = new List<Conveyor>();
		foreach (P_Conveyor pConveyor in level.conveyors)
		{
			// An empty or unknown direction name becomes RIGHT.
			conveyors.Add(gridSpawner.CreateConveyor(GetGrid(pConveyor.row, pConveyor.col), ParseEnum(pConveyor.direction, Conveyor.ConveyorDirection.RIGHT)));
		}
		// Corners are typed from the neighbours' belts, so every belt is placed first.
		foreach (Conveyor conveyor in conveyors)
		{
			Conveyor.ConveyorType type = conveyor.grid.GetConveyorType();
			// A LINE belt gets the line sprite, and every other type gets the corner sprite.
			conveyor.SetProperties(type, conveyor.conveyorDirection, type == Conveyor.ConveyorType.LINE ? gridSpawner.conveyorLineSprite : gridSpawner.conveyorCornerSprite);
		}

		foreach (P_Popsicle pPopsicle in level.popsicles)
		{
			// A popsicle spans height rows and width columns from its origin; for example, row 2,
			// col 1, width 2, height 1 covers (2,1) and (2,2). Each covered grid is flagged and
			// added to the popsicle.
			Popsicle popsicle = gridSpawner.CreatePopsicle(GetGrid(pPopsicle.row, pPopsicle.col), pPopsicle.width, pPopsicle.height);
			for (int row = pPopsicle.row; row < pPopsicle.row + pPopsicle.height; row++)
			{
				for (int column = pPopsicle.col; column < pPopsicle.col + pPopsicle.width; column++)
				{
					GetGrid(row, column).hasPopsicle = true;
					popsicle.grids.Add(GetGrid(row, column));
				}
			}
			GamePlayController.gamePlayController.popsicleControll.popsicles.Add(popsicle);
		}

		// Borders come after all cell types are final, because CreateBorders reads NULL_GRID and
		// the neighbour checks.
		foreach (Grid grid in gridList)
		{
			CreateBorders(grid);
		}

		List<Grid> anyColorGrids = CreateTiles(level);
		// Watermelon anchors are registered while the tiles are drawn; from here on a redraw that
		// comes with no match refunds its hit.
		tileSpawner.isDone = true;

		// Input and move checkers are built only after the tiles exist; the touch handler gets the
		// same control object.
		gameInputProcessor = new InputProcessorMatch3(this);
		gameInputControl = new InputControlMatch3(this);
		mapConditionChecker = new MapConditionCheckerMatch3(this);
		mapConditionCheckerMatch2x2 = new MapConditionCheckerMatch2x2(this);
		touchInputHandler.gameInputControl = gameInputControl;

		// ResetBoard recolours only the "any" gems, and the loop repeats until CheckInitialMatch
		// finds no match.
		tileSpawner.InitProcessData();
		while (tileSpawner.CheckInitialMatch())
		{
			tileSpawner.ResetBoard(anyColorGrids);
		}
		// Tiles are snapped to their grid centres after the rerolls.
		foreach (Grid grid in gridList)
		{
			if (grid.GetTile() != null)
			{
				grid.GetTile().transform.localPosition = Vector3.zero;
			}
		}
	}

	/// <summary>
	/// Returns the grids of plain gems of colour "any": the start reshuffles only those, so the
	/// level's own colours stay where they are placed.
	/// </summary>
	List<Grid> CreateTiles(P_Level level)
	{
		List<Grid> anyColorGrids = new List<Grid>();
		// The map is keyed by grid, so a later object for the same cell replaces an earlier one.
		Dictionary<Grid, P_Object> objects = new Dictionary<Grid, P_Object>();
		foreach (P_Object pObject in level.objects)
		{
			objects[GetGrid(pObject.row_Object, pObject.col_Object)] = pObject;
		}
		foreach (Grid grid in gridList)
		{
			// Null cells get no tile.
			if (grid.gridData.gridType == GridData.GridType.NULL_GRID)
			{
				continue;
			}
			P_Object pObject;
			// A cell with no object in the level gets a plain gem of colour "any".
			if (!objects.TryGetValue(grid, out pObject))
			{
				pObject = new P_Object();
				pObject.row_Object = grid.gridPosition.Row;
				pObject.col_Object = grid.gridPosition.Column;
				pObject.type_Object = TileData.TileType.match_object.ToString();
				pObject.color_Object = "any";
			}
			Tile tile = tileSpawner.CreateNewTile(grid, pObject, grid.transform.position);
			grid.SetTile(tile, true);
			// Only unmodified plain gems with an "any" or empty colour are returned; a gem placed
			// as "red" keeps its colour through the rerolls.
			if (tile.tileData.tileType == TileData.TileType.match_object && tile.tileData.tileModifierType == TileData.TileModifierType.NONE && (string.IsNullOrEmpty(pObject.color_Object) || pObject.color_Object == "any"))
			{
				anyColorGrids.Add(grid);
			}
		}
		// A watermelon anchor covers the square above-right of it; the three parts there follow it.
		foreach (Grid grid in gridList)
		{
			Tile anchor = grid.GetTile();
			if (anchor == null || anchor.tileData.tileModifierType != TileData.TileModifierType.watermelon_O)
			{
				continue;
			}
			// Each neighbour in the checked directions that holds a watermelon_I tile is linked
			// both ways: it joins the anchor's list and points back to the anchor.
			foreach (Grid.Direction dir in GameConstants.DIRECTIONS_CHECK_MATCHABLE_2X2)
			{
				Grid partGrid = grid.GetGridInDir(dir);
				if (partGrid != null && partGrid.GetTile() != null && partGrid.GetTile().tileData.tileModifierType == TileData.TileModifierType.watermelon_I)
				{
					anchor.watermelon_I.Add(partGrid.GetTile());
					partGrid.GetTile().watermelon_Org = anchor;
				}
			}
		}
		return anyColorGrids;
	}

	/// <summary>
	/// A line on each side that faces no playable cell, an outer corner where two such sides meet,
	/// and an inner corner where both sides are playable and the diagonal between them is not.
	/// </summary>
	void CreateBorders(Grid grid)
	{
		// Null cells get no borders.
		if (grid.gridData.gridType == GridData.GridType.NULL_GRID)
		{
			return;
		}
		bool top = grid.HasGridInDir(Grid.Direction.TOP);
		bool bottom = grid.HasGridInDir(Grid.Direction.BOTTOM);
		bool left = grid.HasGridInDir(Grid.Direction.LEFT);
		bool right = grid.HasGridInDir(Grid.Direction.RIGHT);

		if (!top) gridSpawner.CreateBorder(grid, BorderData.BorderType.BORDER_TOP);
		if (!right) gridSpawner.CreateBorder(grid, BorderData.BorderType.BORDER_RIGHT);
		if (!bottom) gridSpawner.CreateBorder(grid, BorderData.BorderType.BORDER_BOTTOM);
		if (!left) gridSpawner.CreateBorder(grid, BorderData.BorderType.BORDER_LEFT);

		// For example, a cell on the board's top-left corner has neither a top nor a left
		// neighbour and gets the outer top-left corner. A cell that has both neighbours but no
		// top-left diagonal gets the inner one.
		CreateCorner(grid, top, left, Grid.Direction.TOP_LEFT, BorderData.BorderType.BORDER_CORNER_TOP_LEFT, BorderData.BorderType.INNER_CORNER_TOP_LEFT);
		CreateCorner(grid, top, right, Grid.Direction.TOP_RIGHT, BorderData.BorderType.BORDER_CORNER_TOP_RIGHT, BorderData.BorderType.INNER_CORNER_TOP_RIGHT);
		CreateCorner(grid, bottom, right, Grid.Direction.BOTTOM_RIGHT, BorderData.BorderType.BORDER_CORNER_BOTTOM_RIGHT, BorderData.BorderType.INNER_CORNER_BOTTOM_RIGHT);
		CreateCorner(grid, bottom, left, Grid.Direction.BOTTOM_LEFT, BorderData.BorderType.BORDER_CORNER_BOTTOM_LEFT, BorderData.BorderType.INNER_CORNER_BOTTOM_LEFT);
	}

	void CreateCorner(Grid grid, bool side1, bool side2, Grid.Direction diagonal, BorderData.BorderType outer, BorderData.BorderType inner)
	{
		// When only one side is open, no corner is placed, and that side's line stands alone.
		if (!side1 && !side2)
		{
			gridSpawner.CreateBorder(grid, outer);
		}
		else if (side1 && side2 && !grid.HasGridInDir(diagonal))
		{
			gridSpawner.CreateBorder(grid, inner);
		}
	}

	public Grid GetGrid(int row, int column)
	{
		// Any cell outside the board returns null, which is what neighbour links and blast targets
		// rely on. Inside it, for example with width 8, cell (2,3) maps to index 19.
		if (row < 0 || row >= height || column < 0 || column >= width)
		{
			return null;
		}
		return gridList[row * width + column];
	}

	/// <summary>
	/// Unlike the list from CreateTiles, this includes gems with level-assigned colours; a
	/// reshuffle with no move left uses it.
	/// </summary>
	List<Grid> GetPlainGemGrids()
	{
		List<Grid> result = new List<Grid>();
		foreach (Grid grid in gridList)
		{
			Tile tile = grid.GetTile();
			if (tile != null && tile.tileData.tileType == TileData.TileType.match_object && tile.tileData.tileModifierType == TileData.TileModifierType.NONE)
			{
				result.Add(grid);
			}
		}
		return result;
	}

	static T ParseEnum<T>(string name, T fallback) where T : struct
	{
		T value;
		// Null, empty or unrecognised names give the fallback; this TryParse overload matches
		// names case-sensitively and also accepts numeric strings.
		return !string.IsNullOrEmpty(name) && System.Enum.TryParse(name, out value) ? value : fallback;
	}
	#endregion

	#region Processing:
	/// <summary>
	/// Runs until the board settles: clears finish, tiles fall and spawn, cascades match again;
	/// then the turn ends once.
	/// </summary>
	public void StartProcessingPhase(bool isFinishTurn)
	{
		// Clearing the hint here also restarts the hint delay.
		HideHelp();
		this.isFinishTurn |= isFinishTurn;
		// A run already in progress picks up the request through the OR-ed flag instead of
		// starting a second coroutine.
		if (isProcessing)
		{
			return;
		}
		isProcessing = true;
		StartCoroutine(ProcessBoard(++processId));
	}

	IEnumerator ProcessBoard(int id)
	{
		while (true)
		{
			// The board is busy while any grid is empty or processing, an interceptor is active,
			// or dropFlag is false.
			while (IsBoardBusy())
			{
				yield return null;
				// After each frame the run checks its id and quits once a finish or a newer run
				// has moved processId on.
				if (id != processId) yield break;
			}

			tilesLanded = false;
			Grid.Direction direction = tileSpawner.gravitationDirection;
			// The step runs a shrink pass, a spawn pass and a second shrink pass, and waits for
			// the longest of their three reported durations.
			float time = tileSpawner.ShrinkTiles(direction);
			time = Mathf.Max(time, tileSpawner.SpawnTiles(direction));
			time = Mathf.Max(time, tileSpawner.ShrinkTiles(direction, true));
			if (time > 0)
			{
				// For example, with time 0.5 at Time.time 10, the wait lasts until 10.5. It can
				// stretch to 11.5 while grids are still processing and no landing has been
				// reported.
				float until = Time.time + time;
				while (Time.time < until || (!tilesLanded && processingGrids.Count > 0 && Time.time < until + 1f))
				{
					yield return null;
					if (id != processId) yield break;
				}
				// After the wait the loop starts again from the busy check, so several falls can
				// chain.
				continue;
			}

			// Matches are looked for only once nothing moved. A match loops back to let the
			// cleared cells refill, and no match means the board has settled.
			if (gameInputProcessor.ProcessInput(gridList, GameEnum.ProcessType.CASCADE))
			{
				continue;
			}
			break;
		}

		// Each grid can raise turnTime to the length of its end-of-turn animation; for example, a
		// growing fountain tile asks for 0.3 s.
		float turnTime = 0;
		foreach (Grid grid in gridList)
		{
			grid.OnTurnEnded(ref turnTime, isFinishTurn);
		}
		isFinishTurn = false;
		if (turnTime > 0)
		{
			yield return new WaitForSeconds(turnTime);
		}
		// The run finishes only if no other finish or run took over during the wait.
		if (id == processId)
		{
			FinishProcessingPhase(true);
		}
	}

	bool IsBoardBusy()
	{
		GamePlayController gamePlay = GamePlayController.gamePlayController;
		return emptyGrids.Count > 0 || processingGrids.Count > 0 || gamePlay.gameInterceptorCount > 0 || !gamePlay.dropFlag;
	}

	public void OnTileFinishedMoving()
	{
		if (processingGrids.Count == 0)
		{
			// A landing counts only when no grid is still processing at the moment a tile stops.
			tilesLanded = true;
		}
	}

	/// <summary>
	/// Ends processing; with checkMove, a board where neither checker finds a move is reshuffled.
	/// </summary>
	public void FinishProcessingPhase(bool checkMove)
	{
		isProcessing = false;
		// Bumping the id stops any ProcessBoard that is still running.
		processId++;
		// The board is reshuffled only when neither the match-3 checker nor the 2x2 checker finds
		// a move.
		if (checkMove && !(mapConditionChecker.CheckAvailableMove() || mapConditionCheckerMatch2x2.CheckAvailableMove()))
		{
			gameInputControl.DisposeInput();
			tileSpawner.ResetBoard(GetPlainGemGrids());
			// Tiles that the reshuffle moved off their grid centres slide back over 0.3 s with the
			// SWAP finish.
			foreach (Grid grid in gridList)
			{
				if (grid.GetTile() != null && grid.GetTile().transform.localPosition != Vector3.zero)
				{
					grid.MoveTileToCenter(0.3f, Tile.MoveFinishType.SWAP);
				}
			}
		}
	}
	#endregion

	#region Tiles:
	/// <summary>
	/// Turns the tile into the special its match shape makes; returns false for a plain line of
	/// three, a caged gem (it only loses its cage) or a tile that is already special.
	/// </summary>
	public bool UpgradeTile(Tile tile, int lengthCount, int dirCount, Grid.Direction swapDirection, Grid.Direction matchDirection, List<Grid> matchedList, bool hasMatch2x2)
	{
		if (tile == null || tile.isSpecialActivable || tile.tileData.tileType != TileData.TileType.match_object || tile.tileData.tileModifierType == TileData.TileModifierType.ice_cage)
		{
			return false;
		}

		// Cases are tried in order. lengthCount 4 or more makes a rainbow even when dirCount is
		// also 2, and dirCount 2 or more makes a bomb breaker. lengthCount 3 makes a line breaker,
		// and a 2x2 match makes an x breaker.
		TileData.TileType type;
		if (lengthCount >= 4)
		{
			type = TileData.TileType.rainbow;
		}
		else if (dirCount >= 2)
		{
			type = TileData.TileType.bomb_breaker;
		}
		else if (lengthCount == 3)
		{
			// The swap direction decides the line when it is known, otherwise the match direction
			// does. LEFT or RIGHT gives a row breaker, and any other direction a column breaker.
			Grid.Direction lineDirection = swapDirection != Grid.Direction.UNKNOWN ? swapDirection : matchDirection;
			type = lineDirection == Grid.Direction.LEFT || lineDirection == Grid.Direction.RIGHT ? TileData.TileType.row_breaker : TileData.TileType.column_breaker;
		}
		else if (hasMatch2x2)
		{
			type = TileData.TileType.x_breaker;
		}
		else
		{
			return false;
		}

		tile.tileData.tileType = type;
		// SetTileData rebuilds the flags, so the tile becomes activable as a special.
		tile.SetTileData(tile.tileData);
		tile.UpdateTileDisplay();
		tile.isTransforming = true;
		// The tile grows from half size over 0.3 s. ExecuteTile ignores it while isTransforming is
		// set, so a blast during the growth passes over it.
		tile.transform.localScale = 0.5f * Vector3.one;
		LeanTween.scale(tile.gameObject, Vector3.one, 0.3f).setOnComplete(() => {
			tile.isTransforming = false;
		});
		return true;
	}

	/// <summary>
	/// A special fires its pattern, executing every cell it reaches as a blast; any other tile takes
	/// one damage (a match also damages its neighbours, a blast does not).
	/// </summary>
	public void ExecuteTile(Tile tile, Grid grid, bool isBlast)
	{
		// Tiles that are clearing or still transforming are skipped, including when another
		// blast's chain reaches them.
		if (tile == null || tile.isOnClearingProcess || tile.isTransforming)
		{
			return;
		}
		if (grid == null)
		{
			grid = tile.grid;
		}

		// Targets may include nulls from cells off the board; the loop below drops them.
		List<Grid> targets = new List<Grid>();
		int row = grid.gridPosition.Row;
		int column = grid.gridPosition.Column;
		switch (tile.tileData.tileType)
		{
		case TileData.TileType.row_breaker:
			for (int c = 0; c < width; c++) targets.Add(GetGrid(row, c));
			break;
		case TileData.TileType.column_breaker:
			for (int r = 0; r < height; r++) targets.Add(GetGrid(r, column));
			break;
		case TileData.TileType.bomb_breaker:
			for (int r = row - 1; r <= row + 1; r++)
				for (int c = column - 1; c <= column + 1; c++) targets.Add(GetGrid(r, c));
			break;
		case TileData.TileType.x_breaker:
			// d runs over the larger board side in both directions, so both full diagonals are
			// covered. For example, on an 8x9 board d goes from -9 to 9, and cells off the board
			// come back null. At d = 0 the own grid is added twice, and the loop skips it.
			for (int d = -Mathf.Max(width, height); d <= Mathf.Max(width, height); d++)
			{
				targets.Add(GetGrid(row + d, column + d));
				targets.Add(GetGrid(row + d, column - d));
			}
			break;
		case TileData.TileType.rainbow:
		case TileData.TileType.magnet:
		case TileData.TileType.x_rainbow:
		case TileData.TileType.bomb_rainbow:
			// The colour family picks a random tile on the board and targets every grid of that
			// tile's colour. With no tile found the list stays empty, and only the own cell is
			// damaged.
			Tile colorTile = MapUtilities.GetRandomTile(gridList);
			if (colorTile != null)
			{
				targets = GetColorGrids(colorTile.tileData.tileColor);
			}
			break;
		default:
			// A non-special takes one hit, flagged as a match hit unless it came from a blast.
			grid.Damage(!isBlast);
			return;
		}

		// The special's own cell is damaged before its targets, and each target then runs as a
		// blast, so its own specials fire in turn.
		grid.Damage(!isBlast);
		foreach (Grid target in targets)
		{
			if (target != null && target != grid)
			{
				ExecuteTile(target.GetTile(), target, true);
			}
		}
	}

	List<Grid> GetColorGrids(TileData.TileColor color)
	{
		List<Grid> result = new List<Grid>();
		foreach (Grid grid in gridList)
		{
			Tile tile = grid.GetTile();
			// Only coloured tiles that are not already clearing count, so colourless specials
			// never become targets.
			if (tile != null && tile.isColored && tile.tileData.tileColor == color && !tile.isOnClearingProcess)
			{
				result.Add(grid);
			}
		}
		return result;
	}

	static bool IsColorless(Tile tile)
	{
		// True for the rainbow family, whose flags are activable and uncoloured.
		return tile.isSpecialActivable && !tile.isColored;
	}

	/// <summary>
	/// Two colourless specials clear the board; one with a gem clears that colour; one with a
	/// coloured special turns that colour into the special and fires them; two coloured specials both fire.
	/// </summary>
	public void ActiveBoosterSwapped(Tile tile1, Tile tile2)
	{
		HideHelp();
		if (IsColorless(tile1) && IsColorless(tile2))
		{
			CombineBooster.MagicXMagic(this, tile1, tile2);
		}
		else if (IsColorless(tile1) || IsColorless(tile2))
		{
			Tile magic = IsColorless(tile1) ? tile1 : tile2;
			Tile other = magic == tile1 ? tile2 : tile1;
			// The colour grids are collected before any tile is changed.
			List<Grid> colorGrids = GetColorGrids(other.tileData.tileColor);
			TileData.TileType otherType = other.tileData.tileType;
			if (otherType != TileData.TileType.match_object)
			{
				// Pairing with an x breaker or bomb breaker changes the colourless tile into its x
				// or bomb rainbow form.
				if (otherType == TileData.TileType.x_breaker || otherType == TileData.TileType.bomb_breaker)
				{
					magic.tileData.tileType = otherType == TileData.TileType.x_breaker ? TileData.TileType.x_rainbow : TileData.TileType.bomb_rainbow;
					magic.UpdateTileDisplay();
				}
				foreach (Grid grid in colorGrids)
				{
					Tile tile = grid.GetTile();
					// Only unmodified plain gems of that colour take the other special's type. For
					// example, a magic tile plus a red row breaker turns every plain red gem into
					// a row breaker, and each one fires below.
					if (tile.tileData.tileType == TileData.TileType.match_object && tile.tileData.tileModifierType == TileData.TileModifierType.NONE)
					{
						tile.tileData.tileType = otherType;
						tile.SetTileData(tile.tileData);
						tile.UpdateTileDisplay();
					}
				}
			}
			// The colourless tile's own cell takes a non-match hit.
			magic.grid.Damage(false);
			foreach (Grid grid in colorGrids)
			{
				ExecuteTile(grid.GetTile(), grid, true);
			}
		}
		else
		{
			// Two coloured specials each fire their own pattern as a match hit.
			ExecuteTile(tile1, tile1.grid, false);
			ExecuteTile(tile2, tile2.grid, false);
		}
		// Processing starts with a finished turn.
		StartProcessingPhase(true);
	}
	#endregion

	#region Help:
	public void SetHelpGrid(Grid grid1, Grid grid2)
	{
		helpGrid1 = grid1;
		helpGrid2 = grid2;
	}

	public void ShowHelp()
	{
		HideHelp();
		// No hint is shown unless both grids still hold tiles.
		if (helpGrid1 == null || helpGrid2 == null || helpGrid1.GetTile() == null || helpGrid2.GetTile() == null)
		{
			return;
		}
		isShowingHelp = true;
		foreach (Grid grid in new Grid[] { helpGrid1, helpGrid2 })
		{
			helpTiles.Add(grid.GetTile());
			// Each tile pulses to 1.15 scale in a 0.4 s ping-pong loop, and its tween id is stored
			// at the same index.
			helpActionIds.Add(LeanTween.scale(grid.GetTile().gameObject, 1.15f * Vector3.one, 0.4f).setLoopPingPong().id);
		}
	}

	public void HideHelp()
	{
		// The hint delay restarts on every call, even when no hint is showing.
		GamePlayController.gamePlayController.helpDelay = helpTime;
		if (!isShowingHelp)
		{
			return;
		}
		isShowingHelp = false;
		for (int i = 0; i < helpTiles.Count; i++)
		{
			// Only the pulse tween is cancelled, and the scale goes back to one.
			LeanTween.cancel(helpTiles[i].gameObject, helpActionIds[i]);
			helpTiles[i].transform.localScale = Vector3.one;
		}
		helpTiles.Clear();
		helpActionIds.Clear();
	}
	#endregion
}
