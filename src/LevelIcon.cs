/*
 * Displays one level's icon in one of four states: active, video, locked or passed. Init picks the
 * state from its flags and shows or hides the matching pictures, numbers and stars, then tints the
 * passed picture by fruit type. For the video state, Update then checks the ads manager every
 * frame and swaps between the locked picture and the video pictures.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class LevelIcon : MonoBehaviour
{
	[SerializeField]
	private SkeletonGraphic activePicture;

	[SerializeField]
	private Image passedPicture;

	[SerializeField]
	private Image lockedPicture;

	[SerializeField]
	private SkeletonGraphic pictureForVideo;

	[SerializeField]
	private Text number;

	[SerializeField]
	private Text activeNumber;

	[SerializeField]
	private Image yellowStar1;

	[SerializeField]
	private Image yellowStar2;

	[SerializeField]
	private Image yellowStar3;

	[SerializeField]
	private Image blackStar1;

	[SerializeField]
	private Image blackStar2;

	[SerializeField]
	private Image blackStar3;

	[SerializeField]
	private Image cloud;

	[SerializeField]
	private Color cornColor;

	[SerializeField]
	private Color raspberryColor;

	[SerializeField]
	private Color peaColor;

	[SerializeField]
	private Color watermelonColor;

	[SerializeField]
	private Color garnetColor;

	[SerializeField]
	private Color blackberryColor;

	[SerializeField]
	private Color cherryColor;

	[SerializeField]
	private Color kiwiColor;

	[SerializeField]
	private Color pistachioColor;

	[SerializeField]
	private Color almondColor;

	[SerializeField]
	private Color hazelnutColor;

	[SerializeField]
	private Color durianColor;

	[SerializeField]
	private Color appleColor;

	/// <summary>
	/// Set only by the video branch of Init, so only video-state icons poll ad readiness in Update.
	/// </summary>
	private bool isNext = false;

	/// <summary>
	/// The flags are checked in order (active, video, locked, passed) and the first true one wins.
	/// n is zero-based and shown as n + 1, so n = 0 displays "1". stars is read only in the passed
	/// branch.
	/// </summary>
	public void Init(bool isActive, bool isVideo, bool isLocked, Level.FruitType fruitType, bool hasFog, int n, int stars)
	{
		// Reset first so that an icon re-initialised out of the video state stops polling in
		// Update.
		isNext = false;
		if (isActive)
		{
			lockedPicture.gameObject.SetActive(false);
			activePicture.gameObject.SetActive(true);
			pictureForVideo.gameObject.SetActive(false);
			passedPicture.gameObject.SetActive(false);
			cloud.gameObject.SetActive(false);
			activeNumber.text = (n + 1).ToString();
		}
		else if (isVideo)
		{
			isNext = true;
			lockedPicture.gameObject.SetActive(true);
			activePicture.gameObject.SetActive(false);
			pictureForVideo.gameObject.SetActive(false);
			passedPicture.gameObject.SetActive(false);
			cloud.gameObject.SetActive(false);
			// The video state hides all three black stars, so no star row is visible.
			blackStar1.gameObject.SetActive(false);
			blackStar2.gameObject.SetActive(false);
			blackStar3.gameObject.SetActive(false);
			number.text = (n + 1).ToString();
		}
		else if (isLocked)
		{
			// The locked state sets no number text and leaves the stars as they are.
			lockedPicture.gameObject.SetActive(true);
			activePicture.gameObject.SetActive(false);
			pictureForVideo.gameObject.SetActive(false);
			passedPicture.gameObject.SetActive(false);
			cloud.gameObject.SetActive(false);
		}
		else
		{
			lockedPicture.gameObject.SetActive(false);
			activePicture.gameObject.SetActive(false);
			pictureForVideo.gameObject.SetActive(false);
			passedPicture.gameObject.SetActive(true);
			cloud.gameObject.SetActive(hasFog);
			number.text = (n + 1).ToString();
			// Each star that is reached turns yellow and its black copy is hidden. For example,
			// stars = 2 lights the first two and leaves the third black. The third star needs
			// exactly 3, so a value of 4 lights only two.
			if (stars >= 1)
			{
				yellowStar1.gameObject.SetActive(true);
				blackStar1.gameObject.SetActive(false);
			}
			if (stars >= 2)
			{
				yellowStar2.gameObject.SetActive(true);
				blackStar2.gameObject.SetActive(false);
			}
			if (stars == 3)
			{
				yellowStar3.gameObject.SetActive(true);
				blackStar3.gameObject.SetActive(false);
			}
		}
		// The tint is applied in every state, even when passedPicture is hidden. Rotator takes
		// kiwiColor, and any fruit type not listed keeps its current colour.
		switch (fruitType)
		{
		case Level.FruitType.Corn:
			passedPicture.color = cornColor;
			break;
		case Level.FruitType.Garnet:
			passedPicture.color = garnetColor;
			break;
		case Level.FruitType.Watermelon:
			passedPicture.color = watermelonColor;
			break;
		case Level.FruitType.Blackberry:
			passedPicture.color = blackberryColor;
			break;
		case Level.FruitType.Raspberry:
			passedPicture.color = raspberryColor;
			break;
		case Level.FruitType.Cherry:
			passedPicture.color = cherryColor;
			break;
		case Level.FruitType.Pea:
			passedPicture.color = peaColor;
			break;
		case Level.FruitType.Rotator:
			passedPicture.color = kiwiColor;
			break;
		case Level.FruitType.Pistachio:
			passedPicture.color = pistachioColor;
			break;
		case Level.FruitType.Almond:
			passedPicture.color = almondColor;
			break;
		case Level.FruitType.Hazelnut:
			passedPicture.color = hazelnutColor;
			break;
		case Level.FruitType.Durian:
			passedPicture.color = durianColor;
			break;
		case Level.FruitType.Apple:
			passedPicture.color = appleColor;
			break;
		}
	}

	private void Update()
	{
		if (isNext)
		{
			// When a video is ready, the locked picture is replaced by the passed and video
			// pictures; when it is not, the locked picture shows again.
			lockedPicture.gameObject.SetActive(!BaseGameManager<AdsManager>.GetInstance().IsVideoReady());
			passedPicture.gameObject.SetActive(BaseGameManager<AdsManager>.GetInstance().IsVideoReady());
			pictureForVideo.gameObject.SetActive(BaseGameManager<AdsManager>.GetInstance().IsVideoReady());
		}
	}
}
