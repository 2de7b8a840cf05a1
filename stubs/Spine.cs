// Stand-in for the Spine runtime for Unity (Spine.Unity), written for this project; it is NOT the
// real library. A skeleton only records which animation it plays.
namespace Spine.Unity
{
	public class SkeletonAnimation : UnityEngine.MonoBehaviour
	{
		public string AnimationName;
		public string PlayingAnimation;

		// Starts the named animation (called by the loop, and again by the game to switch).
		public void Awake() { PlayingAnimation = AnimationName; }
	}
}
