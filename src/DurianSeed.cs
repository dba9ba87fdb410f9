using UnityEngine;
using Spine.Unity;

/// <summary>
/// Seed with one of three shell forms, sized by its even share of the ring.
/// </summary>
public class DurianSeed : Seed
{
	[SerializeField] private SkeletonAnimation shell;

	/// <summary>
	/// Scales the seed like an even arc of Corn's ring (radius times 20/seedsAmount) and shows the
	/// shell skin "form0", "form1" or "form2".
	/// </summary>
	public void InitForm(int seedsAmount, float radius, int form)
	{
		float seedSize = radius * (20f / seedsAmount);
		transform.localScale = new Vector3(seedSize, seedSize, 1f);
		shell.Skeleton.SetSkin("form" + form);
	}
}
