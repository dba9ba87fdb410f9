/*
 * Starts every child Spine animation's looping "animation" at a random time within its first
 * second, so the flames don't play in step; Update(0) applies that time at once.
 */
using UnityEngine;
using Spine.Unity;

public class Fire : MonoBehaviour {

	void OnEnable ()
    {
        SkeletonAnimation[] fras = GetComponentsInChildren<SkeletonAnimation>();

        foreach(var fra in fras)
        {
            fra.Initialize(false);
            var track = fra.AnimationState.SetAnimation(0, "animation", true);
            track.TrackTime = Random.Range(0.0f, 1.0f);
            fra.Update(0.0f); // Force refreshing track
        }
	}
}
