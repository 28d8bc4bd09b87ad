/*
 * Sends analytics events: first_open_game once, guarded by a PlayerPrefs flag set before logging,
 * and game_score with the score and used_continue as 1 or 0.
 */
using Firebase.Analytics;
using UnityEngine;

public static class FirebaseUtil
{
    private const string KeyFirstOpen = "FirebaseUtil_KeyFirstOpen";

    /// <summary>
    /// Logs the first open once; later launches log nothing.
    /// </summary>
    public static void CheckFirstOpen() {
        if (PlayerPrefs.GetInt(KeyFirstOpen, 0) == 1) {
            return;
        }
        PlayerPrefs.SetInt(KeyFirstOpen, 1);
        FirebaseAnalytics.LogEvent("first_open_game");
    }

    public static void Log_Score(int score, bool usedContinue) {
        FirebaseAnalytics.LogEvent("game_score", new Parameter("score", score), new Parameter("used_continue", usedContinue ? 1 : 0));
    }
}
