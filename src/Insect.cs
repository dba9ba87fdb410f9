/*
 * Buzzes from the start and shows a tutorial arrow on level 3. Callers measure nearness with
 * HowIsPointIn and call WasEaten, which plays the effects once.
 */
using UnityEngine;

public class Insect : MonoBehaviour
{
	[SerializeField]
	private GameObject spineAnimation;

	[SerializeField]
	private ParticleSystem pshik;

	[SerializeField]
	private AudioSource chvak;

	[SerializeField]
	private AudioSource buzz;

	[SerializeField]
	private bool isGood;

	[SerializeField]
	private GameObject tutorArrow;

	private bool eaten;

	private void Start()
	{
		buzz.Play();
		if (BaseSceneManager<Gameplay>.Instance.GetLevelNumber() == 3)
		{
			tutorArrow.SetActive(true);
		}
	}

	private void Update()
	{
		// Reset each frame so the spine animation stays world-aligned however the insect turns.
		spineAnimation.transform.rotation = Quaternion.identity;
	}

	public float HowIsPointIn(Vector3 point)
	{
		// Distance in units of a fifth of the x scale: at scale 2, a point 0.8 away gives 2.
		float distance = (transform.position - point).magnitude / (transform.lossyScale.x * 0.2f);
		// Eaten insects report infinity, so they never count as near.
		return eaten ? float.PositiveInfinity : distance;
	}

	public void WasEaten()
	{
		// Later calls do nothing, so effects play only once.
		if (!eaten)
		{
			eaten = true;
			pshik.Play();
			chvak.Play();
			buzz.Stop();
			spineAnimation.SetActive(false);
			if (tutorArrow && tutorArrow.activeInHierarchy)
			{
				tutorArrow.SetActive(false);
			}
		}
	}

	public bool IsGood()
	{
		return isGood;
	}
}
