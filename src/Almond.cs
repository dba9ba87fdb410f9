/*
 * Almond fruit variant of Corn that places seeds on a circle sized by their arcs and overrides
 * clearing and bomb behaviour. CleanCoroutine takes each seed's body through TakeSeed and flings
 * it away from the world centre for one second with random speed and spin, moving the old insect
 * outward too, then destroys them all. BombExplode explodes the bomb seed and the two neighbours
 * on each side, wrapping around the seed list, and scores good or worm seeds before exploding
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Almond : Corn
{
    protected override void SpecialSeedSetup(Seed seed, int n)
    {
        float r = radius;
        float ang = angles[n] * Mathf.Deg2Rad;
        // Arc size divided by an even share of the circle, times radius and 5.5/seedsAmount; for
        // example, 10 seeds, a 36° arc and radius 2 give 1 × 2 × 0.55 = 1.1.
        float seedSize = angleSizes[n] / (360f / seedsAmount) * radius * (5.5f / seedsAmount);

        // Sine for x and cosine for y put angle 0 at the top, with angles increasing clockwise;
        // the negated z rotation keeps each seed facing outward.
        seed.transform.localPosition = new Vector3(r * Mathf.Sin(ang), r * Mathf.Cos(ang), 0f);
        seed.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -angles[n]));
        seed.transform.localScale = new Vector3(seedSize, seedSize, 1f);
    }

    public override Level.FruitType GetFruitType()
    {
        return Level.FruitType.Almond;
    }

    protected override IEnumerator CleanCoroutine()
    {
        if (wormCoroutine != null) StopCoroutine(wormCoroutine);

        GameObject oldInsect = null;
        if (insect != null)
        {
            oldInsect = insect.gameObject;
            // The field is cleared first, so the old insect object is only animated and destroyed
            // here.
            insect = null;
        }

        float duration = 1.0f;
        float timer = 0.0f;

        List<GameObject> shkurki = new List<GameObject>();
        List<float> shkurkiSpeed = new List<float>();
        List<float> shkurkiAngleSpeed = new List<float>();

        foreach (Seed s in seeds)
        {
            shkurki.Add(s.TakeSeed());
            shkurkiSpeed.Add(Random.Range(3f, 9f));
            shkurkiAngleSpeed.Add(Random.Range(-20f, 20f));
        }

        

        while (timer < duration)
        {
            timer += Time.deltaTime;

            // Clamped so the loop ends exactly at one second.
            if (timer > duration) timer = duration;

            for(int i = 0; i < shkurki.Count; i++)
            {
                // Each piece moves along the line from the world centre through itself, at 3–9
                // units per second, so they scatter radially.
                shkurki[i].transform.position += (shkurki[i].transform.position - GetCenterOfTheWorld().position).normalized * shkurkiSpeed[i] * Time.deltaTime;
                shkurki[i].transform.Rotate(new Vector3(0f, 0f, shkurkiAngleSpeed[i] * Time.deltaTime));
            }

            if (oldInsect != null) oldInsect.transform.position += (oldInsect.transform.position - GetCenterOfTheWorld().position).normalized * Time.deltaTime * 5.0f;

            yield return null;
        }

        foreach (var x in shkurki) Destroy(x);
        if (oldInsect != null) Destroy(oldInsect);
    }

    public override void BombExplode(Seed bomb)
    {
        ((AlmondSeed)bomb).Explode();

        int bombIndex = seeds.IndexOf(bomb);
        int wormsEaten = 0;

        int n = bombIndex;
        for(int i = 0; i < 2; i++)
        {
            n++;
            // Wraps from the last index to 0; for example, with 8 seeds and the bomb at 7, the
            // forward pass hits 0 and 1, and the backward pass hits 6 and 5.
            if (n > seeds.Count - 1) n = 0;

            // A good seed scores only while Default or Hull, and a bad seed only while showing a
            // worm; seeds in other states are exploded without scoring.
            if(seeds[n].seedType == Seed.SeedType.Good && (seeds[n].seedState == Seed.SeedState.Default || seeds[n].seedState == Seed.SeedState.Hull)) GoodSeedEaten();
            else if (seeds[n].seedType == Seed.SeedType.Bad && seeds[n].seedState == Seed.SeedState.Worm)
            {
                wormsEaten++;
                WormEaten(seeds[n].wormSize);
            }

            ((AlmondSeed)seeds[n]).Explode();
        }

        n = bombIndex;
        for (int i = 0; i < 2; i++)
        {
            n--;
            if (n < 0) n = seeds.Count - 1;

            if (seeds[n].seedType == Seed.SeedType.Good && (seeds[n].seedState == Seed.SeedState.Default || seeds[n].seedState == Seed.SeedState.Hull)) GoodSeedEaten();
            else if (seeds[n].seedType == Seed.SeedType.Bad && seeds[n].seedState == Seed.SeedState.Worm)
            {
                wormsEaten++;
                WormEaten(seeds[n].wormSize);
            }

            ((AlmondSeed)seeds[n]).Explode();
        }
    }
}
