/*
 * Builds a round fruit level in which seeds sit in concentric rows of arc-shaped segments, and the
 * hen works outward from the innermost row. Init lays every row's seeds into one flat list,
 * choosing bomb, laser, colour and bad positions per row. GoodSeedEaten, DecreaseSeedCounter and
 * IncreaseSeedCounter keep per-row good-seed counts, and a row that reaches zero is torn down
 * while currentRow steps outward. Update swings the seed arc and the hen back and forth and moves
 * the insect around the rim. Row bounds are always worked out again by summing seedsOnRadiuses, so
 * that list must not change after Init.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Watermelon : Level
{
    [SerializeField]
    private List<Color> badSeedsColors;

    [SerializeField]
    private List<Color> goodSeedsColors;

    [SerializeField]
    private Seed seedPrefab;

    [SerializeField]
    private Insect insectPrefab;

    [SerializeField]
    private Transform seedHolder;

    [SerializeField]
    private Transform henHolder;

    [SerializeField]
    private Transform middle;

    [SerializeField]
    private SpriteRenderer middleSprite;

    /// <summary>
    /// Seed count of each row. Row 0 is the outermost ring and the last row is the innermost.
    /// </summary>
    [SerializeField]
    private List<int> seedsOnRadiuses;

    /// <summary>
    /// Target count of bad seeds per row. Bad seeds placed beside bombs and lasers count toward it.
    /// </summary>
    [SerializeField]
    private List<int> badSeedsOnRadiuses;

    [SerializeField]
    private List<int> bombsOnRadiuses;

    /// <summary>
    /// Live count of good seeds left in each row. A row is cleared when its entry drops to zero.
    /// </summary>
    private List<int> goodSeedsOnRadiuses;

    /// <summary>
    /// Row the hen is working on. It starts at the innermost row and counts down to -1 once every
    /// row is cleared.
    /// </summary>
    private int currentRow;

    /// <summary>
    /// Half the arc the seeds span, in degrees. Each row's angular spaces are scaled to sum to
    /// twice this.
    /// </summary>
    public float angleAmplitude;

    private float currentAngle;

    private float currentAngleHen;

    /// <summary>
    /// rand and randPrev carry one random corner offset from each seed to the next, so that
    /// neighbouring outlines share a jittered edge.
    /// </summary>
    private float rand;

    private float randPrev;

    /// <summary>
    /// Thickness of one row as a fraction of radius.
    /// </summary>
    public float seedHeight = 0.1f;

    [SerializeField]
    private List<int> laserSeedsAmount;

    [SerializeField]
    private List<int> colorSeedsAmount;

    [SerializeField]
    private GameObject laserPrefab;

    [SerializeField]
    private GameObject laserPrefabBoom;

    protected override void Init()
	{
		// Play begins on the innermost row.
		currentRow = seedsOnRadiuses.Count - 1;
		middle.transform.localScale = new Vector3(3f * radius, 3f * radius, 1f);
		// Puts the hen just inside the innermost row. GetHenHolder repeats this formula, and each
		// cleared row raises it by seedHeight * radius.
		henHolder.transform.localPosition = new Vector3(0f, radius - seedHeight * radius * seedsOnRadiuses.Count + seedHeight, 0f);
		goodSeedsOnRadiuses = new List<int>();
		Hen.Instance.correction = new Vector3(0f, -seedHeight, 0f);
		for (int i = 0; i < seedsOnRadiuses.Count; i++)
		{
			goodSeedsOnRadiuses.Add(0);
		}
		List<int> badSeedsIndexes = new List<int>();
		List<int> bombSeedsIndexes = new List<int>();
		List<int> laserSeedsIndexes = new List<int>();
		List<int> colorSeedsIndexes = new List<int>();
		// The seed comes from the current clock second, so the layout depends on when Init runs.
		Random.InitState(Mathf.RoundToInt(System.DateTime.Now.Second * 1000f));
		int range = 0;
		int prevRange = 0;
		// Seeds go into one flat list; row j owns indices prevRange up to, but not including, range.
		// Bad, bomb, laser and colour positions are flat indices.
		for (int j = 0; j < seedsOnRadiuses.Count; j++)
		{
			bombSeedsIndexes.Clear();
			badSeedsIndexes.Clear();
			laserSeedsIndexes.Clear();
			colorSeedsIndexes.Clear();
			// range now ends row j, and prevRange still holds its start.
			range += seedsOnRadiuses[j];
			int iter = 0;
			// At most 100 tries per kind, so a crowded row can end up with fewer than asked for.
			// Candidates closer than 4 indices to one already placed, either way round the row, are
			// rejected.
			while (bombSeedsIndexes.Count < bombsOnRadiuses[j] && iter < 100)
			{
				iter++;
				int candidate = Random.Range(prevRange, range);
				bool canBeAdded = true;
				foreach (int placed in bombSeedsIndexes)
				{
					if (Mathf.Abs(placed - candidate) < 4 || seedsOnRadiuses[j] - Mathf.Abs(placed - candidate) < 4)
					{
						canBeAdded = false;
					}
				}
				if (canBeAdded)
				{
					bombSeedsIndexes.Add(candidate);
					// Both neighbours of a bomb become bad seeds and wrap around the row. For a
					// row spanning 40..49, a bomb at 49 marks 40 and 48.
					if (candidate + 1 < range)
					{
						badSeedsIndexes.Add(candidate + 1);
					}
					else
					{
						badSeedsIndexes.Add(prevRange);
					}
					if (candidate - 1 >= prevRange)
					{
						badSeedsIndexes.Add(candidate - 1);
					}
					else
					{
						badSeedsIndexes.Add(range - 1);
					}
				}
			}
			iter = 0;
			// Lasers must keep the same circular gap of 4 from bombs as well as from each other,
			// and they also turn their neighbours bad.
			while (laserSeedsIndexes.Count < laserSeedsAmount[j] && iter < 100)
			{
				iter++;
				int candidate = Random.Range(prevRange, range);
				bool canBeAdded = true;
				foreach (int placed in laserSeedsIndexes)
				{
					if (Mathf.Abs(placed - candidate) < 4 || seedsOnRadiuses[j] - Mathf.Abs(placed - candidate) < 4)
					{
						canBeAdded = false;
					}
				}
				foreach (int placed in bombSeedsIndexes)
				{
					if (Mathf.Abs(placed - candidate) < 4 || seedsOnRadiuses[j] - Mathf.Abs(placed - candidate) < 4)
					{
						canBeAdded = false;
					}
				}
				if (canBeAdded)
				{
					laserSeedsIndexes.Add(candidate);
					if (candidate + 1 < range)
					{
						badSeedsIndexes.Add(candidate + 1);
					}
					else
					{
						badSeedsIndexes.Add(prevRange);
					}
					if (candidate - 1 >= prevRange)
					{
						badSeedsIndexes.Add(candidate - 1);
					}
					else
					{
						badSeedsIndexes.Add(range - 1);
					}
				}
			}
			iter = 0;
			// Colour seeds avoid only bombs and lasers and add no bad neighbours.
			while (colorSeedsIndexes.Count < colorSeedsAmount[j] && iter < 100)
			{
				iter++;
				int candidate = Random.Range(prevRange, range);
				bool canBeAdded = true;
				foreach (int placed in laserSeedsIndexes)
				{
					if (Mathf.Abs(placed - candidate) < 4 || seedsOnRadiuses[j] - Mathf.Abs(placed - candidate) < 4)
					{
						canBeAdded = false;
					}
				}
				foreach (int placed in bombSeedsIndexes)
				{
					if (Mathf.Abs(placed - candidate) < 4 || seedsOnRadiuses[j] - Mathf.Abs(placed - candidate) < 4)
					{
						canBeAdded = false;
					}
				}
				if (canBeAdded)
				{
					colorSeedsIndexes.Add(candidate);
				}
			}
			iter = 0;
			// Fills up to the row's target with random free indices. With a target of 6 and two
			// bombs, the 4 bomb neighbours are already in the list, so 2 more are drawn.
			while (badSeedsIndexes.Count < badSeedsOnRadiuses[j] && iter < 100)
			{
				iter++;
				int candidate = Random.Range(prevRange, range);
				if (!colorSeedsIndexes.Contains(candidate) && !badSeedsIndexes.Contains(candidate) && !bombSeedsIndexes.Contains(candidate) && !laserSeedsIndexes.Contains(candidate))
				{
					badSeedsIndexes.Add(candidate);
				}
			}
			List<float> spaces = new List<float>();
			float summ = 0f;
			for (int k = 0; k < seedsOnRadiuses[j]; k++)
			{
				// Special seeds get a fixed share and the others a random 90–110. After
				// normalising, they still fill exactly 2 * angleAmplitude.
				float space = ((colorSeedsIndexes.Contains(k + prevRange) || bombSeedsIndexes.Contains(k + prevRange) || laserSeedsIndexes.Contains(k + prevRange)) ? 100f : Random.Range(90f, 110f));
				spaces.Add(space);
				summ += space;
			}
			for (int l = 0; l < seedsOnRadiuses[j]; l++)
			{
				spaces[l] *= 2f * angleAmplitude / summ;
			}
			List<float> curAngles = new List<float>();
			// Each centre sits half a space past the previous edge. With amplitude 45 and spaces
			// 30, 27, 33, the centres are -30, -1.5 and 28.5, and the last edge lands on 45.
			curAngles.Add(-angleAmplitude + spaces[0] / 2f);
			float curAngle = -angleAmplitude + spaces[0] / 2f;
			for (int m = 1; m < seedsOnRadiuses[j]; m++)
			{
				curAngle += spaces[m - 1] / 2f;
				curAngle += spaces[m] / 2f;
				curAngles.Add(curAngle);
			}
			// Reset per row, so the first seed of a row only has to avoid index 0.
			int previousColor = 0;
			for (int n = 0; n < seedsOnRadiuses[j]; n++)
			{
				Seed seed = Instantiate(seedPrefab, seedHolder);
				// Bad is tested first, so an index that is in the bad list and also in another
				// list becomes a bad seed.
				if (badSeedsIndexes.Contains(n + prevRange))
				{
					int badColor;
					// Keeps neighbouring seeds from sharing a colour index; good and bad seeds
					// share previousColor. Each colour list needs at least two entries, or this loop
					// never exits once previousColor is 0.
					for (badColor = Random.Range(0, badSeedsColors.Count); badColor == previousColor; badColor = Random.Range(0, badSeedsColors.Count))
					{
					}
					previousColor = badColor;
					seed.SetColorBad(badSeedsColors[badColor]);
					seed.SetColorGood(goodSeedsColors[0]);
					seed.InitType(Seed.SeedType.Bad);
					badSeeds.Add(seed);
				}
				else if (bombSeedsIndexes.Contains(n + prevRange))
				{
					seed.InitType(Seed.SeedType.Bomb);
				}
				else if (laserSeedsIndexes.Contains(n + prevRange))
				{
					seed.InitType(Seed.SeedType.Laser);
				}
				else if (colorSeedsIndexes.Contains(n + prevRange))
				{
					seed.InitType(Seed.SeedType.Color);
				}
				else
				{
					seed.InitType(Seed.SeedType.Good);
					int goodColor;
					for (goodColor = Random.Range(0, goodSeedsColors.Count); goodColor == previousColor; goodColor = Random.Range(0, goodSeedsColors.Count))
					{
					}
					previousColor = goodColor;
					seed.SetColorBad(badSeedsColors[0]);
					seed.SetColorGood(goodSeedsColors[goodColor]);
					goodSeedsOnRadiuses[j]++;
					goodSeedCounter++;
				}
				seeds.Add(seed);
				// The first seed's randPrev and the last seed's rand are zeroed, so the row's two
				// outer ends stay unjittered.
				randPrev = rand;
				rand = Random.Range(-0.1f, 0.1f);
				if (n == 0)
				{
					randPrev = 0f;
				}
				if (n == seedsOnRadiuses[j] - 1)
				{
					rand = 0f;
				}
				// Row j runs from radius - seedHeight*(j+1)*radius on its inner side out to radius
				// - seedHeight*j*radius. For seedHeight 0.1, row 0 spans 0.9r to r.
				float innerShift = seedHeight * (j + 1) * radius;
				float outerShift = seedHeight * j * radius;
				float innerRadius = radius - innerShift;
				float outerRadius = radius - outerShift;
				float seedAngle = curAngles[n] * Mathf.Deg2Rad;
				// Widths grow with the seed's angular space and with the edge radius, so the outer
				// edge is wider than the inner one and the segment tapers toward the centre.
				float innerWidth = spaces[n] / (2f * angleAmplitude / seedsAmount) * innerRadius * (5f / seedsAmount) / radius * angleAmplitude / 46f;
				float outerWidth = spaces[n] / (2f * angleAmplitude / seedsAmount) * outerRadius * (5f / seedsAmount) / radius * angleAmplitude / 46f;
				// Inner rows sort higher. Within a row the value drops by one per seed, so rows
				// keep separate bands only while a row has at most 50 seeds.
				seed.SetLayer(50 * (seedsOnRadiuses.Count - j) - n);
				List<Vector3> positions = new List<Vector3>();
				List<Vector3> positionsOverlay = new List<Vector3>();
				// Outline from the row's inner radius to its outer radius plus 0.01 overlap,
				// divided by the parent scale. positionsOverlay repeats it grown by 0.05 on each
				// side.
				positions.Add(new Vector3(-innerWidth / transform.localScale.x / 2f, 0f, 0f));
				positions.Add(new Vector3(-outerWidth / transform.localScale.x / 2f + rand, -(seedHeight + 0.01f) * radius / transform.localScale.x, 0f));
				positions.Add(new Vector3(outerWidth / transform.localScale.x / 2f + randPrev, -(seedHeight + 0.01f) * radius / transform.localScale.x, 0f));
				positions.Add(new Vector3(innerWidth / transform.localScale.x / 2f, 0f, 0f));
				float overlayMargin = 0.05f;
				positionsOverlay.Add(new Vector3(-innerWidth / transform.localScale.x / 2f - overlayMargin, overlayMargin, 0f));
				positionsOverlay.Add(new Vector3(-outerWidth / transform.localScale.x / 2f - overlayMargin, -(seedHeight + 0.01f) * radius / transform.localScale.x - overlayMargin, 0f));
				positionsOverlay.Add(new Vector3(outerWidth / transform.localScale.x / 2f + overlayMargin, -(seedHeight + 0.01f) * radius / transform.localScale.x - overlayMargin, 0f));
				positionsOverlay.Add(new Vector3(innerWidth / transform.localScale.x / 2f + overlayMargin, overlayMargin, 0f));
				seed.SetLinePositions(positions, positionsOverlay);
				// Angle 0 is straight up and positive angles go clockwise. The 180° turn points
				// the outline's negative y away from the centre.
				seed.transform.localPosition = new Vector3(innerRadius * Mathf.Sin(seedAngle), innerRadius * Mathf.Cos(seedAngle), 0f);
				seed.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -curAngles[n] + 180f));
				seed.transform.localScale = new Vector3(1f, 1f, 1f);
				seed.worm.transform.localScale = new Vector3(0.2f, 0.2f, 1f);
				seed.viemka.transform.localScale = new Vector3(innerWidth * 0.2f, -innerWidth * 0.1f, 1f);
				seed.viemka.gameObject.SetActive(false);
			}
			prevRange += seedsOnRadiuses[j];
		}
		if (insectPresent)
		{
			StartCoroutine(InsectAppearCoroutine());
		}
		// The worm coroutine waits wormStartInterval before reading wormCounter, so setting the
		// counter on the next line still takes effect.
		wormCoroutine = StartCoroutine(WormCoroutine());
		wormCounter = 3;
		goodSeedsOnStart = goodSeedCounter;
	}

	/// <summary>
	/// Uses the given row for the count. Clearing it still shifts currentRow and the hen by one
	/// step. BombExplode calls this for seeds in the current row and in the row outside it.
	/// </summary>
	public void GoodSeedEaten(int row)
	{
		goodSeedCounter--;
		goodSeedsOnRadiuses[row]--;
		if (goodSeedsOnRadiuses[row] == 0)
		{
			StartCoroutine(DestroyLayerCoroutine(row));
			henHolder.transform.localPosition += new Vector3(0f, seedHeight * radius, 0f);
			currentRow--;
			UpdateSeedVisual();
			if (wormCoroutine != null)
			{
				StopCoroutine(wormCoroutine);
			}
			wormCoroutine = StartCoroutine(WormCoroutine());
		}
	}

	public override void GoodSeedEaten()
	{
		goodSeedCounter--;
		goodSeedsOnRadiuses[currentRow]--;
		if (goodSeedsOnRadiuses[currentRow] == 0)
		{
			StartCoroutine(DestroyLayerCoroutine(currentRow));
			// Raises the hen one row thickness so it sits at the next ring outward.
			henHolder.transform.localPosition += new Vector3(0f, seedHeight, 0f) * radius;
			currentRow--;
			UpdateSeedVisual();
			if (wormCoroutine != null)
			{
				StopCoroutine(wormCoroutine);
			}
			// Restarting the worm routine means worms in the new row first wait the full start
			// interval.
			wormCoroutine = StartCoroutine(WormCoroutine());
		}
	}

	/// <summary>
	/// Seeds in currentRow or any row inside it count as reachable. A seed missing from the list
	/// gives index -1 and returns false.
	/// </summary>
	public override bool IsSeedAccesible(Seed seed)
	{
		int index = seeds.IndexOf(seed);
		int rowStart = 0;
		for (int i = 0; i < currentRow; i++)
		{
			rowStart += seedsOnRadiuses[i];
		}
		return index >= rowStart;
	}

	/// <summary>
	/// Flags every seed of currentRow as top-row. When currentRow is -1 both bounds are 0 and
	/// nothing is touched.
	/// </summary>
	public void UpdateSeedVisual()
	{
		int firstIndex = 0;
		int endIndex = 0;
		for (int i = 0; i < currentRow; i++)
		{
			firstIndex += seedsOnRadiuses[i];
		}
		for (int j = 0; j < Mathf.Min(currentRow + 1, seedsOnRadiuses.Count); j++)
		{
			endIndex += seedsOnRadiuses[j];
		}
		for (int k = firstIndex; k < endIndex; k++)
		{
			seeds[k].isOnTopRadius = true;
			seeds[k].UpdateVisual();
		}
	}

	private void Update()
	{
		if (!Gameplay.Instance.IsPaused())
		{
			currentAngle += speed * Time.deltaTime;
			currentAngleHen += henSpeed * Time.deltaTime;
			// Reverses both swings once their combined magnitude passes the amplitude by half a
			// degree, then steps back one frame. After the last row is cleared, the swing no
			// longer reverses.
			if (currentRow >= 0 && Mathf.Abs(currentAngle) + Mathf.Abs(currentAngleHen) > angleAmplitude + 0.5f)
			{
				speed *= -1f;
				henSpeed *= -1f;
				currentAngle += speed * Time.deltaTime;
				currentAngleHen += henSpeed * Time.deltaTime;
			}
			seedHolder.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, currentAngle));
			henHolder.parent.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, currentAngleHen));
			if (insect != null)
			{
				float insectAngle = insect.transform.eulerAngles.z;
				insectAngle += Time.deltaTime * speed * 2.5f;
				// The insect orbits the rim at 2.5 times the seed speed. Its z rotation serves as
				// both its facing and its orbit angle.
				insect.transform.position = transform.position + new Vector3(radius * Mathf.Cos(insectAngle * Mathf.Deg2Rad), radius * Mathf.Sin(insectAngle * Mathf.Deg2Rad), 0f);
				insect.transform.rotation = Quaternion.Euler(0f, 0f, insectAngle);
			}
		}
	}

	/// <summary>
	/// Always resets to the starting pose on the innermost row and ignores initialPosition.
	/// </summary>
	public override Transform GetHenHolder(Vector3 initialPosition)
	{
		henHolder.transform.localPosition = new Vector3(0f, radius - seedHeight * radius * seedsOnRadiuses.Count + seedHeight, 0f);
		henHolder.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
		return henHolder;
	}

	public override void IncreaseSeedCounter(Seed s)
	{
		int index = seeds.IndexOf(s);
		int rowStart = 0;
		int i;
		// Walks the rows, adding each row's length to rowStart, until index falls inside
		// [rowStart, rowStart + count). i is then the seed's row.
		for (i = 0; i < goodSeedsOnRadiuses.Count && (index < rowStart || index >= rowStart + seedsOnRadiuses[i]); rowStart += seedsOnRadiuses[i], i++)
		{
		}
		goodSeedCounter++;
		goodSeedsOnRadiuses[i]++;
	}

	public override void DecreaseSeedCounter(Seed s)
	{
		int index = seeds.IndexOf(s);
		int rowStart = 0;
		int i;
		for (i = 0; i < seedsOnRadiuses.Count && (index < rowStart || index >= rowStart + seedsOnRadiuses[i]); rowStart += seedsOnRadiuses[i], i++)
		{
		}
		goodSeedCounter--;
		goodSeedsOnRadiuses[i]--;
		if (goodSeedsOnRadiuses[currentRow] == 0)
		{
			StartCoroutine(DestroyLayerCoroutine(currentRow));
			henHolder.transform.localPosition += new Vector3(0f, seedHeight, 0f) * radius;
			currentRow--;
			if (wormCoroutine != null)
			{
				StopCoroutine(wormCoroutine);
			}
			wormCoroutine = StartCoroutine(WormCoroutine());
		}
	}

	/// <summary>
	/// Bad seeds in the row are detached and fall at 10 units a second for 0.5 s, then are
	/// destroyed. Every other seed in the row is only marked Eaten.
	/// </summary>
	private IEnumerator DestroyLayerCoroutine(int layer)
	{
		List<GameObject> notEatens = new List<GameObject>();
		float duration = 0.5f;
		float timer = 0f;
		int summMin = 0;
		for (int l = 0; l < layer; l++)
		{
			summMin += seedsOnRadiuses[l];
		}
		int summMax = 0;
		for (int k = 0; k <= layer; k++)
		{
			summMax += seedsOnRadiuses[k];
		}
		for (int j = summMin; j < summMax; j++)
		{
			if (seeds[j].seedType == Seed.SeedType.Bad)
			{
				notEatens.Add(seeds[j].TakeSeed());
				continue;
			}
			seeds[j].seedState = Seed.SeedState.Eaten;
			seeds[j].UpdateVisual();
		}
		while (timer < duration)
		{
			timer += Time.deltaTime;
			if (timer > duration)
			{
				timer = duration;
			}
			foreach (GameObject g in notEatens)
			{
				g.SetActive(true);
				// The detached object is forced visible and opaque on every frame of the fall.
				g.GetComponent<SpriteRenderer>().enabled = true;
				g.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
				g.transform.position += new Vector3(0f, -10f * Time.deltaTime, 0f);
				g.transform.Rotate(new Vector3(0f, 0f, -10f * Time.deltaTime));
			}
			yield return null;
		}
		foreach (GameObject g in notEatens)
		{
			Destroy(g);
		}
	}

	/// <summary>
	/// Drops a new insect from 3 units above the level to the top of the rim over 0.33 s. It is
	/// assigned to insect only on arrival, so Update does not orbit it mid-flight.
	/// </summary>
	private IEnumerator InsectAppearCoroutine()
	{
		float duration = 0.33f;
		float timer = 0f;
		Vector3 startPosition = transform.position + new Vector3(0f, 3f, 0f);
		Vector3 targetPosition = new Vector3(0f, transform.position.y + radius, 0f);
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
			newInsect.transform.position = startPosition + (targetPosition - startPosition) * (timer / duration);
			yield return null;
		}
		insect = newInsect;
	}

	/// <summary>
	/// Blasts up to two seeds on each side of the bomb in the current row, and four seeds in the
	/// next row outward. Eaten seeds and seeds past a row's ends are skipped, and nothing wraps.
	/// Good seeds count as eaten, and bad seeds showing a worm count as eaten worms.
	/// </summary>
	public override void BombExplode(Seed bomb)
	{
		int bombIndex = seeds.IndexOf(bomb);
		int wormsEaten = 0;
		int bombRow = currentRow;
		List<Seed> toExplode = new List<Seed>();
		int index = bombIndex;
		int[] rowStarts = new int[2];
		int[] rowEnds = new int[2];
		// rowStarts[i] is the first flat index of row currentRow-i and rowEnds[i] is one past its
		// last. i = 0 is the current row and i = 1 the row just outside it. The Max keeps the sum
		// empty when currentRow is 0.
		for (int i = 0; i < 2; i++)
		{
			for (int j = 0; j < bombRow - i; j++)
			{
				rowStarts[i] += seedsOnRadiuses[j];
			}
			for (int k = 0; k < Mathf.Max(bombRow - i + 1, 0); k++)
			{
				rowEnds[i] += seedsOnRadiuses[k];
			}
		}
		for (int l = Mathf.Max(0, bombRow - 1); l <= bombRow; l++)
		{
			// Maps the bomb's offset proportionally into the outer row with integer division. With
			// rows [20, 20, 10], currentRow 2 and the bomb at 43, the offset is 3 and 3*20/10 = 6,
			// so the mapped index is 20 + 6 = 26.
			index = ((l != bombRow) ? (rowStarts[bombRow - l] + (bombIndex - rowStarts[0]) * seedsOnRadiuses[l] / seedsOnRadiuses[bombRow]) : bombIndex);
			for (int m = 0; m < 2; m++)
			{
				index++;
				if (index < rowEnds[bombRow - l] && seeds[index].seedState != Seed.SeedState.Eaten)
				{
					toExplode.Add(seeds[index]);
					if (seeds[index].seedType == Seed.SeedType.Good)
					{
						GoodSeedEaten(l);
					}
					else if (seeds[index].seedType == Seed.SeedType.Bad && seeds[index].seedState == Seed.SeedState.Worm)
					{
						wormsEaten++;
						WormEaten(seeds[index].wormSize);
					}
				}
			}
			// The +1 makes the first decrement land on the mapped seed itself. So the outer row
			// loses mapped-1 to mapped+2, while the current row loses bombIndex-2, bombIndex-1,
			// bombIndex+1 and bombIndex+2 and never the bomb.
			index = ((l != bombRow) ? (rowStarts[bombRow - l] + (bombIndex - rowStarts[0]) * seedsOnRadiuses[l] / seedsOnRadiuses[bombRow] + 1) : bombIndex);
			for (int n = 0; n < 2; n++)
			{
				index--;
				if (index > rowStarts[bombRow - l] - 1 && seeds[index].seedState != Seed.SeedState.Eaten)
				{
					toExplode.Add(seeds[index]);
					if (seeds[index].seedType == Seed.SeedType.Good)
					{
						GoodSeedEaten(l);
					}
					else if (seeds[index].seedType == Seed.SeedType.Bad && seeds[index].seedState == Seed.SeedState.Worm)
					{
						wormsEaten++;
						WormEaten(seeds[index].wormSize);
					}
				}
			}
		}
		StartCoroutine(ExplodeCoroutine(toExplode));
	}

	/// <summary>
	/// Detaches each blasted seed and moves it along its own up axis at 10 units a second for 1 s,
	/// then destroys it.
	/// </summary>
	private IEnumerator ExplodeCoroutine(List<Seed> neighbours)
	{
		float duration = 1f;
		float timer = 0f;
		List<GameObject> toExplode = new List<GameObject>();
		foreach (Seed neighbour in neighbours)
		{
			toExplode.Add(neighbour.TakeSeed());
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
				g.transform.position += 10f * Time.deltaTime * new Vector3(Mathf.Sin(-g.transform.rotation.eulerAngles.z * Mathf.Deg2Rad), Mathf.Cos(-g.transform.rotation.eulerAngles.z * Mathf.Deg2Rad), 0f);
			}
			yield return null;
		}
		foreach (GameObject g in toExplode)
		{
			Destroy(g);
		}
	}

	/// <summary>
	/// After the start delay, each wormInterval picks a random untouched bad seed in currentRow or
	/// inside it and sends a worm out. It ends when wormCounter is no longer positive or no such
	/// seed is left.
	/// </summary>
	private IEnumerator WormCoroutine()
	{
		yield return new WaitForSeconds(wormStartInterval);
		while (wormCounter > 0)
		{
			List<Seed> badSeeds = new List<Seed>();
			float summRow = 0f;
			for (int j = 0; j < currentRow; j++)
			{
				summRow += seedsOnRadiuses[j];
			}
			int bdSeeds = 0;
			for (int i = 0; i < seeds.Count; i++)
			{
				if (i >= summRow && seeds[i].seedType == Seed.SeedType.Bad && seeds[i].seedState == Seed.SeedState.Default)
				{
					badSeeds.Add(seeds[i]);
					bdSeeds++;
				}
			}
			if (badSeeds.Count == 0)
			{
				break;
			}
			badSeeds[Random.Range(0, bdSeeds)].WormGetOut();
			yield return new WaitForSeconds(wormInterval);
		}
	}

	/// <summary>
	/// Scans forward around the whole flat list, wrapping past the end. With 50 seeds and the seed
	/// at 48, it checks 49, 0, 1 … 47 and returns the first untouched good seed, or null.
	/// </summary>
	public override Seed GetNextComboSeed(Seed seed)
	{
		int index = seeds.IndexOf(seed);
		for (int i = 1; i < seeds.Count; i++)
		{
			int next = index + i;
			if (next > seeds.Count - 1)
			{
				next = index - seeds.Count + i;
			}
			if (seeds[next].seedType == Seed.SeedType.Good && seeds[next].seedState == Seed.SeedState.Default)
			{
				return seeds[next];
			}
		}
		return null;
	}

    public override Vector3 GetStartPosition()
    {
        return new Vector3(0, -0.5f, 0);
    }

    public override FruitType GetFruitType()
    {
        return FruitType.Watermelon;
    }

	public override Transform GetSeedHolder()
	{
		return seedHolder;
	}

	public override Transform GetCenterOfExplosion()
	{
		return middleSprite.transform;
	}
}
