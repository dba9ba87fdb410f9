/*
 * Each time it is enabled, restarts every sign with a one-shot "appear" animation followed by a
 * looping "idle".
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;

public class UpdateScreen : MonoBehaviour
{
    [SerializeField]
    private List<SkeletonGraphic> signs;

    private void OnEnable() {
        foreach(SkeletonGraphic sign in signs) {
            sign.Initialize(false);
            sign.AnimationState.SetAnimation(0, "appear", false);
            sign.AnimationState.AddAnimation(0, "idle", true, 0f);
        }
    }
}
