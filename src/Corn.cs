using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Level whose seeds sit on one turning ring, laid out like Shrink's but never shrinking. Almond,
/// Apple and MovingCorn change the seeds, the fruit and the movement through the virtual hooks.
/// </summary>
public class Corn : Level
{
    [SerializeField]
    private Seed seedPrefab;

    [SerializeField]
    private Insect insectPrefab;

    [SerializeField]
    protected Transform seedHolder, henHolder;

    [SerializeField]
    private int laserSeedsAmount, colorSeedsAmount;

    [SerializeField]
    private GameObject laserPrefab, laserPrefabBoom;

    /// <summary>
    /// When set, the good seeds are Respawn seeds that grow back GetTurnsForRespawn turns after
    /// being eaten.
    /// </summary>
    [SerializeField]
    private bool respawnSeeds;

    /// <summary>
    /// Arcs in degrees, adding up to 360, and the arc centres; both line up index for index with
    /// seeds.
    /// </summary>
    protected List<float> angleSizes = new List<float>();
    protected List<float> angles = new List<float>();

    /// <summary>
    /// Factor on the ring's turning speed: 1 turns it as set, -1 turns it backwards.
    /// </summary>
    protected float speedMultiplicator = 1f;

    protected override void Init()
    {
        BaseSceneManager<Hen>.Instance.correction = new Vector3(0, 0, 0);

        // Seeded from the wall-clock second, so only 60 layouts exist per level.
        Random.InitState(Mathf.RoundToInt(System.DateTime.Now.Second * 1000f));

        List<int> badNumbers = new List<int>();
        List<int> bombNumbers = new List<int>();
        List<int> laserNumbers = new List<int>();
        List<int> colorNumbers = new List<int>();
        int specialNumber = -1;
        // The Freeze/Fire/UFO seed, bombs and lasers get both ring neighbours as bad seeds; colour
        // seeds get none. Specials keep 4 slots apart.
        if (gameplayChangingSeedType != GameplayChangingSeedType.GCST_None)
        {
            specialNumber = Random.Range(0, seedsAmount);
            AddNeighbours(badNumbers, specialNumber);
        }
        PickSlots(bombNumbers, bombsAmount, specialNumber, badNumbers, bombNumbers);
        PickSlots(laserNumbers, laserSeedsAmount, specialNumber, badNumbers, bombNumbers, laserNumbers);
        PickSlots(colorNumbers, colorSeedsAmount, specialNumber, null, bombNumbers, laserNumbers, colorNumbers);

        // Neighbours already count toward badSeedsAmount, so the random fill only tops it up.
        for (int counter = 0; badNumbers.Count < badSeedsAmount && counter < 100; counter++)
        {
            int number = Random.Range(0, seedsAmount);
            if (number != specialNumber && !badNumbers.Contains(number) && !bombNumbers.Contains(number) && !laserNumbers.Contains(number) && !colorNumbers.Contains(number))
            {
                badNumbers.Add(number);
            }
        }

        // Specials weigh 100 and plain seeds 100 ± GetSizeRandomizationRange, scaled to fill 360
        // degrees; each centre lies half of its own arc past the end of the previous arc.
        float sizeSum = 0;
        float range = GetSizeRandomizationRange();
        for (int i = 0; i < seedsAmount; i++)
        {
            float size = i == specialNumber || bombNumbers.Contains(i) || laserNumbers.Contains(i) || colorNumbers.Contains(i) ? 100 : Random.Range(100 - range, 100 + range);
            angleSizes.Add(size);
            sizeSum += size;
        }
        float curAngle = 0;
        for (int i = 0; i < seedsAmount; i++)
        {
            angleSizes[i] *= 360f / sizeSum;
            angles.Add(curAngle + angleSizes[i] / 2);
            curAngle += angleSizes[i];
        }

        for (int i = 0; i < seedsAmount; i++)
        {
            Seed seed = Instantiate(seedPrefab, seedHolder);
            if (badNumbers.Contains(i))
            {
                seed.InitType(Seed.SeedType.Bad);
                badSeeds.Add(seed);
            }
            else if (bombNumbers.Contains(i))
            {
                seed.InitType(Seed.SeedType.Bomb);
            }
            else if (i == specialNumber)
            {
                seed.InitType(gameplayChangingSeedType == GameplayChangingSeedType.GCST_Freeze ? Seed.SeedType.Freeze : gameplayChangingSeedType == GameplayChangingSeedType.GCST_Fire ? Seed.SeedType.Fire : Seed.SeedType.UFO);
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
                seed.InitType(respawnSeeds ? Seed.SeedType.Respawn : Seed.SeedType.Good);
                goodSeedCounter++;
            }
            seeds.Add(seed);
            SpecialSeedSetup(seed, i);
        }
        SpecialFruitSetup();

        if (insectPresent)
        {
            StartCoroutine(InsectAppearCoroutine());
        }
        // WormCoroutine waits 2 s before reading wormCounter.
        wormCoroutine = StartCoroutine(WormCoroutine());
        wormCounter = 3;
        goodSeedsOnStart = goodSeedCounter;
    }

    /// <summary>
    /// Draws up to amount slots in at most 100 draws, each at least 4 slots round the ring from the
    /// special seed and from every slot in spacedFrom. When bads is given, both neighbours of each
    /// drawn slot are added to it.
    /// </summary>
    private void PickSlots(List<int> picked, int amount, int special, List<int> bads, params List<int>[] spacedFrom)
    {
        for (int counter = 0; picked.Count < amount && counter < 100; counter++)
        {
            int number = Random.Range(0, seedsAmount);
            bool goodNumber = special < 0 || !IsNear(special, number);
            foreach (List<int> list in spacedFrom)
            {
                foreach (int n in list)
                {
                    goodNumber &= !IsNear(n, number);
                }
            }
            if (goodNumber)
            {
                picked.Add(number);
                if (bads != null)
                {
                    AddNeighbours(bads, number);
                }
            }
        }
    }

    private bool IsNear(int a, int b)
    {
        int distance = Mathf.Abs(a - b);
        return Mathf.Min(distance, seedsAmount - distance) < 4;
    }

    private void AddNeighbours(List<int> bads, int number)
    {
        bads.Add((number + 1) % seedsAmount);
        bads.Add((number + seedsAmount - 1) % seedsAmount);
    }

    /// <summary>
    /// The ± range of the random weights of plain seeds around 100.
    /// </summary>
    protected virtual float GetSizeRandomizationRange()
    {
        return 10f;
    }

    /// <summary>
    /// Puts seed n at the centre of its arc, facing outward, scaled like Shrink's seeds.
    /// </summary>
    protected virtual void SpecialSeedSetup(Seed seed, int n)
    {
        float ang = angles[n] * Mathf.Deg2Rad;
        float seedSize = angleSizes[n] / (360f / seedsAmount) * radius * (20f / seedsAmount);
        seed.transform.localPosition = new Vector3(radius * Mathf.Sin(ang), radius * Mathf.Cos(ang), 0f);
        seed.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -angles[n]));
        seed.transform.localScale = new Vector3(seedSize, seedSize, 1f);
    }

    /// <summary>
    /// Runs once at the end of Init, after all seeds are placed.
    /// </summary>
    protected virtual void SpecialFruitSetup()
    {
    }

    /// <summary>
    /// Seeds with a lineRend skip UpdateVisual in InitType, so they are drawn here once the level
    /// is current.
    /// </summary>
    private void Start()
    {
        foreach (Seed s in seeds)
        {
            s.UpdateVisual();
        }
    }

    private void Update()
    {
        if (!BaseSceneManager<Gameplay>.Instance.IsPaused())
        {
            UpdateMovement();
        }
    }

    protected virtual void UpdateMovement()
    {
        seedHolder.Rotate(0, 0, speed * speedMultiplicator * Time.deltaTime);
        henHolder.parent.Rotate(0, 0, henSpeed * Time.deltaTime);
        if (insect != null)
        {
            // The insect's own z angle is its orbit state; it circles at 2.5 times the seed speed.
            float angle = insect.transform.eulerAngles.z;
            angle += Time.deltaTime * speed * 2.5f;
            insect.transform.position = transform.position + new Vector3(radius * Mathf.Cos(angle * Mathf.Deg2Rad), radius * Mathf.Sin(angle * Mathf.Deg2Rad), 0);
            insect.transform.rotation = Quaternion.Euler(0, 0, angle);
        }
    }

    /// <summary>
    /// Puts the holder at the bottom of the ring and turns its parent so the holder lies on the
    /// line from the centre to the hen.
    /// </summary>
    public override Transform GetHenHolder(Vector3 initialPosition)
    {
        henHolder.transform.localPosition = new Vector3(0, -radius, 0);
        Vector3 diff = BaseSceneManager<Hen>.Instance.transform.position - henHolder.parent.position;
        henHolder.parent.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg - 270);
        return henHolder;
    }

    public override Transform GetSeedHolder()
    {
        return seedHolder;
    }

    /// <summary>
    /// Slides the insect from 3 units above the fruit to the top of the ring over 0.33 s; it orbits
    /// only once assigned.
    /// </summary>
    private IEnumerator InsectAppearCoroutine()
    {
        float duration = 0.33f;
        float timer = 0f;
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
        insect = newInsect;
    }

    /// <summary>
    /// After 2 s, one random untouched bad seed out of its hull lets its worm out every 5 s, waiting
    /// while none is out.
    /// </summary>
    private IEnumerator WormCoroutine()
    {
        yield return new WaitForSeconds(wormStartInterval);
        while (wormCounter > 0)
        {
            List<Seed> bads = seeds.FindAll(s => s.seedType == Seed.SeedType.Bad && s.seedState == Seed.SeedState.Default);
            if (bads.Count == 0)
            {
                yield return null;
                continue;
            }
            bads[Random.Range(0, bads.Count)].WormGetOut();
            yield return new WaitForSeconds(wormInterval);
        }
    }

    /// <summary>
    /// Takes up to 2 uneaten seeds on each side of the bomb, wrapping round the ring. Counters are
    /// updated at once; the pieces fly off in ExplodeCoroutine.
    /// </summary>
    public override void BombExplode(Seed bomb)
    {
        int index = seeds.IndexOf(bomb);
        List<Seed> toExplode = new List<Seed>();
        foreach (int step in new int[] { 1, 2, -1, -2 })
        {
            Seed seed = seeds[(index + step + 2 * seeds.Count) % seeds.Count];
            if (seed != bomb && seed.seedState != Seed.SeedState.Eaten && seed.seedState != Seed.SeedState.Respawn && !toExplode.Contains(seed))
            {
                toExplode.Add(seed);
                if (seed.seedType == Seed.SeedType.Good || seed.seedType == Seed.SeedType.Respawn)
                {
                    GoodSeedEaten();
                }
                else if (seed.seedState == Seed.SeedState.Worm)
                {
                    WormEaten(seed.wormSize);
                }
            }
        }
        StartCoroutine(ExplodeCoroutine(toExplode));
    }

    /// <summary>
    /// The taken pieces move 10 units per second along their own up direction for 1 s and are then
    /// destroyed.
    /// </summary>
    private IEnumerator ExplodeCoroutine(List<Seed> neighbours)
    {
        float timer = 0f;
        List<GameObject> toExplode = neighbours.ConvertAll(s => s.TakeSeed());
        while (timer < 1f)
        {
            timer += Time.deltaTime;
            foreach (GameObject g in toExplode)
            {
                float z = -g.transform.rotation.eulerAngles.z * Mathf.Deg2Rad;
                g.transform.position += 10 * Time.deltaTime * new Vector3(Mathf.Sin(z), Mathf.Cos(z), 0f);
            }
            yield return null;
        }
        foreach (GameObject g in toExplode)
        {
            Destroy(g);
        }
    }

    /// <summary>
    /// Aims at up to 5 random seeds that are neither eaten nor respawning and returns the score at
    /// once: 3 per bad seed and 1 per other. The seeds are eaten a second later.
    /// </summary>
    public override int LaserExplode(Seed laser)
    {
        List<Seed> free = seeds.FindAll(s => s != laser && s.seedState != Seed.SeedState.Eaten && s.seedState != Seed.SeedState.Respawn);
        List<Seed> toExplode = new List<Seed>();
        int result = 0;
        while (toExplode.Count < 5 && free.Count > 0)
        {
            Seed seed = free[Random.Range(0, free.Count)];
            free.Remove(seed);
            toExplode.Add(seed);
            result += seed.seedType == Seed.SeedType.Bad ? 3 : 1;
        }
        StartCoroutine(LaserExplodeCoroutine(laser, toExplode));
        return result;
    }

    /// <summary>
    /// Draws a beam from the laser to each target, waits 1 s, updates the counters of the targets
    /// not eaten meanwhile, lets Gameplay finish when no good seed is left, and eats the targets.
    /// The booms are destroyed 0.5 s later.
    /// </summary>
    private IEnumerator LaserExplodeCoroutine(Seed laser, List<Seed> neighbours)
    {
        List<GameObject> beams = new List<GameObject>();
        List<GameObject> booms = new List<GameObject>();
        foreach (Seed s in neighbours)
        {
            Vector3 diff = laser.transform.position - s.transform.position;
            GameObject beam = Instantiate(laserPrefab, s.transform.position + diff / 2, Quaternion.Euler(0, 0, Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg), seedHolder);
            beam.transform.localScale = Vector3.one * diff.magnitude / 4;
            beams.Add(beam);
        }

        yield return new WaitForSeconds(1f);

        foreach (Seed s in neighbours)
        {
            if (s.seedState == Seed.SeedState.Worm)
            {
                WormEaten(s.wormSize);
            }
            else if (s.seedState != Seed.SeedState.Eaten && s.seedState != Seed.SeedState.Respawn && (s.seedType == Seed.SeedType.Good || s.seedType == Seed.SeedType.Respawn))
            {
                GoodSeedEaten();
            }
        }
        if (SeedsLeft() <= 0)
        {
            BaseSceneManager<Gameplay>.Instance.Finish(false);
        }
        foreach (Seed s in neighbours)
        {
            s.WasEaten();
            booms.Add(Instantiate(laserPrefabBoom, s.transform.position, Quaternion.identity, seedHolder));
        }
        foreach (GameObject g in beams)
        {
            Destroy(g);
        }
        yield return new WaitForSeconds(0.5f);
        foreach (GameObject g in booms)
        {
            Destroy(g);
        }
    }
}
