/*
 * A Garnet level whose seeds must be PistachioSeed objects, each opening and closing on its own
 * timer. Cleared rings and bombs also play out differently. SpecialSeedSetup starts every seed's
 * open/close coroutine on this level. A random starting state and durations based on speed are
 * passed in. A removed ring's seeds fly outward from the centre and spin, and bomb hits go to each
 * seed's own Explode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Hazelnut : Garnet
{
    protected override void SpecialSeedSetup(Seed seed)
    {
        // Each seed picks its starting state at random, so neighbouring seeds drift out of step.
        bool openClose = Random.Range(0, 2) == 0 ? true : false;
        // 360 / speed is the time one full base-speed turn of the seed holder takes; the two bases
        // are 0.2 and 0.5 of that. For example, speed 36 gives 2 and 5 seconds.
        float closedTimeBase = (360.0f / speed) * 0.2f;
        float openClosedBase = (360.0f / speed) * 0.5f;
        // The cast throws if the prefab is not a PistachioSeed. The coroutine runs on this level
        // rather than on the seed.
        StartCoroutine(((PistachioSeed)seed).OpenCloseCoroutine(openClose, closedTimeBase, openClosedBase));
    }
    
    protected override IEnumerator DestroyLayerCoroutine(int layer)
    {
        List<GameObject> oldLayer = new List<GameObject>();
        List<float> oldLayerSpeeds = new List<float>();
        List<float> oldLayerAngleSpeeds = new List<float>();
        float duration = 0.5f;
        float timer = 0.0f;

        int summ = 0;
        for (int i = 0; i < layer; i++)
        {
            summ += seedsOnRadiuses[i];
        }

        // Only seeds whose TakeSeed returns an object are animated. Each gets its own outward
        // speed of 5 to 7 and a spin of 30 to 50 degrees per second with a random sign.
        for (int i = summ; i < summ + seedsOnRadiuses[layer]; i++)
        {
            GameObject g = seeds[i].TakeSeed();
            if (g)
            {
                oldLayer.Add(seeds[i].TakeSeed());
                oldLayerSpeeds.Add(Random.Range(5.0f, 7.0f));
                oldLayerAngleSpeeds.Add(Random.Range(30.0f, 50.0f) * Mathf.Sign(Random.Range(-10.0f, 10.0f)));
            }
            
        }
        
        while (timer < duration)
        {
            timer += Time.deltaTime;
            if (timer > duration)
            {
                timer = duration;
            }

            for (int i = 0; i < oldLayer.Count; i++)
            {
                // Moves each piece along its direction from the world centre, so the removed ring
                // spreads outward for 0.5 seconds before being destroyed.
                oldLayer[i].transform.position += oldLayerSpeeds[i] * Time.deltaTime * (oldLayer[i].transform.position - GetCenterOfTheWorld().position).normalized;
                oldLayer[i].transform.Rotate(new Vector3(0, 0, oldLayerAngleSpeeds[i] * Time.deltaTime));
            }

            yield return null;
        }

        
        foreach (var g in oldLayer)
        {
            Destroy(g);
        }
    }

    public override FruitType GetFruitType()
    {
        return FruitType.Hazelnut;
    }

    /// <summary>
    /// Hit seeds explode themselves at once, with none of the one-second flight used by the base
    /// class.
    /// </summary>
    protected override IEnumerator ExplodeCoroutine(List<Seed> neighbours)
    {
        foreach (var n in neighbours)
        {
            n.Explode();
        }

        yield return null;
    }
}
