/*
 * Schedules Android local notifications through the Prime31 Etcetera plugin when the app quits or
 * goes into the background, but only if the "notification" preference is 1. Each time it queues a
 * free-gift reminder timed from the stored free-coin timer. It queues a Daily Wordgame reminder
 * when one to three '*' characters are in the collected letters. It queues a map reminder when the
 * scene with the fewest missing puzzle pieces lacks three or fewer. All game state is read from
 * the GameSettings singleton.
 */
using UnityEngine;
using Prime31;
using System;

public class LocalNotification : MonoBehaviour
{
    void Start()
    {
        PuzzleNotificaitonInfo();
    }

    /// <summary>
    /// Cancels the given request code before scheduling the new configuration. The word game and
    /// map reminders both use code 2, so when both qualify the map one is scheduled last.
    /// </summary>
    public static void NewNotification(long activationTime, string title, string subtitle, string shortTitel, int requestCode, bool vibration = false)
    {
        var notification = new AndroidNotificationConfiguration(activationTime, title, subtitle, shortTitel);
        notification.requestCode = requestCode;
        notification.color = 5;
        notification.vibrate = vibration;
        EtceteraAndroid.cancelNotification(requestCode);
        EtceteraAndroid.scheduleNotification(notification);
    }

    void OnApplicationQuit()
    {
        // GetInt returns 0 for a missing key, so no reminders are scheduled until the preference
        // is set to 1.
        if (PlayerPrefs.GetInt("notification") == 1)
        {
            NewNotification(FreeGiftTime(), "Grab your free gift.", "The free gift is now ready to open.", "Free gift.", 1, true);

            // Only a count of 1 to 3 stars schedules this reminder. The integer Random.Range
            // excludes its top value, giving a delay of 3600 to 35999.
            if (CountChars(GameSettings.Instance.collectedLetters) < 4)
            {
                if (CountChars(GameSettings.Instance.collectedLetters) != 0)
                    NewNotification(UnityEngine.Random.Range(3600, 36000), "Daily Wordgame.", "There are only " + CountChars(GameSettings.Instance.collectedLetters) + " letters missing to complete the Daily Wordgame", "Daily Wordgame.", 2, true);
            }

            var scene = PuzzleNotificaitonInfo();
            if (scene != null)
            {
                int missingPieces = (int)scene.maxPuzzlePieces - (int)scene.actualPuzzlePiece;
                // For example, 12 max pieces with 10 collected leaves 2, which schedules the map
                // reminder.
                if(missingPieces<=3)
                {
                    NewNotification(UnityEngine.Random.Range(3600, 36000), "New map is almost unlocked.", "There are only "+missingPieces+" puzzle pieces missing to unlock the next track.", "New map", 2, true);
                }
            }
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (PlayerPrefs.GetInt("notification") == 1)
        {
            // Reminders are queued only on entering the background, not on resuming.
            if (pauseStatus)
            {
                var scene = PuzzleNotificaitonInfo();
                NewNotification(FreeGiftTime(), "Grab your free gift.", "The free gift is now ready to open.", "Free gift.", 1, true);

                if (CountChars(GameSettings.Instance.collectedLetters) < 4)
                {
                    if (CountChars(GameSettings.Instance.collectedLetters) != 0)
                        NewNotification(UnityEngine.Random.Range(3600, 36000), "Daily Wordgame.", "There are only " + CountChars(GameSettings.Instance.collectedLetters) + " letters missing to complete the Daily Wordgame", "Daily Wordgame.", 2, true);
                }
                if (scene != null)
                {
                    int missingPieces = (int)scene.maxPuzzlePieces - (int)scene.actualPuzzlePiece;
                    if (missingPieces <= 3)
                    {
                        NewNotification(UnityEngine.Random.Range(3600, 36000), "New map is almost unlocked.", "There are only " + missingPieces + " puzzle pieces missing to unlock the next track.", "New map", 2, true);
                    }
                }
            }
        }
    }

    GameSceneInfo PuzzleNotificaitonInfo()
    {
        GameSceneInfo scene = null;
        // Because the start value is 100, scenes lacking 100 or more pieces are never picked. The
        // strict comparison keeps the earlier scene on a tie, so missing counts of 5, 2, 2 return
        // index 1.
        int fewestMissing = 100;
        // The loop bound stops before the last scene, so that scene is never considered.
        for (int i = 0; i < GameSettings.Instance.Scenes.Length - 1; i++)
        {
            int missing = (int)GameSettings.Instance.Scenes[i].maxPuzzlePieces - (int)GameSettings.Instance.Scenes[i].actualPuzzlePiece;
            // Scenes with nothing missing are skipped, and null is returned when no scene
            // qualifies.
            if (missing != 0)
            {
                if (fewestMissing > missing)
                {
                    fewestMissing = missing;
                    scene = GameSettings.Instance.Scenes[i];
                }
            }
        }
        return scene;
    }

    /// <summary>
    /// Counts '*' characters in the string. A null string throws when enumerated.
    /// </summary>
    static int CountChars(string value)
    {
        int count = 0;
        foreach (var s in value)
        {
            if (s == '*')
                count += 1;
        }
        return count;
    }

    int FreeGiftTime()
    {
        int ret = 0;
        // Converts FreeCoinTime's ticks to seconds and truncates, so 90.7 seconds becomes 90.
        ret = (int)System.TimeSpan.FromTicks(GameSettings.Instance.FreeCoinTime.Ticks).TotalSeconds;
        // A zero or negative time falls back to a random 600 to 1799.
        if (ret > 0)
            return ret;
        else
            return UnityEngine.Random.Range(600, 1800);
    }
}
