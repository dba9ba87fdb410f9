/*
 * Drives the player character's Spine skeleton. It picks attack, fail and run animations, plus the
 * matching shot sounds, from the weapon type SkinManager currently reports, and it plays cough and
 * fail sounds when the skeleton fires named events. While gameplay is unpaused and the object has
 * a parent, Update eases its local position and z rotation back to zero at fixed rates.
 * SetTrailActive turns on a trail camera and a coroutine that steps through render textures and
 * particle systems, and it triples music pitch and animation speed until it is turned off. Run
 * animation names come from GetRunAnimationString, which also checks the current level's fruit
 * type.
 */
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Hen : BaseSceneManager<Hen>
{
    [SerializeField]
    private SkeletonAnimation body;

    [SerializeField]
    private Transform beakTarget;

    [SerializeField]
    private List<ParticleSystem> trailParticles;

    [SerializeField]
    private List<RenderTexture> henPhotos;

    [SerializeField]
    private Camera trailCamera;

    [SerializeField]
    private GameObject fog;

    [SerializeField]
    private AudioSource AK47Sound;

    [SerializeField]
    private AudioSource glockSound;

    [SerializeField]
    private AudioSource shotgunSound;

    [SerializeField]
    private List<AudioSource> coughSounds;

    [SerializeField]
    private AudioSource failSound;

    [SerializeField]
    private ParticleSystem badPshik;

    public Vector3 correction;

    public ParticleSystem dust;

    private int trailCounter;

    private Coroutine trailCoroutine;

    private void Start()
    {
        // The subscription is made in Start, so skeleton events reach HandleEvent only after Start
        // has run. Nothing shown removes the handler.
        body.AnimationState.Event += HandleEvent;

    }

    private void HandleEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name == "couch")
        {
            // Random.Range with int bounds excludes the upper bound, so any index from 0 to
            // Count-1 can be picked. An empty list would throw here.
            coughSounds[UnityEngine.Random.Range(0, coughSounds.Count)].Play();
        }
        else if (e.Data.Name == "fail")
        {
            failSound.Play();
        }
    }

    private void Update()
    {
        // Easing runs only while parented, because it works in local space relative to the holder.
        if (!BaseSceneManager<Gameplay>.Instance.IsPaused() && transform.parent != null)
        {
            if (transform.localPosition != Vector3.zero)
            {
                // Moves toward the origin at 5 units per second. At 60 fps diff is about 0.083, so
                // an offset of 0.5 takes about six frames.
                float diff = Time.deltaTime * 5.0f;
                // Snaps to zero once the remaining distance is shorter than one step, so the hen
                // never overshoots and jitters around the origin.
                if (transform.localPosition.magnitude < diff)
                {
                    transform.localPosition = Vector3.zero;
                }

                else
                {
                    transform.localPosition -= transform.localPosition.normalized * diff;
                }
            }

            // DeltaAngle gives the signed shortest turn from the current z to 0. For example, z =
            // 350 gives 10, so the angle keeps increasing toward 360.
            float zRot = Mathf.DeltaAngle(transform.localRotation.eulerAngles.z, 0.0f);

            if (zRot != 0.0f)
            {
                // The turn rate is 180 degrees per second.
                float diff = Time.deltaTime * 180.0f;
                if (Mathf.Abs(zRot) < diff)
                {
                    transform.localRotation = Quaternion.identity;
                }
                else
                {
                    // Adding sign times diff to the raw euler z turns the shorter way. For z = 30,
                    // DeltaAngle returns -30, so z becomes 30 - diff.
                    transform.localRotation = Quaternion.Euler(0.0f, 0.0f, transform.localRotation.eulerAngles.z + Mathf.Sign(zRot) * diff);
                }
            }
        }
    }

    public void Attack()
    {
        // Gun attacks replace track 0 and play a shot. The knife and default cases use track 1 and
        // queue the run loop afterward.
        if (BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_Rifle)
        {
            body.AnimationState.SetAnimation(0, "run_ak47_attack", false);

            AK47Sound.Play();
        }
        else if (BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_Pistol)
        {
            body.AnimationState.SetAnimation(0, "run_glock_attack", false);

            glockSound.Play();
        }
        else if (BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_ShotGun)
        {
            body.AnimationState.SetAnimation(0, "run_shotgun_attack", false);

            shotgunSound.Play();
        }
        else if (BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_Knife)
        {
            body.AnimationState.SetAnimation(1, "run_knife_attack", false);
            // The looping run is queued with delay 0, so the hen resumes running for its current
            // weapon as soon as the one-shot ends.
            body.AnimationState.AddAnimation(1, GetRunAnimationString(), true, 0);
        }
        else
        {
            body.AnimationState.SetAnimation(1, "jump", false);
            body.AnimationState.AddAnimation(1, GetRunAnimationString(), true, 0);
        }
        // Update(0) applies the new animation state to the skeleton at once instead of waiting for
        // the next tick.
        body.Update(0);
    }

    /// <summary>
    /// Same as Attack, except that the default branch plays "jump_empty".
    /// </summary>
    public void TakeWorn()
    {
        if (BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_Rifle)
        {
            body.AnimationState.SetAnimation(0, "run_ak47_attack", false);

            AK47Sound.Play();
        }
        else if (BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_Pistol)
        {
            body.AnimationState.SetAnimation(0, "run_glock_attack", false);

            glockSound.Play();
        }
        else if (BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_ShotGun)
        {
            body.AnimationState.SetAnimation(0, "run_shotgun_attack", false);

            shotgunSound.Play();
        }
        else if (BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_Knife)
        {
            body.AnimationState.SetAnimation(1, "run_knife_attack", false);
            body.AnimationState.AddAnimation(1, GetRunAnimationString(), true, 0);
        }
        else
        {
            body.AnimationState.SetAnimation(1, "jump_empty", false);
            body.AnimationState.AddAnimation(1, GetRunAnimationString(), true, 0);
        }
        body.Update(0);
    }

    /// <summary>
    /// Unlike Attack, no run animation is queued after the fail clip. The default case plays
    /// "jump_fly".
    /// </summary>
    public void FailFly()
    {
        if (BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_Rifle)
        {
            AK47Sound.Play();
            body.AnimationState.SetAnimation(1, "run_ak47_fail", false);
        }
        else if (BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_Pistol)
        {
            glockSound.Play();
            body.AnimationState.SetAnimation(1, "run_glock_fail", false);
        }
        else if (BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_ShotGun)
        {
            shotgunSound.Play();
            body.AnimationState.SetAnimation(1, "run_shotgun_fail", false);
        }
        else if (BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_Knife)
        {
            body.AnimationState.SetAnimation(1, "run_knife_fail", false);
        }
        else
        {
            body.AnimationState.SetAnimation(1, "jump_fly", false);
        }
        body.Update(0);
    }

    public void Run()
    {
        // Replaces track 1 with the looping run for the current weapon and fruit.
        body.AnimationState.SetAnimation(1, GetRunAnimationString(), true);
        body.Update(0);
    }

    /// <summary>
    /// Same clips as FailFly for weapons. Only the default clip "jump_fail" and the order of sound
    /// and animation differ.
    /// </summary>
    public void Fail()
    {
        if (BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_Rifle)
        {
            body.AnimationState.SetAnimation(1, "run_ak47_fail", false);
            AK47Sound.Play();
        }
        else if (BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_Pistol)
        {
            body.AnimationState.SetAnimation(1, "run_glock_fail", false);
            glockSound.Play();
        }
        else if (BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_ShotGun)
        {
            body.AnimationState.SetAnimation(1, "run_shotgun_fail", false);
            shotgunSound.Play();
        }
        else if (BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_Knife)
        {
            body.AnimationState.SetAnimation(1, "run_knife_fail", false);
        }
        else
        {
            body.AnimationState.SetAnimation(1, "jump_fail", false);
        }
        body.Update(0);
    }

    public void SetSkin(string skinName)
    {
        body.Skeleton.SetSkin(skinName);
    }

    /// <summary>
    /// Toggling on starts the trail loop and speeds up music and animation threefold. Toggling off
    /// stops that loop and restores both to 1.
    /// </summary>
    public void SetTrailActive(bool active)
    {
        trailCamera.gameObject.SetActive(active);
        if (active)
        {
            trailCoroutine = StartCoroutine(TrailCoroutine());
            BaseGameManager<MusicManager>.GetInstance().SetPitch(3.0f);
            body.timeScale = 3.0f;
        }
        else
        {
            // Stops the coroutine stored by the last activation. trailCounter is not reset, so the
            // next activation continues from the index where this one stopped.
            StopCoroutine(trailCoroutine);

            BaseGameManager<MusicManager>.GetInstance().SetPitch(1.0f);
            body.timeScale = 1.0f;

        }
    }

    /// <summary>
    /// One index selects both the camera's render texture and the particle system, so henPhotos
    /// needs at least as many entries as trailParticles.
    /// </summary>
    private IEnumerator TrailCoroutine()
    {
        while (true)
        {
            trailCamera.targetTexture = henPhotos[trailCounter];
            trailParticles[trailCounter].Play();

            trailCounter++;
            // Wraps after the last particle system. With four systems, the counter runs 0, 1, 2,
            // 3, 0.
            if (trailCounter > trailParticles.Count - 1)
            {
                trailCounter = 0;
            }

            // The wait uses real time, so the 0.05 s interval is unaffected by Time.timeScale.
            yield return new WaitForSecondsRealtime(0.05f);
        }
        
    }
    
    private string GetRunAnimationString()
    {

        if (BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_Rifle)
        {
            return "run_ak47";

        }
        else if (BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_Pistol)
        {
            return "run_glock";
        }
        else if (BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_ShotGun)
        {
            return "run_shotgun";
        }
        else if (BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_Knife)
        {
            return "run_knife";
        }
        else
        {
            // The fruit type matters only in the default weapon case. Watermelon levels get
            // "run_water", and every other fruit gets "run".
            if (BaseSceneManager<Gameplay>.Instance.GetCurrentLevel().GetFruitType() == Level.FruitType.Watermelon)
            {
                return "run_water";
            }

            return "run";
        }
       
    }

    public void SetFogEnabled(bool isOn)
    {
        fog.SetActive(isOn);
    }

    public void BadPshik()
    {
        badPshik.Play();
    }

}
