/*
 * Switches between the normal and fog tracks based on whether the current level has fog. It starts
 * the chosen track only when that track's object was inactive, so a track already running
 * continues; SetPitch sets both tracks.
 */
using UnityEngine;

public class MusicManager : BaseGameManager<MusicManager>
{
	[SerializeField]
	private AudioSource music;
	[SerializeField]
	private AudioSource fogmusic;

	public void SetPitch (float value)
	{
		music.pitch = value;
		fogmusic.pitch = value;
	}

	public void LevelStarted ()
	{
		if (BaseSceneManager<Gameplay>.Instance.DoesLevelHasFog(BaseSceneManager<Gameplay>.Instance.GetLevelNumber()))
		{
			if (!fogmusic.gameObject.activeInHierarchy)
			{
				music.gameObject.SetActive(false);
				fogmusic.gameObject.SetActive(true);
				fogmusic.Play ();
			}
		}
		else
		{
			if (!music.gameObject.activeInHierarchy)
			{
				fogmusic.gameObject.SetActive(false);
				music.gameObject.SetActive(true);
				music.Play ();
			}
		}
	}
}
