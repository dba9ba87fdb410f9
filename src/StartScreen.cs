/*
 * Drives the main menu screen. On enable it shows the level number, poses the bird preview in the
 * current skin with an idle animation chosen by weapon type, plays the button intro, starts a
 * once-a-second daily-bonus poll, and hooks the logo's Spine events so a "shot" event plays a
 * sound. Button methods play the click sound and forward to the Gameplay scene manager or
 * OnlineManager. Escape opens a quit confirmation.
 */
using UnityEngine;
using Spine.Unity;
using Spine.Unity.Modules.AttachmentTools;
using Spine;
using System.Collections;

public class StartScreen : MonoBehaviour
{
	[SerializeField]
	private UnityEngine.UI.Text level;
	[SerializeField]
	private SkeletonGraphic bird;
	[SerializeField]
	private SkeletonGraphic birdButton;
	[SerializeField]
	private SkeletonGraphic logo;
	[SerializeField]
	private AudioSource click;
	[SerializeField]
	private AudioSource shot;
	[SerializeField]
	private SkeletonGraphic dailyBonus;
	private bool dailyBonusActive;


    void OnEnable() {
        // The level number is stored from zero, so level index 0 is displayed as "LEVEL: 1".
        level.text = "LEVEL: " + (BaseSceneManager<Gameplay>.Instance.GetLevelNumber() + 1).ToString();
        bird.Clear();
        bird.Initialize(false);
        bird.Skeleton.SetSkin(BaseGameManager<SkinManager>.GetInstance().GetCurrentSkinName());
        if(BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_Rifle) {
            bird.AnimationState.SetAnimation(0, "idle_ak47", true);
        } else if(BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_Pistol) {
            bird.AnimationState.SetAnimation(0, "idle_glock", true);
        } else if(BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_ShotGun) {
            bird.AnimationState.SetAnimation(0, "idle_shotgun", true);
        } else if(BaseGameManager<SkinManager>.GetInstance().GetCurrentWeaponType() == SkinManager.WeaponType.WT_Knife) {
            bird.AnimationState.SetAnimation(0, "idle_knife", true);
        } else {
            // Random.Range on ints excludes the maximum, so this picks "idle1" or "idle2".
            bird.AnimationState.SetAnimation(0, "idle" + Random.Range(1, 3).ToString(), true);
        }
        birdButton.Initialize(false);
        birdButton.AnimationState.SetAnimation(0, "birds_appear", false);
        // The looping idle is queued to follow the one-shot "birds_appear".
        birdButton.AnimationState.AddAnimation(0, "birds_idle", true, 0f);
        StartCoroutine(DailyBonusCoroutine());
        // Removing the handler before adding it keeps repeated enables from stacking duplicate
        // handlers, which would play the sound more than once per event.
        logo.AnimationState.Event -= HandleEvent;
        logo.AnimationState.Event += HandleEvent;
    }

    private void HandleEvent(TrackEntry trackEntry, Spine.Event e) {
        if(e.Data.Name == "shot") {
            shot.Play();
        }
    }

    private void ChangeClothes() {
        Skeleton skeleton = bird.Skeleton;
        Skin newSkin = new Skin("custom skin");
        Skin baseSkin = skeleton.Data.FindSkin("pigeon");
        int slotIndex = skeleton.FindSlotIndex("body");
        Attachment clonedAttachment = baseSkin.GetAttachment(slotIndex, "body").GetClone(true);
        clonedAttachment.SetRegion(bird.SkeletonDataAsset.GetAtlasArray()[0].FindRegion("body_army2"), true);
        newSkin.SetAttachment(slotIndex, "body", clonedAttachment);
        bird.Skeleton.SetSkin(newSkin);
    }


    /// <summary>
    /// Unity stops coroutines when the GameObject is deactivated, so each enable starts a fresh
    /// poll. dailyBonusActive makes the animation switch only when the reward state changes, not on
    /// every one-second check.
    /// </summary>
    private IEnumerator DailyBonusCoroutine() {
        dailyBonus.Initialize(false);
        while(true) {
            if(BaseGameManager<OnlineManager>.GetInstance().GetRewardSize() > 0) {
                if(!dailyBonusActive) {
                    dailyBonus.AnimationState.SetAnimation(0, "daily_bonus_active", true);
                    dailyBonusActive = true;
                }
            } else {
                if(dailyBonusActive) {
                    dailyBonus.AnimationState.SetAnimation(0, "daily_bonus", true);
                    dailyBonusActive = false;
                }
            }
            yield return new WaitForSeconds(1f);
        }
    }

    private void Update() {
        if(Input.GetKeyDown(KeyCode.Escape)) {
            click.Play();
            ShowCloseDialogAndroid();
        }
    }

    public void Play() {
        click.Play();
        BaseSceneManager<Gameplay>.Instance.Play();
    }

    public void OpenSkins() {
        click.Play();
        BaseSceneManager<Gameplay>.Instance.OpenSkins();
    }

    public void OpenLevels() {
        click.Play();
        BaseSceneManager<Gameplay>.Instance.OpenLevels();
    }

    public void OpenSettings() {
        click.Play();
        BaseSceneManager<Gameplay>.Instance.OpenSettings();
    }

    public void OpenModes() {
        click.Play();
        BaseSceneManager<Gameplay>.Instance.OpenModes();
    }

    public void OpenDailyBonus() {
        click.Play();
        BaseSceneManager<Gameplay>.Instance.OpenDailyBonus();
    }

    public void CloseUpdate() {
        click.Play();
        BaseSceneManager<Gameplay>.Instance.CloseUpdate();
    }

    public void ShowLeaderboards() {
        click.Play();
        BaseGameManager<OnlineManager>.GetInstance().ShowLeaderboards();
    }

    public void ShowAchievements() {
        click.Play();
        BaseGameManager<OnlineManager>.GetInstance().ShowAchievements();
    }

    /// <summary>
    /// Only the YES action quits the application; dismissing the dialog does nothing.
    /// </summary>
    public void ShowCloseDialogAndroid() {
        MNPopup popup = new MNPopup("Pigeon Pop", "Quit game?");
        popup.AddAction("YES", () => {
            Application.Quit();
        });
        popup.AddDismissListener(() => {
            /* msg closed */
        });
        
        popup.Show();
    }
}
