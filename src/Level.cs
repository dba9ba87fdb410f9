/*
 * Base level component. It holds per-level settings from the inspector and counts the good seeds
 * left, and subclasses override its virtual hooks for holders, start position, explosions, fruit
 * type and hull. goodSeedCounter drops when a good seed is eaten or a converted seed turns back,
 * and it rises on respawn or conversion in. The color switch turns uneaten bad seeds good for
 * three seconds and finishes the level if none remain. Clean flings leftover seeds and the insect
 * outward for a second before destroying them, and FailAttack briefly shakes the seed holder.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Level : MonoBehaviour
{
    public enum FruitType
    {
        Corn,
        Pea,
        Watermelon,
        Garnet,
        Raspberry,
        Blackberry,
        Cherry,
        Rotator,
        Pistachio,
        Almond,
        Hazelnut,
        Durian,
        Apple
    }

    public enum GameplayChangingSeedType
    {
        GCST_None,
        GCST_UFO,
        GCST_Freeze, 
        GCST_Fire
    }

    [SerializeField]
    protected int seedsAmount;

    [SerializeField]
    protected int badSeedsAmount;

    [SerializeField]
    protected int bombsAmount;

    [SerializeField]
    public float radius;

    [SerializeField]
    protected float speed;

    [SerializeField]
    protected float henSpeed;

    [SerializeField]
    protected bool insectPresent;

    [SerializeField]
    private Gameplay.TutorialType tutorialType;

    [SerializeField]
    private bool hasFog;

    [SerializeField]
    protected GameplayChangingSeedType gameplayChangingSeedType;

    protected List<Seed> seeds = new List<Seed>();

    protected List<Seed> badSeeds = new List<Seed>();

    protected Insect insect;

    protected int goodSeedCounter;

    protected int goodSeedsOnStart;

    [SerializeField]
    private float timeFor2Stars = 20.0f;

    [SerializeField]
    private float timeFor3Stars = 10.0f;

    [SerializeField]
    private float turnsToRespawn = 1.8f;

    protected int wormCounter;

    protected int currentLevel;

    protected Coroutine wormCoroutine;

    protected const float wormStartInterval = 2.0f;

    protected const float wormInterval = 5.0f;

    [SerializeField]
    public float seedsWidth = 1.1f;

    private float colorSwitchTimer;

    protected Vector3 shift = Vector3.zero;

    private void Awake()
    {
        // Init runs from Awake, so subclass setup happens before this object's Start.
        Init();
    }

    virtual protected void Init()
    {
    }

    public float GetTimeFor2Stars()
    {
        return timeFor2Stars;
    }

    public float GetTimeFor3Stars()
    {
        return timeFor3Stars;
    }

    virtual public Transform GetHenHolder(Vector3 initialPosition)
    {
        return transform;
    }

    virtual public void ShrinkFruit(Seed s)
    {
    }

    virtual public void GoodSeedEaten()
    {
        goodSeedCounter--;
    }

    public void WormEaten(int wormSize)
    {
        // Coins equal to wormSize are awarded only for sizes 1, 3 and 5. Any other size earns
        // nothing but still lowers wormCounter and refreshes the worm display.
        if (wormSize == 1)
        {
            BaseGameManager<MainManager>.GetInstance().CoinsEarned(wormSize);
        }
        else if (wormSize == 3)
        {
            BaseGameManager<MainManager>.GetInstance().CoinsEarned(wormSize);
        }
        else if (wormSize == 5)
        {
            BaseGameManager<MainManager>.GetInstance().CoinsEarned(wormSize);
        }
        wormCounter--;
        BaseSceneManager<Gameplay>.Instance.RefreshWorm();
    }

    public void SeedRespawned()
    {
        goodSeedCounter++;
    }

    public float GetCornSpeed()
    {
        return speed;
    }

    public float GetHenSpeed()
    {
        return henSpeed;
    }

    public int SeedsLeft()
    {
        return goodSeedCounter;
    }

    public int GoodSeedsOnStart()
    {
        return goodSeedsOnStart;
    }

    public virtual Seed GetNextComboSeed(Seed seed)
    {
        return null;
    }

    public float GetTurnsForRespawn()
    {
        return turnsToRespawn;
    }

    public virtual bool IsSeedAccesible(Seed seed)
    {
        return true;
    }

    public virtual void BombExplode(Seed bomb)
    {
    }

    public virtual int LaserExplode(Seed laser)
    {
        return 0;
    }

    public void ColorSwitch()
    {
        StartCoroutine(ColorSwitchCoroutine());
    }

    public IEnumerator ColorSwitchCoroutine()
    {
        BaseSceneManager<Gameplay>.Instance.StartColorSwitch();
        foreach (Seed seed in badSeeds)
        {
            if (seed.seedState != Seed.SeedState.Eaten)
            {
                seed.ConvertIn();
                // Each converted seed counts as good, through the virtual counter hook that
                // subclasses can override.
                IncreaseSeedCounter(seed);
            }
        }

        // The three seconds run in two phases: a count down to 0.4, then EndColorSwitch, then the
        // last 0.4 s down to 0, then DisableColorSwitch. At 60 fps that is about 156 frames plus
        // 24.
        colorSwitchTimer = 3.0f;
        while (colorSwitchTimer > 0.4f)
        {
            colorSwitchTimer -= Time.deltaTime; 
            if (colorSwitchTimer < 0.4f)
            {
                // The clamp makes the second phase last exactly 0.4 s, no matter how far the last
                // frame overshot.
                colorSwitchTimer = 0.4f;
            }
            yield return null;
        }
        BaseSceneManager<Gameplay>.Instance.EndColorSwitch();

        while (colorSwitchTimer > 0.0f)
        {
            colorSwitchTimer -= Time.deltaTime;
            if (colorSwitchTimer < 0.0f)
            {
                colorSwitchTimer = 0.0f;
            }
            yield return null;
        }
        BaseSceneManager<Gameplay>.Instance.DisableColorSwitch();

        foreach (Seed seed in badSeeds)
        {
            // Seeds eaten during the switch are skipped, so only still-standing converted seeds
            // turn back and leave the count.
            if (seed.seedState != Seed.SeedState.Eaten)
            {
                seed.ConvertOut();
                DecreaseSeedCounter(seed);
            }
        }
        // If every good seed is gone once the conversion is undone, the level finishes.
        if (SeedsLeft() <= 0)
        {
            BaseSceneManager<Gameplay>.Instance.Finish(false);
        }

    }

    public float GetColorSwichProgress()
    {
        // Goes from 1 at the start to 0 at the end. When the first phase ends at 0.4 s, it returns
        // about 0.133.
        return colorSwitchTimer / 3.0f;
    }

    virtual public void IncreaseSeedCounter(Seed s)
    {
        goodSeedCounter++;
    }

    virtual public void DecreaseSeedCounter(Seed s)
    {
        goodSeedCounter--;
    }

    public List<Seed> GetAllSeeds()
    {
        return seeds;
    }

    public Insect GetInsect()
    {
        return insect;
    }

    virtual public Transform GetCenterOfTheWorld()
    {
        return transform;
    }

    virtual public Transform GetCenterOfExplosion()
    {
        return GetCenterOfTheWorld();
    }

    public void Clean()
    {
        StartCoroutine(CleanCoroutine());
    }

    public void FailAttack()
    {
        StartCoroutine(Shake());
    }

    virtual public Transform GetSeedHolder()
    {
        return null;
    }

    private IEnumerator Shake()
    {
        float time = 0 ;
        float period = 0.1f;
        float amplitude = 0.1f;

        // The base GetSeedHolder returns null, so Shake needs a subclass that overrides it.
        Transform seedHolder = GetSeedHolder();

        // Points from the hen toward the seed holder, so the shake pushes the holder away from the
        // hen.
        Vector3 direction = -BaseSceneManager<Hen>.Instance.transform.position + seedHolder.transform.position;

        direction.Normalize();

        // One half sine over 0.1 s: the offset peaks at 0.1 units at 0.05 s and falls back toward
        // zero.
        while(time < period){
            time += Time.deltaTime;

            // Raspberry levels store the offset in shift instead of moving the holder, and the
            // reset below follows the same split.
            if (GetFruitType() == FruitType.Raspberry)
            {
                shift = direction * Mathf.Sin(time / period * Mathf.PI) * amplitude;
            }
            else 
            {
                seedHolder.transform.localPosition = direction * Mathf.Sin(time / period * Mathf.PI) * amplitude;
            }
            
            yield return 0;
        }

        if (GetFruitType() == FruitType.Raspberry)
        {
            shift = Vector3.zero;
        }
        else
        {
            seedHolder.transform.localPosition = Vector3.zero;
        }
    }

    virtual protected IEnumerator CleanCoroutine()
    {
        GameObject oldInsect = null;
        // The insect is detached first, so GetInsect returns null while its old object flies off.
        if (insect != null)
        {
            oldInsect = insect.gameObject;
            insect = null;
        }

        float duration = 1.0f;
        float timer = 0.0f;

        List<GameObject> shkurki = new List<GameObject>();
        List<float> shkurkiSpeed = new List<float>();
        List<float> shkurkiAngleSpeed = new List<float>();

        foreach (Seed seed in seeds)
        {
            if (seed.seedState != Seed.SeedState.Eaten)
            {
                // Each uneaten seed gives up a piece that flies off at a random 9 to 12 units per
                // second and spins at -20 to 20 degrees per second.
                shkurki.Add(seed.TakeSeed());
                shkurkiSpeed.Add(Random.Range(9.0f, 12.0f));
                shkurkiAngleSpeed.Add(Random.Range(-20.0f, 20.0f));
            }
        }

        // All child sprites found here are hidden at once, leaving only the flung pieces visible.
        SpriteRenderer[] srs = GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sr  in srs)
        {
            sr.enabled = false;
        }

        while (timer < duration)
        {

            timer += Time.deltaTime;
            if (timer > duration)
            {

                // The clamp keeps the loop at exactly one second of animation.
                timer = duration;
            }

            for (int i = 0; i < shkurki.Count; i++)
            {
                // Each piece moves radially away from the world center. The direction is
                // recomputed every frame, so the pieces keep moving outward even if the center
                // moves.
                shkurki[i].transform.position += (shkurki[i].transform.position - GetCenterOfTheWorld().position).normalized * shkurkiSpeed[i] * Time.deltaTime;
                shkurki[i].transform.Rotate(new Vector3(0, 0, shkurkiAngleSpeed[i] * Time.deltaTime));
            }

            if (oldInsect != null)
            {
                oldInsect.transform.position += (oldInsect.transform.position - GetCenterOfTheWorld().position).normalized * Time.deltaTime * 5.0f;
            }
            
            yield return null;
        }

        // The pieces and the old insect are destroyed once the second has passed.
        foreach (GameObject g in shkurki)
        {
            Destroy(g);
        }
        if (oldInsect != null)
        {
            Destroy(oldInsect);
        }

    }

    public virtual Vector3 GetStartPosition()
    {
        return new Vector3(0, 0.5f, 0);
    }

    public Gameplay.TutorialType GetTutorialType()
    {
        return tutorialType;
    }

    virtual public FruitType GetFruitType()
    {
        return FruitType.Corn;
    }

    public bool HasFog()
    {
        return hasFog;
    }

    virtual public bool HullPresent()
    {
        return false;
    }

    /// <summary>
    /// In the base level, any peck on the hull succeeds.
    /// </summary>
    virtual public bool HullPecked(Vector3 point)
    {
        return true;
    }


}
