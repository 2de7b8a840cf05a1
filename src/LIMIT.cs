/// <summary>
/// Kind of level limit: a count of moves or a time limit.
/// </summary>
public enum LIMIT
{
	MOVES, TIME
}
