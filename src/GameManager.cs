/// <summary>
/// Static move limit, move count and spawn counter shared game-wide.
/// </summary>
public class GameManager
{
	public static LIMIT limitType = LIMIT.MOVES;
	public static int MOVE = 0;
	public static int SPAW_TIME = 0;
}
