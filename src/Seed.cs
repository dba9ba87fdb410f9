/*
 * A Unity component for a single seed. It keeps references to sprite, mesh, Spine, particle and
 * audio children for each seed kind, and UpdateVisual turns them on or off to match the pair
 * seedType and seedState. Event methods such as WasEaten, WasShoot, TakeSeed, ConvertIn,
 * ConvertOut, StopRespawn and WormEaten change that pair, play effects, then call UpdateVisual.
 * Respawn seeds and worms each run a coroutine that changes the state again after a delay. When a
 * mesh is assigned, SetLinePositions reshapes the quad meshes and sets meshSize, which
 * HowIsPointIn then uses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class Seed : MonoBehaviour
{
	[SerializeField] private SpriteRenderer good;
	[SerializeField] private GameObject eatenGood;
	[SerializeField] private GameObject eatenGoodMiddle;
	[SerializeField] private SpriteRenderer bad;
	[SerializeField] private SpriteRenderer eatenBad;
	[SerializeField] private SpriteRenderer eatenBadMiddle;
	[SerializeField] private Transform goodPivot;
	[SerializeField] private SpriteRenderer background;

	/// <summary>
	/// Shown with the detonator for Bomb seeds in the Default state; the detonator is the object
	/// TakeSeed clones for bombs.
	/// </summary>
	[SerializeField] public SpriteRenderer detonator;
	[SerializeField] public SpriteRenderer bomb;
	
	[SerializeField] public SkeletonAnimation laser;

	[SerializeField] public SkeletonAnimation color;

	[SerializeField] public GameObject freeze;
	
	[SerializeField] public GameObject fire;

	[SerializeField] public SkeletonAnimation explosion;

	[SerializeField] protected ParticleSystem pshik;
	[SerializeField] private AudioSource chvak;
	[SerializeField] private AudioSource boom;
	[SerializeField] private AudioSource laserSound;

    [SerializeField] public SkeletonAnimation worm;
	[SerializeField] private ParticleSystem wormPshik;
	[SerializeField] private AudioSource wormChvak;
    [SerializeField] private List<AudioSource> wormHelloSounds;

	/// <summary>
	/// These quad meshes are used in place of the sprite renderers whenever mesh is assigned;
	/// SetLinePositions reshapes all of them and the line together.
	/// </summary>
	[SerializeField] private LineRenderer line;
	[SerializeField] private MeshFilter mesh;
	[SerializeField] private MeshFilter meshBad;
	[SerializeField] private MeshFilter meshEaten;
	[SerializeField] private MeshFilter meshColor;

    [SerializeField] public SkeletonAnimation UFO;


	/// <summary>
	/// When assigned, InitType skips its own UpdateVisual call. UpdateVisual redraws it on every
	/// call and only ever deactivates it once the seed is eaten.
	/// </summary>
	[SerializeField] public LineRenderer lineRend;
	[SerializeField] public SpriteRenderer viemka;

	[SerializeField] public GameObject tutorArrow;


	/// <summary>
	/// In sprite mode this picks between the top variant (eatenGood, eatenBad) and the middle
	/// variant of the eaten visual.
	/// </summary>
	public bool isOnTopRadius = true;

	/// <summary>
	/// Kept so StopRespawn can cancel a pending respawn; it is not cleared when the coroutine
	/// finishes.
	/// </summary>
	private Coroutine respawnCoroutine; 
	/// <summary>
	/// ConvertIn stops this so a worm sequence does not keep running on a seed that has turned
	/// Good.
	/// </summary>
	protected Coroutine wormCoroutine;

	/// <summary>
	/// Set by WormCoroutine; it selects the gold animation names, the second hello sound and which
	/// particle WormEaten plays.
	/// </summary>
	private bool isGold;
	/// <summary>
	/// When true, the Eaten visuals of Bomb, Laser, Color, Freeze and Fire keep their eaten object
	/// hidden.
	/// </summary>
	public bool notResp;
	
	/// <summary>
	/// Set by SetLinePositions and used as the divisor in HowIsPointIn in mesh mode; it stays zero
	/// until then.
	/// </summary>
	private float meshSize;

	public SeedType seedType;
	public SeedState seedState;
	/// <summary>
	/// 5 for a gold worm and 1 otherwise, set each time WormCoroutine starts.
	/// </summary>
	public int wormSize;

	public enum SeedState
	{
		Default,
		Eaten,
		Worm,
		Respawn,
		Hull
	}

	public enum SeedType
	{
		Good, 
		Bad,
		Bomb,
		Laser,
		Respawn,
		Color,
		UFO,
        Freeze,
        Fire
	}

	/// <summary>
	/// With a lineRend assigned, the visuals stay as they are until UpdateVisual is called.
	/// </summary>
	public virtual void InitType(SeedType type)
    {
        seedType = type;
		if (lineRend == null)
        {
			UpdateVisual();
        }
    }


    /// <summary>
    /// Hides every switchable child first, then enables only those for the current type and state.
    /// A pair with no branch, such as Respawn with Eaten, leaves everything hidden. good,
    /// eatenGood, bad, eatenBad and worm are used without null checks, so they must be assigned.
    /// viemka and tutorArrow are only ever turned off here.
    /// </summary>
    public virtual void UpdateVisual()
	{
		good.gameObject.SetActive(false);
		eatenGood.SetActive(false);
		bad.gameObject.SetActive(false);
		eatenBad.gameObject.SetActive(false);
        worm.gameObject.SetActive(false);
		if (eatenGoodMiddle)
		{
			eatenGoodMiddle.gameObject.SetActive(false);
		}

		if (eatenBadMiddle)
		{
			eatenBadMiddle.gameObject.SetActive(false);
		}

		if (detonator)
		{
			detonator.gameObject.SetActive(false);
		}
		
		if (bomb)
		{
		    bomb.gameObject.SetActive(false);
		}

		if(laser)
		{
			laser.gameObject.SetActive(false);
		}

		if (color)
		{
			color.gameObject.SetActive(false);
		}

        if (freeze)
        {
            freeze.gameObject.SetActive(false);
        }
        if (fire)
        {
            fire.gameObject.SetActive(false);
        }

        if (lineRend != null)
        {
            lineRend.SetPosition(0, new Vector3(0, 0));
            // The line runs from the local origin straight down to 1.3 times the current level
            // radius; for example, radius 2 gives an end point of (0, -2.6).
            lineRend.SetPosition(1, new Vector3(0, -BaseSceneManager<Gameplay>.Instance.GetCurrentLevel().radius * 1.3f));
        }

        // In mesh mode, meshColor, line, meshEaten and meshBad are assumed to be assigned whenever
        // mesh is.
        if (mesh)
		{
			this.meshColor.gameObject.SetActive(false);
			this.mesh.gameObject.SetActive(false);
			this.line.gameObject.SetActive(false);
			this.meshEaten.gameObject.SetActive(false);
			this.meshBad.gameObject.SetActive(false);
		}
		if (seedType == SeedType.Good)
		{

			if (seedState == SeedState.Default)
			{
				if (mesh)
                {
					this.mesh.gameObject.SetActive(true);
					this.line.gameObject.SetActive(false);
				} else
                {
					good.gameObject.SetActive(true);
				}
				
				
			}
			else if (seedState == SeedState.Eaten)
            {
                // In mesh mode the eaten overlay replaces the sprite choice and viemka is hidden.
                // Otherwise isOnTopRadius picks between eatenGood and eatenGoodMiddle.
                if (mesh)
                {
					this.meshEaten.gameObject.SetActive(true);
					this.viemka.gameObject.SetActive(false);
				}
                else if (isOnTopRadius)
				{
				    eatenGood.gameObject.SetActive(true);
					if (eatenGoodMiddle)
					{
						eatenGoodMiddle.gameObject.SetActive(false);
					}

				}
				else
				{
				    eatenGood.gameObject.SetActive(false);
					if (eatenGoodMiddle)
					{
						eatenGoodMiddle.gameObject.SetActive(true);
					}
				}

				if (lineRend != null)
				{
					lineRend.gameObject.SetActive(false);
				}
			}
		}
		else if (seedType == SeedType.Respawn)
		{
			// eatenGood carries the respawn animation started in WasEaten, so it is shown while
			// the respawn timer runs.
			if (seedState == SeedState.Default)
			{
				good.gameObject.SetActive(true);
			}
			else if (seedState == SeedState.Respawn)
			{
				eatenGood.gameObject.SetActive(true);
			}
			else if (seedState == SeedState.Eaten)
            {
               
			}
		}
		else if (seedType == SeedType.Bad)
		{
			if (seedState == SeedState.Default)
			{
				if (mesh)
                {
					this.mesh.gameObject.SetActive(false);
					this.line.gameObject.SetActive(false);
					meshBad.gameObject.SetActive(true);
				}
                else
				{
					bad.gameObject.SetActive(true);
				}
				
				
			}
			else if (seedState == SeedState.Eaten)
			{
                if (mesh)
                {
					this.mesh.gameObject.SetActive(false);
					this.line.gameObject.SetActive(false);
					this.viemka.gameObject.SetActive(false);
				}
                else if (isOnTopRadius)
                {
                    eatenBad.gameObject.SetActive(true);
                    if (eatenBadMiddle)
                    {
                        eatenBadMiddle.gameObject.SetActive(false);
                    }
                }
                else
                {
                    eatenBad.gameObject.SetActive(false);
                    if (eatenBadMiddle)
                    {
                        eatenBadMiddle.gameObject.SetActive(true);
                    }
                }
                if (lineRend != null)
                {
                    lineRend.gameObject.SetActive(false);
                }

            }
        }
        else if (seedType == SeedType.Bomb)
		{
		    if (seedState == SeedState.Default)
            {
                detonator.gameObject.SetActive(true);
                if (bomb)
                {
                    bomb.gameObject.SetActive(true);
                }
				if (mesh)
				{
					this.mesh.gameObject.SetActive(true);
					this.line.gameObject.SetActive(false);
				}
				// The tutorial arrow appears for bombs only on level numbers below 4.
				if (BaseSceneManager<Gameplay>.Instance.GetLevelNumber() < 4)
				{
                    tutorArrow.SetActive(true);
				}
			}
            else if (seedState == SeedState.Eaten)
            {
				// Unlike the Good branch, eatenGoodMiddle is used here without a null check.
				if (isOnTopRadius)
				{
				    eatenGood.gameObject.SetActive(!notResp); 
				}
				else
				{
				    eatenGoodMiddle.gameObject.SetActive(!notResp);
                }

                if (mesh)
                {
                    this.meshEaten.gameObject.SetActive(true);
                    this.viemka.gameObject.SetActive(false);
                }

				if (lineRend != null)
				{
					lineRend.gameObject.SetActive(false);
				}

				if (BaseSceneManager<Gameplay>.Instance.GetLevelNumber() < 4)
				{
					tutorArrow.SetActive(false);
				}
			}
		    
		}
		else if (seedType == SeedType.Laser)
		{
		    if (seedState == SeedState.Default)
		    {
		        laser.gameObject.SetActive(true);
		    }
		    else if(seedState == SeedState.Eaten)
		    {
		        eatenGood.gameObject.SetActive(!notResp);
                if (lineRend != null)
                {
                    lineRend.gameObject.SetActive(false);
                }
            }
		    
		}
		else if (seedType == SeedType.Color)
		{
		    if (seedState == SeedState.Default)
		    {
                if (mesh)
                {
					meshColor.gameObject.SetActive(true);
				}
				else
				{
					color.gameObject.SetActive(true);
				}
				
				
			}
			else if (seedState == SeedState.Eaten)
			{
                if (mesh)
                {
                    this.meshEaten.gameObject.SetActive(true);
                    this.viemka.gameObject.SetActive(false);
                }
                else if (isOnTopRadius)
		        {
		            eatenGood.gameObject.SetActive(!notResp);
		        }
		        else
		        {
		            eatenGoodMiddle.gameObject.SetActive(!notResp);
		        }

				if (lineRend != null)
				{
					lineRend.gameObject.SetActive(false);
				}
			}
		}
		else if (seedType == SeedType.UFO)
        {
            // The UFO is visible in every state except Eaten. After TakeUFO sets UFO to null,
            // these checks skip it.
            if (UFO != null)
            {
                UFO.gameObject.SetActive(true);
            }
            
            if (seedState == SeedState.Eaten)
            {
                if (UFO != null)
                {
                    UFO.gameObject.SetActive(false);
                }
                if (lineRend != null)
                {
                    lineRend.gameObject.SetActive(false);
                    if (viemka)
                    {
                        viemka.gameObject.SetActive(false);
                    }
                }
            }
        }
        else if (seedType == SeedType.Freeze)
        {
            if (seedState == SeedState.Default)
            {
                freeze.gameObject.SetActive(true);
            }
            else if (seedState == SeedState.Eaten)
            {
                eatenGood.gameObject.SetActive(!notResp);
                if (lineRend != null)
                {
                    lineRend.gameObject.SetActive(false);
                }
            }
        }
        else if (seedType == SeedType.Fire)
        {
            if (seedState == SeedState.Default)
            {
                fire.gameObject.SetActive(true);
            }
            else if (seedState == SeedState.Eaten)
            {
                eatenGood.gameObject.SetActive(!notResp);
                if (lineRend != null)
                {
                    lineRend.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Turns the seed Good. Leaving the Worm state first lets UpdateVisual show the good visual,
    /// and UpdateVisual also hides the worm object.
    /// </summary>
    public void ConvertIn()
	{
		seedType = SeedType.Good;
        if (wormCoroutine != null)
        {
            StopCoroutine(wormCoroutine);
        }
        if (tutorArrow && tutorArrow.activeInHierarchy)
        {
            tutorArrow.SetActive(false);
        }
        if (seedState == SeedState.Worm)
        {
            seedState = SeedState.Default;
        }

		UpdateVisual();
	}

	/// <summary>
	/// Only the type changes; the current state is kept.
	/// </summary>
	public void ConvertOut()
	{
		seedType = SeedType.Bad;
		UpdateVisual();
	}


	/// <summary>
	/// eatenGood may carry either a SpriteRenderer or a MeshRenderer. The background sits one order
	/// lower so it draws behind; for example, layer 10 puts the background at 9.
	/// </summary>
	public void SetLayer(int layer)
	{
		good.sortingOrder = layer;
		if (eatenGood.GetComponent<SpriteRenderer>())
		{
			eatenGood.GetComponent<SpriteRenderer>().sortingOrder = layer;
		}
		else
        {
			eatenGood.GetComponent<MeshRenderer>().sortingOrder = layer;
		}
		bad.sortingOrder = layer;
		eatenBad.sortingOrder = layer;
		if (background != null)
		{
			background.sortingOrder = layer - 1;
		}
	}
	

	/// <summary>
	/// Expects at least four vertices and four positions. Positions 1 and 2 land in swapped vertex
	/// slots, so points given in line order 0,1,2,3 become vertices 0,2,1,3. RecalculateBounds
	/// keeps culling in step with the new shape.
	/// </summary>
	public void SetMeshPos(Mesh m, List<Vector3> positions)
	{
		Vector3[] vertices = m.vertices;
		vertices[0] = positions[0];
		vertices[1] = positions[2];
		vertices[2] = positions[1];
		vertices[3] = positions[3];
		m.vertices = vertices;
		m.RecalculateBounds();
	}

	public void SetColorGood(Color c)
    {
		// Renderer.material gives this renderer its own material instance, so only this seed is
		// recoloured.
		this.mesh.GetComponent<MeshRenderer>().material.color = c;
    }

	public void SetColorBad(Color c)
	{
		this.meshBad.GetComponent<MeshRenderer>().material.color = c;
	}

	/// <summary>
	/// The line takes every position, while the meshes use only the first four. meshEaten gets the
	/// overlay points. meshSize is the distance from point 0 to point 3 divided by 2.8; for
	/// example, points 2.8 apart give meshSize 1.
	/// </summary>
	public void SetLinePositions(List<Vector3> positions, List<Vector3>positionsOverlay)
	{
		this.line.SetPositions(positions.ToArray());
		SetMeshPos(this.mesh.mesh, positions);
		SetMeshPos(this.meshEaten.mesh, positionsOverlay);
		SetMeshPos(this.meshBad.mesh, positions);
		SetMeshPos(this.meshColor.mesh, positions);
		meshSize = (positions[0] - positions[3]).magnitude / 2.8f;
	}

	public void SetLocalPosRot(Vector3 pos, Quaternion rot)
	{
		goodPivot.transform.localPosition = pos;
		goodPivot.transform.localRotation = rot;
	}

	/// <summary>
	/// Each matching type sets Eaten and plays its own effects. UFO, Freeze and Fire get no effects
	/// and reach Eaten through the final else-if, which skips only a Respawn seed that is already
	/// respawning.
	/// </summary>
	public void WasEaten()
	{
		if (seedType == SeedType.Good)
		{
			seedState = SeedState.Eaten;
			pshik.Play();
			chvak.Play();
		}

		if (seedType == SeedType.Bad)
		{
			seedState = SeedState.Eaten;
			chvak.Play();
		}

		if (seedType == SeedType.Bomb)
		{
			seedState = SeedState.Eaten;
		    explosion.AnimationState.SetAnimation(0, "explode", false);
			boom.Play();
		}

		if (seedType == SeedType.Laser)
		{
			seedState = SeedState.Eaten;
			laserSound.Play();
		}

		if (seedType == SeedType.Color)
		{
			seedState = SeedState.Eaten;
			pshik.Play();
			chvak.Play();
		}

		if (seedType == SeedType.Respawn && seedState != SeedState.Respawn)
		{
			pshik.Play();
			chvak.Play();
			var skeletonAnimation = eatenGood.GetComponent<SkeletonAnimation>();
			skeletonAnimation.Initialize(false);
			var s = skeletonAnimation.AnimationState;
			s.SetAnimation(0, "respawn", false);
			// Respawn delay in seconds is turns times 360 divided by the summed absolute hen and
			// corn speeds. For example, 2 turns with speeds 90 and -30 gives 720 / 120 = 6
			// seconds, and timeScale = 5.83333 / 6 ≈ 0.97, so a longer delay plays the animation
			// more slowly.
			float d = BaseSceneManager<Gameplay>.Instance.GetCurrentLevel().GetTurnsForRespawn() * 360 / (Mathf.Abs(BaseSceneManager<Gameplay>.Instance.GetCurrentLevel().GetHenSpeed()) + Mathf.Abs(BaseSceneManager<Gameplay>.Instance.GetCurrentLevel().GetCornSpeed()));
			eatenGood.GetComponent<SkeletonAnimation>().timeScale = 5.83333f / d;
            // StartCoroutine runs Respawn up to its first yield at once, so the state is already
            // Respawn when UpdateVisual below shows eatenGood.
            respawnCoroutine = StartCoroutine(Respawn(d));
        }
        else if (seedType != SeedType.Respawn || seedState != SeedState.Respawn)
        {
            seedState = SeedState.Eaten;
        }
        UpdateVisual();

	}

	/// <summary>
	/// Only Good and Respawn seeds react. A running respawn coroutine is not stopped here, so it
	/// still sets Default when its wait ends.
	/// </summary>
	public void WasShoot()
	{
		
		if (seedType == SeedType.Good || seedType == SeedType.Respawn)
		{
			seedState = SeedState.Eaten;
			pshik.Play();
		}
        UpdateVisual();
    }

    /// <summary>
    /// The forced Respawn and Eaten pair has no visual in UpdateVisual, so the seed ends fully
    /// hidden.
    /// </summary>
    public void StopRespawn()
    {
        if (respawnCoroutine != null)
        {
            StopCoroutine(respawnCoroutine);
        }

        seedType = SeedType.Respawn;
        seedState = SeedState.Eaten;
        UpdateVisual();
    }

	/// <summary>
	/// WaitForSeconds uses scaled time. After the wait the level is told of the respawn before the
	/// visuals are redrawn.
	/// </summary>
	private IEnumerator Respawn(float t)
	{
		seedState = SeedState.Respawn;
		yield return new WaitForSeconds(t);
		seedState = SeedState.Default;
		BaseSceneManager<Gameplay>.Instance.GetCurrentLevel().SeedRespawned();
		UpdateVisual();
	}

    /// <summary>
    /// The clone is made before UpdateVisual hides the original, so it copies an active object at
    /// the original's world pose. Instantiate without a parent puts the clone at the scene root, so
    /// lossyScale is copied into localScale to keep its on-screen size. Good and Respawn fall
    /// through to cloning good.
    /// </summary>
    public virtual GameObject TakeSeed()
    {
		seedState = SeedState.Eaten;
        GameObject gm;
		if (seedType == SeedType.Bad)
		{
		    gm = Instantiate(bad.gameObject, bad.transform.position, bad.transform.rotation);
			gm.transform.localScale = bad.transform.lossyScale;
		}
		else if (seedType == SeedType.Bomb)
		{
		    gm = Instantiate(detonator.gameObject, detonator.transform.position, detonator.transform.rotation);
			gm.transform.localScale = detonator.transform.lossyScale;
		}
		else if (seedType == SeedType.Laser)
		{
		    gm = Instantiate(laser.gameObject, laser.transform.position, laser.transform.rotation);
			gm.transform.localScale = laser.transform.lossyScale;
		}
		else if (seedType == SeedType.Color)
		{
		    gm = Instantiate(color.gameObject, color.transform.position, color.transform.rotation);
			gm.transform.localScale = color.transform.lossyScale;
		}
        else if(seedType == SeedType.UFO)
        {
            gm = Instantiate(UFO.gameObject, UFO.transform.position, UFO.transform.rotation);
            gm.transform.localScale = UFO.transform.lossyScale;
        }
        else if(seedType == SeedType.Freeze)
        {
            gm = Instantiate(freeze.gameObject, freeze.transform.position, freeze.transform.rotation);
            gm.transform.localScale = freeze.transform.lossyScale;
        }
        else if (seedType == SeedType.Fire)
        {
            gm = Instantiate(fire.gameObject, fire.transform.position, fire.transform.rotation);
            gm.transform.localScale = fire.transform.lossyScale;
        }
        else
        {
		    gm = Instantiate(good.gameObject, good.transform.position, good.transform.rotation);
		    gm.transform.localScale = good.transform.lossyScale;
		}
		UpdateVisual();
		return gm;
	}

	/// <summary>
	/// Returns distance from the seed centre divided by a size, so results below 1 mean inside. For
	/// example, in sprite mode with lossyScale.x 2 and radius 0.2 the divisor is 0.4, and a point
	/// 0.3 away gives 0.75.
	/// </summary>
	public virtual float HowIsPointIn(Vector3 point)
	{
		if (mesh)
		{
			return (transform.position - point).magnitude / meshSize;
		}
		return (transform.position - point).magnitude / (transform.lossyScale.x * GetRadius());
	}

	public virtual float GetRadius()
	{
		return 0.2f;
	}

	public virtual void WormGetOut()
	{
		wormCoroutine = StartCoroutine(WormCoroutine());
	}

	/// <summary>
	/// The timeline is a looping hole animation, a check at 0.333 s, the appear and idle
	/// animations, a hide at about 4.33 s, and a reset at about 4.67 s. If the game is paused or
	/// the seed is Good at the check, the coroutine ends and leaves the state and worm as they are.
	/// The gold path needs at least two entries in wormHelloSounds.
	/// </summary>
	protected IEnumerator WormCoroutine()
    {
		if (BaseGameManager<MainManager>.GetInstance().GetCoins() == 0 && BaseSceneManager<Gameplay>.Instance.GetLevelNumber() == 1)
        {
			tutorArrow.SetActive(true);
        }

        isGold = BaseSceneManager<Gameplay>.Instance.IsWormGold();
        wormSize = isGold ? 5 : 1;
        seedState = SeedState.Worm;
		worm.gameObject.SetActive(true);
		worm.AnimationState.SetAnimation(0, "hole", true);
		// Update(0) applies the hole animation in this frame instead of waiting for the next one.
		worm.Update(0);

		yield return new WaitForSeconds(0.333f);
		if (BaseSceneManager<Gameplay>.Instance.IsPaused() || seedType == SeedType.Good)
        {
			yield break;
        }

		wormHelloSounds[isGold ? 1 : 0].Play();
		worm.AnimationState.SetAnimation(0, (isGold ? "gold_" : string.Empty) + "appear", false);
		worm.AnimationState.AddAnimation(0, (isGold ? "gold_" : string.Empty) + "idle", true, 0);
		
		yield return new WaitForSeconds(4);
		worm.AnimationState.SetAnimation(0, (isGold ? "gold_" : string.Empty) + "hide", false);
		yield return new WaitForSeconds(0.333f);
		// WormEaten sets Default earlier, so this reset runs only for a worm that was not eaten.
		if (seedState == SeedState.Worm)
		{
			seedState = SeedState.Default;
			worm.gameObject.SetActive(false);
		}

		if (tutorArrow && tutorArrow.activeInHierarchy)
		{

			tutorArrow.SetActive(false);
		}
	}


	/// <summary>
	/// A gold worm plays the seed's own pshik particle; an ordinary worm plays wormPshik.
	/// </summary>
	public void WormEaten()
	{
		seedState = SeedState.Default;
		worm.gameObject.SetActive(false);

		if (isGold)
		{
			pshik.Play();
		}
        else
        {
			wormPshik.Play();
		}
		
		wormChvak.Play();
		if (tutorArrow && tutorArrow.activeInHierarchy)
        {
			tutorArrow.SetActive(false);
        }
	}

    /// <summary>
    /// The UFO is detached to the scene root and the field is cleared, so this seed no longer shows
    /// or hides it.
    /// </summary>
    public SkeletonAnimation TakeUFO()
    {
        UFO.gameObject.SetActive(true);
        UFO.transform.parent = null;
        var ufo = UFO;
        UFO = null;
        return ufo;
    }

    /// <summary>
    /// Default for seeds with no hull: always opened. KickHull and Explode below do nothing here
    /// and are left for subclasses to override.
    /// </summary>
    public virtual bool IsOpened()
    {
        return true;
    }

    public virtual void KickHull()
	{

	}

	public virtual void Explode()
    {

    }
	
	
	
}
