/*
 * Turns touches on grids into tile swaps on the match-3 board: one touch selects a grid, and a
 * second touch or a drag onto another grid tries to swap the two. The map controller's checkers
 * decide the outcome. A pair that is swappable and productive under either the line checker or the
 * 2x2 checker goes to SwapTiles, which animates the swap, spends a move and then hands both grids
 * to the input processor taken from the map controller at construction. Any other swappable pair
 * goes to FakeSwapTiles, which plays the swap and swaps back. selectedGrid is the only state kept
 * between calls, and mapController.isSwapping blocks new swaps while it is raised.
 */
using UnityEngine;
using System.Collections.Generic;

// match3 만 처리
public class InputControlMatch3 : IGameInputControl {

	// 맵 컨트롤러
	MapController mapController;
	// 입력 프로세서
	IGameInputProcessor inputProcessor;
	// 선택한 그리드
	Grid selectedGrid;

	public InputControlMatch3(MapController mapControl) {
		mapController = mapControl;
		inputProcessor = mapControl.gameInputProcessor;
		selectedGrid = null;
	}

	public void DisposeInput() {
		selectedGrid = null;
	}

	public void UpdateInput (Vector2 pos, GameObject obj, GameEnum.InputState inState) {
		switch (inState) {
			case GameEnum.InputState.BEGIN: {
				Grid grid = obj.GetComponent<Grid>();
				if (grid != null) {
					// With a grid already selected, a touch on a grid it can swap with resolves
					// the swap, while a touch on any other grid replaces the selection through
					// TrySelectGrid.
					if (selectedGrid != null) {
						// Returning here keeps the selection, so the same pair can be tried again
						// once isSwapping clears.
						if (mapController.isSwapping) {
							return;
						}

						if (mapController.mapConditionChecker.CheckSwappable(selectedGrid, grid)) {
							if (mapController.mapConditionChecker.CheckSwapExecutable(selectedGrid, grid) ||
								mapController.mapConditionCheckerMatch2x2.CheckSwapExecutable(selectedGrid, grid)) {
								// 스왑 가능 처리
								SoundController.sound.Swap_Move();
								SwapTiles(selectedGrid, grid);
							}
							else {
								
								SoundController.sound.WrongSwap();
								// 스왑 불가능 처리
								FakeSwapTiles(selectedGrid, grid);
							}
							
							// The selection is cleared after both real and fake swaps, so each
							// gesture triggers at most one swap.
							selectedGrid = null;
						}
						else {
							TrySelectGrid(grid);
						}
					}
					else {
						TrySelectGrid(grid);
					}
				}
				else {
					Debug.Log("Not found grid");
				}
			}
			break;
			case GameEnum.InputState.END:
			{
			
				Grid grid = obj.GetComponent<Grid>();
			}
			break;
			case GameEnum.InputState.MOVE: {
				Grid grid = obj.GetComponent<Grid>();
				// A drag only acts when a selection exists and the pointer has entered a different
				// grid; unlike BEGIN, a non-swappable target leaves the selection unchanged.
				if (grid != null && selectedGrid != grid && selectedGrid != null) {
					if (mapController.isSwapping) {
						return;
					}

					if (mapController.mapConditionChecker.CheckSwappable(selectedGrid, grid)) {
						if (mapController.mapConditionChecker.CheckSwapExecutable(selectedGrid, grid) ||
							mapController.mapConditionCheckerMatch2x2.CheckSwapExecutable(selectedGrid, grid)) {
							
							SoundController.sound.Swap_Move();
							// 스왑 가능 처리
							SwapTiles(selectedGrid, grid);
						}
						else{
							SoundController.sound.WrongSwap();
							FakeSwapTiles(selectedGrid, grid);
						}							
						selectedGrid = null;
					}
				}
			}
			break;
		}
	}

	void TrySelectGrid(Grid g) {
		// A grid is selectable only if it is not a NULL_GRID and holds a swappable tile that is
		// neither moving nor being cleared; a failed check drops the current selection instead of
		// keeping it.
		if (g != null && g.gridData.gridType != GridData.GridType.NULL_GRID && g.GetTile() != null &&
			g.GetTile().isSwappable && !g.GetTile().isMoving && !g.GetTile().isOnClearingProcess) {
			selectedGrid = g;
		}
		else {
			selectedGrid = null;
		}
	}

	void SwapTiles(Grid grid1, Grid grid2) {
		if (mapController.isProcessing) {
			return;
		}

		Tile t1 = grid1.GetTile();
		Tile t2 = grid2.GetTile();

		// Both grids are emptied before the reassignment so the tiles trade places; a null tile
		// leaves its destination empty.
		grid1.SetTile(null, false);
		grid2.SetTile(null, false);

		if (t1 != null) 
			grid2.SetTile(t1, false);
		if (t2 != null) 
			grid1.SetTile(t2, false);

		grid1.MoveTileToCenter(0.19f ,Tile.MoveFinishType.SWAP);
		grid2.MoveTileToCenter(0.19f ,Tile.MoveFinishType.SWAP);

		List<Grid> swappedGrids = new List<Grid> ();
		swappedGrids.Add (grid1);
		swappedGrids.Add (grid2);
		LeanTween.delayedCall(0.19f , () => {
			// Moves are spent only in move-limited games and never drop below zero.
			if (GameManager.limitType == LIMIT.MOVES && GameManager.MOVE > 0) {
				GameManager.MOVE--;
				GameManager.SPAW_TIME++;
				GamePlayController.gamePlayController.UpdateMoveDisplay();
			}
			mapController.FinishProcessingPhase(false);
			// The grid order matters, since the processor reads grids[0] and grids[1] as the two
			// sides of the swap.
			inputProcessor.ProcessInput (swappedGrids, GameEnum.ProcessType.SWAP);
		});
	}

	void FakeSwapTiles(Grid grid1, Grid grid2) {
		if (mapController.isProcessing) {
			return;
		}

		Tile t1 = grid1.GetTile();
		Tile t2 = grid2.GetTile();

		// Each tile is shown in the other grid for one leg, then the closure puts the captured
		// originals back, so the board ends as it started.
		if (t1 != null) {
			grid2.SetTile(t1, false);
			grid2.MoveTileToCenter(0.19f,Tile.MoveFinishType.SWAP);
		}
		if (t2 != null) {
			grid1.SetTile(t2, false);
			grid1.MoveTileToCenter(0.19f,Tile.MoveFinishType.SWAP);
		}

		// isSwapping stays true across both legs plus one more 0.19 delay, so the input ignores
		// new swaps until the return has played out.
		mapController.isSwapping = true;
		LeanTween.delayedCall(0.19f, ()=>{
			// return of swap
			if (t1 != null){
				grid1.SetTile(t1, false);		
				grid1.MoveTileToCenter(0.19f,Tile.MoveFinishType.SWAP);
			}
			if (t2 != null) {
				grid2.SetTile(t2, false);
				grid2.MoveTileToCenter(0.19f,Tile.MoveFinishType.SWAP);
			}

			LeanTween.delayedCall(0.19f, ()=>{
				 mapController.isSwapping = false;
			});
		} );

	}
}
