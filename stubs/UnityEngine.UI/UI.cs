// Stand-in for the Unity engine's UI module (UnityEngine.UI), written for this project; it is NOT the
// real library. Only the members the game calls.
namespace UnityEngine.UI
{
	public class Button : Behaviour
	{
	}

	public class Text : Behaviour
	{
		public string text;
	}
}
