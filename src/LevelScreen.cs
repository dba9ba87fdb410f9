/*
 * Builds a vertically scrolling level-select screen from the Gameplay scene manager's progress
 * data. Start creates one icon per holder, sets it to current, next-to-unlock or locked, and
 * routes its click to OnLevelClicked with its index. OnPointerDown and OnPointerUp set a drag
 * state that Update turns into a scroll speed with momentum, clamped to minScroll..maxScroll,
 * before it pins and stretches the tops entries by scroll offset. isPointerMoved is shared with
 * OnLevelClicked, so a click that ends a drag selects nothing, and the level one past the last
 * unlocked opens after a successful AdsManager video.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelScreen : MonoBehaviour
{
	[SerializeField]
	private RectTransform levelHolder;
    [SerializeField]
    private List<Transform> iconHolders;
    [SerializeField]
    private float minScroll;
    [SerializeField]
    private float maxScroll;
    [SerializeField]
    private LevelIcon originalLevelIcon;
    [SerializeField]
    private List<RectTransform> tops;
    [SerializeField]
    private Color colorTopLocked;

    [SerializeField]
    private AudioSource click;

    private bool isPointerDown;
    /// <summary>
    /// Set by Update when the pointer moves vertically while held, and cleared on each pointer
    /// down.
    /// </summary>
    private bool isPointerMoved;
    private Vector3 previousPointerPosition;
    /// <summary>
    /// Vertical scroll speed in units per second, which keeps running after release as momentum.
    /// </summary>
    private float currentSkinsSpeed;
    private Vector2 currentSkinsPosition;
    /// <summary>
    /// Level waiting for the video result, since VideoCallback receives only a success flag.
    /// </summary>
    private int currentLevelSelected;
    /// <summary>
    /// World position of tops[0] at Start; every pinned entry is moved to this point.
    /// </summary>
    private Vector3 startTopPosition;
    private List<Vector3> startLocalPositions = new List<Vector3>();
    private int blocksAmount;

	private void Start()
	{
        // tops must hold at least blocksAmount entries, or the loops below and in Update index
        // past its end.
        blocksAmount = 13;
        for (int n = 0; n < iconHolders.Count; ++n)
        {
            LevelIcon icon = Instantiate(originalLevelIcon, iconHolders[n]);
            bool current = n == BaseSceneManager<Gameplay>.Instance.GetLevelNumber();
            // With last unlocked 4, icons 0 to 4 are open, icon 5 is next to unlock and 6 onward
            // are locked.
            bool nextToUnlock = n == BaseSceneManager<Gameplay>.Instance.GetLastLevelUnlocked() + 1;
            bool locked = n > BaseSceneManager<Gameplay>.Instance.GetLastLevelUnlocked() + 1;
            icon.gameObject.SetActive(true);
            icon.transform.localPosition = Vector3.zero;
            icon.transform.localRotation = Quaternion.identity;
            icon.transform.localScale = Vector3.one;
            icon.Init(
                current,
                nextToUnlock,
                locked,
                BaseSceneManager<Gameplay>.Instance.GetLevelFruitType(n),
                BaseSceneManager<Gameplay>.Instance.DoesLevelHasFog(n),
                n,
                BaseSceneManager<Gameplay>.Instance.GetStarsOnLevel(n));
            UnityEngine.EventSystems.EventTrigger.Entry entry = new UnityEngine.EventSystems.EventTrigger.Entry ();
            // The for variable n is shared across iterations, so each listener needs its own copy
            // or all would see the final value.
            int index = n;
            entry.eventID = UnityEngine.EventSystems.EventTriggerType.PointerClick;
            entry.callback.AddListener((a) => { OnLevelClicked(index); });
            icon.GetComponent<UnityEngine.EventSystems.EventTrigger>().triggers.Add(entry);
        }

        startTopPosition = tops[0].position;
        for (int n = 0; n < blocksAmount; ++n)
        {
            startLocalPositions.Add(tops[n].localPosition);
        }
        for (int n = 0; n < blocksAmount; ++n)
        {
            // Each entry covers 20 levels: with last unlocked 25, entries 0 and 1 keep their color
            // and entry 2 (25 < 40) onward is tinted locked.
            if (BaseSceneManager<Gameplay>.Instance.GetLastLevelUnlocked() < 20 * n)
            {
                tops[n].GetComponent<UnityEngine.UI.Image>().color = colorTopLocked;
            }
        }
	}

    private void OnEnable()
    {
        // Each time the screen is shown it starts at minScroll with no momentum.
        currentSkinsPosition = new Vector2(0, minScroll);
        currentSkinsSpeed = 0;
    }

	private void Update()
	{
        if (isPointerDown)
        {
            // Pointer travel either way counts as a drag, so the release after it is not a tap.
            float speed = Input.mousePosition.y - previousPointerPosition.y;
            // While held, the speed equals this frame's drag rate, so on release the last drag
            // rate carries on as momentum.
            currentSkinsSpeed = speed / Time.deltaTime;
            if (speed != 0)
            {
                isPointerMoved = true;
            }
            previousPointerPosition = Input.mousePosition;
        }
        currentSkinsPosition.y += currentSkinsSpeed * Time.deltaTime;
        if (currentSkinsPosition.y > maxScroll)
        {
            // Hitting a bound also stops the momentum, so there is no bounce back.
            currentSkinsPosition.y = maxScroll;
            currentSkinsSpeed = 0;
        }
		else if (currentSkinsPosition.y < minScroll)
        {
            currentSkinsPosition.y = minScroll;
            currentSkinsSpeed = 0;
        }
        // Speed decays by 1000 units per second squared and snaps to zero once below one frame's
        // step; at 500 with dt 0.02 it drops to 480 and stops after about half a second.
        float delta = Time.deltaTime * 1000;
        if (Mathf.Abs(currentSkinsSpeed) < delta)
        {
            currentSkinsSpeed = 0;
        }
        else
        {
            currentSkinsSpeed -= delta * Mathf.Sign(currentSkinsSpeed);
        }
        levelHolder.anchoredPosition = currentSkinsPosition;

        // Entry n is pinned at startTopPosition while the scroll lies between -960 + 1400n and 250
        // + 1400n, and it returns to its own local position below that range; above it neither
        // branch runs. At scroll 1500, entry 1 (440 to 1650) is pinned.
        if (currentSkinsPosition.y >= -960f && currentSkinsPosition.y < 250)
        {
            tops[0].position = startTopPosition;
        }
        if (currentSkinsPosition.y < -960f)
        {
            tops[0].localPosition = startLocalPositions[0];
        }
        for (int n = 1; n < blocksAmount; ++n)
        {
            if (currentSkinsPosition.y > -960f + n * 1400f && currentSkinsPosition.y < 250 + n * 1400)
            {
                tops[n].position = startTopPosition;
            }
            if (currentSkinsPosition.y < -960f + n * 1400f)
            {
                tops[n].localPosition = startLocalPositions[n];
            }
        }

        for (int n = 0; n < blocksAmount; ++n)
        {
            if (tops[n].position.y > startTopPosition.y - 50)
            {
                tops[n].sizeDelta = new Vector2(tops[n].sizeDelta.x, 200 * Mathf.Clamp((tops[n].position.y - (startTopPosition.y - 50)) / 25, 1, 2));
            }
            else
            {
                tops[n].sizeDelta = new Vector2(tops[n].sizeDelta.x, 200);
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseLevels();
        }
	}

	public void OnLevelClicked (int n)
	{
        // A tap that follows a drag since pointer down is ignored.
        if (!isPointerMoved)
        {
    		// Unlocked levels play at once, the next level needs a ready video, and any level
    		// beyond that does nothing.
    		if (n <= BaseSceneManager<Gameplay>.Instance.GetLastLevelUnlocked())
    		{
                click.Play ();

                BaseSceneManager<Gameplay>.Instance.SetLevelNumber(n);
                CloseLevels();
                BaseSceneManager<Gameplay>.Instance.Play ();
    		}
    		else if (n == BaseSceneManager<Gameplay>.Instance.GetLastLevelUnlocked() + 1)
    		{
    			if (BaseGameManager<AdsManager>.GetInstance().IsVideoReady())
    			{
    				currentLevelSelected = n;
                    BaseGameManager<AdsManager>.GetInstance().ShowVideo(VideoCallback);
    			}
    		}
        }
	}

	private void VideoCallback (bool success)
	{
		// On failure the level stays locked and the screen stays open.
		if (success)
		{
	        BaseSceneManager<Gameplay>.Instance.UnlockLevel (currentLevelSelected);
            BaseSceneManager<Gameplay>.Instance.SetLevelNumber(currentLevelSelected);
            CloseLevels();
            BaseSceneManager<Gameplay>.Instance.Play ();
		}
	}

    public void OnPointerDown()
    {
        isPointerDown = true;
        isPointerMoved = false;
        // Seeding the previous position makes the first drag delta start from the press point.
        previousPointerPosition = Input.mousePosition;
    }

    public void OnPointerUp()
    {
        isPointerDown = false;
    }

	public void CloseLevels ()
	{
        click.Play ();
        BaseSceneManager<Gameplay>.Instance.CloseLevels ();
	}
}
