/*
 * Moves the seed holder on a sine path, with separate horizontal and vertical periods, on top of
 * its rotation, and moves the hen holder's parent along the same offset. Any insect orbits the
 * moving holder, and both overridden getters return the holder as the reference point.
 */
using UnityEngine;

public class MovingCorn : Corn
{
	[SerializeField]
	private float verticalAmplitude;
	[SerializeField]
	private float verticalPeriod;
	[SerializeField]
	private float horizontalAmplitude;
	[SerializeField]
	private float horizontalPeriod;

	private float timeSinceStart;
	private Vector3 positionUpdated = Vector3.zero;

	protected override void UpdateMovement()
	{
        seedHolder.Rotate(0, 0, speed * Time.deltaTime);
        henHolder.parent.Rotate(0, 0, henSpeed * Time.deltaTime);

        timeSinceStart += Time.deltaTime;
        // With horizontal period 2 and amplitude 1, at t = 0.5 the x offset is sin(pi / 2) = 1.
        positionUpdated.x = Mathf.Sin(2 * Mathf.PI * timeSinceStart / horizontalPeriod) * horizontalAmplitude;
        positionUpdated.y = Mathf.Sin(2 * Mathf.PI * timeSinceStart / verticalPeriod) * verticalAmplitude;
        seedHolder.transform.localPosition = positionUpdated + shift;
        if (insect != null)
        {
	        // The orbit angle is read back from the insect's own z rotation and then written to
	        // it, so each frame advances it by 2.5 times speed.
	        float angle = insect.transform.eulerAngles.z;
	        angle += Time.deltaTime * speed * 2.5f;
	        insect.transform.position = seedHolder.position + new Vector3(radius * Mathf.Cos(angle * Mathf.Deg2Rad), radius * Mathf.Sin(angle * Mathf.Deg2Rad), 0);
	        insect.transform.rotation = Quaternion.Euler(0, 0, angle);
        }
        henHolder.parent.localPosition = positionUpdated;
	}

	public override Level.FruitType GetFruitType()
	{
		return Level.FruitType.Raspberry;
	}

    public override Transform GetSeedHolder()
    {
    	return seedHolder;
    }

    public override Transform GetCenterOfTheWorld()
    {
    	return seedHolder;
    }
}
