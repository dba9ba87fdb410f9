/*
 * Shows the best feeding and football scores from PlayerPrefs, each with a rank name, and starts
 * either mode through the Gameplay scene manager's Restart.
 */
using System.Collections.Generic;
using UnityEngine;

public class Modes : MonoBehaviour
{
	[SerializeField]
	private AudioSource click;
	[SerializeField]
	private UnityEngine.UI.Text feedingScoreText;
	[SerializeField]
	private UnityEngine.UI.Text feedingLevelText;
	[SerializeField]
	private List<int> feedingLevelValues;
	[SerializeField]
	private UnityEngine.UI.Text footballScoreText;
	[SerializeField]
	private UnityEngine.UI.Text footballLevelText;
	[SerializeField]
	private List<int> footballLevelValues;
	[SerializeField]
	private List<string> levelNames;

	private void Update()
	{
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseModes();
        }
	}

	private void OnEnable ()
	{
		// Read on every enable, so the text shows the latest saved score.
		int feedingScore = PlayerPrefs.HasKey("feedingScore") ? PlayerPrefs.GetInt("feedingScore") : 0;
		string feedingLevel = string.Empty;
		// The last threshold the score reaches wins, so the thresholds are meant to ascend; with
		// [0, 50, 100] and score 70 the name is levelNames[1]. A score below every threshold
		// leaves the name empty. levelNames needs at least as many entries as each threshold list.
		for (int n = 0; n < feedingLevelValues.Count; ++n)
		{
			if (feedingScore >= feedingLevelValues[n])
			{
				feedingLevel = levelNames[n];
			}
		}
		feedingScoreText.text = feedingScore.ToString();
		feedingLevelText.text = feedingLevel;

		int footballScore = PlayerPrefs.HasKey("footballScore") ? PlayerPrefs.GetInt("footballScore") : 0;
		string footballLevel = string.Empty;
		for (int n = 0; n < footballLevelValues.Count; ++n)
		{
			if (footballScore >= footballLevelValues[n])
			{
				footballLevel = levelNames[n];
			}
		}
		footballScoreText.text = footballScore.ToString();
		footballLevelText.text = footballLevel;
	}

	public void CloseModes ()
	{
		click.Play ();
		BaseSceneManager<Gameplay>.Instance.CloseModes ();
	}

	public void StartFeeding ()
	{
		click.Play ();
		BaseSceneManager<Gameplay>.Instance.Restart (RestartType.RT_Feeding);
	}

	public void StartFootball ()
	{
		click.Play ();
		BaseSceneManager<Gameplay>.Instance.Restart (RestartType.RT_Football);
	}
}
