/*
 * Builds a level of concentric seed rings and runs its play: the seeds spin, specials go off, and
 * rings are removed as they are cleared. Init lays out each ring from serialized per-ring counts.
 * It chooses indices for bombs, lasers, colour and bad seeds, then spaces the seeds with random
 * gaps that add up to 360 degrees. Every seed is appended to the shared seeds list ring by ring,
 * so each ring is a contiguous block found by summing seedsOnRadiuses. goodSeedsOnRadiuses counts
 * the good seeds left per ring. When the ring at currentRow reaches zero, that layer is removed,
 * the hen moves inward and the worm coroutine restarts. Eating, bombs, lasers and the counter
 * methods all feed those same counters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Garnet : Level
{
    [SerializeField] private Seed seedPrefab;
    [SerializeField] private Insect insectPrefab;

    [SerializeField] private Transform seedHolder, henHolder;
    [SerializeField] SpriteRenderer middle;
    /// <summary>
    /// Seeds per ring, with ring 0 outermost (radius - radiusShift * i). badSeedsOnRadiuses,
    /// bombsOnRadiuses, laserSeedsAmount and colorSeedsAmount are read by the same ring index in
    /// Init, so each needs at least as many entries.
    /// </summary>
    [SerializeField] protected List<int> seedsOnRadiuses;
    [SerializeField] private List<int> badSeedsOnRadiuses, bombsOnRadiuses;
    /// <summary>
    /// Filled in Init with one zero per ring and raised once for each good seed placed. The eaten
    /// and counter methods then lower or raise it, and a zero at currentRow triggers removal of
    /// that layer.
    /// </summary>
    private List<int> goodSeedsOnRadiuses;
    [SerializeField] private List<int> laserSeedsAmount, colorSeedsAmount;

    [SerializeField] private GameObject laserPrefab, laserPrefabBoom;
    /// <summary>
    /// Gap between ring radii. Each time a ring is cleared, the hen holder moves inward by 1.1
    /// times this.
    /// </summary>
    public float radiusShift = 0.35f;
    /// <summary>
    /// Index of the ring being played. It is raised only while it is below the last index, so it
    /// stays a valid ring index.
    /// </summary>
    private int currentRow;

    protected override void Init()
    {
        if (middle)
        {
            // The centre sprite starts at 2.3 times the outer radius. UpdateSeedVisual shrinks it
            // by radiusShift for each ring cleared.
            middle.transform.localScale = new Vector3(2.3f * radius, 2.3f * radius, 1.0f);
            middle.maskInteraction = SpriteMaskInteraction.VisibleOutsideMask;
        }
        
        // The hen starts directly below the centre on the outermost ring.
        henHolder.transform.localPosition = new Vector3(0, -radius, 0);
        
        goodSeedsOnRadiuses = new List<int>();
        for (int i = 0; i < seedsOnRadiuses.Count; i++)
        {
            goodSeedsOnRadiuses.Add(0);
        }

        Hen.Instance.correction = new Vector3(0, 0, 0);
        
        List<int> badSeedsIndexes = new List<int>();
        List<int> bombSeedsIndexes = new List<int>();
        List<int> laserSeedsIndexes = new List<int>();
        List<int> colorSeedsIndexes = new List<int>();
        
        // Seeds Unity's random generator from the clock's current second (0 to 59) times 1000, so
        // the layout depends only on that second.
        Random.InitState(Mathf.RoundToInt(System.DateTime.Now.Second * 1000));

        // Ring i covers global seed indices [prevRange, range). For example, with counts 12 and
        // 10, ring 0 is 0..11 and ring 1 is 12..21.
        int range = 0;
        int prevRange = 0;
        for (int i = 0; i < seedsOnRadiuses.Count; i++)
        {
            // Stays -1 except on ring 0 when a gameplay-changing seed is wanted. There it is a
            // local index, which equals the global one because prevRange is 0.
            int indexOfFirstSeed = -1;
            bombSeedsIndexes.Clear();
            badSeedsIndexes.Clear();
            laserSeedsIndexes.Clear();
            colorSeedsIndexes.Clear();
            if (i == 0 && gameplayChangingSeedType != GameplayChangingSeedType.GCST_None)
            {
                indexOfFirstSeed = Random.Range(0, seedsOnRadiuses[i]);
                // Both neighbours of the gameplay-changing seed become bad, wrapping round the
                // ring. On a 12-seed ring, a first seed at 11 marks 0 and 10.
                if (indexOfFirstSeed + 1 < seedsOnRadiuses[i])
                {
                    badSeedsIndexes.Add(indexOfFirstSeed + 1);
                }
                else
                {
                    badSeedsIndexes.Add(0);
                }
                if (indexOfFirstSeed - 1 >= 0)
                {
                    badSeedsIndexes.Add(indexOfFirstSeed - 1);
                }
                else
                {
                    badSeedsIndexes.Add(seedsOnRadiuses[i] - 1);
                }
            }

            range += seedsOnRadiuses[i];
            int iter = 0;
            // The 100-try cap means fewer bombs than asked can be placed when the spacing rule
            // cannot be met.
            while (bombSeedsIndexes.Count < bombsOnRadiuses[i] && iter < 100)
            {
                iter++;
                int sd = Random.Range(prevRange, range);
                // A candidate needs to be at least 4 slots from the first seed and from earlier
                // specials, measured both ways round the ring.
                bool canBeAdded = Mathf.Abs(indexOfFirstSeed - sd) >= 4 && (indexOfFirstSeed < 0 || seedsOnRadiuses[i] - Mathf.Abs(indexOfFirstSeed - sd) >= 4);
                foreach (var b in bombSeedsIndexes)
                {
                    if (Mathf.Abs(b - sd) < 4 || seedsOnRadiuses[i] - Mathf.Abs(b - sd) < 4)
                    {
                        canBeAdded = false;
                    }
                }

                if (canBeAdded)
                {
                    bombSeedsIndexes.Add(sd);
                    // Both ring neighbours of a bomb become bad seeds, wrapping inside the ring's
                    // own block. In the block [12, 22), a bomb at 21 marks 12 and 20.
                    if (sd + 1 < range)
                    {
                        badSeedsIndexes.Add(sd + 1);
                    }
                    else
                    {
                        badSeedsIndexes.Add(prevRange);
                    }
                    if (sd - 1 >= prevRange)
                    {
                        badSeedsIndexes.Add(sd - 1);
                    }
                    else
                    {
                        badSeedsIndexes.Add(range - 1);
                    }
                }
            }
            iter = 0;
            // Lasers must keep the 4-slot spacing from the first seed, from each other and from
            // bombs. They also get the 100-try cap.
            while (laserSeedsIndexes.Count < laserSeedsAmount[i] && iter < 100)
            {
                iter++;
                int sd = Random.Range(prevRange, range);
                bool canBeAdded = Mathf.Abs(indexOfFirstSeed - sd) >= 4 && (indexOfFirstSeed < 0 || seedsOnRadiuses[i] - Mathf.Abs(indexOfFirstSeed - sd) >= 4);
                foreach (var b in laserSeedsIndexes)
                {
                    if (Mathf.Abs(b - sd) < 4 || seedsOnRadiuses[i] - Mathf.Abs(b - sd) < 4)
                    {
                        canBeAdded = false;
                    }
                }

                foreach (var b in bombSeedsIndexes)
                {
                    if (Mathf.Abs(b - sd) < 4 || seedsOnRadiuses[i] - Mathf.Abs(b - sd) < 4)
                    {
                        canBeAdded = false;
                    }
                }
                if (canBeAdded)
                {
                    // Laser neighbours become bad seeds under the same wrap rule as bombs.
                    laserSeedsIndexes.Add(sd);
                    if (sd + 1 < range)
                    {
                        badSeedsIndexes.Add(sd + 1);
                    }
                    else
                    {
                        badSeedsIndexes.Add(prevRange);
                    }
                    if (sd - 1 >= prevRange)
                    {
                        badSeedsIndexes.Add(sd - 1);
                    }
                    else
                    {
                        badSeedsIndexes.Add(range - 1);
                    }
                }
            }
            iter = 0;
            // Colour seeds are spaced only from the first seed, lasers and bombs, so two colour
            // seeds can sit side by side.
            while (colorSeedsIndexes.Count < colorSeedsAmount[i] && iter < 100)
            {
                iter++;
                int sd = Random.Range(prevRange, range);
                bool canBeAdded = Mathf.Abs(indexOfFirstSeed - sd) >= 4 && (indexOfFirstSeed < 0 || seedsOnRadiuses[i] - Mathf.Abs(indexOfFirstSeed - sd) >= 4);
                foreach (var b in laserSeedsIndexes)
                {
                    if (Mathf.Abs(b - sd) < 4 || seedsOnRadiuses[i] - Mathf.Abs(b - sd) < 4)
                    {
                        canBeAdded = false;
                    }
                }
                foreach (var b in bombSeedsIndexes)
                {
                    if (Mathf.Abs(b - sd) < 4 || seedsOnRadiuses[i] - Mathf.Abs(b - sd) < 4)
                    {
                        canBeAdded = false;
                    }
                }

                if (canBeAdded)
                {
                    colorSeedsIndexes.Add(sd);
                }
            }
            
            iter = 0;
            // Bad seeds already include the neighbours of the gameplay-changing seed, bombs and
            // lasers, so the random fill only tops the count up to badSeedsOnRadiuses[i].
            while (badSeedsIndexes.Count < badSeedsOnRadiuses[i] && iter < 100)
            {
                iter++;
                int sd = Random.Range(prevRange, range);
                // The top-up skips the first seed, duplicates and every special index, so a random
                // bad seed never replaces a special one.
                if (sd != indexOfFirstSeed && !badSeedsIndexes.Contains(sd) && !colorSeedsIndexes.Contains(sd) && !bombSeedsIndexes.Contains(sd) && !laserSeedsIndexes.Contains(sd))
                {
                    badSeedsIndexes.Add(sd);
                }
            }

            // Special slots get a fixed weight of 100 and others a random 90 to 110, then all are
            // scaled to total 360 degrees. For example, weights 100, 90, 110 and 100 sum to 400,
            // and times 0.9 give gaps of 90, 81, 99 and 90 degrees.
            List<float> spaces = new List<float>();
            float summ = 0;
            for (int k = 0; k < seedsOnRadiuses[i]; k++)
            {
                float dist = bombSeedsIndexes.Contains(k + prevRange) || laserSeedsIndexes.Contains(k + prevRange) || k == indexOfFirstSeed || colorSeedsIndexes.Contains(k + prevRange) ? 100.0f : Random.Range(90.0f, 110.0f);
                spaces.Add(dist);
                summ += dist;
            }
            for (int j = 0; j < seedsOnRadiuses[i]; j++)
            {
                spaces[j] *= 360.0f / summ;
            }

            List<float> curAngles = new List<float>();
            // Each seed sits at the centre of its own gap: the first at half its gap, and each
            // next one half the previous gap plus half its own further on. With the gaps above,
            // the angles are 45, 130.5, 220.5 and 315, and the last slot ends at 360.
            curAngles.Add(spaces[0] / 2.0f);
            float curAngle = spaces[0] / 2.0f;
            for (int j = 1; j < seedsOnRadiuses[i]; j++)
            {
                curAngle += spaces[j - 1] / 2.0f;
                curAngle += spaces[j] / 2.0f;
                curAngles.Add(curAngle);
            }

            for (int k = 0; k < seedsOnRadiuses[i]; k++)
            {
                Seed seed = Instantiate(seedPrefab, seedHolder);
                // The type checks run in this order, so an index that is in the bad list is made
                // bad even if it is also in another list.
                if (badSeedsIndexes.Contains(k + prevRange))
                {
                    seed.InitType(Seed.SeedType.Bad);
                    badSeeds.Add(seed);
                }
                else if (bombSeedsIndexes.Contains(k + prevRange))
                {
                    seed.InitType(Seed.SeedType.Bomb);
                }
                else if (laserSeedsIndexes.Contains(k + prevRange))
                {
                    seed.InitType(Seed.SeedType.Laser);
                }
                else if (colorSeedsIndexes.Contains(k + prevRange))
                {
                    seed.InitType(Seed.SeedType.Color);
                }
                else
                {
                    // Only plain good seeds are counted in goodSeedsOnRadiuses and
                    // goodSeedCounter; specials and the first seed are not.
                    if (indexOfFirstSeed == k)
                    {
                        if (gameplayChangingSeedType == GameplayChangingSeedType.GCST_Freeze)
                        {
                            seed.InitType(Seed.SeedType.Freeze);
                        }
                        else if (gameplayChangingSeedType == GameplayChangingSeedType.GCST_Fire)
                        {
                            seed.InitType(Seed.SeedType.Fire);
                        }
                        else if (gameplayChangingSeedType == GameplayChangingSeedType.GCST_UFO)
                        {
                            seed.InitType(Seed.SeedType.UFO);
                        }
                    }
                    else
                    {
                        seed.InitType(Seed.SeedType.Good);
                        goodSeedsOnRadiuses[i]++;
                        goodSeedCounter++;
                    }
                }

                // Only ring 0 starts as the top ring. UpdateSeedVisual marks later rings as they
                // become current.
                seed.isOnTopRadius = i == 0;
                seeds.Add(seed);
                float radiusShiftLocal = radiusShift * i;
                float radiusLocal = radius - radiusShiftLocal;
                float seedAngle = curAngles[k] * Mathf.PI / 180;
                // Size grows with the seed's gap compared with an even 360/seedsAmount share, and
                // with the ring radius, so wider gaps and outer rings get bigger seeds.
                float seedSize = spaces[k] / (360.0f / seedsAmount) * radiusLocal * (20.0f / seedsAmount);
                // Angles run clockwise from +Y, since x uses sin and y uses cos. Rotating by the
                // negative angle turns each seed's local up axis to point away from the centre.
                seed.transform.localPosition = new Vector3(radiusLocal * Mathf.Sin(seedAngle), radiusLocal * Mathf.Cos(seedAngle), 0);
                seed.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -curAngles[k]));
                seed.transform.localScale = new Vector3(seedSize, seedSize, 1);
                SpecialSeedSetup(seed);
            }
            prevRange += seedsOnRadiuses[i];
        }
        if (insectPresent)
        {
            StartCoroutine(InsectAppearCoroutine());
        }
        // The handle is kept so that each ring change can stop this coroutine and start a fresh
        // one.
        wormCoroutine = StartCoroutine(WormCoroutine());
        wormCounter = 3;
        goodSeedsOnStart = goodSeedCounter;
        
    }

    /// <summary>
    /// Called once for each seed right after it is placed and typed. It does nothing here;
    /// subclasses override it.
    /// </summary>
    protected virtual void SpecialSeedSetup(Seed seed)
    {
        
    }

    /// <summary>
    /// Charges the eaten seed to currentRow, since the hen eats from the ring it is on.
    /// </summary>
    public override void GoodSeedEaten()
    {
        goodSeedCounter--;
        goodSeedsOnRadiuses[currentRow]--;
        // When the current ring is cleared it is removed, the hen moves inward, and the worm timer
        // restarts for the new ring. A ring that a bomb has already cleared goes the same way as
        // soon as the hen reaches it.
        for (int row = currentRow; row == currentRow && goodSeedsOnRadiuses[row] == 0; row++)
        {
            // On the last ring currentRow cannot advance, so row moves past it and the loop ends
            // after one pass.
            StartCoroutine(DestroyLayerCoroutine(currentRow));
            henHolder.transform.localPosition += new Vector3(0, radiusShift * 1.1f, 0);
            if (currentRow < goodSeedsOnRadiuses.Count - 1)
            {
                currentRow++;
            }
            // Refreshes the new current ring's seeds, marking them as the top ring.
            UpdateSeedVisual();
            if (wormCoroutine != null)
            {
                StopCoroutine(wormCoroutine);
            }
            wormCoroutine = StartCoroutine(WormCoroutine());
        }
        
    }

    /// <summary>
    /// Finds the seed's ring by walking cumulative counts. With counts 12 and 10, index 15 stops at
    /// ring 1 because 15 is in [12, 22). Raising a counter never removes a layer.
    /// </summary>
    public override void IncreaseSeedCounter(Seed s)
    {
        int seedIndex = seeds.IndexOf(s);
        int summ = 0;
        int i = 0;
        for (; i < goodSeedsOnRadiuses.Count; i++)
        {
            if (seedIndex >= summ && seedIndex < summ + seedsOnRadiuses[i])
            {
                break;
            }
            summ += seedsOnRadiuses[i];
        }
        goodSeedCounter++;
        goodSeedsOnRadiuses[i]++;
    }

    /// <summary>
    /// Finds the ring the same way as IncreaseSeedCounter, then lowers that ring's good-seed count.
    /// </summary>
    public override void DecreaseSeedCounter(Seed s)
    {
        int seedIndex = seeds.IndexOf(s);
        int summ = 0;
        int i = 0;
        for (; i < seedsOnRadiuses.Count; i++)
        {
            if (seedIndex >= summ && seedIndex < summ + seedsOnRadiuses[i])
            {
                break;
            }
            summ += seedsOnRadiuses[i];
        }
        goodSeedCounter--;
        goodSeedsOnRadiuses[i]--;
        // This checks currentRow rather than the ring just decremented, so only the active ring
        // being emptied removes a layer; an inner ring emptied first goes when the hen reaches it.
        for (int row = currentRow; row == currentRow && goodSeedsOnRadiuses[row] == 0; row++)
        {
            StartCoroutine(DestroyLayerCoroutine(currentRow));
            henHolder.transform.localPosition += new Vector3(0, radiusShift * 1.1f, 0);
            if (currentRow < goodSeedsOnRadiuses.Count - 1)
            {
                currentRow++;
            }
            UpdateSeedVisual();
            if (wormCoroutine != null)
            {
                StopCoroutine(wormCoroutine);
            }
            wormCoroutine = StartCoroutine(WormCoroutine());
        }
    }

    /// <summary>
    /// Used by bombs, which can hit the next inner ring as well as the current one, so the caller
    /// passes the ring to charge.
    /// </summary>
    public void GoodSeedEaten(int row)
    {
        goodSeedCounter--;
        goodSeedsOnRadiuses[row]--;
        // An inner ring emptied here before the current one is removed when the hen reaches it.
        for (int r = currentRow; r == currentRow && goodSeedsOnRadiuses[r] == 0; r++)
        {
            StartCoroutine(DestroyLayerCoroutine(currentRow));
            UpdateSeedVisual();
            henHolder.transform.localPosition += new Vector3(0, radiusShift * 1.1f, 0);
            if (currentRow < goodSeedsOnRadiuses.Count - 1)
            {
                currentRow++;
            }
            UpdateSeedVisual();
            if (wormCoroutine != null)
            {
                StopCoroutine(wormCoroutine);
            }
            wormCoroutine = StartCoroutine(WormCoroutine());
        }
    }

    private void Update()
    {
        if (!Gameplay.Instance.IsPaused())
        {
            // The radius of the current ring, using the same 1.1 step that the hen moves by.
            float radCur = (radius - (float)currentRow * radiusShift * 1.1f);
            // Turn speed scales as (radius + 1) / (ring radius + 1), so inner rings turn faster.
            // With radius 3, radiusShift 0.35 and currentRow 2, the ring radius is 2.23 and n is
            // about 1.24.
            float n = (radius + 1) / (radCur + 1);
            seedHolder.Rotate(0, 0, n * speed * Time.deltaTime);
            henHolder.parent.Rotate(0, 0, n * henSpeed * Time.deltaTime);
            if (insect != null)
            {
                // The insect orbits the centre at the current ring radius. Its angle comes from
                // its own z rotation and advances 2.5 times faster than speed, counterclockwise
                // from +X.
                float angle = insect.transform.eulerAngles.z;
                angle += Time.deltaTime * speed * 2.5f;
                insect.transform.position = this.transform.position + new Vector3(radCur * Mathf.Cos(angle * Mathf.Deg2Rad), radCur * Mathf.Sin(angle * Mathf.Deg2Rad), 0);
                insect.transform.rotation = Quaternion.Euler(0, 0, angle);
            }
        }
    }

    /// <summary>
    /// Puts the hen holder back on the outer ring. It then turns the holder's parent so the holder,
    /// which sits at 270 degrees (straight down), lines up with the hen's direction from the
    /// centre. For a hen due right (0 degrees), the parent turns by -270, which moves the holder to
    /// the right.
    /// </summary>
    public override Transform GetHenHolder(Vector3 initialPosition)
    {
        henHolder.transform.localPosition = new Vector3(0, -radius, 0);
        Vector3 dir = (Hen.Instance.transform.position - henHolder.parent.position);
        float angleDeg = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        henHolder.transform.parent.localRotation = Quaternion.Euler(0, 0, angleDeg - 270);
        return henHolder;
    }

    /// <summary>
    /// Takes every seed of the layer's block that is not eaten. Each one falls at 10 units per
    /// second while turning slowly for 0.5 seconds, and is then destroyed.
    /// </summary>
    protected virtual IEnumerator DestroyLayerCoroutine(int layer)
    {
        List<GameObject> notEatens = new List<GameObject>();
        float duration = 0.5f;
        float timer = 0.0f;

        int summ = 0;
        for (int i = 0; i < layer; i++)
        {
            summ += seedsOnRadiuses[i];
        }

        for (int i = summ; i < summ + seedsOnRadiuses[layer]; i++)
        {
            if (seeds[i].seedState != Seed.SeedState.Eaten)
            {
                notEatens.Add(seeds[i].TakeSeed().gameObject);
            }
        }
        
        while (timer < duration)
        {
            timer += Time.deltaTime;
            if (timer > duration)
            {
                timer = duration;
            }

            foreach (var g in notEatens)
            {
                g.transform.position += new Vector3(0, -10.0f * Time.deltaTime, 0);
                g.transform.Rotate(new Vector3(0, 0, -10.0f * Time.deltaTime));
            }

            yield return null;
        }

        foreach (var g in notEatens)
        {
            Destroy(g);
        }
    }

    /// <summary>
    /// Slides a new insect from 3 units above the centre down to the top of the outer ring over
    /// 0.33 seconds. The insect field is set only on arrival, so Update does not move it during the
    /// slide.
    /// </summary>
    private IEnumerator InsectAppearCoroutine()
    {
        float duration = 0.33f;
        float timer = 0.0f;
        Vector3 startPosition = transform.position + new Vector3(0, 3, 0);
        Vector3 targetPosition = new Vector3(0, transform.position.y + radius, 0);
        Insect newInsect = Instantiate(insectPrefab);
        newInsect.transform.position = startPosition;
        newInsect.transform.rotation = Quaternion.Euler(0, 0, 90.0f);
        while (timer < duration)
        {
            timer += Time.deltaTime;
            if (timer > duration)
            {
                timer = duration;
            }

            newInsect.transform.position = startPosition + (targetPosition - startPosition) * (timer / duration);
            yield return null;
        }

        insect = newInsect;
    }

    /// <summary>
    /// Marks every seed in the current ring's block as top and refreshes it. The centre sprite
    /// shrinks by radiusShift for each cleared ring, without the 1.1 factor the hen uses.
    /// </summary>
    public void UpdateSeedVisual()
    {
        if (middle)
        {
            middle.transform.localScale = new Vector3(2.3f * (radius - radiusShift * currentRow), 2.3f * (radius - radiusShift * currentRow), 1.0f);
        }
        int goodSeedRow = currentRow;
        int prevSumm = 0;
        int currentSumm = 0;
        for (int k = 0; k < goodSeedRow; k++)
        {
            prevSumm += seedsOnRadiuses[k];
        }
        for (int k = 0; k < Mathf.Min(goodSeedRow + 1, seedsOnRadiuses.Count); k++)
        {
            currentSumm += seedsOnRadiuses[k];
        }

        for (int k = prevSumm; k < currentSumm; k++)
        {
            seeds[k].isOnTopRadius = true;
            seeds[k].UpdateVisual();
        }
    }

    /// <summary>
    /// Fires at random seeds in the current ring only and returns the score at once. The hits,
    /// counter updates and removal happen a second later in LaserExplodeCoroutine.
    /// </summary>
    public override int LaserExplode(Seed laser)
    {
        int index = seeds.IndexOf(laser);
        int wormsEaten = 0;
        List<Seed> neighbours = new List<Seed>();
        int forwardIndex = index;
        int apprSeedsCounter = 0;
        
        int goodSeedRow = currentRow;
        int prevSumm = 0;
        int currentSumm = 0;
        for (int k = 0; k < goodSeedRow; k++)
        {
            prevSumm += seedsOnRadiuses[k];
        }
        for (int k = 0; k < Mathf.Min(goodSeedRow + 1, seedsOnRadiuses.Count); k++)
        {
            currentSumm += seedsOnRadiuses[k];
        }
        
        // Counts the Default good and bad seeds in the block; this count caps how many targets are
        // picked.
        for (int i = prevSumm; i < currentSumm; i++)
        {
            if (seeds[i].seedType == Seed.SeedType.Good || seeds[i].seedType == Seed.SeedType.Bad)
            {
                if (seeds[i].seedState == Seed.SeedState.Default)
                {
                    apprSeedsCounter++;
                }
            }
        }
        
        int cycle = 0;
        // Up to 5 distinct seeds in the current ring are picked. The cap counts only Default good
        // and bad seeds, yet the picker accepts any type not Eaten or Respawn.
        while (cycle < Mathf.Min(5, apprSeedsCounter))
        {
            forwardIndex = Random.Range(prevSumm, currentSumm);
            if (seeds[forwardIndex].seedState != Seed.SeedState.Eaten && seeds[forwardIndex].seedState != Seed.SeedState.Respawn && !neighbours.Contains(seeds[forwardIndex]))
            {
                cycle++;
                neighbours.Add(seeds[forwardIndex]);
            }
        }
        
        StartCoroutine(LaserExplodeCoroutine(laser, neighbours));
        // The score is 3 per bad seed hit and 1 per other seed; wormsEaten is never raised, so it
        // adds nothing.
        int res = 0;
        foreach (Seed s in neighbours)
        {
            if (s.seedType == Seed.SeedType.Bad)
            {
                res += 3;
            }
            else
            {
                res += 1;
            }
        }

        res += wormsEaten * 10;
        return res;
    }

    /// <summary>
    /// Draws one beam for each target, centred between the laser and that target, angled along the
    /// line between them and scaled by distance / 4. After one second it updates the counters,
    /// checks whether the good seeds are used up, marks each target eaten and shows a burst there.
    /// The beams go at that point and the bursts half a second later.
    /// </summary>
    private IEnumerator LaserExplodeCoroutine(Seed laser, List<Seed> neighbours)
    {
        float duration = 1.0f;
        float timer = 0.0f;

        List<GameObject> toExplode = new List<GameObject>();
        List<GameObject> toExplodeVisual = new List<GameObject>();

        foreach (var n in neighbours)
        {
            var pos = laser.transform.position - n.transform.position;
            float scale = pos.magnitude / 4.0f;
            var g = Instantiate(laserPrefab, n.transform.position + pos / 2.0f, Quaternion.Euler(0, 0, Mathf.Atan2(pos.y, pos.x) * Mathf.Rad2Deg), seedHolder);
            g.transform.localScale = new Vector3(scale, scale, scale);
            toExplode.Add(g);
        }

        while (timer < duration)
        {
            timer += Time.deltaTime;
            if (timer > duration)
            {
                timer = duration;
            }
            
            yield return null;
        }

        for (int i = 0; i < neighbours.Count; i++)
        {
            // Counters are updated only for targets still Default (or showing their worm) after the
            // one-second delay, so seeds eaten meanwhile are not counted twice.
            if (neighbours[i].seedState == Seed.SeedState.Default || neighbours[i].seedState == Seed.SeedState.Worm)
            {
                if (neighbours[i].seedType == Seed.SeedType.Good)
                {
                    GoodSeedEaten();
                }
                else if (neighbours[i].seedType == Seed.SeedType.Respawn)
                {
                    GoodSeedEaten();
                }
                else if (neighbours[i].seedType == Seed.SeedType.Bad && neighbours[i].seedState == Seed.SeedState.Worm)
                {
                    WormEaten(neighbours[i].wormSize);
                }
            }
        }

        // Runs once, after all targets are counted, so several good seeds hit in one blast lead to
        // a single Finish call.
        if (goodSeedCounter <= 0)
        {
            Gameplay.Instance.Finish(false);
        }

        foreach (var n in neighbours)
        {
            n.WasEaten();
            GameObject g = Instantiate(laserPrefabBoom,  n.transform.position, Quaternion.identity, seedHolder);
            toExplodeVisual.Add(g);
        }

        foreach (var e in toExplode)
        {
            Destroy(e);
        }
        
        yield return new WaitForSeconds(0.5f);

        foreach (var e in toExplodeVisual)
        {
            Destroy(e);
        }
    }

    /// <summary>
    /// Blasts the current ring and, if there is one, the next inner ring, updating counters at once
    /// as each seed is hit. prevSumm[n] and currentSumm[n] are the block bounds for ring currentRow
    /// + n.
    /// </summary>
    public override void BombExplode(Seed bomb)
    {
        bomb.Explode();
        int index = seeds.IndexOf(bomb);
        int wormC = 0;
        List<Seed> neighbours = new List<Seed>();
        int[] prevSumm = new int[2];
        int[] currentSumm = new int[2];
        int goodSeedRow = currentRow;
        
        for (int n = 0; n < 2; n++)
        {
            for (int k = 0; k < goodSeedRow + n; k++)
            {
                prevSumm[n] += seedsOnRadiuses[k];
            }
            for (int k = 0; k < Mathf.Min(goodSeedRow + 1 + n, seedsOnRadiuses.Count); k++)
            {
                currentSumm[n] += seedsOnRadiuses[k];
            }
        }

        for (int n = goodSeedRow; n <= Mathf.Min(goodSeedRow + 1, seedsOnRadiuses.Count - 1); n++)
        {
            // The bomb's local index is mapped onto ring n by the ratio of ring sizes, using
            // integer division. In the current ring this hits two seeds ahead and three behind the
            // bomb. In the inner ring it hits the mapped seed and one on each side. For a bomb at
            // local 6 in a 12-seed ring at offset 0 with a 10-seed inner ring, the hits are 7, 8,
            // 5, 4 and 3, then 18, 17 and 16.
            int pos = prevSumm[n - goodSeedRow] + (index - prevSumm[0]) * seedsOnRadiuses[n] / seedsOnRadiuses[goodSeedRow];
            for (int i = 0; i < 2 - (n - goodSeedRow); i++)
            {
                pos++;  
                if (pos > currentSumm[n - goodSeedRow] - 1)
                {
                    pos = prevSumm[n - goodSeedRow];
                }
                // Seeds that are already eaten or already hit are skipped, so nothing is counted
                // twice.
                if (seeds[pos].seedState != Seed.SeedState.Eaten && !neighbours.Contains(seeds[pos]))
                {
                    neighbours.Add(seeds[pos]);
                
                    if (seeds[pos].seedType == Seed.SeedType.Good)
                    {
                        GoodSeedEaten(n);
                    }
                    else if (seeds[pos].seedType == Seed.SeedType.Bad && seeds[pos].seedState == Seed.SeedState.Worm)
                    {
                        wormC++;
                        WormEaten(seeds[pos].wormSize);
                    }
                }
            }

            // The inner ring starts one slot further on (n - goodSeedRow), so its backward walk
            // covers the mapped seed itself.
            pos = prevSumm[n - goodSeedRow] + (n - goodSeedRow) + (index - prevSumm[0]) * seedsOnRadiuses[n] / seedsOnRadiuses[goodSeedRow];
            for (int i = 0; i < 3 - (n - goodSeedRow); i++)
            {
                pos--;  
                if (pos < prevSumm[n - goodSeedRow])
                {
                    pos = currentSumm[n - goodSeedRow] - 1;
                }
                if (seeds[pos].seedState != Seed.SeedState.Eaten && !neighbours.Contains(seeds[pos]))
                {
                    neighbours.Add(seeds[pos]);
                
                    if (seeds[pos].seedType == Seed.SeedType.Good)
                    {
                        GoodSeedEaten(n);
                    }
                    else if (seeds[pos].seedType == Seed.SeedType.Bad && seeds[pos].seedState == Seed.SeedState.Worm)
                    {
                        wormC++;
                        WormEaten(seeds[pos].wormSize);
                    }
                }
            }
        }

        StartCoroutine(ExplodeCoroutine(neighbours));
    }

    /// <summary>
    /// Takes each hit seed's object and moves it at 10 units per second along its own up axis,
    /// which points away from the centre, for one second before destroying it.
    /// </summary>
    protected virtual IEnumerator ExplodeCoroutine(List<Seed> neighbours)
    {
        float duration = 1.0f;
        float timer = 0.0f;
        
        List<GameObject> toExplode = new List<GameObject>();
        foreach (var n in neighbours)
        {
            toExplode.Add(n.TakeSeed().gameObject);
        }

        while (timer < duration)
        {
            timer += Time.deltaTime;
            if (timer > duration)
            {
                timer = duration;
            }

            foreach (var n in toExplode)
            {
                n.transform.position += 10.0f * Time.deltaTime * new Vector3(Mathf.Sin(-n.transform.rotation.eulerAngles.z * Mathf.Deg2Rad), Mathf.Cos(-n.transform.rotation.eulerAngles.z * Mathf.Deg2Rad), 0);
            }
            
            yield return null;
        }

        foreach (var e in toExplode)
        {
            Destroy(e);
        }
    }

    private IEnumerator WormCoroutine()
    {
        yield return new WaitForSeconds(wormStartInterval);
        // Each round picks a random Default bad seed in the rings up to and including currentRow.
        // The coroutine ends early when none is left.
        while (wormCounter > 0)
        {
            List<Seed> badSeeds = new List<Seed>();
            float summRow = 0;
            for(int r = 0; r < currentRow + 1; r++)
            {
                summRow += seedsOnRadiuses[r];
            }
            for (int i = 0; i < seeds.Count; i++)
            {
                if (i < summRow && seeds[i].seedType == Seed.SeedType.Bad && seeds[i].seedState == Seed.SeedState.Default)
                {
                    badSeeds.Add(seeds[i]);
                }
            }

            if (badSeeds.Count == 0) break;
            int k = Random.Range(0, badSeeds.Count);
            // The state is checked again after the wait, because the seed may have been eaten or
            // changed while it opened.
            yield return new WaitUntil(() => badSeeds[k].IsOpened());
            if(badSeeds[k].seedState == Seed.SeedState.Default)
                badSeeds[k].WormGetOut();
            yield return new WaitForSeconds(wormInterval);
        }
    }
    public override Seed GetNextComboSeed(Seed seed)
    {
        int index = seeds.IndexOf(seed);
        // Walks forward from the seed with wrap-around across all rings and returns the first
        // Default good seed, or null if there is none.
        for (int i = 1; i < seeds.Count; i++)
        {
            // Wraps past the end of the list. With 22 seeds, index 20 and i = 3, j becomes 1.
            int j = index + i;
            if (j > seeds.Count - 1)
            {
                j = index - seeds.Count + i;
            }

            if (seeds[j].seedType == Seed.SeedType.Good && seeds[j].seedState == Seed.SeedState.Default)
            {
                return seeds[j];
            }
        }

        return null;
    }

    public override FruitType GetFruitType()
    {
        return FruitType.Garnet;
    }

    public override Transform GetSeedHolder()
    {
        return seedHolder;
    }
}
