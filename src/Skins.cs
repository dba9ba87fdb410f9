/*
 * Runs a vertically scrolling skin-selection panel. On enable it poses and tints each skin's
 * preview and fills in its coin price or videos-left label. Update then scrolls the holder from
 * pointer drags, with clamping and friction. A tap selects an unlocked skin, buys a skin with
 * coins, or plays a rewarded video that counts toward a video-unlocked skin. Any completed unlock
 * runs NewSkinCoroutine, which flies a reveal in, waits for a tap, re-poses the list and plays a
 * page transition. OnPointerDown resets isPointerMoved, so a drag suppresses the OnSkinClicked
 * call that ends it.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using System.Collections;

public class Skins : MonoBehaviour
{
	[SerializeField]
	private RectTransform skinHolder;
	/// <summary>
	/// Lowest scroll y used when a rewarded video is ready (minScrollVideo) or not
	/// (minScrollNoVideo); OnEnable copies one of them into minScroll.
	/// </summary>
	[SerializeField]
	private float minScrollNoVideo;
	[SerializeField]
	private float minScrollVideo;
	/// <summary>
	/// Upper clamp for the scroll y in Update; the clamps assume maxScroll is at least minScroll.
	/// </summary>
	[SerializeField]
	private float maxScroll;
	/// <summary>
	/// Indexed by skin number from 0 to SkinManager.skinsCount - 1, the same as priceHolders and
	/// yellowBacks, so all three lists need at least that many entries.
	/// </summary>
	[SerializeField]
	private List<GameObject> birdHolders;
	[SerializeField]
	private List<GameObject> priceHolders;
	[SerializeField]
	private List<GameObject> yellowBacks;
	[SerializeField]
	private AudioSource click;
	private bool isPointerDown;
	/// <summary>
	/// Set by any nonzero vertical pointer movement during a press and cleared only by the next
	/// OnPointerDown; while it is true, OnSkinClicked ignores taps.
	/// </summary>
	private bool isPointerMoved;
	private Vector3 previousPointerPosition;
	/// <summary>
	/// Scroll velocity along y, in units per second; it is overwritten while the pointer is down
	/// and decays by friction after release.
	/// </summary>
	private float currentSkinsSpeed;
	private Vector2 currentSkinsPosition;
	private float minScroll;
	
	[SerializeField]
	private GameObject newSkinScreen;
	[SerializeField]
	private Animator newSkinAnimator;
	[SerializeField]
	private SkeletonGraphic newSkinSkeleton;
	[SerializeField]
	private SkeletonGraphic transition;
	[SerializeField]
	private AudioSource tear;
	[SerializeField]
	private AudioSource magic;
	[SerializeField]
	private SkeletonGraphic rays;

    /// <summary>
    /// Poses every preview from two pieces of data: its weapon type chooses the idle animation, and
    /// whether it is the current skin chooses the fallback animation, scale and offset.
    /// </summary>
    private void OnEnable() {
        for(int i = 0; i < SkinManager.skinsCount; ++i) {
            birdHolders[i].GetComponentInChildren<SkeletonGraphic>().Initialize(false);
            // The current skin is shown larger (0.7 against 0.6) and raised 30 units, with
            // "dance2" instead of "shop" when it has no matching weapon.
            if(i == BaseGameManager<SkinManager>.GetInstance().GetCurrentSkin()) {
                if(BaseGameManager<SkinManager>.GetInstance().GetWeaponType(i) == SkinManager.WeaponType.WT_Knife) {
                    birdHolders[i].GetComponentInChildren<SkeletonGraphic>().AnimationState.SetAnimation(0, "idle_knife", true);
                } else if(BaseGameManager<SkinManager>.GetInstance().GetWeaponType(i) == SkinManager.WeaponType.WT_Pistol) {
                    birdHolders[i].GetComponentInChildren<SkeletonGraphic>().AnimationState.SetAnimation(0, "idle_glock", true);
                } else if(BaseGameManager<SkinManager>.GetInstance().GetWeaponType(i) == SkinManager.WeaponType.WT_ShotGun) {
                    birdHolders[i].GetComponentInChildren<SkeletonGraphic>().AnimationState.SetAnimation(0, "idle_shotgun", true);
                } else if(BaseGameManager<SkinManager>.GetInstance().GetWeaponType(i) == SkinManager.WeaponType.WT_Rifle) {
                    birdHolders[i].GetComponentInChildren<SkeletonGraphic>().AnimationState.SetAnimation(0, "idle_ak47", true);
                } else {
                    birdHolders[i].GetComponentInChildren<SkeletonGraphic>().AnimationState.SetAnimation(0, "dance2", true);
                }
                birdHolders[i].GetComponentInChildren<SkeletonGraphic>().transform.localScale = Vector3.one * 0.7f;
                birdHolders[i].GetComponentInChildren<SkeletonGraphic>().GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 30f);
            } else {
                if(BaseGameManager<SkinManager>.GetInstance().GetWeaponType(i) == SkinManager.WeaponType.WT_Knife) {
                    birdHolders[i].GetComponentInChildren<SkeletonGraphic>().AnimationState.SetAnimation(0, "idle_knife", true);
                } else if(BaseGameManager<SkinManager>.GetInstance().GetWeaponType(i) == SkinManager.WeaponType.WT_Pistol) {
                    birdHolders[i].GetComponentInChildren<SkeletonGraphic>().AnimationState.SetAnimation(0, "idle_glock", true);
                } else if(BaseGameManager<SkinManager>.GetInstance().GetWeaponType(i) == SkinManager.WeaponType.WT_ShotGun) {
                    birdHolders[i].GetComponentInChildren<SkeletonGraphic>().AnimationState.SetAnimation(0, "idle_shotgun", true);
                } else if(BaseGameManager<SkinManager>.GetInstance().GetWeaponType(i) == SkinManager.WeaponType.WT_Rifle) {
                    birdHolders[i].GetComponentInChildren<SkeletonGraphic>().AnimationState.SetAnimation(0, "idle_ak47", true);
                } else {
                    birdHolders[i].GetComponentInChildren<SkeletonGraphic>().AnimationState.SetAnimation(0, "shop", true);
                }
                birdHolders[i].GetComponentInChildren<SkeletonGraphic>().transform.localScale = Vector3.one * 0.6f;
                birdHolders[i].GetComponentInChildren<SkeletonGraphic>().GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 0f);
            }
            // Unlocked skins are drawn in white with the price follower and yellow back hidden.
            // Locked skins are drawn as black silhouettes with a label.
            if(BaseGameManager<SkinManager>.GetInstance().IsSkinUnlocked(i)) {
                birdHolders[i].GetComponentInChildren<SkeletonGraphic>().color = Color.white;
                priceHolders[i].GetComponentInChildren<BoneFollowerGraphic>(true).gameObject.SetActive(false);
                yellowBacks[i].SetActive(false);
            } else {
                birdHolders[i].GetComponentInChildren<SkeletonGraphic>().color = Color.black;
                priceHolders[i].gameObject.SetActive(true);
                // The four video skins show how many videos are still needed; every other skin
                // shows its coin price.
                if(i != SkinManager.skinFor1Video && i != SkinManager.skinFor3Video && i != SkinManager.skinFor5Video && i != SkinManager.skinFor3_1Video) {
                    priceHolders[i].GetComponentInChildren<UnityEngine.UI.Text>().text = BaseGameManager<SkinManager>.GetInstance().GetSkinPrice(i).ToString();
                } else {
                    priceHolders[i].GetComponentInChildren<UnityEngine.UI.Text>().text = BaseGameManager<SkinManager>.GetInstance().GetVideosLeftForVideoSkin(i).ToString();
                }
                yellowBacks[i].SetActive(true);
            }
        }
        // The lower bound depends on whether a video is ready at open time. Resetting position and
        // speed starts every opening at the top of the list, at rest.
        minScroll = BaseGameManager<AdsManager>.GetInstance().IsVideoReady() ? minScrollVideo : minScrollNoVideo;
        currentSkinsPosition = new Vector2(0f, minScroll);
        currentSkinsSpeed = 0;
    }

    /// <summary>
    /// Does nothing when no video is ready; a successful watch grants 10 coins through
    /// VideoGiftCallback.
    /// </summary>
    public void VideoTapped() {
        if(BaseGameManager<AdsManager>.GetInstance().IsVideoReady()) {
            BaseGameManager<AdsManager>.GetInstance().ShowVideo(VideoGiftCallback);
        }
    }

    private void VideoGiftCallback(bool success) {
        if(success) {
            BaseGameManager<MainManager>.GetInstance().CoinsEarned(10);
        }
    }

    private void Update() {
        // Speed is this frame's movement divided by deltaTime, so the last drag frame becomes the
        // fling speed after release. For example, 20 px in a 0.02 s frame gives 1000 units per
        // second.
        if(isPointerDown) {
            float currentMovement = Input.mousePosition.y - previousPointerPosition.y;
            currentSkinsSpeed = currentMovement / Time.deltaTime;
            if(currentMovement != 0) {
                isPointerMoved = true;
            }
            previousPointerPosition = Input.mousePosition;
        }
        currentSkinsPosition.y += currentSkinsSpeed * Time.deltaTime;
        // Hitting either bound pins the position there and stops any fling.
        if(currentSkinsPosition.y > maxScroll) {
            currentSkinsPosition.y = maxScroll;
            currentSkinsSpeed = 0;
        } else if(currentSkinsPosition.y < minScroll) {
            currentSkinsPosition.y = minScroll;
            currentSkinsSpeed = 0;
        }
        // Friction removes 1000 units per second every second. At 60 fps that is about 16.7 per
        // frame, so a 1000 fling stops after about one second; any speed below one frame's
        // friction snaps to zero instead of changing sign.
        float frictionSpeed = Time.deltaTime * 1000;
        if(Mathf.Abs(currentSkinsSpeed) < frictionSpeed) {
            currentSkinsSpeed = 0;
        } else {
            currentSkinsSpeed -= frictionSpeed * Mathf.Sign(currentSkinsSpeed);
        }
        skinHolder.anchoredPosition = currentSkinsPosition;
        if(Input.GetKeyDown(KeyCode.Escape)) {
            CloseSkins();
        }
    }

    /// <summary>
    /// The checks run in order: unlocked skin, then the four video skins, then a coin purchase. A
    /// video skin never reaches the coin branch, and nothing happens when no video is ready or
    /// coins fall short of the price.
    /// </summary>
    public void OnSkinClicked(int n) {
        if(!isPointerMoved) {
            if(BaseGameManager<SkinManager>.GetInstance().IsSkinUnlocked(n)) {
                click.Play();
                BaseGameManager<SkinManager>.GetInstance().SetCurrentSkin(n);
                CloseSkins();
            } else if(n == SkinManager.skinFor1Video) {
                if(BaseGameManager<AdsManager>.GetInstance().IsVideoReady()) {
                    BaseGameManager<AdsManager>.GetInstance().ShowVideo(SkinFor1Videocallback);
                }
            } else if(n == SkinManager.skinFor3Video) {
                if(BaseGameManager<AdsManager>.GetInstance().IsVideoReady()) {
                    BaseGameManager<AdsManager>.GetInstance().ShowVideo(SkinFor3Videocallback);
                }
            } else if(n == SkinManager.skinFor5Video) {
                if(BaseGameManager<AdsManager>.GetInstance().IsVideoReady()) {
                    BaseGameManager<AdsManager>.GetInstance().ShowVideo(SkinFor5Videocallback);
                }
            } else if(n == SkinManager.skinFor3_1Video) {
                if(BaseGameManager<AdsManager>.GetInstance().IsVideoReady()) {
                    BaseGameManager<AdsManager>.GetInstance().ShowVideo(SkinFor3_1Videocallback);
                }
            } else if(BaseGameManager<MainManager>.GetInstance().GetCoins() >= BaseGameManager<SkinManager>.GetInstance().GetSkinPrice(n)) {
                click.Play();
                // The coins are spent and the skin unlocked and selected before the reveal starts,
                // because NewSkinCoroutine reads the current skin's name.
                BaseGameManager<MainManager>.GetInstance().CoinsSpent(BaseGameManager<SkinManager>.GetInstance().GetSkinPrice(n));
                BaseGameManager<SkinManager>.GetInstance().UnlockSkin(n);
                BaseGameManager<SkinManager>.GetInstance().SetCurrentSkin(n);
                StartCoroutine(NewSkinCoroutine(n));
                BaseGameManager<OnlineManager>.GetInstance().BirdUnlockedAchievement();
            }
        }
    }

    private void SkinFor1Videocallback(bool success) {
        if(success) {
            VideoForVideoSkinWatched(SkinManager.skinFor1Video);
        }
    }

    private void SkinFor3Videocallback(bool success) {
        if(success) {
            VideoForVideoSkinWatched(SkinManager.skinFor3Video);
        }
    }

    private void SkinFor5Videocallback(bool success) {
        if(success) {
            VideoForVideoSkinWatched(SkinManager.skinFor5Video);
        }
    }

    private void SkinFor3_1Videocallback(bool success) {
        if(success) {
            VideoForVideoSkinWatched(SkinManager.skinFor3_1Video);
        }
    }

    /// <summary>
    /// SkinManager records the watch first, and the unlock check comes after it, so the final
    /// required video unlocks and reveals the skin at once. Earlier videos only lower the number on
    /// the label.
    /// </summary>
    private void VideoForVideoSkinWatched(int n) {
        BaseGameManager<SkinManager>.GetInstance().VideoWatchedForVideoSkin(n);
        if(BaseGameManager<SkinManager>.GetInstance().IsSkinUnlocked(n)) {
            BaseGameManager<SkinManager>.GetInstance().SetCurrentSkin(n);
            StartCoroutine(NewSkinCoroutine(n));
            BaseGameManager<OnlineManager>.GetInstance().BirdUnlockedAchievement();
        } else {
            priceHolders[n].GetComponentInChildren<UnityEngine.UI.Text>().text = BaseGameManager<SkinManager>.GetInstance().GetVideosLeftForVideoSkin(n).ToString();
        }
    }

    /// <summary>
    /// Records the press origin so the first Update of the press measures movement from here, and
    /// clears isPointerMoved so a fresh tap can register.
    /// </summary>
    public void OnPointerDown() {
        isPointerDown = true;
        isPointerMoved = false;
        previousPointerPosition = Input.mousePosition;
    }

    public void OnPointerUp() {
        isPointerDown = false;
    }

    /// <summary>
    /// Hides the transition skeleton, so closing during a reveal cuts off any page animation in
    /// progress.
    /// </summary>
    public void CloseSkins() {
        click.Play();
        transition.gameObject.SetActive(false);
        BaseSceneManager<Gameplay>.Instance.CloseSkins();
    }

    /// <summary>
    /// Both callers set the current skin to n before starting, so the skin name read here is the
    /// skin being revealed.
    /// </summary>
    private IEnumerator NewSkinCoroutine(int n) {
        newSkinScreen.SetActive(true);
        newSkinAnimator.Play("Base Layer.BirdAppear", 0, 0f);
        newSkinSkeleton.Initialize(false);
        newSkinSkeleton.Skeleton.SetSkin(BaseGameManager<SkinManager>.GetInstance().GetCurrentSkinName());
        newSkinSkeleton.AnimationState.SetAnimation(0, "dance2", true);
        // A time scale of zero holds the dance pose still while the bird flies to the centre of
        // the reveal screen.
        newSkinSkeleton.timeScale = 0f;
        float timer = 0.0f;
        float duration = 0.166f;
        Vector3 startPoint = birdHolders[n].transform.position;
        Vector3 finishPoint = newSkinScreen.transform.position;
        newSkinAnimator.transform.position = startPoint;
        // Moves the bird from its holder position to the screen position over 0.166 s, which is
        // about 10 frames at 60 fps. Capping the timer at the duration makes the last step land
        // exactly on finishPoint.
        while(timer < duration) {
            yield return null;
            timer += Time.deltaTime;
            if(timer > duration) {
                timer = duration;
            }
            newSkinAnimator.transform.position = new Vector3(Mathf.Lerp(startPoint.x, finishPoint.x, timer / duration),
                Mathf.Lerp(startPoint.y, finishPoint.y, timer / duration),
                Mathf.Lerp(startPoint.z, finishPoint.z, timer / duration));
        }
        newSkinSkeleton.timeScale = 1f;
        rays.AnimationState.SetAnimation(0, "appear", false);
        magic.Play();
        // The reveal stays up for at least 3 s and then until the mouse button or touch is
        // released.
        yield return new WaitForSeconds(3f);
        yield return new WaitUntil(() => Input.GetMouseButtonUp(0));
        // Gives the holder its unlocked look, then re-poses all previews as OnEnable does, with n
        // as the highlighted skin.
        birdHolders[n].GetComponentInChildren<SkeletonGraphic>().color = Color.white;
        priceHolders[n].GetComponentInChildren<BoneFollowerGraphic>().gameObject.SetActive(false);
        yellowBacks[n].SetActive(false);
        for(int i = 0; i < SkinManager.skinsCount; ++i) {
            if(i == n) {
                if(BaseGameManager<SkinManager>.GetInstance().GetWeaponType(i) == SkinManager.WeaponType.WT_Knife) {
                    birdHolders[i].GetComponentInChildren<SkeletonGraphic>().AnimationState.SetAnimation(0, "idle_knife", true);
                } else if(BaseGameManager<SkinManager>.GetInstance().GetWeaponType(i) == SkinManager.WeaponType.WT_Pistol) {
                    birdHolders[i].GetComponentInChildren<SkeletonGraphic>().AnimationState.SetAnimation(0, "idle_glock", true);
                } else if(BaseGameManager<SkinManager>.GetInstance().GetWeaponType(i) == SkinManager.WeaponType.WT_ShotGun) {
                    birdHolders[i].GetComponentInChildren<SkeletonGraphic>().AnimationState.SetAnimation(0, "idle_shotgun", true);
                } else if(BaseGameManager<SkinManager>.GetInstance().GetWeaponType(i) == SkinManager.WeaponType.WT_Rifle) {
                    birdHolders[i].GetComponentInChildren<SkeletonGraphic>().AnimationState.SetAnimation(0, "idle_ak47", true);
                } else {
                    birdHolders[i].GetComponentInChildren<SkeletonGraphic>().AnimationState.SetAnimation(0, "dance2", true);
                }
                birdHolders[i].GetComponentInChildren<SkeletonGraphic>().transform.localScale = Vector3.one * 0.7f;
                birdHolders[i].GetComponentInChildren<SkeletonGraphic>().GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 30f);
            } else {
                if(BaseGameManager<SkinManager>.GetInstance().GetWeaponType(i) == SkinManager.WeaponType.WT_Knife) {
                    birdHolders[i].GetComponentInChildren<SkeletonGraphic>().AnimationState.SetAnimation(0, "idle_knife", true);
                } else if(BaseGameManager<SkinManager>.GetInstance().GetWeaponType(i) == SkinManager.WeaponType.WT_Pistol) {
                    birdHolders[i].GetComponentInChildren<SkeletonGraphic>().AnimationState.SetAnimation(0, "idle_glock", true);
                } else if(BaseGameManager<SkinManager>.GetInstance().GetWeaponType(i) == SkinManager.WeaponType.WT_ShotGun) {
                    birdHolders[i].GetComponentInChildren<SkeletonGraphic>().AnimationState.SetAnimation(0, "idle_shotgun", true);
                } else if(BaseGameManager<SkinManager>.GetInstance().GetWeaponType(i) == SkinManager.WeaponType.WT_Rifle) {
                    birdHolders[i].GetComponentInChildren<SkeletonGraphic>().AnimationState.SetAnimation(0, "idle_ak47", true);
                } else {
                    birdHolders[i].GetComponentInChildren<SkeletonGraphic>().AnimationState.SetAnimation(0, "shop", true);
                }
                birdHolders[i].GetComponentInChildren<SkeletonGraphic>().transform.localScale = Vector3.one * 0.6f;
                birdHolders[i].GetComponentInChildren<SkeletonGraphic>().GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 0f);
            }
        }
        
        transition.gameObject.SetActive(true);
        transition.Initialize(false);
        TrackEntry page = transition.AnimationState.SetAnimation(0, "page_animation", false);
        // The reveal screen is hidden one frame after the page animation starts, and the
        // transition stays active until that TrackEntry completes.
        yield return null;
        newSkinScreen.SetActive(false);
        tear.Play();
        yield return new WaitForSpineAnimationComplete(page);
        transition.gameObject.SetActive(false);
    }
}
