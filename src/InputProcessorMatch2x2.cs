/*
 * Input processor for 2x2 mode. ProcessInput sends a SWAP to ProcessSwap with the first two grids
 * and a CASCADE to ProcessCascade, and returns false for any other type. ProcessCascade ORs
 * together the result of ActiveMatchProcessAt for each grid whose gem matching is enabled.
 * FindMatchInfoAt scans straight runs of same-coloured tiles through one grid and reports the
 * longest run, the number of matched axes and the last matched direction, reusing lists that are
 * allocated once per processor.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputProcessorMatch2x2 : IGameInputProcessor {

	// 맵 컨트롤러
	MapController mapController;

	List<Grid> matchedList;
	List<Grid> additionalList;
	List<Grid> boundCheckTempList;
	List<Grid> findMatchTempList;

	public InputProcessorMatch2x2(MapController mapControl) {
		mapController = mapControl;

		// The four lists are allocated once with capacity 16 and kept for the processor's
		// lifetime.
		matchedList = new List<Grid>(16);
		additionalList = new List<Grid>(16);
		boundCheckTempList = new List<Grid>(16);
		findMatchTempList = new List<Grid>(16);
	}

	public bool ProcessInput(List<Grid> grids, GameEnum.ProcessType processType = GameEnum.ProcessType.NONE) {
		switch (processType) {
			case GameEnum.ProcessType.SWAP: {
				// A SWAP needs at least two entries in grids, or indexing grids[1] throws.
				return ProcessSwap(grids[0], grids[1]);
			}
			case GameEnum.ProcessType.CASCADE: {
				return ProcessCascade(grids);
			}
		}

		return false;
	}

	bool ProcessSwap(Grid grid1, Grid grid2) {
		bool isMatched = false;

		return isMatched;
	}

	bool ProcessCascade(List<Grid> needCheckGrids) {
		bool isMatched = false;

		for (int i = 0; i < needCheckGrids.Count; i++) {
			if (needCheckGrids[i].isGemMatchEnabled) {
				// The loop does not stop at the first match, so every listed grid is checked.
				isMatched |= ActiveMatchProcessAt(needCheckGrids[i]);
			}
		}

		return isMatched;
	}

	bool ActiveMatchProcessAt(Grid grid, bool swapGem = false, Grid.Direction swapDirection = Grid.Direction.UNKNOWN) {
		return false;
	}

	void ActiveSpecialSwap(Grid grid1, Grid grid2) {
	}

	void ActiveMagicSwap(Grid magicGrid, Grid normalGrid) {
	}

	/// <summary>
	/// 해당 그리드의 매치 정보를 검사한다
	/// </summary>
	void FindMatchInfoAt(Grid grid, List<Grid> matchedList, out int lengthCount, out int dirCount, out Grid.Direction matchDirection) {

		// The starting grid's tile is the colour reference; the starting grid itself is never
		// added to matchedList, only its neighbours are.
		Tile beforeTile = grid.GetTile();
		int count = 0;

		// 매치된 방향 자체 개수
		int matchDirCount = 0;
		// 매치된 방향의 가장 긴 개수
		int matchLength = 0;
		Grid.Direction dominantMatchDir = Grid.Direction.UNKNOWN;

		// Each entry of DIRECTIONS_CHECK_MATCHABLE3 is one axis: the scan walks pickDir and then
		// its opposite, so count is the number of matching neighbours on that line, not counting
		// the centre.
		for (int dirIdx = 0; dirIdx < GameConstants.DIRECTIONS_CHECK_MATCHABLE3.Count; dirIdx++) {

			// 중간에 그런그리드 혹은 비어있거나 움직이는 타일인지 검사
			Grid.Direction pickDir = GameConstants.DIRECTIONS_CHECK_MATCHABLE3[dirIdx];
			Grid.Direction reverseDir = Grid.GetOpposedDir(pickDir);

			findMatchTempList.Clear();
			count = 0;

            Grid nearGrid1 = grid.GetGridInDir(pickDir);
			while (nearGrid1 != null) {
				// A run stops at the first grid that is not a match-enabled gem container, is
				// empty, holds a moving or clearing tile, or has a different colour.
				if (nearGrid1.isGemContainer && nearGrid1.isGemMatchEnabled) {
					Tile checkTile1 = nearGrid1.GetTile ();
					if (checkTile1 == null || checkTile1.isMoving || checkTile1.isOnClearingProcess) {
						break;
					}
					if (Tile.CheckSameColor(beforeTile, checkTile1)) {
						findMatchTempList.Add(nearGrid1);
						count += 1;
					}
					else {
						break;
					}
				}
				else {
					break;
				}
                nearGrid1 = nearGrid1.GetGridInDir(pickDir);
			}

            Grid nearGrid2 = grid.GetGridInDir(reverseDir);
			while (nearGrid2 != null) {
				if (nearGrid2.isGemContainer && nearGrid2.isGemMatchEnabled) {
					Tile checkTile2 = nearGrid2.GetTile ();
					if (checkTile2 == null || checkTile2.isMoving || checkTile2.isOnClearingProcess) {
						break;
					}

					if (Tile.CheckSameColor(beforeTile, checkTile2)) {
						findMatchTempList.Add(nearGrid2);
						count += 1;
					}
					else {
						break;
					}
				}
				else {
					break;
				}
                nearGrid2 = nearGrid2.GetGridInDir(reverseDir);
			}

			// count >= 2 means at least three in a row with the centre; e.g. two same-coloured
			// grids on one side and none on the other give count 2, so matchLength becomes 2 and
			// dirCount 1.
			if (count >= 2) {
				matchDirCount++;

				if (count > matchLength) {
					matchLength = count;
				}

				if (matchedList != null) {
					matchedList.AddRange(findMatchTempList);
				}

				// When both axes match, the reported direction is the one that comes later in
				// DIRECTIONS_CHECK_MATCHABLE3.
				dominantMatchDir = pickDir;
			}
		}

		lengthCount = matchLength;
		dirCount = matchDirCount;
		matchDirection = dominantMatchDir;
	}
}
