// Stand-in for the engine's social API and the Google Play Games platform behind it: a local
// player who signs in at once, the best score per leaderboard and progress per achievement.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    /// <summary>Front of the active platform; a signed-out local one until another is set.</summary>
    public static class Social
    {
        private static ISocialPlatform m_active;

        public static ISocialPlatform Active
        {
            get { return m_active ?? (m_active = new Local()); }
            set { m_active = value; }
        }

        public static ILocalUser localUser => Active.localUser;
        public static ILeaderboard CreateLeaderboard() => Active.CreateLeaderboard();
        public static void LoadAchievements(Action<IAchievement[]> callback) => Active.LoadAchievements(callback);
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ReportProgress(string id, double progress, Action<bool> callback) => Active.ReportProgress(id, progress, callback);
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope
    {
        Today,
        Week,
        AllTime
    }

    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        TimeScope timeScope { get; set; }
        void LoadScores(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        ILeaderboard CreateLeaderboard();
        void LoadAchievements(Action<IAchievement[]> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string id, double progress, Action<bool> callback);
        void ShowLeaderboardUI();
        void ShowAchievementsUI();
    }

    /// <summary>A platform in memory. Reports and loads succeed only for a signed-in player.</summary>
    public class Local : ISocialPlatform, ILocalUser
    {
        private readonly List<Achievement> m_achievements = new List<Achievement>();

        /// <summary>The best reported score by leaderboard id.</summary>
        public readonly Dictionary<string, long> BestScores = new Dictionary<string, long>();

        public bool authenticated { get; private set; }
        public ILocalUser localUser => this;

        /// <summary>Signs the local player in at once.</summary>
        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Call(callback, true);
        }

        /// <summary>Test hook: the achievement with this id, added at 0 % if new.</summary>
        public IAchievement AddAchievement(string id)
        {
            Achievement achievement = m_achievements.Find(a => a.id == id);
            if (achievement == null)
            {
                achievement = new Achievement { id = id };
                m_achievements.Add(achievement);
            }
            return achievement;
        }

        public ILeaderboard CreateLeaderboard() => new Leaderboard { platform = this };

        public void LoadAchievements(Action<IAchievement[]> callback) =>
            Call(callback, authenticated ? m_achievements.ToArray() : new IAchievement[0]);

        /// <summary>Keeps the best score per leaderboard.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            long best;
            if (authenticated && board != null && (!BestScores.TryGetValue(board, out best) || score > best))
            {
                BestScores[board] = score;
            }
            Call(callback, authenticated && board != null);
        }

        /// <summary>Keeps the highest progress per achievement; 100 completes it.</summary>
        public void ReportProgress(string id, double progress, Action<bool> callback)
        {
            if (authenticated && id != null)
            {
                IAchievement achievement = AddAchievement(id);
                achievement.percentCompleted = Math.Max(achievement.percentCompleted, progress);
            }
            Call(callback, authenticated && id != null);
        }

        public void ShowLeaderboardUI() => Console.WriteLine("[social] leaderboard " +
            (BestScores.Count == 0 ? "empty" : string.Join(", ", BestScores.Select(s => s.Key + ": " + s.Value))));

        public void ShowAchievementsUI() => Console.WriteLine("[social] achievements " + (m_achievements.Count == 0 ? "none"
            : string.Join(", ", m_achievements.Select(a => a.id + ": " + a.percentCompleted.ToString(CultureInfo.InvariantCulture) + "%"))));

        /// <summary>A callback's exception is logged, as the engine does.</summary>
        private static void Call<T>(Action<T> callback, T result)
        {
            try
            {
                callback?.Invoke(result);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
            public bool completed => percentCompleted >= 100.0;
        }

        private class Leaderboard : ILeaderboard
        {
            public Local platform;
            public string id { get; set; }
            public TimeScope timeScope { get; set; }
            public void LoadScores(Action<bool> callback) => Call(callback, platform.authenticated && id != null);
        }
    }
}

// Only so the namespace exists; nothing uses it.
namespace UnityEngine.SocialPlatforms.GameCenter
{
}

namespace GooglePlayGames
{
    using UnityEngine;
    using UnityEngine.SocialPlatforms;

    /// <summary>A local platform that Activate puts behind Social.</summary>
    public class PlayGamesPlatform : Local
    {
        public static bool DebugLogEnabled;

        /// <summary>The one instance; tests read its scores and add achievements.</summary>
        public static PlayGamesPlatform Instance { get; private set; } = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate() => (PlayGamesPlatform)(Social.Active = Instance);

        /// <summary>Test hook: a fresh instance, and Social back on a signed-out local platform.</summary>
        public static void Reset()
        {
            Instance = new PlayGamesPlatform();
            Social.Active = null;
        }
    }
}
