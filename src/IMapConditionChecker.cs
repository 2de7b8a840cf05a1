/// <summary>
/// Board queries for available moves, hit tests and swaps; MapController reshuffles when neither of
/// its two checkers finds a move.
/// </summary>
public interface IMapConditionChecker
{
	bool CheckAvailableMove();
	bool CheckHitInGrid(Grid grid);
	bool CheckSwappable(Grid grid1, Grid grid2);
	bool CheckSwapExecutable(Grid grid1, Grid grid2);
}
