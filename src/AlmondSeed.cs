/*
 * Almond seed shown through a Spine skeleton, with the skin chosen by seed type and the animation
 * by seed state. It starts in Hull; KickHull plays a sound and moves it to Default, Explode moves
 * it to Eaten, and both redraw through UpdateVisual. TakeSeed hides the worm, stops its coroutine
 * and hands the body object to the caller.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class AlmondSeed : Seed
{
    [SerializeField] private SkeletonAnimation body;

    [SerializeField] private AudioSource explodeSound;

    private void Awake()
    {
        seedState = SeedState.Hull;
    }

    public override void UpdateVisual()
    {
        body.Initialize(false);

        switch (seedType)
        {
            case SeedType.Bomb:
                body.Skeleton.SetSkin("tnt");
                break;
            case SeedType.Bad:
                body.Skeleton.SetSkin("bad");
                break;
            case SeedType.Color:
                body.Skeleton.SetSkin("color");
                break;
            case SeedType.Fire:
                body.Skeleton.SetSkin("aim");
                break;
            case SeedType.Freeze:
                body.Skeleton.SetSkin("ice");
                break;
            case SeedType.UFO:
                body.Skeleton.SetSkin("space");
                break;
            default:
                // Covers Good seeds and any type not listed above.
                body.skeleton.SetSkin("normal");
                break;
        }


        // The worm is hidden on every redraw, whatever the state.
        worm.gameObject.SetActive(false);

        if (seedState == SeedState.Default)
        {
            // Skipped when already exploding or open, so repeated redraws do not replay the burst;
            // explode plays once and then open loops.
            if(body.AnimationName != "open" && body.AnimationName != "explode")
            {
                
                body.AnimationState.SetAnimation(0, "explode", false);
                body.AnimationState.AddAnimation(0, "open", true, 0.0f);
            }
        }
        else if (seedState == SeedState.Hull)
        {
            body.AnimationState.SetAnimation(0, "closed", true);
        }
        else if (seedState == SeedState.Eaten)
        {
            body.AnimationState.SetAnimation(0, "empty", true);
        }
    }

    public override GameObject TakeSeed()
    {
        worm.gameObject.SetActive(false);

        if (wormCoroutine != null) StopCoroutine(wormCoroutine);

        return body.gameObject;
    }

    public override void KickHull()
    {
        explodeSound.Play();
        seedState = SeedState.Default;
        UpdateVisual();
    }

    public override float GetRadius()
    {
        // Fixed value, independent of the seed's scale.
        return 0.5f;
    }

    public void Explode()
    {
        seedState = SeedState.Eaten;
        worm.gameObject.SetActive(false);
        if (wormCoroutine != null) StopCoroutine(wormCoroutine);
        UpdateVisual();
    }

}
