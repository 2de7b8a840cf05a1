/// <summary>
/// Groups the input-phase and processing-kind enums as nested types.
/// </summary>
public class GameEnum
{
	public enum InputState
	{
		BEGIN, MOVE, END
	}

	public enum ProcessType
	{
		NONE, SWAP, CASCADE
	}
}
