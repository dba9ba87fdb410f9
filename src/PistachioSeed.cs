using System.Collections;
using UnityEngine;
using Spine.Unity;

/// <summary>
/// Seed inside a shell that can open and close. A closed seed cannot be eaten, and closing hides
/// its worm.
/// </summary>
public class PistachioSeed : Seed
{
	[SerializeField] protected SkeletonAnimation body;

	private bool opened = true;

	/// <summary>
	/// With openClose false the seed stays open. Otherwise, after a random delay of up to
	/// openClosedBase, it stays open for openClosedBase and closed for closedTimeBase seconds in
	/// turn, until it is eaten.
	/// </summary>
	public IEnumerator OpenCloseCoroutine(bool openClose, float closedTimeBase, float openClosedBase)
	{
		yield return new WaitForSeconds(Random.Range(0f, openClosedBase));
		while (openClose && seedState != SeedState.Eaten)
		{
			opened = !opened;
			if (!opened && seedState == SeedState.Worm)
			{
				StopWorm();
				seedState = SeedState.Default;
			}
			body.AnimationState.SetAnimation(0, opened ? "open" : "close", false);
			yield return new WaitForSeconds(opened ? openClosedBase : closedTimeBase);
		}
		opened = true;
	}

	public void StopWorm()
	{
		if (wormCoroutine != null)
		{
			StopCoroutine(wormCoroutine);
		}
		worm.gameObject.SetActive(false);
	}

	public override bool IsOpened()
	{
		return opened;
	}
}
