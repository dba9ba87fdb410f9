/*
 * Spawns a step object and plays a sound each time the hen's Spine animation fires the event named
 * by stepEvent, unless gameplay is paused. Each step appears at this transform, rotated to its z
 * angle plus a random jitter of up to 10 degrees either way.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class StepSpawner : MonoBehaviour
{

    [SerializeField]
    private SkeletonAnimation henSpine;
    [SerializeField]
    private GameObject stepPrefab;
    [SerializeField]
    private AudioSource stepSound;
    [SerializeField]
    private string stepEvent;

    private void Start() {
        henSpine.AnimationState.Event += HandleEvent;
    }

    private void HandleEvent(TrackEntry trackEntry, Spine.Event e) {
        if(e.Data.Name == stepEvent && !BaseSceneManager<Gameplay>.Instance.IsPaused()) {
            Instantiate(stepPrefab, transform.position, Quaternion.Euler(0f, 0f, transform.rotation.eulerAngles.z + Random.Range(-10f, 10f)));
            stepSound.Play();
        }
    }
}
