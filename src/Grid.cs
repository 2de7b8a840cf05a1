/*
 * Each instance is one board cell. It holds the cell's GridData, three sprite layers, the Tile
 * resting on it, and optional conveyor, portal, border and popsicle objects. Neighbours are stored
 * in connectedList, indexed by the keypad-style Direction values, and the static direction helpers
 * and the clearing code rely on that indexing. The tile-movement methods add the grid to the map
 * controller's processingGrids and run LeanTween chains that end with the tile at local zero. On
 * arrival, FinishMoving removes the grid from that list again and notifies GamePlayController.
 * Damage clears the tile, then updates this cell through OnTileCleared and its neighbours through
 * OnNearByTileCleared.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Grid : MonoBehaviour {

	/// <summary>
	/// Values follow a 3x3 keypad: bottom row 1 to 3, middle row 4 to 6 with CENTER implicitly 5,
	/// top row 7 to 9. Opposite cells always sum to 10, which GetOpposedDir relies on.
	/// </summary>
	public enum Direction
	{
		UNKNOWN = 0,
		BOTTOM_LEFT = 1,
		BOTTOM = 2,
		BOTTOM_RIGHT = 3,
		LEFT = 4,
		CENTER,
		RIGHT = 6,
		TOP_LEFT = 7,
		TOP = 8,
		TOP_RIGHT = 9,
		/// <summary>
		/// Implicitly 10, equal to DIR_NUM, so it lies one past the last neighbour slot.
		/// </summary>
		NULL,
	}

	/// <summary>
	/// Evaluates to 10, the number of connectedList slots: index 0 (UNKNOWN) through 9 (TOP_RIGHT).
	/// </summary>
	public static int DIR_NUM = (int)Direction.TOP_RIGHT + 1;

	public bool isGemContainer = false;
	public bool isBlockGemMove = false;
	public bool isGemProtect = false;
	public bool isHoldGemInside = false;
	public bool isGemMatchEnabled = true;
	public bool isInsideGemSwappable = true;

	/// <summary>
	/// OnTileCleared sets this to true; nothing in this class resets it.
	/// </summary>
	public bool isChangedLastTurn = false;

	public bool isBottom = false;

	public bool hasConveyor = false;
	public bool hasPopsicle = false;

	[SerializeField]
	public GridPosition gridPosition;	// Position of grid in grid map

	public SpriteRenderer mainRender;			// main background

	public SpriteRenderer staticRender;		// e.g. tiles, border, fruit
	public Transform staticComponents;
	public SpriteRenderer dynamicRender;		// e.g. gem, monsters, objects...	in Bejeweled	
	public Transform dynamicComponents;
	public GridData gridData;

	[SerializeField]
	private Tile tile;
	[SerializeField]
	public Conveyor conveyor;
	[SerializeField]
	public Portal portal;
	public Transform borders;
	/// <summary>
	/// GetGridInDir, HasGridInDir, GetDirOfGrid and CheckIsAdjacent index this list by
	/// (int)Direction. It therefore needs DIR_NUM entries in enum order, with null where no
	/// neighbour exists. AddToConnectedList only appends, so it must be called in that order,
	/// starting with slot 0.
	/// </summary>
	public List<Grid> connectedList;

	[HideInInspector]
	public Popsicle _popsicle;

	public void SetGridData(GridData.GridType gtype = GridData.GridType.NORMAL_GRID,
	                        GridData.GridStaticType gStaticType = GridData.GridStaticType.NORMAL_GRID,
		GridData.GridDynamicType gDynamicType = GridData.GridDynamicType.NORMAL_GRID)
	{
		// Exceptions from GridData.SetGridData are logged and swallowed, so the NULL_GRID check
		// below runs on whatever type gridData holds afterwards.
		try
		{
			this.gridData.SetGridData (gtype, gStaticType, gDynamicType);
		}
		catch(Exception e)
		{
			VGDebug.LogError(e.Message);
		}

		// A NULL_GRID cell keeps its GameObject and only hides its background renderer.
		if (this.gridData.gridType == GridData.GridType.NULL_GRID)
		{
			this.mainRender.enabled = false;
		}
	}

	public void SetGridData (GridData gridData){
		this.gridData = gridData;
	}

	public void SetGridPosition(GridPosition position){
		this.gridPosition = position;
	}

	public void SetMainRender(Sprite sprite = null, bool enable = true){
		mainRender.enabled = enable;
		mainRender.sprite = sprite;
	}

	public void SetMainRender(SpriteRenderer render = null, bool enable = true){
		mainRender.enabled = enable;
		mainRender = render;
	}

	public void SetStaticRender(Sprite sprite, bool enable = true){
		staticRender.enabled = enable;
		// Static sprites are drawn at 0.8 of the cell scale. The renderer-replacing overload below
		// leaves the scale alone.
		staticRender.transform.localScale = 0.8f * Vector3.one;
		staticRender.sprite = sprite;
	}

	public void SetStaticRender(SpriteRenderer render, bool enable = true){
		staticRender.enabled = enable;
		staticRender = render;
	}

	public void SetDynamicRender(Sprite sprite, bool enable = true){
		dynamicRender.enabled = enable;
		dynamicRender.sprite = sprite;
	}

	public void SetDynamicRender(SpriteRenderer render, bool enable = true){
		dynamicRender.enabled = enable;
		dynamicRender = render;
	}

	/// <summary>
	/// The tile is parented under dynamicComponents, so it moves with the dynamic layer tweens. Its
	/// scale is reset, and it is given a back-reference to this grid. Position is kept unless
	/// setInCenter is true, so a caller can tween it in later.
	/// </summary>
	public void SetTile(Tile _tile,bool setInCenter = false)
	{
		try
		{
			tile = _tile;

			if (_tile != null) {
				tile.transform.SetParent (dynamicComponents);
				tile.transform.localScale = Vector3.one;
				if (setInCenter) {
					tile.transform.localPosition = Vector3.zero;
				}

				_tile.grid = this;
			} else {
				// Passing null also removes this grid from the map controller's processing and
				// empty lists, in the same way FinishMoving does after a move.
				if (GamePlayController.gamePlayController.mapController.processingGrids.Contains (this)) {
					GamePlayController.gamePlayController.mapController.processingGrids.Remove (this);
				}

				if (GamePlayController.gamePlayController.mapController.emptyGrids.Contains (this)) {
					GamePlayController.gamePlayController.mapController.emptyGrids.Remove (this);
				}
			}
		}
		catch(Exception e)
		{
			Debug.Log(e.Message);
		}
	}

	public Tile GetTile(){
		return this.tile;
	}

	public void SetDynamicComponent(Transform component)
	{
		if (component != null)
		{
			// The renderer is read from the first child, so the component needs at least one child
			// that carries a SpriteRenderer. Null input is ignored.
			this.dynamicRender = component.GetChild (0).GetComponent<SpriteRenderer> ();
			this.dynamicComponents = component;
			component.SetParent (this.transform);
		}
	}

	public void SetStaticComponent(Transform component)
	{
		if (component != null)
		{
			this.staticRender = component.GetChild (0).GetComponent<SpriteRenderer> ();
			this.staticComponents = component;
			component.SetParent (this.transform);
		}
	}

	#region Move grids by their dynamic/static component
	/// <summary>
	/// Move dynamic component to center grid with time
	/// </summary>
	public float MoveDynamicComponentToCenter(float time = 0.1f)
	{
		// Tweens the dynamic layer container, not the tile, back to the cell origin. The tile's
		// isMoving flag is held true until the tween completes. The return value is always 0.
		Tile _tile = GetTile ();
		if (_tile != null) {
			_tile.isMoving = true;
		}

		LeanTween.moveLocal(this.dynamicComponents.gameObject, Vector3.zero, time).setOnComplete(()=>{
			if (_tile != null) {
				_tile.isMoving = false;
			}
		});

		return 0;
	}
	/// <summary>
	/// Move static component to center grid with time
	/// </summary>
	public float MoveStaticComponentToCenter(float time = 0.1f)
	{
		Tile _tile = GetTile ();
		if (_tile != null) {
			_tile.isMoving = true;
		}

		LeanTween.moveLocal(this.staticComponents.gameObject, Vector3.zero, time).setOnComplete(()=>{
			if (_tile != null) {
				_tile.isMoving = false;
			}
		});

		return 0;
	}

	public float MoveDynamicComponentByBelt(Vector3 destFrom, Vector3 sourceTo, float timeToDestFrom, float timeToMoveCenterGrid)
	{
		Tile _tile = GetTile ();
		if (_tile != null) {
			_tile.isMoving = true;
		}

		// The layer first tweens out to destFrom, then jumps to sourceTo, then tweens from there
		// to the centre. isMoving stays true across both legs and is cleared after the second one.
		LeanTween.moveLocal(this.dynamicComponents.gameObject, destFrom, timeToDestFrom).setOnComplete(()=>{
			this.dynamicComponents.localPosition = sourceTo;
			LeanTween.moveLocal(this.dynamicComponents.gameObject, Vector3.zero, timeToMoveCenterGrid).setOnComplete(()=>{
				if (_tile != null) {
					_tile.isMoving = false;
				}
			});
		});

		return 0;
	}

	public float MoveStaticComponentByBelt(Vector3 destFrom, Vector3 sourceTo, float timeToDestFrom, float timeToMoveCenterGrid){
		Tile _tile = GetTile ();
		if (_tile != null) {
			_tile.isMoving = true;
		}

		LeanTween.moveLocal (this.staticComponents.gameObject, destFrom, timeToDestFrom).setOnComplete (() => {
			
			this.staticComponents.localPosition = sourceTo;
			LeanTween.moveLocal(this.staticComponents.gameObject, Vector3.zero, timeToMoveCenterGrid).setOnComplete(()=>{
				if (_tile != null) {
					_tile.isMoving = false;
				}
			});
		});

		return 0;
	}
	#endregion

	/// <summary>
	/// Brings the current tile from its present local offset to the cell centre. finishType picks
	/// the arrival effect. Returns the extra time that effect runs after the move: 0.3 for GROW and
	/// 0 for every other type. With no tile, nothing happens and 0 is returned.
	/// </summary>
	public float MoveTileToCenter(float time = 0.19f, Tile.MoveFinishType finishType = Tile.MoveFinishType.NO_ACTION)
	{
		Tile _tile = GetTile ();
		if (_tile == null) {
			return 0;
		}
		_tile.isMoving = true;

		// Stopping the previous movement tween keeps two moves from fighting over the tile's
		// position when a new move interrupts an old one.
		if (_tile.moveAction != null) {
			LeanTween.cancel (_tile.gameObject, _tile.moveAction.id);
		}

		// processingGrids holds the grids whose tiles are still moving. FinishMoving removes this
		// grid again when the move tween completes.
		if (!GamePlayController.gamePlayController.mapController.processingGrids.Contains (this)) {
			GamePlayController.gamePlayController.mapController.processingGrids.Add (this);
		}

		float finishTime = 0;
		if (finishType == Tile.MoveFinishType.BOUNCE)
		{

			// This is the unit direction of the starting offset, scaled to 0.1. Example: a tile
			// starting at (0, 1.2) gives (0, 0.1), so the rebound below goes to (0, -0.1), past
			// the centre on the side away from where the tile came from.
			Vector3 moveback = new Vector3(_tile.transform.localPosition.x, _tile.transform.localPosition.y, 0).normalized * 0.1f;
			finishTime = 0f;

			// Squash during the first 0.1 seconds of the fall: width shrinks by 10% and height
			// grows by 10%.
			LeanTween.scale (_tile.gameObject, new Vector3 (_tile.transform.localScale.x - _tile.transform.localScale.x * 0.1f, _tile.transform.localScale.y + _tile.transform.localScale.y * 0.1f, 1), 0.1f);

			_tile.moveAction = LeanTween.moveLocal (_tile.gameObject, Vector3.zero, time).setOnComplete (() => {

				_tile.moveAction = null;

				// The rebound replaces moveAction, so a later move cancels the ping-pong through
				// the check above.
				_tile.moveAction = LeanTween.moveLocal (_tile.gameObject, -moveback, 0.1f).setLoopPingPong().setRepeat(2);

				// At arrival the tile is stretched the other way, 10% wider and 10% shorter. It is
				// then tweened back to unit scale.
				LeanTween.scale (_tile.gameObject, new Vector3 (_tile.transform.localScale.x + _tile.transform.localScale.x * 0.1f, _tile.transform.localScale.y - _tile.transform.localScale.y * 0.1f, 1), 0.1f).setOnComplete (() => {
					LeanTween.scale (_tile.gameObject, Vector3.one, 0.1f);
				}).setLoopOnce();
				// Completion is reported at arrival, while the rebound is still running. That is
				// why finishTime stays 0 for BOUNCE.
				FinishMoving ();
			});

		} else if (finishType == Tile.MoveFinishType.GROW) {
			finishTime = 0.3f;
			_tile.moveAction = LeanTween.moveLocal (_tile.gameObject, Vector3.zero, time).setOnComplete (() => {
				_tile.moveAction = null;
				// The tile is collapsed to zero size at the centre and then grown back over
				// finishTime, 0.3 seconds.
				_tile.transform.localScale = new Vector3(0f, 0f, 1f);
				LeanTween.scale (_tile.gameObject, Vector3.one, finishTime);
				FinishMoving ();
			});
		} else if (finishType == Tile.MoveFinishType.NO_ACTION_DIAGONAL){
			_tile.moveAction = LeanTween.moveLocal (_tile.gameObject, Vector3.zero, time).setEase(LeanTweenType.easeOutSine).setOnComplete (() => {
				_tile.moveAction = null;
				// In this branch finishType cannot be SWAP, so the comparison is false and
				// GamePlayController is always notified.
				FinishMoving (finishType == Tile.MoveFinishType.SWAP);
			});
		} else {
			_tile.moveAction = LeanTween.moveLocal (_tile.gameObject, Vector3.zero, time).setOnComplete (() => {
				_tile.moveAction = null;
				// A SWAP move cleans up the grid lists but does not call OnTileFinishedMoving.
				FinishMoving (finishType == Tile.MoveFinishType.SWAP);
			});
		}
		// isMoving is cleared on its own timer, not in the tween callbacks. Example: time 0.19
		// with GROW clears it after 0.49 seconds.
		LeanTween.delayedCall (_tile.gameObject, time + finishTime, () => {
			_tile.isMoving = false;
		});

		return finishTime;
	}

	/// <summary>
	/// The tile tweens to portalInPosition, is placed at portalOutPosition, and then tweens to the
	/// centre. The second leg starts only from the first leg's callback. The return value is always
	/// 0.
	/// </summary>
	public float MoveTileThroughPortal(Vector3 portalInPosition, Vector3 portalOutPosition, float timeToInPortal, float timeToMoveCenterGrid, Tile.MoveFinishType finishType = Tile.MoveFinishType.NO_ACTION, bool isSoundDrop = false)
	{
		float finishTime = 0;
		Tile _tile = GetTile ();
		if (_tile == null) {
			return 0;
		}
		_tile.isMoving = true;

		if (_tile.moveAction != null) {
			LeanTween.cancel (_tile.gameObject, _tile.moveAction.id);
		}

		if (!GamePlayController.gamePlayController.mapController.processingGrids.Contains (this)) {
			GamePlayController.gamePlayController.mapController.processingGrids.Add (this);
		}

		if (finishType == Tile.MoveFinishType.BOUNCE)
		{
			finishTime = 0;

			LeanTween.scale (_tile.gameObject, new Vector3 (_tile.transform.localScale.x - _tile.transform.localScale.x * 0.1f, _tile.transform.localScale.y + _tile.transform.localScale.y * 0.1f, 1), 0.1f);

			_tile.moveAction = LeanTween.moveLocal (_tile.gameObject, portalInPosition, timeToInPortal).setOnComplete (() => {

				_tile.transform.localPosition = portalOutPosition;
				// The rebound direction is taken from the exit position, so the rebound points
				// away from the side the tile comes out on.
				Vector3 moveback = new Vector3(_tile.transform.localPosition.x, _tile.transform.localPosition.y, 0).normalized * 0.1f;

				if(isSoundDrop){
					// The drop sound is scheduled to play 0.1 seconds before the tile reaches the
					// centre.
					LeanTween.delayedCall (timeToMoveCenterGrid - 0.1f, () => {
						SoundController.sound.dropSoundPlay();
					});
				}

				_tile.moveAction = LeanTween.moveLocal (_tile.gameObject, Vector3.zero, timeToMoveCenterGrid).setOnComplete (() => {

					_tile.moveAction = LeanTween.moveLocal (_tile.gameObject, -moveback, 0.1f).setLoopPingPong().setRepeat(2);

					LeanTween.scale (_tile.gameObject, new Vector3 (_tile.transform.localScale.x + _tile.transform.localScale.x * 0.1f, _tile.transform.localScale.y - _tile.transform.localScale.y * 0.1f, 1), 0.1f).setOnComplete (() => {
						LeanTween.scale (_tile.gameObject, Vector3.one, 0.1f);
					});
					FinishMoving ();
				});
			});

		} else {
			finishTime = 0;
			_tile.moveAction = LeanTween.moveLocal (_tile.gameObject, portalInPosition, timeToInPortal).setOnComplete (() => {
				_tile.transform.localPosition = portalOutPosition;
				if(isSoundDrop){
					LeanTween.delayedCall (timeToMoveCenterGrid - 0.1f, () => {
						SoundController.sound.dropSoundPlay();
					});
				}
				_tile.moveAction = LeanTween.moveLocal (_tile.gameObject, Vector3.zero, timeToMoveCenterGrid).setOnComplete (() => {
					FinishMoving ();
				});
			});
		}

		// The flag is cleared once both legs have had time to finish. Example: 0.2 + 0.15 + 0
		// gives 0.35 seconds.
		LeanTween.delayedCall (_tile.gameObject, timeToInPortal + timeToMoveCenterGrid + finishTime, () => {
			_tile.isMoving = false;
		});

		return finishTime;
	}

	/// <summary>
	/// The tile waits timeToMoveToSpawner, is then placed at spawnerPosition, and tweens from there
	/// to the centre. The wait is stored in moveAction, so a new move cancels a spawn that has not
	/// started yet.
	/// </summary>
	public float MoveTileFromSpawner(Vector3 spawnerPosition, float timeToMoveToSpawner, float timeToMoveCenterGrid, Tile.MoveFinishType finishType = Tile.MoveFinishType.NO_ACTION, bool isSoundDrop = false)
	{
		float finishTime = 0;
		Tile _tile = GetTile ();
		if (_tile == null) {
			return 0;
		}
		_tile.isMoving = true;

		if (_tile.moveAction != null) {
			LeanTween.cancel (_tile.gameObject, _tile.moveAction.id);
		}

		if (!GamePlayController.gamePlayController.mapController.processingGrids.Contains (this)) {
			GamePlayController.gamePlayController.mapController.processingGrids.Add (this);
		}

		if (finishType == Tile.MoveFinishType.BOUNCE)
		{
			finishTime = 0;

			_tile.moveAction = LeanTween.delayedCall (_tile.gameObject, timeToMoveToSpawner, () => {
				_tile.transform.localPosition = spawnerPosition;

				Vector3 moveback = new Vector3(_tile.transform.localPosition.x, _tile.transform.localPosition.y, 0).normalized * 0.1f;

				// In the bounce variant the squash begins at the moment of spawning, not when the
				// tile arrives.
				LeanTween.scale (_tile.gameObject, new Vector3 (_tile.transform.localScale.x - _tile.transform.localScale.x * 0.1f, _tile.transform.localScale.y + _tile.transform.localScale.y * 0.1f, 1), 0.1f);

				if(isSoundDrop){
					LeanTween.delayedCall (timeToMoveCenterGrid - 0.1f, () => {
						SoundController.sound.dropSoundPlay();
					});
				}

				_tile.moveAction = LeanTween.moveLocal (_tile.gameObject, Vector3.zero, timeToMoveCenterGrid).setOnComplete (() => {

					_tile.moveAction = LeanTween.moveLocal (_tile.gameObject, -moveback, 0.1f).setLoopPingPong().setRepeat(2);

					LeanTween.scale (_tile.gameObject, new Vector3 (_tile.transform.localScale.x + _tile.transform.localScale.x * 0.1f, _tile.transform.localScale.y - _tile.transform.localScale.y * 0.1f, 1), 0.1f).setOnComplete (() => {
						LeanTween.scale (_tile.gameObject, Vector3.one, 0.1f);
					});
					FinishMoving ();
				});
			});

		} else {
			finishTime = 0;
			_tile.moveAction = LeanTween.delayedCall (_tile.gameObject, timeToMoveToSpawner, () => {
				_tile.transform.localPosition = spawnerPosition;
				if(isSoundDrop){
					LeanTween.delayedCall (timeToMoveCenterGrid - 0.1f, () => {
						SoundController.sound.dropSoundPlay();
					});
				}
				_tile.moveAction = LeanTween.moveLocal (_tile.gameObject, Vector3.zero, timeToMoveCenterGrid).setOnComplete (() => {
					FinishMoving ();
				});
			});
		}

		// The total wait covers both the spawn delay and the move to the centre.
		LeanTween.delayedCall (_tile.gameObject, timeToMoveToSpawner + timeToMoveCenterGrid + finishTime, () => {
			_tile.isMoving = false;
		});

		return finishTime;
	}

	/// <summary>
	/// Called when finish tile moving.
	/// </summary>
	private void FinishMoving(bool swapping = false)
	{
		// This is the single exit point for the move tweens. It undoes the processingGrids
		// registration, drops the grid from emptyGrids because the cell now holds a tile, and
		// notifies the controller unless the move was a swap.
		if (GamePlayController.gamePlayController.mapController.processingGrids.Contains (this)) {
			GamePlayController.gamePlayController.mapController.processingGrids.Remove (this);
		}

		if (GamePlayController.gamePlayController.mapController.emptyGrids.Contains (this)) {
			GamePlayController.gamePlayController.mapController.emptyGrids.Remove (this);
		}

		if (!swapping) {
			GamePlayController.gamePlayController.OnTileFinishedMoving ();
		}
	}

	public void AddToConnectedList(Grid grid)
	{
		this.connectedList.Add (grid);
	}

	public Grid GetGridInDir(Grid.Direction dir)
	{
		// This is a raw index into connectedList, so it can return null or a NULL_GRID cell.
		// HasGridInDir filters both.
		return connectedList [(int)dir];
	}

	public bool HasGridInDir(Grid.Direction dir)
	{
		if (this.connectedList[(int)dir] == null)
		{
			return false;
		}

		if (this.connectedList[(int)dir].gridData.gridType == GridData.GridType.NULL_GRID)
		{
			return false;
		}

		return true;
	}

	public Grid.Direction GetDirOfGrid(Grid grid){
		Grid.Direction result = Grid.Direction.UNKNOWN;
		// Scans slots 1 to 9, so a grid found only in slot 0, or not found at all, gives UNKNOWN.
		// If the same grid appears in several slots, the highest direction wins.
		if (connectedList.Contains (grid)) {
			for (int i = (int)Grid.Direction.BOTTOM_LEFT; i <= Grid.DIR_NUM - 1; i++) {
				if (connectedList [i] == grid) {
					result = (Grid.Direction)i;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Get direction opposted to input direction.
	/// </summary>
	/// <returns>The opposed dir.</returns>
	/// <param name="dir">Dir.</param>
	public static Grid.Direction GetOpposedDir(Grid.Direction dir){
		// Uses the keypad symmetry. TOP 8 gives 10 - 8 = 2, BOTTOM. TOP_LEFT 7 gives 3,
		// BOTTOM_RIGHT. CENTER maps to itself, and UNKNOWN 0 maps to NULL 10.
		return (Grid.Direction)(Grid.DIR_NUM - (int)dir);
	}
		
	public static List<Grid.Direction> GetDroppableDiagonalDirections(Grid.Direction dir)
	{
		// Returns the two directions that flank dir on the ring of eight neighbours. Example:
		// BOTTOM gives BOTTOM_LEFT and BOTTOM_RIGHT, and BOTTOM_LEFT gives LEFT and BOTTOM.
		// CENTER, UNKNOWN and NULL give an empty list.
		List<Direction> result = new List<Direction>();

		switch (dir) {
		case Direction.TOP:
			result.Add (Direction.TOP_LEFT);
			result.Add (Direction.TOP_RIGHT);
			break;
		case Direction.BOTTOM_RIGHT:
			result.Add (Direction.RIGHT);
			result.Add (Direction.BOTTOM);
			break;
		case Direction.BOTTOM_LEFT:
			result.Add (Direction.LEFT);
			result.Add (Direction.BOTTOM);
			break;
		case Direction.BOTTOM:
			result.Add (Direction.BOTTOM_LEFT);
			result.Add (Direction.BOTTOM_RIGHT);
			break;
		case Direction.TOP_RIGHT:
			result.Add (Direction.RIGHT);
			result.Add (Direction.TOP);
			break;
		case Direction.TOP_LEFT:
			result.Add (Direction.LEFT);
			result.Add (Direction.TOP);
			break;
		case Direction.LEFT:
			result.Add (Direction.TOP_LEFT);
			result.Add (Direction.BOTTOM_LEFT);
			break;
		case Direction.RIGHT:
			result.Add (Direction.TOP_RIGHT);
			result.Add (Direction.BOTTOM_RIGHT);
			break;
		}

		return result;
	}

	public static List<Grid.Direction> GetAdjacentDirections(Grid.Direction dir)
	{
		// Returns the two directions at right angles to dir. An orthogonal gives the other axis,
		// for example TOP gives LEFT and RIGHT. A diagonal gives the two diagonals beside it, for
		// example TOP_LEFT gives BOTTOM_LEFT and TOP_RIGHT. Any other value gives an empty list.
		List<Direction> result = new List<Direction>();

		switch (dir) {
		case Direction.TOP:
			result.Add (Direction.LEFT);
			result.Add (Direction.RIGHT);
			break;
		case Direction.TOP_LEFT:
			result.Add (Direction.BOTTOM_LEFT);
			result.Add (Direction.TOP_RIGHT);
			break;
		case Direction.TOP_RIGHT:
			result.Add (Direction.TOP_LEFT);
			result.Add (Direction.BOTTOM_RIGHT);
			break;
		case Direction.BOTTOM:
			result.Add (Direction.LEFT);
			result.Add (Direction.RIGHT);
			break;
		case Direction.BOTTOM_LEFT:
			result.Add (Direction.TOP_LEFT);
			result.Add (Direction.BOTTOM_RIGHT);
			break;
		case Direction.BOTTOM_RIGHT:
			result.Add (Direction.BOTTOM_LEFT);
			result.Add (Direction.TOP_RIGHT);
			break;
		case Direction.LEFT:
			result.Add (Direction.TOP);
			result.Add (Direction.BOTTOM);
			break;
		case Direction.RIGHT:
			result.Add (Direction.TOP);
			result.Add (Direction.BOTTOM);
			break;
		}

		return result;
	}

	public bool CheckIsAdjacent (Grid grid){
		// Slot 0 is checked too, and null slots are skipped, so passing null returns false.
		for(int i = 0; i < DIR_NUM; i++){
			if (connectedList [i] == null)
				continue;
			if (connectedList [i] == grid)
				return true;
		}
		return false;
	}

	public static Vector3 GetMapStepWithDirection(Grid.Direction dir)
	{
		// Step in map units with x to the right and y up. Diagonals step one unit on both axes.
		// CENTER, UNKNOWN and NULL give zero.
		switch (dir) {
		case Direction.TOP:
			return new Vector3 (0, 1);
		case Direction.TOP_LEFT:
			return new Vector3 (-1, 1);
		case Direction.TOP_RIGHT:
			return new Vector3 (1, 1);
		case Direction.BOTTOM:
			return new Vector3 (0, -1);
		case Direction.BOTTOM_LEFT:
			return new Vector3 (-1, -1);
		case Direction.BOTTOM_RIGHT:
			return new Vector3 (1, -1);
		case Direction.LEFT:
			return new Vector3 (-1, 0);
		case Direction.RIGHT:
			return new Vector3 (1, 0);
		}
		return new Vector3 (0, 0);
	}

	public static float GetDropTimeModifierWithDirection(Grid.Direction dir)
	{
		// Orthogonal moves, and any unlisted value, use a factor of 1. Diagonal moves, whose step
		// from GetMapStepWithDirection is longer, use GameConstants.SQRT2.
		switch (dir) {
		case Grid.Direction.TOP:
			return 1f;

		case Grid.Direction.BOTTOM:
			return 1f;

		case Grid.Direction.LEFT:
			return 1f;

		case Grid.Direction.RIGHT:
			return 1f;

		case Grid.Direction.TOP_LEFT:
			return GameConstants.SQRT2;

		case Grid.Direction.TOP_RIGHT:
			return GameConstants.SQRT2;

		case Grid.Direction.BOTTOM_LEFT:
			return GameConstants.SQRT2;

		case Grid.Direction.BOTTOM_RIGHT:
			return GameConstants.SQRT2;
		}

		return 1f;
	}

	public void SetBorder(Border border)
	{
		try
		{
			// The border is parented under the borders transform. Its position and scale are left
			// unchanged.
			if (border != null) {
				border.transform.SetParent (borders);
			}
		}
		catch(Exception e)
		{
			VGDebug.LogError(e.Message);
		}
	}

	public bool Damage(bool isAffectNearby = true)
	{
		// With no tile nothing happens. Every path returns false, so callers cannot use the result
		// to tell whether anything was cleared.
		if (tile != null)
		{
			TileData.TileModifierType tileModifier = this.tile.tileData.tileModifierType;

			switch (tileModifier)
			{
				// An ice_cage modifier takes the hit through OnUpgrade instead of damaging the
				// tile. No clear is reported to the cell or to its neighbours.
				case TileData.TileModifierType.ice_cage:

					this.tile.OnUpgrade();

					break;

				default:
					// A tile that is transforming ignores damage.
					if (this.tile.isTransforming)
					{
						return false;
					}

					bool isCleared = this.tile.Damage();

					if (isCleared)
					{
						// The cell's own effects, such as cracker, honey or ice, run only when the
						// tile reports that it was cleared.
						OnTileCleared();

						if (isAffectNearby)
						{
							AffectNearbyGrid(this.tile);
						}
					}
					break;
			}
		}

		return false;
	}

	/// <summary>
	/// Affects the nearby grid.
	/// </summary>
	public void AffectNearbyGrid(Tile tileHandle)
	{
		// Only the directions listed in GameConstants.DIRECTIONS_TILE_CLEAR_AFFECTING are
		// notified. Missing neighbours and NULL_GRID neighbours are skipped.
		for (int i = 0; i < GameConstants.DIRECTIONS_TILE_CLEAR_AFFECTING.Count; ++i)
		{
			Grid.Direction dirLoc = GameConstants.DIRECTIONS_TILE_CLEAR_AFFECTING[i];
			Grid toGrid = this.GetGridInDir(dirLoc);

			if (toGrid != null && toGrid.gridData.gridType != GridData.GridType.NULL_GRID)
			{
				// Orthogonal neighbours get the flag, so they also receive the cleared tile's
				// colour. Diagonal neighbours do not.
				if (dirLoc == Grid.Direction.TOP || dirLoc == Grid.Direction.BOTTOM ||
					dirLoc == Direction.LEFT || dirLoc == Direction.RIGHT)
				{
					toGrid.OnNearByTileCleared(tileHandle, true);
				}
				else
				{
					toGrid.OnNearByTileCleared(tileHandle);
				}
			}
		}
	}

	public void OnTileCleared()
	{
		isChangedLastTurn = true;
		switch (gridData.gridDynamicType)
		{
		case GridData.GridDynamicType.CRACKER_GRID:
		{
			// gridDynamicData works as a counter of remaining hits. Example: 2 drops to 1 and the
			// spawner redraws the cell; the next clear drops it to 0, which turns the cell
			// NORMAL_GRID and removes its sprite.
			if (gridData.gridDynamicData > 0)
			{
				GamePlayController.gamePlayController.effectControll.CreateEffectDynamic(this);
				gridData.gridDynamicData--;

				if (gridData.gridDynamicData <= 0)
				{
					gridData.gridDynamicType = GridData.GridDynamicType.NORMAL_GRID;
					this.dynamicRender.sprite = null;
				}
				else
				{
					GamePlayController.gamePlayController.mapController.gridSpawner.SetGridProperties(this, gridData);
				}
			}
			break;
		}
		case GridData.GridDynamicType.HONEY_GRID:
			{
				GamePlayController.gamePlayController.effectControll.CreateEffectDynamic(this);
				// The type only changes after 0.1 seconds. A clear arriving within that window
				// still sees HONEY_GRID and plays the effect again.
				LeanTween.delayedCall (this.gameObject,0.1f, ()=>{
					this.dynamicRender.sprite = null;
					gridData.gridDynamicType = GridData.GridDynamicType.NORMAL_GRID;	
				});
				break;
			}
		case GridData.GridDynamicType.ICE_GRID:

			// Ice visuals and the popsicle check are refreshed on each clear. The dynamic type is
			// not changed here.
			Ice.UpdateGraphic (this);
			GamePlayController.gamePlayController.popsicleControll.HandlePopsicle ();
			break;

		}
	}

	public void OnNearByTileCleared(Tile tileHandle, bool isSugar_C = false)
	{
		// Does nothing when the cell is empty. With isSugar_C true, the clearing tile's colour is
		// also passed, as its enum name.
		if (tile != null)
		{
			if (isSugar_C)
			{
				tile.OnNearbyTileCleared(tileHandle, tileHandle.tileData.tileColor.ToString());
			}
			else
			{
				tile.OnNearbyTileCleared(tileHandle);
			}
		}
	}

	/// <summary>
	/// Affects the nearby grid after turn.
	/// </summary>
	/// <returns><c>true</c>, if nearby grid after turn was affected, <c>false</c> otherwise.</returns>
	public bool OnTurnEnded(ref float timeRef, bool isFinishTurn = true)
	{
		// timeRef is shared across calls and is only ever raised, never lowered. Example: timeRef
		// 0.2 and a tile reporting 0.5 leave timeRef at 0.5. Returns whether the tile reported any
		// effect.
		bool isEffected = false;
		float finishTimeMax = 0;

		if (tile != null) {
			float finishTime = 0;
			if (tile.OnTurnEnded (ref finishTime, isFinishTurn)) {
				if (finishTime > finishTimeMax) {
					finishTimeMax = finishTime;
				}
				isEffected = true;
			}
		}
			
		if (finishTimeMax > timeRef) {
			timeRef = finishTimeMax;
		}
		return isEffected;
	}

	public void SetConveyor(Conveyor conveyor)
	{
		try
		{
			// Centres the conveyor on this cell, resets its scale, and links it back to the grid.
			// Null is ignored.
			if (conveyor != null) {
				this.conveyor = conveyor;
				this.conveyor.transform.SetParent (this.transform);
				this.conveyor.transform.localPosition = Vector3.zero;
				this.conveyor.transform.localScale = Vector3.one;
				this.conveyor.grid = this;
			}
		}catch(Exception e)
		{
			Debug.Log(e.Message);
		}
	}

	public Conveyor.ConveyorType GetConveyorType()
	{
		// Returns NONE unless hasConveyor is set and a conveyor is attached. The four corner
		// checks run in order and the first match wins; anything else is a LINE. Each neighbour's
		// conveyor is read once its hasConveyor flag is true.
		if (hasConveyor && this.conveyor != null) {
			if (this.GetGridInDir(Direction.BOTTOM) != null
				&& this.GetGridInDir(Direction.BOTTOM).hasConveyor
				&& this.GetGridInDir(Direction.RIGHT) != null
				&& this.GetGridInDir(Direction.RIGHT).hasConveyor) {

				// && binds tighter than ||. Example: this conveyor runs DOWN and the right
				// neighbour's runs LEFT, giving TOP_LEFT_CORNER. The same result comes from this
				// one running RIGHT while the bottom neighbour's runs UP.
				if (conveyor.conveyorDirection == Conveyor.ConveyorDirection.DOWN
					&& this.GetGridInDir(Direction.RIGHT).conveyor.conveyorDirection == Conveyor.ConveyorDirection.LEFT
					|| conveyor.conveyorDirection == Conveyor.ConveyorDirection.RIGHT
					&& this.GetGridInDir(Direction.BOTTOM).conveyor.conveyorDirection == Conveyor.ConveyorDirection.UP) {
					return Conveyor.ConveyorType.TOP_LEFT_CORNER;
				}
			}

			if (this.GetGridInDir(Direction.BOTTOM) != null
				&& this.GetGridInDir(Direction.BOTTOM).hasConveyor
				&& this.GetGridInDir(Direction.LEFT) != null
				&& this.GetGridInDir(Direction.LEFT).hasConveyor
				) {
				if (conveyor.conveyorDirection == Conveyor.ConveyorDirection.LEFT
					&& this.GetGridInDir(Direction.BOTTOM).conveyor.conveyorDirection == Conveyor.ConveyorDirection.UP
					|| conveyor.conveyorDirection == Conveyor.ConveyorDirection.DOWN
					&& this.GetGridInDir(Direction.LEFT).conveyor.conveyorDirection == Conveyor.ConveyorDirection.RIGHT) {
					return Conveyor.ConveyorType.TOP_RIGHT_CORNER;
				}
			}

			if (this.GetGridInDir(Direction.TOP) != null
				&& this.GetGridInDir(Direction.TOP).hasConveyor
				&& this.GetGridInDir(Direction.LEFT) != null
				&& this.GetGridInDir(Direction.LEFT).hasConveyor
				) {
				if (conveyor.conveyorDirection == Conveyor.ConveyorDirection.UP
					&& this.GetGridInDir(Direction.LEFT).conveyor.conveyorDirection == Conveyor.ConveyorDirection.RIGHT
					|| conveyor.conveyorDirection == Conveyor.ConveyorDirection.LEFT
					&& this.GetGridInDir(Direction.TOP).conveyor.conveyorDirection == Conveyor.ConveyorDirection.DOWN) {
					return Conveyor.ConveyorType.BOTTOM_RIGHT_CORNER;
				}
			}
			if (this.GetGridInDir(Direction.TOP) != null
				&& this.GetGridInDir(Direction.TOP).hasConveyor
				&& this.GetGridInDir(Direction.RIGHT) != null
				&& this.GetGridInDir(Direction.RIGHT).hasConveyor
				) {
				if (conveyor.conveyorDirection == Conveyor.ConveyorDirection.UP
					&& this.GetGridInDir(Direction.RIGHT).conveyor.conveyorDirection == Conveyor.ConveyorDirection.LEFT
					|| conveyor.conveyorDirection == Conveyor.ConveyorDirection.RIGHT
					&& this.GetGridInDir(Direction.TOP).conveyor.conveyorDirection == Conveyor.ConveyorDirection.DOWN) {
					return Conveyor.ConveyorType.BOTTOM_LEFT_CORNER;
				}
			}
			return Conveyor.ConveyorType.LINE;
		}
		return Conveyor.ConveyorType.NONE;
	}

	public void SetPortal(Portal portal)
	{
		try
		{
			if (portal != null) {
				this.portal = portal;
				// The portal is parented under staticComponents, not the cell root, so it follows
				// the static layer's belt moves.
				this.portal.transform.SetParent (this.staticComponents);

				this.portal.transform.localPosition = Vector3.zero;
				this.portal.transform.localScale = Vector3.one;
			}
		}catch(Exception e)
		{
			Debug.Log(e.Message);
		}
	}

	public void SetPopsicle(Popsicle popsicle)
	{
		try
		{
			if (popsicle != null) {
				// The popsicle is parented to the cell root, centred and scaled to 1. Its
				// reference is stored in _popsicle. Null is ignored.
				popsicle.transform.SetParent (this.transform);

				popsicle.transform.localPosition = Vector3.zero;
				popsicle.transform.localScale = Vector3.one;
				_popsicle = popsicle;
			}
		}catch(Exception e)
		{
			Debug.Log(e.Message);
		}
	}
}
