/*
 * Keeps the coin total in memory, loads it from the "coins" PlayerPrefs key in Awake and saves it
 * after each change. It also holds a restart type in a static field across scene loads, which
 * Restart sets and GetCurrentRestartType hands out once.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class MainManager : BaseGameManager<MainManager>
{
	private int coins;
	/// <summary>
	/// Static, so the value set before LoadScene is still readable from the newly loaded scene.
	/// </summary>
	private static RestartType currentRestartType = RestartType.RT_None;

	private void Awake ()
	{
		coins = PlayerPrefs.HasKey ("coins") ? PlayerPrefs.GetInt ("coins") : 0;
	}

	public int GetCoins ()
	{
		return coins;
	}

	public void CoinsEarned (int earned)
	{
		// Zero or negative amounts are ignored; amounts without an animation, such as 2, still add
		// coins.
		if (earned > 0)
		{
			if (earned == 1)
			{
				BaseSceneManager<MoneyBar>.Instance.PlusOne ();
			}
			else if (earned == 3)
			{
				BaseSceneManager<MoneyBar>.Instance.PlusThree ();
			}
			else if (earned == 5)
			{
				BaseSceneManager<MoneyBar>.Instance.PlusFive ();
			}
			else if (earned == 10)
			{
				BaseSceneManager<MoneyBar>.Instance.PlusTen ();
			}
			coins += earned;
			PlayerPrefs.SetInt ("coins", coins);
			PlayerPrefs.Save ();
		}
	}

	public void CoinsSpent (int spent)
	{
		coins -= spent;
		PlayerPrefs.SetInt ("coins", coins);
		PlayerPrefs.Save ();
	}

	public RestartType GetCurrentRestartType ()
	{
		RestartType toSend = currentRestartType;
		// Consumed on read, so a second call returns RT_None until the next Restart.
		currentRestartType = RestartType.RT_None;
		return toSend;
	}

	public void Restart (RestartType restartType)
	{
		// Undoes any slowdown before the scene changes.
		Time.timeScale = 1;
		BaseGameManager<MusicManager>.GetInstance().SetPitch(1);
		currentRestartType = restartType;
		if (restartType == RestartType.RT_Feeding)
		{
			SceneManager.LoadScene("Feeding");
		}
		else if (restartType == RestartType.RT_Football)
		{
			SceneManager.LoadScene("Football");
		}
		else
		{
			SceneManager.LoadScene("Scene1");
		}
	}
}
