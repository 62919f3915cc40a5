/*
 * Wraps the platform social API for the leaderboard and achievements, backed by Google Play Games.
 * Start activates that platform and signs the player in; on success, the achievement list and the
 * all-time leaderboard are loaded. Score reports are dropped when the player is not signed in. The
 * leaderboard and achievement screens first try to sign in. Achievements are unlocked only when
 * found in the loaded list and not yet completed.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

using GooglePlayGames;

using Scripts.Common;
using Scripts.Core;

public class SocialHelper : Singleton<SocialHelper>
{
    private string leaderboardId;

    /// <summary>
    /// Starts empty, so until LoadAchievements returns, lookups fail and unlocks are skipped.
    /// </summary>
    IAchievement[] achievements = new IAchievement[0];

    private const string bestScore = "bestScore";

    ILeaderboard leaderboard;
    private GameManager gameManager;

    void Start()
    {
        leaderboardId = GPGSIds.leaderboard_who_will_fall_longer;
        PlayGamesPlatform.DebugLogEnabled = true;
        // Activate makes Play Games the backend behind Social, so it must come before
        // Authenticate.
        PlayGamesPlatform.Activate();
        gameManager = Singleton<GameManager>.Instance;

        Social.localUser.Authenticate(OnProcessAuthentication);
    }

    private void OnProcessAuthentication(bool success)
    {
        Debug.Log("Social.localUser.Authenticate: " + success);
        if (!success)
        {
            // Without sign-in neither list is loaded, and a later sign-in from ShowLeaderBoard or
            // ShowAchievements does not load them either.
            return;
        }
        LoadAchievements();
        LoadLeaderboard();
    }

    private void LoadLeaderboard()
    {
        leaderboard = Social.CreateLeaderboard();

        leaderboard.id =  leaderboardId;
        leaderboard.timeScope = UnityEngine.SocialPlatforms.TimeScope.AllTime;
        leaderboard.LoadScores(
            delegate(bool loaded)
            {
                Debug.Log("leaderboard.LoadScores: "+loaded);
            }
        );
    }

    private void LoadAchievements()
    {
        Social.LoadAchievements(loadedAchievements =>
        {
            // Replaces the whole array with whatever the platform returned.
            achievements = loadedAchievements;
        });
    }

    public void ReportScore(long score)
    {
        // Scores reported while signed out are not kept for later.
        if (!Social.localUser.authenticated)
        {
            return;
        }
        Social.ReportScore(score, leaderboardId, success =>
        {
            Debug.LogFormat("Report score {0} result: {1}", score, success);
        });
    }

    public void ShowLeaderBoard()
    {
        if (!Social.localUser.authenticated)
        {
            // Signs in first and opens the leaderboard only if that succeeds; a failed sign-in
            // shows nothing.
            Social.localUser.Authenticate(succeed =>
            {
                if (succeed)
                {
                    Social.ShowLeaderboardUI();
                }
            });
            return;
        }
        Social.ShowLeaderboardUI();
    }

    public void ShowAchievements()
    {
        if (!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate(succeed =>
            {
                if (succeed)
                {
                    Social.ShowAchievementsUI();
                }
            });
            return;
        }
        Social.ShowAchievementsUI();
    }

    public IAchievement[] GetAchievements()
    {
        return achievements;
    }

    public void UnlockAchievement(string achievementId)
    {
        IAchievement achievement = FindAchievement(achievementId);

        // Also skips ids missing from the loaded list, which FindAchievement has already logged.
        if (achievement == null || achievement.completed)
        {
            return;
        }

        // A progress of 100.0 is full progress, which completes the achievement.
        Social.ReportProgress(achievementId, 100.0, success =>
        {
            Debug.LogFormat("Unlock achievement {0} result: {1}", achievementId, success);
        });
    }

    IAchievement FindAchievement(string achievementId)
    {
        foreach (var achievemenent in achievements)
        {
            if (achievemenent.id == achievementId)
            {
                return achievemenent;
            }
        }

        // Reached for every id while the achievements have not loaded, since the array is then
        // empty.
        Debug.LogError("Failed to find achievement with id: " + achievementId);

        return null;
    }
}
