/*
 * Builds and runs a ring level. Init picks slot indices for a special seed, bombs, lasers, colour
 * seeds and bad seeds, gives each slot an arc width, and lays the seeds out on a circle inside
 * seedHolder. angleSizes and the seeds list stay in step by index. ShrinkFruit removes an entry
 * from both, rescales the remaining arcs back to 360 degrees, shrinks the radius and speeds up the
 * hen. Bomb and laser explosions pick nearby or random seeds, count them as eaten and pass them to
 * coroutines that animate them and call ShrinkFruit. Every unpaused frame turns the ring and the
 * hen's holder and moves any insect around the ring.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shrink : Level
{
    [SerializeField]
    private Seed seedPrefab;

    [SerializeField]
    private Insect insectPrefab;

    [SerializeField]
    protected Transform seedHolder, henHolder;

    [SerializeField]
    private SpriteRenderer middle;
    
    /// <summary>
    /// Sum of the raw slot sizes drawn in Init, used to scale them to 360 degrees; ShrinkFruit
    /// reuses it as 360 minus the removed arc.
    /// </summary>
    private float sizeSum;
    /// <summary>
    /// Arc width in degrees of each slot, kept in the same order as seeds, so an index in one names
    /// the same seed in the other.
    /// </summary>
    private List<float> angleSizes = new List<float>();
    /// <summary>
    /// Slot indices for bad seeds; this list also receives the two ring neighbours of the special
    /// seed, of each bomb and of each laser.
    /// </summary>
    private List<int> badSeedsNumbers = new List<int>();
    private List<int> bombNumbers = new List<int>();
    private List<int> laserNumbers = new List<int>();
    private List<int> colorNumbers = new List<int>();
    /// <summary>
    /// Slot of the freeze, fire or UFO seed, or -1 when the level has none.
    /// </summary>
    private int gameplayChangingSeedNumber = -1;

    [SerializeField]
    private float speedMultiplicator;
    /// <summary>
    /// Radius, hen speed and seed count as Init found them; ShrinkFruit scales from these values,
    /// not from the current ones.
    /// </summary>
    private float radiusStart, speedStart, seedsOnStart;
    [SerializeField]
    private int laserSeedsAmount, colorSeedsAmount;
    [SerializeField]
    private GameObject laserPrefab;
    [SerializeField]
    private GameObject laserPrefabBoom;

    /// <summary>
    /// Centre angle of each slot in degrees, measured clockwise from the top of the ring; Init
    /// writes it and Start reads it.
    /// </summary>
    private List<float> angles;

    protected override void Init()
    {
        radiusStart = radius;
        speedStart = henSpeed;
        seedsOnStart = seedsAmount;

        // The middle sprite is scaled to the ring's diameter, twice the radius.
        middle.transform.localScale = new Vector3(2 * (radius), 2 * (radius), 1);

        BaseSceneManager<Hen>.Instance.correction = new Vector3(0, 0, 0);

        Random.InitState(Mathf.RoundToInt(System.DateTime.Now.Second * 1000f));

        if (gameplayChangingSeedType != GameplayChangingSeedType.GCST_None)
        {
            // The special seed's two ring neighbours become bad seeds, wrapping at the ends: with
            // 20 seeds and slot 19 chosen, slots 0 and 18 are marked.
            gameplayChangingSeedNumber = Random.Range(0, seedsAmount);
            if (gameplayChangingSeedNumber + 1 < seedsAmount)
            {
                badSeedsNumbers.Add(gameplayChangingSeedNumber + 1);
            }
            else
            {
                badSeedsNumbers.Add(0);
            }
            if (gameplayChangingSeedNumber - 1 >= 0)
            {
                badSeedsNumbers.Add(gameplayChangingSeedNumber - 1);
            }
            else
            {
                badSeedsNumbers.Add(seedsAmount - 1);
            }
        }

        int counter = 0;
        // At most 100 draws are made, so a crowded ring can end up with fewer bombs than
        // bombsAmount. A draw is rejected if it lies within 3 slots of a chosen bomb or of the
        // special seed. The distance is tested both directly and the other way round the ring.
        while (bombNumbers.Count < bombsAmount && counter < 100)
        {
            counter++;
            int number = Random.Range(0, seedsAmount);
            bool goodNumber = true;
            foreach (int n in bombNumbers)
            {
                if (Mathf.Abs(n - number) < 4 || seedsAmount - Mathf.Abs(n - number) < 4)
                {
                    goodNumber = false;
                }
            }
            if (Mathf.Abs(gameplayChangingSeedNumber - number) < 4 || seedsAmount - Mathf.Abs(gameplayChangingSeedNumber - number) < 4)
            {
                goodNumber = false;
            }
            if (goodNumber)
            {
                bombNumbers.Add(number);
                if (number + 1 < seedsAmount)
                {
                    badSeedsNumbers.Add(number + 1);
                }
                else
                {
                    badSeedsNumbers.Add(0);
                }
                if (number - 1 >= 0)
                {
                    badSeedsNumbers.Add(number - 1);
                }
                else
                {
                    badSeedsNumbers.Add(seedsAmount - 1);
                }
            }
        }

        counter = 0;
        // Lasers are drawn the same way as bombs, but they must also stay at least 4 slots from
        // every bomb; their neighbours likewise become bad seeds.
        while (laserNumbers.Count < laserSeedsAmount && counter < 100)
        {
            counter++;
            int number = Random.Range(0, seedsAmount);
            bool goodNumber = true;
            foreach (int n in laserNumbers)
            {
                if (Mathf.Abs(n - number) < 4 || seedsAmount - Mathf.Abs(n - number) < 4)
                {
                    goodNumber = false;
                }
            }
            foreach (int n in bombNumbers)
            {
                if (Mathf.Abs(n - number) < 4 || seedsAmount - Mathf.Abs(n - number) < 4)
                {
                    goodNumber = false;
                }
            }
            if (Mathf.Abs(gameplayChangingSeedNumber - number) < 4 || seedsAmount - Mathf.Abs(gameplayChangingSeedNumber - number) < 4)
            {
                goodNumber = false;
            }
            if (goodNumber)
            {
                laserNumbers.Add(number);
                if (number + 1 < seedsAmount)
                {
                    badSeedsNumbers.Add(number + 1);
                }
                else
                {
                    badSeedsNumbers.Add(0);
                }
                if (number - 1 >= 0)
                {
                    badSeedsNumbers.Add(number - 1);
                }
                else
                {
                    badSeedsNumbers.Add(seedsAmount - 1);
                }
            }
        }

        counter = 0;
        // Colour seeds keep the same spacing from lasers, bombs, each other and the special seed,
        // but their neighbours are not forced to be bad.
        while (colorNumbers.Count < colorSeedsAmount && counter < 100)
        {
            counter++;
            int number = Random.Range(0, seedsAmount);
            bool goodNumber = true;
            foreach (int n in laserNumbers)
            {
                if (Mathf.Abs(n - number) < 4 || seedsAmount - Mathf.Abs(n - number) < 4)
                {
                    goodNumber = false;
                }
            }
            foreach (int n in bombNumbers)
            {
                if (Mathf.Abs(n - number) < 4 || seedsAmount - Mathf.Abs(n - number) < 4)
                {
                    goodNumber = false;
                }
            }
            foreach (int n in colorNumbers)
            {
                if (Mathf.Abs(n - number) < 4 || seedsAmount - Mathf.Abs(n - number) < 4)
                {
                    goodNumber = false;
                }
            }
            if (Mathf.Abs(gameplayChangingSeedNumber - number) < 4 || seedsAmount - Mathf.Abs(gameplayChangingSeedNumber - number) < 4)
            {
                goodNumber = false;
            }
            if (goodNumber)
            {
                colorNumbers.Add(number);
            }
        }

        counter = 0;
        // Random bad seeds are added only until the list, forced neighbours included, reaches
        // badSeedsAmount, so none are added if the neighbours already reach it. A draw is skipped
        // if its slot is already bad or holds a bomb, laser, colour or special seed, and the loop
        // stops after 100 draws.
        while (badSeedsNumbers.Count < badSeedsAmount && counter < 100)
        {
            counter++;
            int number = Random.Range(0, seedsAmount);
            if (!badSeedsNumbers.Contains(number) && !colorNumbers.Contains(number) && !bombNumbers.Contains(number) && !laserNumbers.Contains(number) && number != gameplayChangingSeedNumber)
            {
                badSeedsNumbers.Add(number);
            }
        }

        for (int i = 0; i < seedsAmount; i++)
        {
            // Special slots get a fixed size of 100, and ordinary slots get a random size between
            // 90 and 110, so the gaps round the ring vary slightly.
            float size = bombNumbers.Contains(i) || laserNumbers.Contains(i) || colorNumbers.Contains(i) || i == gameplayChangingSeedNumber ? 100 : Random.Range(90f, 110f);
            angleSizes.Add(size);
            sizeSum += size;
        }

        // Scales the sizes so they sum to 360 degrees; sizeSum is a float, so the division is not
        // integer. Sizes 90, 100 and 110 sum to 300 and become 108, 120 and 132.
        for (int i = 0; i < seedsAmount; i++)
        {
            angleSizes[i] *= 360 / sizeSum;
        }
        
        // Each slot's angle is the centre of its arc: the running total adds half the previous arc
        // and half the current one. Arcs 108, 120 and 132 give centres 54, 168 and 294.
        angles = new List<float>();
        angles.Add(angleSizes[0] / 2);
        float curAngle = angleSizes[0] / 2;
        for (int i = 1; i < seedsAmount; i++)
        {
            curAngle += angleSizes[i - 1] / 2;
            curAngle += angleSizes[i] / 2;
            angles.Add(curAngle);
        }

        for (int i = 0; i < seedsAmount; i++)
        {            
            Seed seed = Instantiate(seedPrefab, seedHolder);
            // Bad is tested first, then bomb, special, laser and colour, and the spacing rules
            // above keep these sets apart. Only a Good seed adds to goodSeedCounter.
            if (badSeedsNumbers.Contains(i))
            {
                seed.InitType(Seed.SeedType.Bad);
                badSeeds.Add(seed);
            }
            else if (bombNumbers.Contains(i))
            {
                seed.InitType(Seed.SeedType.Bomb);
            }          
            else if (gameplayChangingSeedNumber == i)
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
            else if (laserNumbers.Contains(i))
            {
                seed.InitType(Seed.SeedType.Laser);
            }
            else if (colorNumbers.Contains(i))
            {
                seed.InitType(Seed.SeedType.Color);
            }
            else
            {
                seed.InitType(Seed.SeedType.Good);
                goodSeedCounter++;
            }
            seeds.Add(seed);

            float r = radius;
            float _angle = angles[i] * Mathf.Deg2Rad;
            // Scale is this arc relative to an even share, times radius, times 20/seedsAmount.
            // With 20 seeds, an 18-degree arc and radius 2, the scale is 18/18 * 2 * 1 = 2.
            float rot = angleSizes[i] / (360f / seedsAmount) * radius * (20f / seedsAmount);

            // Sine for x and cosine for y put angle 0 at the top, with angles growing clockwise;
            // rotating by the negative angle turns each seed's up axis outward from the centre.
            seed.transform.localPosition = new Vector3(r * Mathf.Sin(_angle), r * Mathf.Cos(_angle), 0);
            seed.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -angles[i]));
            seed.transform.localScale = new Vector3(rot, rot, 1);
        }

        if (insectPresent)
        {
            StartCoroutine(InsectAppearCoroutine());
        }

        // StartCoroutine runs WormCoroutine only up to its first wait, so wormCounter is set on
        // the next line before the loop condition is first tested.
        wormCoroutine = StartCoroutine(WormCoroutine());
        wormCounter = 3;
        goodSeedsOnStart = goodSeedCounter;
    }

    private void Start()
    {
        foreach (Seed s in seeds)
        {
            s.UpdateVisual();
        }

        // Each line runs from the seed's origin along its local down axis, toward the middle. Its
        // length is the current level's radius divided by the seed's scale, so after scaling it
        // spans that radius in the holder's units.
        for (int i = 0; i < seedsAmount; i++)
        {
            float r = radius;
            float _angle = angles[i] * Mathf.Deg2Rad;
            float rot = angleSizes[i] / (360f / seedsAmount) * radius * (20f / seedsAmount);
            if (seeds[i].lineRend != null)
            {
                seeds[i].lineRend.SetPosition(0, new Vector3(0, 0, 0));
                seeds[i].lineRend.SetPosition(1, new Vector3(0, -BaseSceneManager<Gameplay>.Instance.GetCurrentLevel().radius / (rot), 0));
            }
        }
    }

    private void Update()
    {
        if (!BaseSceneManager<Gameplay>.Instance.IsPaused())
        {
            UpdateMovement();
        }
    }

    public override void ShrinkFruit(Seed seedEaten)
    {
        // A seed that is not in the list is ignored, so the explosion code can call this again for
        // a seed that was already removed.
        int index = seeds.IndexOf(seedEaten);
        if (index == -1)
        {
            return;
        }
        seedsAmount--;
        // When the count reaches zero, this returns before the lists, the radius or the layout are
        // changed.
        if (seedsAmount == 0)
        {
            return;
        }
        // The arcs summed to 360, so removing one leaves 360 minus its width, and rescaling
        // restores 360. Arcs 108, 120 and 132 with 120 removed leave 240 and become 162 and 198.
        sizeSum = 360;
        sizeSum -= angleSizes[index];

        angleSizes.RemoveAt(index);

        for (int i = 0; i < seedsAmount; i++)
        {
            angleSizes[i] *= 360 / sizeSum;
        }

        // These centre angles go into a local list used only by the layout loop below; the angles
        // field keeps Init's values.
        List<float> angles = new List<float>();
        angles.Add(angleSizes[0] / 2);
        float curAngle = angleSizes[0] / 2;
        for (int i = 1; i < seedsAmount; i++)
        {
            curAngle += angleSizes[i - 1] / 2;
            curAngle += angleSizes[i] / 2;
            angles.Add(curAngle);
        }

        seeds.RemoveAt(index);

        // The radius shrinks in proportion to the seeds left: a start radius of 2 with 20 seeds
        // and 15 left gives 1.5. The hen holder then moves onto the new circle.
        radius = radiusStart * seeds.Count * 1f / seedsOnStart;
        henHolder.transform.localPosition = new Vector3(0, -radius, 0);
        // Hen speed moves from its start value toward speedMultiplicator times that value as the
        // eaten fraction grows. With 5 of 20 seeds gone and a multiplicator of 2, t is 0.25 and
        // the speed is 1.25 times the start.
        henSpeed = speedStart * Mathf.Lerp(1, speedMultiplicator, (seedsOnStart - seedsAmount) / seedsOnStart);

        // Every remaining seed is repositioned, rotated and rescaled with the same formulas as
        // Init, and its line is recalculated for the new scale.
        for (int i = 0; i < seedsAmount; i++)
        {
            Seed seed = seeds[i];
            float r = radius;
            float _angle = angles[i] * Mathf.Deg2Rad;
            float rot = angleSizes[i] / (360f / seedsAmount) * radius * (20f / seedsAmount);
            seed.transform.localPosition = new Vector3(r * Mathf.Sin(_angle), r * Mathf.Cos(_angle), 0);
            seed.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -angles[i]));
            seed.transform.localScale = new Vector3(rot, rot, 1);
            if (seed.lineRend != null)
            {
                seed.lineRend.SetPosition(0, new Vector3(0, 0, 0));
                seed.lineRend.SetPosition(1, new Vector3(0, -BaseSceneManager<Gameplay>.Instance.GetCurrentLevel().radius / (rot), 0));
            }
        }
    }

    protected virtual void UpdateMovement()
    {
        // The seed ring and the hen holder's parent spin at their own rates, in degrees per
        // second.
        seedHolder.Rotate(0, 0, speed * Time.deltaTime);
        henHolder.parent.Rotate(0, 0, henSpeed * Time.deltaTime);
        if (insect != null)
        {
            // The insect keeps its orbit angle in its own z rotation. Each frame adds 2.5 times
            // the ring speed, places the insect at radius from this object's position (angle 0 on
            // the right, 90 at the top) and turns it to that angle.
            float curInsectAngle = insect.transform.eulerAngles.z;
            curInsectAngle += Time.deltaTime * speed * 2.5f;
            insect.transform.position = transform.position + new Vector3((radius) * Mathf.Cos(curInsectAngle * Mathf.Deg2Rad), radius * Mathf.Sin(curInsectAngle * Mathf.Deg2Rad), 0);
            insect.transform.rotation = Quaternion.Euler(0, 0, curInsectAngle);
        }
    }

    public override Transform GetHenHolder(Vector3 initialPosition)
    {
        // Puts the holder at the bottom of its parent, a local angle of 270 degrees. The parent is
        // then turned by the hen's world angle from the parent minus 270, so the holder lands on
        // the line toward the hen. With the hen straight to the right, Atan2 gives 0 and the
        // parent turns by -270 degrees.
        henHolder.transform.localPosition = new Vector3(0, -radius, 0);
        Vector3 diff = BaseSceneManager<Hen>.Instance.transform.position - henHolder.parent.position;
        float curAngle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
        henHolder.parent.localRotation = Quaternion.Euler(0f, 0f, curAngle - 270);
        return henHolder;
    }

    private IEnumerator InsectAppearCoroutine()
    {
        float duration = 0.33f;
        float timer = 0f;
        // The insect starts 3 units above this object and slides in a straight line to the top of
        // the ring over 0.33 seconds. The timer is clamped, so the last frame lands exactly on the
        // target.
        Vector3 startPosition = transform.position + new Vector3(0, 3, 0);
        Vector3 targetPosition = new Vector3(0, transform.position.y + radius, 0);
        Insect newInsect = Instantiate(insectPrefab);
        newInsect.transform.position = startPosition;
        newInsect.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
        while (timer < duration)
        {
            timer += Time.deltaTime;
            if (timer > duration)
            {
                timer = duration;
            }
            newInsect.transform.position = startPosition + (targetPosition - startPosition) * timer / duration;
            yield return null;
        }
        // The field is set only now, so UpdateMovement starts orbiting the insect after it
        // arrives. Its 90-degree rotation matches its position at the top.
        insect = newInsect;
    }

    public override int LaserExplode(Seed laser)
    {        
        int initialIndex = seeds.IndexOf(laser);
        int wormsEaten = 0;
        // The laser leaves the ring first, so the count and the random picks below cover only the
        // remaining seeds.
        ShrinkFruit(laser);
        List<Seed> toExplode = new List<Seed>();
        int currentIndex = initialIndex;

        int emptySeedsLeft = 0;
        // Only Good and Bad seeds in the Default state are counted, and the picks are capped at
        // the smaller of 5 and that count.
        for (int i = 0; i < seedsAmount; i++)
        {
            if (seeds[i].seedType == Seed.SeedType.Good || seeds[i].seedType == Seed.SeedType.Bad)
            {
                if (seeds[i].seedState == Seed.SeedState.Default)
                {
                    emptySeedsLeft++;
                }
            }
        }

        int exploded = 0;
        // Picks random, distinct seeds that are neither Eaten nor Respawn, and these may be of any
        // type. The loop ends because every counted Default seed also passes this test.
        while (exploded < Mathf.Min(5, emptySeedsLeft))
        {
            currentIndex = Random.Range(0, seedsAmount);

            if (seeds[currentIndex].seedState != Seed.SeedState.Eaten && seeds[currentIndex].seedState != Seed.SeedState.Respawn && !toExplode.Contains(seeds[currentIndex]))
            {
                exploded ++;
                toExplode.Add(seeds[currentIndex]);
            }
        }

        // The animation and removal run later in the coroutine, but the score is returned now.
        StartCoroutine(LaserExplodeCoroutine(laser, toExplode));

        int result = 0;
        // Each Bad target scores 3 and any other target scores 1, so 2 Bad and 3 other targets
        // score 9.
        foreach (Seed seed in toExplode)
        {
            if (seed.seedType == Seed.SeedType.Bad)
            {
                result += 3;
            }
            else
            {
                result++;
            }
        }
        result += wormsEaten * 10;
        return result;
    }

    private IEnumerator LaserExplodeCoroutine(Seed laser, List<Seed> neighbours)
    {
        float duration = 1;
        float timer = 0f;        

        List<GameObject> toExplode = new List<GameObject>();
        List<GameObject> toExplodeVisual = new List<GameObject>();

        // Each beam sits halfway between the laser and a target, turned along the line joining
        // them and scaled by a quarter of their distance. It is a child of seedHolder, so it turns
        // with the ring.
        foreach (Seed s in neighbours)
        {
            Vector3 diff = laser.transform.position - s.transform.position;
            float size = diff.magnitude / 4;
            GameObject laserController = Instantiate(laserPrefab, s.transform.position + diff / 2, Quaternion.Euler(0, 0, Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg), seedHolder);
            laserController.transform.localScale = new Vector3(size, size, size);
            toExplode.Add(laserController);            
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

        // Targets are counted before WasEaten is called on them. A Default Good or Respawn seed
        // counts as a good seed eaten, and a Bad seed whose worm is out passes its wormSize to
        // WormEaten.
        for (int i = 0; i < neighbours.Count; i++)
        {            
            if (neighbours[i].seedState == Seed.SeedState.Default && neighbours[i].seedType == Seed.SeedType.Good)
            {
                GoodSeedEaten();
            }
            if (neighbours[i].seedState == Seed.SeedState.Default && neighbours[i].seedType == Seed.SeedType.Respawn)
            {
                GoodSeedEaten();
            }
            if (neighbours[i].seedType == Seed.SeedType.Bad && neighbours[i].seedState == Seed.SeedState.Worm)
            {
                WormEaten(neighbours[i].wormSize);
            }

        }
        // The level finishes with false once SeedsLeft reaches zero or less, before the targets
        // leave the ring.
        if (SeedsLeft() <= 0)
        {
            BaseSceneManager<Gameplay>.Instance.Finish(false);
        }
        // Each target is marked eaten, gets an explosion object at its position and is removed
        // from the ring. The beams are destroyed at once and the explosions half a second later.
        foreach (Seed s in neighbours)
        {
            s.WasEaten();
            GameObject laserBoom = Instantiate(laserPrefabBoom, s.transform.position, Quaternion.identity, seedHolder);
            ShrinkFruit(s);
            toExplodeVisual.Add(laserBoom);
        }
        foreach (GameObject g in toExplode)
        {
            Destroy(g);
        }
        yield return new WaitForSeconds(0.5f);
        foreach (GameObject g in toExplodeVisual)
        {
            Destroy(g);
        }
    }

    public override void BombExplode(Seed bomb)
    {
        int initialIndex = seeds.IndexOf(bomb);
        int wormsEaten = 0;
        ShrinkFruit(bomb);
        List<Seed> toExplode = new List<Seed>();
        // ShrinkFruit took the bomb out of the list, so its right neighbour now sits at its old
        // index.
        int currentIndex = initialIndex - 1;
        // Walks up to two seeds to the right, wrapping past the end of the list. Eaten and Respawn
        // seeds are skipped and not replaced, and the Contains test stops a small ring from
        // counting the same seed twice.
        for (int i = 0; i < 2; i++)
        {
            currentIndex++;
            if (currentIndex > seeds.Count - 1)
            {
                currentIndex = 0;
            }
            if (seeds[currentIndex].seedState != Seed.SeedState.Eaten && seeds[currentIndex].seedState != Seed.SeedState.Respawn && !toExplode.Contains(seeds[currentIndex]))
            {
                toExplode.Add(seeds[currentIndex]);
                // Scoring happens here at once, whereas LaserExplode counts its targets inside its
                // coroutine.
                if (seeds[currentIndex].seedType == Seed.SeedType.Good)
                {
                    GoodSeedEaten();
                }
                if (seeds[currentIndex].seedType == Seed.SeedType.Respawn)
                {
                    GoodSeedEaten();
                }
                if (seeds[currentIndex].seedType == Seed.SeedType.Bad && seeds[currentIndex].seedState == Seed.SeedState.Worm)
                {
                    wormsEaten++;
                    WormEaten(seeds[currentIndex].wormSize);
                }
            }
        }
        // Walks up to two seeds to the left of the bomb's old slot, wrapping to the end. With 3
        // seeds left and an old index of 2, the right walk takes 2 and 0, and the left walk takes
        // 1, then finds 0 already taken.
        currentIndex = initialIndex;
        for (int i = 0; i < 2; i++)
        {
            currentIndex--;
            if (currentIndex < 0)
            {
                currentIndex = seeds.Count - 1;
            }
            if (seeds[currentIndex].seedState != Seed.SeedState.Eaten && seeds[currentIndex].seedState != Seed.SeedState.Respawn && !toExplode.Contains(seeds[currentIndex]))
            {
                toExplode.Add(seeds[currentIndex]);
                if (seeds[currentIndex].seedType == Seed.SeedType.Good)
                {
                    GoodSeedEaten();
                }
                if (seeds[currentIndex].seedType == Seed.SeedType.Respawn)
                {
                    GoodSeedEaten();
                }
                if (seeds[currentIndex].seedType == Seed.SeedType.Bad && seeds[currentIndex].seedState == Seed.SeedState.Worm)
                {
                    wormsEaten++;
                    WormEaten(seeds[currentIndex].wormSize);
                }
            }
        }
        StartCoroutine(ExplodeCoroutine(toExplode));
    }

    public override void GoodSeedEaten()
    {
        goodSeedCounter--;
    }

    private IEnumerator ExplodeCoroutine(List<Seed> neighbours)
    {
        float duration = 1;
        float timer = 0f;

        List<GameObject> toExplode = new List<GameObject>();

        foreach (Seed s in neighbours)
        {
            // TakeSeed returns the object that flies away, and the seed leaves the ring before the
            // animation starts.
            toExplode.Add(s.TakeSeed());
            ShrinkFruit(s);
        }
        while (timer < duration)
        {
            timer += Time.deltaTime;
            if (timer > duration)
            {
                timer = duration;
            }
            foreach (GameObject g in toExplode)
            {
                // The vector (sin(-z), cos(-z)) is the object's local up direction, so each piece
                // moves 10 units per second along it for one second before being destroyed.
                g.transform.position += 10 * Time.deltaTime * new Vector3(Mathf.Sin(-g.transform.rotation.eulerAngles.z * Mathf.Deg2Rad), Mathf.Cos(-g.transform.rotation.eulerAngles.z * Mathf.Deg2Rad), 0f);
            }
            yield return null;
        }
        foreach (GameObject g in toExplode)
        {
            Destroy(g);
        }
    }

    private IEnumerator WormCoroutine()
    {
        yield return new WaitForSeconds(wormStartInterval);
        // After the starting delay, each round brings out the worm of a random Bad seed in the
        // Default state, then waits wormInterval. The coroutine stops early when no such seed
        // remains.
        while (wormCounter > 0)
        {
            List<Seed> bads = new List<Seed>();
            foreach (Seed s in seeds)
            {
                if (s.seedType == Seed.SeedType.Bad && s.seedState == Seed.SeedState.Default)
                {
                    bads.Add(s);
                }
            }
            if (bads.Count == 0)
            {
                yield break;
            }
            bads[Random.Range(0, bads.Count)].WormGetOut();
            yield return new WaitForSeconds(wormInterval);
        }
    }

    public override Seed GetNextComboSeed(Seed seed)
    {
        int startIndex = seeds.IndexOf(seed);
        // Walks forward from the given seed round the list, wrapping past the end, and returns the
        // first Good seed in the Default state, or null if there is none. With 5 seeds and the
        // given seed at index 3, the order is 4, 0, 1, 2.
        for (int _i = 1; _i < seeds.Count; _i++)
        {
            int i = startIndex + _i;
            if (i > seeds.Count - 1)
            {
                i = startIndex - seeds.Count + _i;
            }
            if (seeds[i].seedType == Seed.SeedType.Good && seeds[i].seedState == Seed.SeedState.Default)
            {
                return seeds[i];
            }
        }
        return null;
    }

    public override FruitType GetFruitType()
    {
        return FruitType.Cherry;
    }

    public override Transform GetSeedHolder()
    {
        return seedHolder;
    }
}
