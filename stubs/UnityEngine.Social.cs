// Stand-in for the Unity engine's Social API (sign-in, leaderboards, achievements): plain replacement
// so the game's scripts run without the engine or a platform service; it signs in at once, keeps the
// reports in memory and logs them.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public class LocalUser
    {
        public bool authenticated;

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(authenticated);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static readonly LocalUser localUser = new LocalUser();
        /// <summary>Best score per leaderboard and progress per achievement, as reported.</summary>
        public static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        public static readonly Dictionary<string, double> progress = new Dictionary<string, double>();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (localUser.authenticated)
            {
                scores[board] = Math.Max(score, scores.TryGetValue(board, out long best) ? best : score);
            }
            Report(callback);
        }

        public static void ReportProgress(string achievementID, double value, Action<bool> callback)
        {
            if (localUser.authenticated)
            {
                progress[achievementID] = Math.Max(value, progress.TryGetValue(achievementID, out double old) ? old : value);
            }
            Report(callback);
        }

        static void Report(Action<bool> callback)
        {
            if (callback != null)
            {
                callback(localUser.authenticated);
            }
        }

        public static void ShowLeaderboardUI()
        {
            Debug.Log("Leaderboards: " + string.Join(", ", scores));
        }

        public static void ShowAchievementsUI()
        {
            Debug.Log("Achievements: " + string.Join(", ", progress));
        }
    }
}
