/// <summary>
/// Seed that, when taken, becomes eaten, stops its worm and returns its body object or null.
/// </summary>
public class HazelnutSeed : PistachioSeed
{
	public override UnityEngine.GameObject TakeSeed()
	{
		seedState = SeedState.Eaten;
		StopWorm();
		if (body)
		{
			return body.gameObject;
		}
		return null;
	}

	public override float GetRadius()
	{
		return 0.3f;
	}
}
