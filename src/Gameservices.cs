using System;
using UnityEngine;

/// <summary>
/// Front for the game services (sign-in, achievements, leaderboards). A plain singleton, so
/// Instance is always there, in every scene.
/// </summary>
public class Gameservices
{
    private static readonly Gameservices instance = new Gameservices();
    public static Gameservices Instance { get { return instance; } }

    /// <summary>
    /// Signs in; a success is remembered under "GSMlogin" (Options clears it on logout). The
    /// callback may be null: such a silent sign-in does nothing after a logout, while one asked
    /// for with a callback always tries.
    /// </summary>
    public void Login(Action<bool> callback)
    {
        if (callback == null && PlayerPrefs.GetInt("GSMlogin", 1) == 0)
        {
            return;
        }
        Prime31.PlayGameServices.authenticate((bool success) =>
        {
            if (success)
            {
                PlayerPrefs.SetInt("GSMlogin", 1);
            }
            if (callback != null)
            {
                callback(success);
            }
        });
    }

    public bool LogedIn()
    {
        return Prime31.PlayGameServices.isSignedIn();
    }

    /// <summary>
    /// Achievements reached while signed out are not sent; callers ask again when they are
    /// reached again.
    /// </summary>
    public void UnlockAchievement(string achievementId)
    {
        if (LogedIn())
        {
            Prime31.PlayGameServices.unlockAchievement(achievementId);
        }
    }

    /// <summary>
    /// Submits the score of the run that just ended.
    /// </summary>
    public void SubmitScoreToLeaderboard(string leaderboardId)
    {
        if (LogedIn())
        {
            Prime31.PlayGameServices.submitScore(leaderboardId, ScoreController.Instance.totalScore);
        }
    }
}
