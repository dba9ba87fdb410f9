/*
 * Apple fruit variant whose seeds are DurianSeed shapes on a circle, cycling through three forms
 * by index, with size randomisation switched off. A coroutine started at setup periodically ramps
 * speedMultiplicator from 1 to −1 and back, reversing the spin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Apple : Corn
{
    [SerializeField] private float period;

    protected override void SpecialFruitSetup()
    {
        StartCoroutine(ChangeSpeedCoroutine());
    }

    protected override void SpecialSeedSetup(Seed seed, int n)
    {
        float r = radius;
        float ang = angles[n] * Mathf.Deg2Rad;

        seed.transform.localPosition = new Vector3(r * Mathf.Sin(ang), r * Mathf.Cos(ang), 0f);
        seed.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -angles[n]));

        DurianSeed ds = (DurianSeed)seed;

        // n % 3 cycles forms 0, 1, 2 around the circle; the cast needs the seed prefab to be a
        // DurianSeed.
        ds.InitForm(seedsAmount, radius, n % 3);

    }

    private IEnumerator ChangeSpeedCoroutine()
    {
        while(true)
        {
            yield return new WaitForSeconds(period);

            float duration = period / 6.0f;
            float timer = 0.0f;
            while (timer < duration)
            {
                timer += Time.deltaTime;
                if (timer > duration) timer = duration;
                // Linear ramp over period/6 seconds; with period 6, it takes 1 s, and at 0.5 s the
                // multiplier is 0. After a pause of one period, the countdown below runs it back
                // to 1.
                speedMultiplicator = 1f - 2f * (timer / duration);
                yield return null;
            }
            
            yield return new WaitForSeconds(period);

            while (timer > 0f)
            {
                timer -= Time.deltaTime;
                if (timer < 0f) timer = 0f;
                speedMultiplicator = 1f - 2f * (timer / duration);
                yield return null;
            }
        }
    }

    public override Level.FruitType GetFruitType()
    {
        return Level.FruitType.Apple;
    }

    protected override float GetSizeRandomizationRange()
    {
        // Zero turns off the base seed size randomisation.
        return 0f;
    }
}
