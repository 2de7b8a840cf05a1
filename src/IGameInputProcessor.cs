/*
 * Contract for resolving matches on the grids; MapController keeps processing while a CASCADE call
 * returns true.
 */
using System.Collections.Generic;

public interface IGameInputProcessor
{
	bool ProcessInput(List<Grid> grids, GameEnum.ProcessType processType = GameEnum.ProcessType.NONE);
}
