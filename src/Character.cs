/*
 * Switches a Spine skeleton to the animation named after the chosen state, then reruns the
 * component's Awake.
 */
using UnityEngine;
using Spine;

public class Character:MonoBehaviour {
    public enum State
    {
        normal,
        eating,
        walking
    }
    public Spine.Unity.SkeletonAnimation skeletonAnimation;
    public State state = State.normal;
    public void SetState(State _state){
        state = _state;
        skeletonAnimation.AnimationName = state.ToString();
        skeletonAnimation.Awake();
    
    }
}
