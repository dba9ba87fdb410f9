using System;
using UnityEngine;

/// <summary>
/// Sign-in service: leaderboards, achievements and the daily bonus, one a calendar day, saved under
/// "dailyBonusDay".
/// </summary>
public class OnlineManager : BaseGameManager<OnlineManager>
{
    [SerializeField]
    private int rewardSize = 10;

    private void Awake()
    {
        Social.localUser.Authenticate(success =>
        {
            Debug.Log("Sign-in: " + success);
        });
    }

    /// <summary>
    /// Reports the saved best scores to their leaderboards.
    /// </summary>
    public void SaveToGP()
    {
        Social.ReportScore(PlayerPrefs.HasKey("feedingScore") ? PlayerPrefs.GetInt("feedingScore") : 0, "feedingScore", null);
        Social.ReportScore(PlayerPrefs.HasKey("footballScore") ? PlayerPrefs.GetInt("footballScore") : 0, "footballScore", null);
    }

    /// <summary>
    /// The birds achievement's progress is the unlocked share of all skins, in percent.
    /// </summary>
    public void BirdUnlockedAchievement()
    {
        Social.ReportProgress("birdsUnlocked", 100.0 * BaseGameManager<SkinManager>.GetInstance().GetUnlockedSkinsAmount() / SkinManager.skinsCount, null);
    }

    /// <summary>
    /// The coins waiting as today's bonus; 0 once TakeReward has run today.
    /// </summary>
    public int GetRewardSize()
    {
        int takenDay = PlayerPrefs.HasKey("dailyBonusDay") ? PlayerPrefs.GetInt("dailyBonusDay") : 0;
        return takenDay == Today() ? 0 : rewardSize;
    }

    public void TakeReward()
    {
        PlayerPrefs.SetInt("dailyBonusDay", Today());
        PlayerPrefs.Save();
    }

    private static int Today()
    {
        return (DateTime.Today - DateTime.MinValue).Days;
    }

    public void ShowLeaderboards()
    {
        SaveToGP();
        Social.ShowLeaderboardUI();
    }

    public void ShowAchievements()
    {
        Social.ShowAchievementsUI();
    }
}
