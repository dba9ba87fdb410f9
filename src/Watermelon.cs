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

    [SerializeField]
    private List<int> seedsOnRadiuses;

    [SerializeField]
    private List<int> badSeedsOnRadiuses;

    [SerializeField]
    private List<int> bombsOnRadiuses;

    private List<int> goodSeedsOnRadiuses;

    private int currentRow;

    public float angleAmplitude;

    private float currentAngle;

    private float currentAngleHen;

    private float rand;

    private float randPrev;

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
		// Row 0 is the outermost ring. Play starts at the innermost row and currentRow counts down
		// as rows clear, reaching -1 when all are gone.
		currentRow = seedsOnRadiuses.Count - 1;
		middle.transform.localScale = new Vector3(3f * radius, 3f * radius, 1f);
		// Must match the position set in GetHenHolder.
		henHolder.transform.localPosition = new Vector3(0f, radius - seedHeight * radius * (float)seedsOnRadiuses.Count + seedHeight, 0f);
		goodSeedsOnRadiuses = new List<int>();
		Hen.Instance.correction = new Vector3(0f, 0f - seedHeight, 0f);
		for (int i = 0; i < seedsOnRadiuses.Count; i++)
		{
			goodSeedsOnRadiuses.Add(0);
		}
		List<int> list = new List<int>();
		List<int> list2 = new List<int>();
		List<int> list3 = new List<int>();
		List<int> list4 = new List<int>();
		// Seeded from the wall-clock second, so only 60 distinct layouts exist per configuration.
		Random.InitState(Mathf.RoundToInt((float)System.DateTime.Now.Second * 1000f));
		int num = 0;
		int num2 = 0;
		// Seeds go into one flat list; row j owns indices num2 up to, but not including, num. Bad,
		// bomb, laser and colour positions are flat indices.
		for (int j = 0; j < seedsOnRadiuses.Count; j++)
		{
			list2.Clear();
			list.Clear();
			list3.Clear();
			list4.Clear();
			num += seedsOnRadiuses[j];
			int num3 = 0;
			// At most 100 tries per kind, so a crowded row can end up with fewer than asked for.
			// Candidates closer than 4 indices to one already placed, either way round the row, are
			// rejected.
			while (list2.Count < bombsOnRadiuses[j] && num3 < 100)
			{
				num3++;
				int item = Random.Range(num2, num);
				bool flag = true;
				foreach (int item2 in list2)
				{
					if (Mathf.Abs(item2 - item) < 4 || seedsOnRadiuses[j] - Mathf.Abs(item2 - item) < 4)
					{
						flag = false;
					}
				}
				if (flag)
				{
					list2.Add(item);
					// Bombs and lasers are flanked by bad seeds. These neighbours count toward
					// badSeedsOnRadiuses[j] in the bad-seed loop below.
					if (item + 1 < num)
					{
						list.Add(item + 1);
					}
					else
					{
						list.Add(num2);
					}
					if (item - 1 >= num2)
					{
						list.Add(item - 1);
					}
					else
					{
						list.Add(num - 1);
					}
				}
			}
			num3 = 0;
			while (list3.Count < laserSeedsAmount[j] && num3 < 100)
			{
				num3++;
				int item3 = Random.Range(num2, num);
				bool flag2 = true;
				foreach (int item4 in list3)
				{
					if (Mathf.Abs(item4 - item3) < 4 || seedsOnRadiuses[j] - Mathf.Abs(item4 - item3) < 4)
					{
						flag2 = false;
					}
				}
				foreach (int item5 in list2)
				{
					if (Mathf.Abs(item5 - item3) < 4 || seedsOnRadiuses[j] - Mathf.Abs(item5 - item3) < 4)
					{
						flag2 = false;
					}
				}
				if (flag2)
				{
					list3.Add(item3);
					if (item3 + 1 < num)
					{
						list.Add(item3 + 1);
					}
					else
					{
						list.Add(num2);
					}
					if (item3 - 1 >= num2)
					{
						list.Add(item3 - 1);
					}
					else
					{
						list.Add(num - 1);
					}
				}
			}
			num3 = 0;
			while (list4.Count < colorSeedsAmount[j] && num3 < 100)
			{
				num3++;
				int item6 = Random.Range(num2, num);
				bool flag3 = true;
				foreach (int item7 in list3)
				{
					if (Mathf.Abs(item7 - item6) < 4 || seedsOnRadiuses[j] - Mathf.Abs(item7 - item6) < 4)
					{
						flag3 = false;
					}
				}
				foreach (int item8 in list2)
				{
					if (Mathf.Abs(item8 - item6) < 4 || seedsOnRadiuses[j] - Mathf.Abs(item8 - item6) < 4)
					{
						flag3 = false;
					}
				}
				if (flag3)
				{
					list4.Add(item6);
				}
			}
			num3 = 0;
			// Only free positions become bad seeds; the quota already includes bomb and laser
			// neighbours.
			while (list.Count < badSeedsOnRadiuses[j] && num3 < 100)
			{
				num3++;
				int item9 = Random.Range(num2, num);
				if (!list4.Contains(item9) && !list.Contains(item9) && !list2.Contains(item9) && !list3.Contains(item9))
				{
					list.Add(item9);
				}
			}
			// Weights are scaled so a row's widths sum to 2 * angleAmplitude. Example: amplitude
			// 45 and three weights of 100 give 30 degrees each.
			List<float> list5 = new List<float>();
			float num4 = 0f;
			for (int k = 0; k < seedsOnRadiuses[j]; k++)
			{
				float item10 = ((list4.Contains(k + num2) || list2.Contains(k + num2) || list3.Contains(k + num2)) ? 100f : Random.Range(90f, 110f));
				list5.Add(item10);
				num4 += item10;
			}
			for (int l = 0; l < seedsOnRadiuses[j]; l++)
			{
				list5[l] *= 2f * angleAmplitude / num4;
			}
			// Centres run from -amplitude plus half the first width, each half of both
			// neighbouring widths further on. The example above gives -30, 0 and 30.
			List<float> list6 = new List<float>();
			list6.Add((0f - angleAmplitude) + list5[0] / 2f);
			float num5 = (0f - angleAmplitude) + list5[0] / 2f;
			for (int m = 1; m < seedsOnRadiuses[j]; m++)
			{
				num5 += list5[m - 1] / 2f;
				num5 += list5[m] / 2f;
				list6.Add(num5);
			}
			int num6 = 0;
			for (int n = 0; n < seedsOnRadiuses[j]; n++)
			{
				Seed seed = Object.Instantiate(seedPrefab, seedHolder);
				if (list.Contains(n + num2))
				{
					int num7;
					// Keeps neighbouring seeds from sharing a colour index; good and bad seeds
					// share num6. Each colour list needs at least two entries, or this loop never
					// exits once num6 is 0.
					for (num7 = Random.Range(0, badSeedsColors.Count); num7 == num6; num7 = Random.Range(0, badSeedsColors.Count))
					{
					}
					num6 = num7;
					seed.SetColorBad(badSeedsColors[num7]);
					seed.SetColorGood(goodSeedsColors[0]);
					seed.InitType(Seed.SeedType.Bad);
					badSeeds.Add(seed);
				}
				else if (list2.Contains(n + num2))
				{
					seed.InitType(Seed.SeedType.Bomb);
				}
				else if (list3.Contains(n + num2))
				{
					seed.InitType(Seed.SeedType.Laser);
				}
				else if (list4.Contains(n + num2))
				{
					seed.InitType(Seed.SeedType.Color);
				}
				else
				{
					seed.InitType(Seed.SeedType.Good);
					int num8;
					for (num8 = Random.Range(0, goodSeedsColors.Count); num8 == num6; num8 = Random.Range(0, goodSeedsColors.Count))
					{
					}
					num6 = num8;
					seed.SetColorBad(badSeedsColors[0]);
					seed.SetColorGood(goodSeedsColors[num8]);
					goodSeedsOnRadiuses[j]++;
					goodSeedCounter++;
				}
				seeds.Add(seed);
				// Each seed's inner corners are jittered by its own rand and the previous seed's,
				// so neighbours share one offset. Both ends of a row are forced to 0 so the row's
				// outer edges stay straight.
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
				float f = seedHeight * (float)(j + 1) * radius;
				float f2 = seedHeight * (float)j * radius;
				float num9 = radius - f;
				float num10 = radius - f2;
				float num11 = list6[n] * ((float)System.Math.PI / 180f);
				float num12 = list5[n] / (2f * angleAmplitude / (float)seedsAmount) * num9 * (5f / (float)seedsAmount) / radius * angleAmplitude / 46f;
				float num13 = list5[n] / (2f * angleAmplitude / (float)seedsAmount) * num10 * (5f / (float)seedsAmount) / radius * angleAmplitude / 46f;
				// Outer rows (small j) draw above inner ones, and within a row each seed draws
				// below the previous. Example with 4 rows: row 0 starts at 200 and row 3 at 50.
				// Rows keep separate bands only while they hold fewer than 50 seeds.
				seed.SetLayer(50 * (seedsOnRadiuses.Count - j) - n);
				Vector3 position = base.transform.position + new Vector3(num9 * Mathf.Sin(num11), num9 * Mathf.Cos(num11), 0f);
				Quaternion rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f - list6[n] + 180f));
				List<Vector3> list7 = new List<Vector3>();
				List<Vector3> list8 = new List<Vector3>();
				// Outline from the row's inner radius to its outer radius plus 0.01 overlap,
				// divided by the parent scale. list8 repeats it grown by 0.05 on each side.
				list7.Add(new Vector3((0f - num12) / base.transform.localScale.x / 2f, 0f, 0f));
				list7.Add(new Vector3((0f - num13) / base.transform.localScale.x / 2f + rand, (0f - (seedHeight + 0.01f)) * radius / base.transform.localScale.x, 0f));
				list7.Add(new Vector3(num13 / base.transform.localScale.x / 2f + randPrev, (0f - (seedHeight + 0.01f)) * radius / base.transform.localScale.x, 0f));
				list7.Add(new Vector3(num12 / base.transform.localScale.x / 2f, 0f, 0f));
				float num14 = 0.05f;
				list8.Add(new Vector3((0f - num12) / base.transform.localScale.x / 2f - num14, num14, 0f));
				list8.Add(new Vector3((0f - num13) / base.transform.localScale.x / 2f - num14, (0f - (seedHeight + 0.01f)) * radius / base.transform.localScale.x - num14, 0f));
				list8.Add(new Vector3(num13 / base.transform.localScale.x / 2f + num14, (0f - (seedHeight + 0.01f)) * radius / base.transform.localScale.x - num14, 0f));
				list8.Add(new Vector3(num12 / base.transform.localScale.x / 2f + num14, num14, 0f));
				seed.SetLinePositions(list7, list8);
				seed.transform.localPosition = new Vector3(num9 * Mathf.Sin(num11), num9 * Mathf.Cos(num11), 0f);
				seed.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f - list6[n] + 180f));
				seed.transform.localScale = new Vector3(1f, 1f, 1f);
				seed.worm.transform.localScale = new Vector3(0.2f, 0.2f, 1f);
				seed.viemka.transform.localScale = new Vector3(num12 * 0.2f, (0f - num12) * 0.1f, 1f);
				seed.viemka.gameObject.SetActive(value: false);
			}
			num2 += seedsOnRadiuses[j];
		}
		if (insectPresent)
		{
			StartCoroutine(InsectAppearCoroutine());
		}
		wormCoroutine = StartCoroutine(WormCoroutine());
		// Set after the start is still in time, because WormCoroutine waits 2 s before reading
		// wormCounter.
		wormCounter = 3;
		goodSeedsOnStart = goodSeedCounter;
	}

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
			// Restarted so the 2 s delay begins again and the scan uses the new currentRow.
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
			henHolder.transform.localPosition += new Vector3(0f, seedHeight, 0f) * radius;
			currentRow--;
			UpdateSeedVisual();
			if (wormCoroutine != null)
			{
				StopCoroutine(wormCoroutine);
			}
			wormCoroutine = StartCoroutine(WormCoroutine());
		}
	}

	public override bool IsSeedAccesible(Seed seed)
	{
		// Accessible means in the current row or an already cleared inner row. A seed not in the
		// list gives -1 and is never accessible.
		int num = seeds.IndexOf(seed);
		int num2 = 0;
		for (int i = 0; i < currentRow; i++)
		{
			num2 += seedsOnRadiuses[i];
		}
		return num >= num2;
	}

	public void UpdateSeedVisual()
	{
		int num = currentRow;
		int num2 = 0;
		int num3 = 0;
		for (int i = 0; i < num; i++)
		{
			num2 += seedsOnRadiuses[i];
		}
		for (int j = 0; j < Mathf.Min(num + 1, seedsOnRadiuses.Count); j++)
		{
			num3 += seedsOnRadiuses[j];
		}
		for (int k = num2; k < num3; k++)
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
			// The extra step after reversing pulls the angle back inside the limit so the next
			// frame doesn't flip again. Once every row is cleared the swing no longer reverses.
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
				// The insect's z rotation is its orbit angle, and its position is derived from it.
				// At 90 degrees it sits straight above the centre, where InsectAppearCoroutine
				// leaves it.
				float num = insect.transform.eulerAngles.z;
				num += Time.deltaTime * speed * 2.5f;
				insect.transform.position = base.transform.position + new Vector3(radius * Mathf.Cos(num * ((float)System.Math.PI / 180f)), radius * Mathf.Sin(num * ((float)System.Math.PI / 180f)), 0f);
				insect.transform.rotation = Quaternion.Euler(0f, 0f, num);
			}
		}
	}

	public override Transform GetHenHolder(Vector3 initialPosition)
	{
		henHolder.transform.localPosition = new Vector3(0f, radius - seedHeight * radius * (float)seedsOnRadiuses.Count + seedHeight, 0f);
		henHolder.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
		return henHolder;
	}

	public override void IncreaseSeedCounter(Seed s)
	{
		int num = seeds.IndexOf(s);
		int num2 = 0;
		int i;
		// Finds the row holding s. s must be in seeds, or i runs past the last row and indexing
		// fails.
		for (i = 0; i < goodSeedsOnRadiuses.Count && (num < num2 || num >= num2 + seedsOnRadiuses[i]); num2 += seedsOnRadiuses[i], i++)
		{
		}
		goodSeedCounter++;
		goodSeedsOnRadiuses[i]++;
	}

	public override void DecreaseSeedCounter(Seed s)
	{
		int num = seeds.IndexOf(s);
		int num2 = 0;
		int i;
		for (i = 0; i < seedsOnRadiuses.Count && (num < num2 || num >= num2 + seedsOnRadiuses[i]); num2 += seedsOnRadiuses[i], i++)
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
		// Clamping lets the last frame land exactly on duration. Bad seeds fall at 10 units per
		// second before being destroyed.
		while (timer < duration)
		{
			timer += Time.deltaTime;
			if (timer > duration)
			{
				timer = duration;
			}
			foreach (GameObject item in notEatens)
			{
				item.SetActive(value: true);
				item.GetComponent<SpriteRenderer>().enabled = true;
				item.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
				item.transform.position += new Vector3(0f, -10f * Time.deltaTime, 0f);
				item.transform.Rotate(new Vector3(0f, 0f, -10f * Time.deltaTime));
			}
			yield return null;
		}
		foreach (GameObject item2 in notEatens)
		{
			Object.Destroy(item2);
		}
	}

	private IEnumerator InsectAppearCoroutine()
	{
		float duration = 0.33f;
		float timer = 0f;
		Vector3 startPosition = base.transform.position + new Vector3(0f, 3f, 0f);
		Vector3 targetPosition = new Vector3(0f, base.transform.position.y + radius, 0f);
		Insect newInsect = Object.Instantiate(insectPrefab);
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
		// Assigned only after landing, so Update doesn't orbit it mid-flight.
		insect = newInsect;
	}

	public override void BombExplode(Seed bomb)
	{
		int num = seeds.IndexOf(bomb);
		int num2 = 0;
		// currentRow is cached because GoodSeedEaten below can decrement it mid-loop. The row
		// ranges computed here must stay fixed.
		int num3 = currentRow;
		List<Seed> list = new List<Seed>();
		int num4 = num;
		int[] array = new int[2];
		int[] array2 = new int[2];
		// array[i] is the first flat index of row currentRow-i and array2[i] is one past its last.
		// i = 0 is the current row and i = 1 the row just outside it. The Max keeps the sum empty
		// when currentRow is 0.
		for (int i = 0; i < 2; i++)
		{
			for (int j = 0; j < num3 - i; j++)
			{
				array[i] += seedsOnRadiuses[j];
			}
			for (int k = 0; k < Mathf.Max(num3 - i + 1, 0); k++)
			{
				array2[i] += seedsOnRadiuses[k];
			}
		}
		// When currentRow is 0 only the current row is hit.
		for (int l = Mathf.Max(0, num3 - 1); l <= num3; l++)
		{
			// The bomb is assumed to sit in the current row. For the outer row its offset is
			// scaled by the ratio of row sizes; for example, offset 6 in a row of 12 maps to
			// offset 12 in a row of 24, measured from that row's start.
			num4 = ((l != num3) ? (array[num3 - l] + (num - array[0]) * seedsOnRadiuses[l] / seedsOnRadiuses[num3]) : num);
			for (int m = 0; m < 2; m++)
			{
				num4++;
				if (num4 < array2[num3 - l] && seeds[num4].seedState != Seed.SeedState.Eaten)
				{
					list.Add(seeds[num4]);
					if (seeds[num4].seedType == Seed.SeedType.Good)
					{
						GoodSeedEaten(l);
					}
					else if (seeds[num4].seedType == Seed.SeedType.Bad && seeds[num4].seedState == Seed.SeedState.Worm)
					{
						num2++;
						WormEaten(seeds[num4].wormSize);
					}
				}
			}
			// The +1 makes the first decrement land on the mapped seed itself. So the outer row
			// loses mapped-1 to mapped+2, while the current row loses num-2, num-1, num+1 and
			// num+2 and never the bomb.
			num4 = ((l != num3) ? (array[num3 - l] + (num - array[0]) * seedsOnRadiuses[l] / seedsOnRadiuses[num3] + 1) : num);
			for (int n = 0; n < 2; n++)
			{
				num4--;
				if (num4 > array[num3 - l] - 1 && seeds[num4].seedState != Seed.SeedState.Eaten)
				{
					list.Add(seeds[num4]);
					if (seeds[num4].seedType == Seed.SeedType.Good)
					{
						GoodSeedEaten(l);
					}
					else if (seeds[num4].seedType == Seed.SeedType.Bad && seeds[num4].seedState == Seed.SeedState.Worm)
					{
						num2++;
						WormEaten(seeds[num4].wormSize);
					}
				}
			}
		}
		StartCoroutine(ExplodeCoroutine(list));
	}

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
			foreach (GameObject item in toExplode)
			{
				// Each detached seed moves 10 units per second along its own up axis for one
				// second.
				item.transform.position += 10f * Time.deltaTime * new Vector3(Mathf.Sin((0f - item.transform.rotation.eulerAngles.z) * ((float)System.Math.PI / 180f)), Mathf.Cos((0f - item.transform.rotation.eulerAngles.z) * ((float)System.Math.PI / 180f)), 0f);
			}
			yield return null;
		}
		foreach (GameObject item2 in toExplode)
		{
			Object.Destroy(item2);
		}
	}

	private IEnumerator WormCoroutine()
	{
		yield return new WaitForSeconds(2f);
		// Drops a worm into a random untouched bad seed every 5 s. Only rows from currentRow
		// inward are used, and the loop stops when none are left; this loop never changes
		// wormCounter.
		while (wormCounter > 0)
		{
			List<Seed> badSeeds = new List<Seed>();
			float summRow = 0f;
			for (int j = 0; j < currentRow; j++)
			{
				summRow += (float)seedsOnRadiuses[j];
			}
			int bdSeeds = 0;
			for (int i = 0; i < seeds.Count; i++)
			{
				if ((float)i >= summRow && seeds[i].seedType == Seed.SeedType.Bad && seeds[i].seedState == Seed.SeedState.Default)
				{
					badSeeds.Add(seeds[i]);
					bdSeeds++;
				}
			}
			if (badSeeds.Count == 0)
			{
				break;
			}
			int minInclusive = 0;
			int maxExclusive = bdSeeds;
			badSeeds[Random.Range(minInclusive, maxExclusive)].WormGetOut();
			yield return new WaitForSeconds(5f);
		}
	}

	public override Seed GetNextComboSeed(Seed seed)
	{
		int num = seeds.IndexOf(seed);
		// Scans forward and wraps past the end; with 10 seeds from index 8 it checks 9, 0, 1 and
		// on to 7. Returns null if no uneaten good seed exists, whatever its row.
		for (int i = 1; i < seeds.Count; i++)
		{
			int num2 = num + i;
			if (num2 > seeds.Count - 1)
			{
				num2 = num - seeds.Count + i;
			}
			if (seeds[num2].seedType == Seed.SeedType.Good && seeds[num2].seedState == Seed.SeedState.Default)
			{
				return seeds[num2];
			}
		}
		return null;
	}

    public override UnityEngine.Vector3 GetStartPosition()
    {
        return new UnityEngine.Vector3(0, -0.5f, 0);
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
