/*
 * Answers board questions for 2x2 matching, using the map controller's grid list. It tells whether
 * any move can still form a 2x2 square, whether a grid already sits in a same-hit square, and
 * whether a given swap would complete one. CheckAvailableMove stops at the first grid whose square
 * has three alike and a swappable matching tile beside the odd cell, and passes that pair to
 * SetHelpGrid as a hint. CheckSwapExecutable tests the swap both ways through CheckMatchSwap and
 * CheckMatchNormalSwap, and CheckSwappable returns false for every pair.
 */
using UnityEngine;
using System.Collections.Generic;


public class MapConditionCheckerMatch2x2 : IMapConditionChecker {
	
	MapController mapController;

	List<Grid> checkingGroup;

	public MapConditionCheckerMatch2x2 (MapController mapCtrl) {
		mapController = mapCtrl;

		checkingGroup = new List<Grid>(16);
	}

	/// <summary> 플레이 그리드에 매치 가능 여부 판단 </summary>
	public bool CheckAvailableMove () {
		for (int i = 0; i < mapController.gridList.Count; i++) {
			Grid condGrid = mapController.gridList[i];

			if (CheckNormalGemMoveInGrid(condGrid)) {
				return true;
			}
		}

		return false;
	}

	/// <summary> 해당 그리드로부터 매치 가능 여부 판단 </summary>
	bool CheckNormalGemMoveInGrid(Grid grid) {
		if (grid == null || grid.gridData.gridType == GridData.GridType.NULL_GRID) {
            return false;
        }

        Tile tile = grid.GetTile();
        // Empty, non-hit, ice_cage and watermelon tiles cannot anchor a square.
        if (tile == null || !tile.isHit || tile.tileData.tileModifierType == TileData.TileModifierType.ice_cage ||tile.tileData.tileModifierType ==  TileData.TileModifierType.watermelon_O 
		|| tile.tileData.tileModifierType == TileData.TileModifierType.watermelon_I) {
            return false;
        }

        checkingGroup.Clear();
		
        checkingGroup.Add(grid);

		// DIRECTIONS_CHECK_MATCHABLE_2X2 gives the other three cells of the square this grid
		// anchors; collection stops at the first missing cell or non-swappable tile, so
		// checkingGroup holds four entries only when the whole square is usable.
		for (int i = 0; i < GameConstants.DIRECTIONS_CHECK_MATCHABLE_2X2.Count; i++) {
			Grid.Direction dir = GameConstants.DIRECTIONS_CHECK_MATCHABLE_2X2[i];
			Grid condGrid = grid.GetGridInDir(dir);
			if (condGrid == null || condGrid.gridData.gridType == GridData.GridType.NULL_GRID) {
				break;
			}

			Tile condTile = condGrid.GetTile();
			if (condTile == null || !condTile.isSwappable) {
				break;
			}
			
			checkingGroup.Add(condGrid);
		}

		// grid가 포함된 2x2 그리드가 없음
		if (checkingGroup.Count < 4) {
			return false;
		}

		// 2x2 그리드들에 대하여 최종적으로 -> 2x2 -> 2x2-3 검사
		for (int testGridIdx = 0; testGridIdx < checkingGroup.Count; testGridIdx++) {
			// Counted over the whole square first, so the odd tile is found wherever it stands.
			int testGridMatchCount = checkingGroup.FindAll(g => Tile.CheckSameHit(checkingGroup[testGridIdx].GetTile(), g.GetTile())).Count;
			Grid diffColoredGrid = null;
			Grid checkTargetGrid = null;

			for (int checkGridIdx = 0; checkGridIdx < checkingGroup.Count; checkGridIdx++) {
				if (testGridIdx != checkGridIdx) {

					Tile testGridTile = checkingGroup[testGridIdx].GetTile();
					Tile checkGridTile = checkingGroup[checkGridIdx].GetTile();

					if (Tile.CheckSameHit(testGridTile, checkGridTile)) {
						continue;
					}
					else {
						// With three alike, the odd cell is the one to replace; e.g. three red and
						// one blue: testing a red cell finds the blue cell, then looks beside it
						// for a red, swappable hit tile outside the square, with neither tile in
						// an ice_cage.
						if (testGridMatchCount >= 3) {
							diffColoredGrid = checkingGroup[checkGridIdx];
							checkTargetGrid = checkingGroup[testGridIdx];

							for (int dirIndex = 0; dirIndex < GameConstants.DIRECTIONS_SWAPPABLE.Count; dirIndex++) {
								Grid.Direction dir = GameConstants.DIRECTIONS_SWAPPABLE[dirIndex];

								Grid condGrid = diffColoredGrid.GetGridInDir(dir);
								if (condGrid == null || condGrid.gridData.gridType == GridData.GridType.NULL_GRID) {
									continue;
								}
								
								if (checkingGroup.Contains(condGrid)) {
									continue;
								}

								Tile condTile = condGrid.GetTile();
								if (condTile == null || !condTile.isHit || !condTile.isSwappable) {
									continue;
								}

								if (Tile.CheckSameHit(checkTargetGrid.GetTile(), condTile)) {
									if (checkTargetGrid.GetTile().tileData.tileModifierType != TileData.TileModifierType.ice_cage  && condTile.tileData.tileModifierType != TileData.TileModifierType.ice_cage ) {
										// The hint pair is stored before returning, so a positive
										// result also sets the help grids.
										mapController.SetHelpGrid(diffColoredGrid, condGrid);	
										return true;
									}
								}
							}
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary> 해당 그리드가 hit을 가지고 있는지 판별 </summary>
	public bool CheckHitInGrid(Grid grid) {
        if (grid == null || grid.gridData.gridType == GridData.GridType.NULL_GRID) {
            return false;
        }

        Tile tile = grid.GetTile();
        if (tile == null || !tile.isHit) {
            return false;
        }

		List<Tile> checkingGroup = new List<Tile>();
        checkingGroup.Add(tile);

		bool hasHitGroup = true;
		// True only when all three other cells of the square exist and hold hit tiles alike to
		// this one; the first failure returns false.
		for (int i = 0; i < GameConstants.DIRECTIONS_CHECK_MATCHABLE_2X2.Count; i++) {
			Grid.Direction dir = GameConstants.DIRECTIONS_CHECK_MATCHABLE_2X2[i];
			Grid condGrid = grid.GetGridInDir(dir);
			if (condGrid == null || condGrid.gridData.gridType == GridData.GridType.NULL_GRID) {
				return false;
			}

			// * 초기 생성시 hit block은 소환 순서대로 관여하여 가능하다
			Tile condTile = condGrid.GetTile();
			if (condTile == null || !condTile.isHit) {
				return false;
			}
			
			if (Tile.CheckSameHit(tile, condTile)) {
				hasHitGroup = hasHitGroup && true;
			}
			else {
				return false;
			}
		}

		return hasHitGroup;
	}

	/// <summary> 스왑 가능한지 판단 </summary>
	public bool CheckSwappable(Grid grid1, Grid grid2) {
		return false;
	}

	/// <summary> 스왑 실행시 매치 가능한지 판단 </summary>
	public bool CheckSwapExecutable(Grid grid1, Grid grid2) {
		if (grid1 == null || grid2 == null || grid1.gridData.gridType == GridData.GridType.NULL_GRID || grid2.gridData.gridType == GridData.GridType.NULL_GRID) {
			return false;
		}

		Tile tile1 = grid1.GetTile();
		Tile tile2 = grid2.GetTile();

		if (tile1 == null || tile2 == null) {
			return false;
		}

		// Each tile is tested in the other's grid; comeDir points from that grid back to the
		// tile's old cell, and any square using that cell is rejected.
		if (CheckMatchSwap(grid1.GetTile(), grid2, grid2.GetDirOfGrid(grid1)) ||
			CheckMatchSwap(grid2.GetTile(), grid1, grid1.GetDirOfGrid(grid2))) {
			return true;
		}

		return false;
	}


	public bool CheckMatchSwap(Tile testTile, Grid targetGrid, Grid.Direction comeDir) {
		if (testTile == null || !testTile.isHit) {
			return false;
		}

		return CheckMatchNormalSwap(testTile, targetGrid, comeDir);
	}

	/// <summary> 노말 스왑 가능여부 체크 </summary>
	bool CheckMatchNormalSwap(Tile testTile, Grid targetGrid, Grid.Direction comeDir) {
		bool hasMatch = false;


		// A corner matches only when its three cells around targetGrid all exist, hold hit tiles,
		// match testTile and none lies in comeDir.
		for (int cornerIdx = 0; cornerIdx < GameConstants.CORNER_ARRAY.Length; cornerIdx++) {
			List<Grid.Direction> dirArr =  GameConstants.CORNER_ARRAY[cornerIdx];

			for (int dirIndex = 0; dirIndex < dirArr.Count; dirIndex++) {
				Grid.Direction dir = dirArr[dirIndex];

				if (dir != comeDir) {
					Grid condGrid = targetGrid.GetGridInDir(dir);
					if (condGrid == null || condGrid.gridData.gridType == GridData.GridType.NULL_GRID) {
						hasMatch = false;
						break;
					}

					Tile condTile = condGrid.GetTile();
					if (condTile == null || !condTile.isHit ) {
						hasMatch = false;
						break;
					}
					
					if (Tile.CheckSameHit(testTile, condTile)) {
						hasMatch = true;
					}
					else {
						hasMatch = false;
						break;
					}
				}
				else {
					hasMatch = false;
					break;
				}
			}

			if (hasMatch) {
				return true;
			}
		}

		// Reaching this line means no corner matched.
		return hasMatch;
	}
}
