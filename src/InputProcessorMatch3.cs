/*
 * Resolves matches on the match-3 board after a swap or a cascade and turns them into tile
 * upgrades, tile executions and star counts through the map controller. ProcessSwap first handles
 * booster swaps, then runs ActiveMatchProcessAt on both swapped grids and starts the processing
 * phase; ProcessCascade runs it on each listed grid. ActiveMatchProcessAt calls FindMatchInfoAt to
 * collect the line and 2x2 matches around a grid. For cascades it then scans every matched grid
 * again to choose a stronger upgrade target before executing the group. The working lists are
 * fields shared by these calls, so each search overwrites the contents left by the one before.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputProcessorMatch3 : IGameInputProcessor {

	// 맵 컨트롤러
	MapController mapController;

	List<Grid> matchedList;
	List<Grid> additionalList;
	List<Grid> boundCheckTempList;
	List<Grid> findMatchTempList;
	List<Grid> addMagnetList;
	List<Grid> match2x2List;

	/// <summary>
	/// On level 0, isSet makes the touch-input setup below run once for the life of this processor.
	/// </summary>
	bool isSet = false;
	bool isSet_3 = false;
	bool isSet_5 = false;


	public InputProcessorMatch3(MapController mapControl) {
		mapController = mapControl;

		matchedList = new List<Grid>(16);
		additionalList = new List<Grid>(16);
		boundCheckTempList = new List<Grid>(16);
		findMatchTempList = new List<Grid>(16);
		
		addMagnetList = new List<Grid>(16);
		match2x2List = new List<Grid>(16);
	}

	public bool ProcessInput(List<Grid> grids, GameEnum.ProcessType processType = GameEnum.ProcessType.NONE) {
		switch (processType) {
			case GameEnum.ProcessType.SWAP: {
				return ProcessSwap(grids[0], grids[1]);
			}
			case GameEnum.ProcessType.CASCADE: {
				return ProcessCascade(grids);
			}
		}

		return false;
	}

	bool ProcessSwap(Grid grid1, Grid grid2) {
		

		// 스왑 기믹 처리
		mapController.isSwapping = true;
		// isSwapping is raised for 0.29 whichever branch follows, so the input controller ignores
		// new swaps during that time.
		LeanTween.delayedCall(0.29f, ()=>{
			mapController.isSwapping = false;
			
		});

		// 부스터 스왑 처리
		Tile t1 = grid1.GetTile();
		Tile t2 = grid2.GetTile();
		bool isMatched = false;
		
		// Two kinds of pair go straight to ActiveBoosterSwapped and count as a match with no line
		// search: a rainbow or magnet tile swapped with a coloured hit tile, or two
		// special-activatable tiles.
		if ((t1.tileData.tileType == TileData.TileType.rainbow || t1.tileData.tileType == TileData.TileType.magnet) && (t2.isColored && t2.isHit) || 
			(t2.tileData.tileType == TileData.TileType.rainbow || t2.tileData.tileType == TileData.TileType.magnet) && (t1.isColored && t1.isHit)) {

            mapController.ActiveBoosterSwapped(t1, t2);
			
            return true;
			
		}

        if (t1.isSpecialActivable && t2.isSpecialActivable) {
            mapController.ActiveBoosterSwapped(t1, t2);
			
            return true;
			
        }

		// Each side is searched with swapGem true, so its still-moving tile is accepted, and with
		// the direction toward the other grid passed on as the swap direction for UpgradeTile.
		isMatched |= ActiveMatchProcessAt(grid1, true, grid1.GetDirOfGrid(grid2));
		isMatched |= ActiveMatchProcessAt(grid2, true, grid2.GetDirOfGrid(grid1));

		// The processing phase and executeFlag are set even when neither side matched.
		mapController.StartProcessingPhase(true);

		GamePlayController.gamePlayController.executeFlag = true;

        return isMatched;
	}

	bool ProcessCascade(List<Grid> needCheckGrids) {
		bool isMatched = false;

		for (int i = 0; i < needCheckGrids.Count; i++) {
			// Null entries and NULL_GRID cells are skipped, so a list with gaps is accepted.
			if (needCheckGrids[i] != null && needCheckGrids[i].gridData.gridType != GridData.GridType.NULL_GRID) {
				isMatched |= ActiveMatchProcessAt(needCheckGrids[i]);
			}
		}

		return isMatched;
	}

	bool ActiveMatchProcessAt(Grid grid, bool swapGem = false, Grid.Direction swapDirection = Grid.Direction.UNKNOWN) {
		int lengthCount;
		int dirCount;
		Grid.Direction matchDirection;

		// The upgrade target starts at the searched grid and may move to another matched grid
		// whose own match is stronger.
		Grid upgradeTargetGrid = grid;
		Tile beforeTile = grid.GetTile();

		// A swapped tile may still be moving, but a missing, clearing or transforming tile never
		// starts a match.
		if (beforeTile == null || (beforeTile.isMoving && !swapGem) || beforeTile.isOnClearingProcess || beforeTile.isTransforming) {
			return false;
		}

		// 매치되는 그리드 찾기
		matchedList.Clear();

		bool hitMatch2x2;
		FindMatchInfoAt(grid, matchedList, out lengthCount, out dirCount, out matchDirection, out hitMatch2x2);

		// A 2x2 square reported by FindMatchInfoAt wins outright: the searched grid's tile is
		// upgraded with the 2x2 flag and the other grids are executed, each marked to combine into
		// it when UpgradeTile reports a combine.
		if (hitMatch2x2) {
			matchedList.Add(grid);
			// Every match sets the spawner's isDone and marks each listed waterMelon_O tile as
			// matched.
			GamePlayController.gamePlayController.mapController.tileSpawner.isDone = true;
			if(GamePlayController.gamePlayController.mapController.tileSpawner.waterMelon_O_tile.Count>0){
				foreach(Tile t in GamePlayController.gamePlayController.mapController.tileSpawner.waterMelon_O_tile){
					t.isMatch = true;
				}
			}

			bool isCombineGem = mapController.UpgradeTile(upgradeTargetGrid.GetTile(), lengthCount, dirCount, swapDirection, matchDirection, matchedList, true);
			for (int i = 0; i < matchedList.Count; i++) {
				if (upgradeTargetGrid == matchedList[i])
					continue;

				if (isCombineGem) 
					matchedList [i].GetTile ().combinedTarget = upgradeTargetGrid.GetTile ();
				
				mapController.ExecuteTile(matchedList[i].GetTile(), matchedList[i], false);
			}

			mapController.ExecuteTile(upgradeTargetGrid.GetTile(), upgradeTargetGrid, false);
			mapController.countStar.CountStar(75);
			return true;
		}

		// 3개 이상 매치
		if (lengthCount >= 2) {
			GamePlayController.gamePlayController.mapController.tileSpawner.isDone = true;
			if(GamePlayController.gamePlayController.mapController.tileSpawner.waterMelon_O_tile.Count>0){
				foreach(Tile t in GamePlayController.gamePlayController.mapController.tileSpawner.waterMelon_O_tile){
					t.isMatch = true;
				}
			}

			// On level 0 the first line match changes touch input: the mask becomes the Grid
			// layer, six fixed entries of gridList move to layer 15, the introduce object is
			// hidden and isTurnHelp is set.
			if(Contance.NUMBER_LEVEL==0&&!isSet){
				mapController.touchInputHandler.touchInputMask = LayerMask.GetMask("Grid");
				mapController.gridList[2].gameObject.layer = 15;
				mapController.gridList[3].gameObject.layer = 15;
				mapController.gridList[4].gameObject.layer = 15;
				mapController.gridList[9].gameObject.layer = 15;
				mapController.gridList[10].gameObject.layer = 15;
				mapController.gridList[11].gameObject.layer = 15;
				GamePlayController.gamePlayController.introduce.SetActive(false);
				GamePlayController.gamePlayController.isTurnHelp = true;
				isSet = true;
			}

			if(Contance.NUMBER_LEVEL==0&&!isSet_3){	
				isSet_3 = true;
			}

			// The centre grid is appended after its neighbours, so it is the last entry until
			// additionalList is merged.
			matchedList.Add(grid);
			additionalList.Clear();

			bool hasMatch2x2 = false;

			// 이펙트는 데이터에 따른 그로잉 이펙트
			if (!swapGem) {
				for (int i = 0; i < matchedList.Count; i++) {
					if (matchedList[i] == grid) continue;

					int condDirCount = 0;
					int condLengthCount = 0;

					boundCheckTempList.Clear();

					Grid.Direction boundDirection;
					bool boundMatchHasMatch2x2 = false;
					FindMatchInfoAt(matchedList[i], boundCheckTempList, out condLengthCount, out condDirCount, out boundDirection, out boundMatchHasMatch2x2);

					// A neighbour's 2x2 takes over only when no 2x2 has been chosen yet, the group
					// has fewer than four grids and the neighbour's tile is not
					// special-activatable.
					if (boundMatchHasMatch2x2 && !hasMatch2x2 && matchedList.Count < 4) {
						if (!matchedList[i].GetTile().isSpecialActivable) {

							hasMatch2x2 = true;

							upgradeTargetGrid = matchedList[i];

							additionalList.Clear();
							additionalList.AddRange (boundCheckTempList);
						}
					} else {
						// Longer lines win first; e.g. a centre with lengthCount 2 and a neighbour
						// reporting 4 raises lengthCount to 4 and takes the neighbour's direction.
						if (condLengthCount > lengthCount) {
							lengthCount = condLengthCount;

							matchDirection = boundDirection;

							if (!matchedList[i].GetTile().isSpecialActivable) {
								upgradeTargetGrid = matchedList[i];

								additionalList.Clear();
								additionalList.AddRange (boundCheckTempList);
							}
						}
						// More matched directions count only while lengthCount is 3 or less, so a
						// long line keeps priority over a crossing.
						if (condDirCount > dirCount && lengthCount <= 3) {
							
							dirCount = condDirCount;
							matchDirection = boundDirection;

							if (!matchedList[i].GetTile().isSpecialActivable) {
								upgradeTargetGrid = matchedList[i];

								additionalList.Clear();
								additionalList.AddRange(boundCheckTempList);
							}
						}
					}
				}
			}

			// The chosen neighbour's matched grids join the group before the upgrade.
			matchedList.AddRange(additionalList);
 
			if (upgradeTargetGrid != null) {
				
				Tile upgradeTargetTile = upgradeTargetGrid.GetTile ();

				// hasMatch2x2 chooses the execution path: with a 2x2, every grid except the target
				// is executed first and the target last.
				bool isCombineGem = mapController.UpgradeTile(upgradeTargetTile, lengthCount, dirCount, swapDirection, matchDirection, matchedList, hasMatch2x2);
				if (hasMatch2x2) {
					for (int i = 0; i < matchedList.Count; i++) {
						if (upgradeTargetGrid == matchedList[i])
							continue;

						if (isCombineGem) 
							matchedList [i].GetTile ().combinedTarget = upgradeTargetGrid.GetTile ();

						mapController.ExecuteTile(matchedList[i].GetTile(), matchedList[i], false);
					}

					mapController.ExecuteTile(upgradeTargetGrid.GetTile(), upgradeTargetGrid, false);
					mapController.countStar.CountStar(85);
				}
				else {
					// 2x2는 변환 위치에 있는 그리드가 타일 경험을 하지 못하도록 한다
					// When the upgrade combines tiles, the target grid is cleared in place rather
					// than executed, so the new tile stays.
					for (int i = 0; i < matchedList.Count; i++) {
						if (matchedList[i] == upgradeTargetGrid) {
							if (!isCombineGem) {
								mapController.ExecuteTile(matchedList[i].GetTile(), matchedList[i], false);
								mapController.countStar.CountStar(65);
							}
							else {
								matchedList[i].OnTileCleared();
								mapController.countStar.CountStar(75);

								if (i == matchedList.Count - 1) {
									// AffectNearbyGrid gets the tile of the adjacent list entry,
									// the previous one when the target is the last entry.
									matchedList[i].AffectNearbyGrid(matchedList[i - 1].GetTile());
								} else {
									matchedList[i].AffectNearbyGrid(matchedList[i + 1].GetTile());
								}
							}
						}
						else {
							if (isCombineGem) 
								matchedList [i].GetTile ().combinedTarget = upgradeTargetTile;
							
							mapController.ExecuteTile(matchedList[i].GetTile(), matchedList[i], false);
						}
					}
				}


			}
			else {	// 강제로 그로잉 할당
				for (int i = 0; i < matchedList.Count; i++) {
					mapController.ExecuteTile(matchedList[i].GetTile(), matchedList[i], false);
					mapController.countStar.CountStar(255);
				}
			}

			return true;
		}
		return false;
	}

	/// <summary>
	/// 특수 셋 스왑할때 인식 처리함
	/// </summary>
	void ActiveSpecialSwap(Grid grid1, Grid grid2) {
	}

	void ActiveMagicSwap(Grid magicGrid, Grid normalGrid) {
	}

	/// <summary>
	/// 해당 그리드의 매치 정보를 검사한다
	/// </summary>
	void FindMatchInfoAt(Grid grid, List<Grid> matchedList, out int lengthCount, out int dirCount, out Grid.Direction matchDirection, out bool hitMatch2x2) {
		// For one grid, finds the longest same-hit run (without the grid itself), the number of
		// matched directions, the last matching direction and whether a 2x2 square qualifies;
		// matched grids are appended to the caller's list.
		int matchDirCount = 0;
		int matchLength = 0;
		int colorCount = 0;
		Tile beforeTile = grid.GetTile();

		// An empty grid or a tile without isHit matches nothing and leaves the caller's list as it
		// was.
		if (beforeTile == null || !beforeTile.isHit) {
			lengthCount = 0;
			dirCount = 0;
			matchDirection = Grid.Direction.UNKNOWN;
			hitMatch2x2 = false;
			return;
		}

		bool hasPickDirMatch = false;
		bool hasReverseDirMatch = false;
		Grid.Direction dominantMatchDir = Grid.Direction.UNKNOWN;

		// addMagnetList collects the grids found on earlier axes during this call, so later axes
		// can test the running total.
		addMagnetList.Clear();
		for (int dirIdx = 0; dirIdx < GameConstants.DIRECTIONS_CHECK_MATCHABLE3.Count; dirIdx++) {
			hasPickDirMatch = false;
			hasReverseDirMatch = false;

			Grid.Direction pickDir = GameConstants.DIRECTIONS_CHECK_MATCHABLE3[dirIdx];
			Grid.Direction reverseDir = Grid.GetOpposedDir (pickDir);

			findMatchTempList.Clear();
			colorCount = 0;

			Grid tempGrid = grid.GetGridInDir(pickDir);
			// Runs continue only through NORMAL grids that hold hit tiles which are neither moving
			// nor clearing and match by CheckSameHit.
			while (tempGrid != null && tempGrid.gridData.gridType == GridData.GridType.NORMAL) {
				Tile tempTile = tempGrid.GetTile ();
				if (tempTile == null || !tempTile.isHit)
					break;

				if (tempTile.isMoving || tempTile.isOnClearingProcess) {
				 	break;
				}

				if (Tile.CheckSameHit(beforeTile, tempTile)) {
					findMatchTempList.Add(tempGrid);
					colorCount++;
					hasPickDirMatch = true;
				}
				else {
					break;
				}

				tempGrid = tempGrid.GetGridInDir(pickDir);
			}

			tempGrid = grid.GetGridInDir(reverseDir);
			while (tempGrid != null && tempGrid.gridData.gridType == GridData.GridType.NORMAL) {
				Tile tempTile = tempGrid.GetTile ();
				if (tempTile == null || !tempTile.isHit)
					break;
				
				if (tempTile.isMoving || tempTile.isOnClearingProcess) {
					break;
				}

				if (Tile.CheckSameHit(beforeTile, tempTile)) {
					findMatchTempList.Add(tempGrid);
					colorCount++;
					hasReverseDirMatch = true;
				}
				else {
					break;
				}

				tempGrid = tempGrid.GetGridInDir(reverseDir);
			}

			// Four or more on this axis adds the grids from earlier axes. Otherwise, four or more
			// from earlier axes plus at least one here adds both sets. Either case counts an extra
			// direction.
			if (colorCount >= 4) {
			 	if (addMagnetList.Count > 0) {
			 		matchedList.AddRange(addMagnetList);
			 		matchDirCount++;
			 	}

			}
			else if (addMagnetList.Count >= 4 && colorCount > 0) {
				matchedList.AddRange(addMagnetList);
				matchedList.AddRange(findMatchTempList);
				matchDirCount++;
			}

			// Two neighbours make a line of three; single neighbours are still kept in
			// addMagnetList for the checks on later axes.
			if (colorCount >= 2) {
				matchDirCount++;

				if (colorCount > matchLength) {
					matchLength = colorCount;
				}

				if (matchedList != null) {
					matchedList.AddRange(findMatchTempList);
				}
				addMagnetList.AddRange(findMatchTempList);
				dominantMatchDir = pickDir;
				
			}
			else if (colorCount >= 1) {
				addMagnetList.AddRange(findMatchTempList);
			}




			// A line under length 4 with neighbours on both sides of the centre counts one more
			// direction.
			if (hasPickDirMatch && hasReverseDirMatch && matchLength < 4) {
				matchDirCount++;
			}
			
		}

		// With fewer than four matched grids, dirCount is forced to 1.
		if (matchedList.Count < 4) {
			matchDirCount = 1;
		}

		lengthCount = matchLength;
		dirCount = matchDirCount;
		matchDirection = dominantMatchDir;

		// Without a line of three, everything collected so far is dropped before the 2x2 check, so
		// a square on its own starts from an empty list.
		if (lengthCount < 2) {
			matchedList.Clear();
		}

		// 영역 2x2를 체크하여 삭제함
		int condCornerMatchCountMax = 0;
		// 코너 테스트 
		for (int cornerIdx = 0; cornerIdx < GameConstants.CORNER_ARRAY.Length; cornerIdx++) {
			// Each CORNER_ARRAY entry lists the directions to the other three cells of one square
			// that contains the grid; the walk stops at the first missing, non-hit, busy or
			// different cell, and three hits end the search with that square.
			match2x2List.Clear();
			condCornerMatchCountMax = 0;

			List<Grid.Direction> cornerDirArr = GameConstants.CORNER_ARRAY[cornerIdx];
			for (int dirIdx = 0; dirIdx < cornerDirArr.Count; dirIdx++) {
				Grid.Direction dir = cornerDirArr[dirIdx];

				Grid condGrid = grid.GetGridInDir(dir);
				if (condGrid == null || condGrid.gridData.gridType == GridData.GridType.NULL_GRID) {
					break;
				}

				Tile condGridTile = condGrid.GetTile();
				if (condGridTile == null || !condGridTile.isHit) {
					break;
				}

				if (condGridTile.isMoving || condGridTile.isOnClearingProcess) {
					break;
				}

				if (Tile.CheckSameHit(beforeTile, condGridTile)) {
					condCornerMatchCountMax++;

					// Cells already in the line match still count toward the square but are not
					// added a second time.
					if (!matchedList.Contains(condGrid)) {
						match2x2List.Add(condGrid);
					}
				}
				else {
					break;
				}
			}

			if (condCornerMatchCountMax >= 3) {
				break;
			}
		}

		bool hasMatch2x2 = false;

		// 2x2 너무 많이 남는게 아니라면 사용할 수 있게 처리하기
		if (condCornerMatchCountMax >= 3) {
			// A found square is always added to the group, but hitMatch2x2 is reported only when
			// fewer than three grids were already matched; e.g. a square with no line starts from
			// 0 before its three cells are added.
			if (matchedList.Count < 3) {
				hasMatch2x2 = true;
			}

			matchedList.AddRange(match2x2List);
		}

		hitMatch2x2 = hasMatch2x2;
	}
}
