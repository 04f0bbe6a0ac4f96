// Stand-in for Prime31's Play Game Services plugin, the game's sign-in service: a local account
// kept in a file in the save folder. It signs in only with a connection, keeps the unlocked
// achievements, the best score of each leaderboard and one saved game, and its "show" calls
// print them instead of opening the service's screens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using StandIn;
using UnityEngine;

namespace Prime31
{
    public static class PlayGameServices
    {
        private class Account
        {
            public List<string> Achievements { get; set; } = new List<string>();
            public Dictionary<string, long> Scores { get; set; } = new Dictionary<string, long>();
            public string SavedGame { get; set; }
        }

        private static bool signedIn;
        private static int signedInStart = -1;

        private static string AccountFile
        {
            get { return Path.Combine(EngineHost.SaveFolder, "playgames.json"); }
        }

        private static Account Load()
        {
            return File.Exists(AccountFile) ? JsonSerializer.Deserialize<Account>(File.ReadAllText(AccountFile)) : new Account();
        }

        private static void Store(Account account)
        {
            File.WriteAllText(AccountFile, JsonSerializer.Serialize(account));
        }

        /// <summary>Signs in and answers whether it worked; without a connection it fails.</summary>
        public static void authenticate(Action<bool> onResult)
        {
            signedIn = Application.internetReachability != NetworkReachability.NotReachable;
            signedInStart = EngineHost.Starts;
            Debug.Log(signedIn ? "[games] signed in" : "[games] sign-in failed: no connection");
            onResult(signedIn);
        }

        /// <summary>A new start of the game begins signed out.</summary>
        public static bool isSignedIn()
        {
            return signedIn && signedInStart == EngineHost.Starts;
        }

        public static void signOut()
        {
            signedIn = false;
            Debug.Log("[games] signed out");
        }

        public static void unlockAchievement(string achievementId)
        {
            Account account = Load();
            if (!account.Achievements.Contains(achievementId))
            {
                account.Achievements.Add(achievementId);
                Store(account);
                Debug.Log("[games] achievement unlocked: " + achievementId);
            }
        }

        /// <summary>Only a better score replaces the one kept for the leaderboard.</summary>
        public static void submitScore(string leaderboardId, long score)
        {
            Account account = Load();
            long best;
            if (!account.Scores.TryGetValue(leaderboardId, out best) || score > best)
            {
                account.Scores[leaderboardId] = score;
                Store(account);
            }
            Debug.Log("[games] score " + score + " submitted to " + leaderboardId);
        }

        public static void showAchievements()
        {
            Account account = Load();
            Debug.Log("[games] achievements: " + (account.Achievements.Count == 0 ? "none" : string.Join(", ", account.Achievements)));
        }

        public static void showLeaderboards()
        {
            Account account = Load();
            Debug.Log("[games] leaderboards: " + (account.Scores.Count == 0 ? "none" : string.Join(", ", account.Scores.Select(s => s.Key + " = " + s.Value))));
        }

        public static void saveGame(string data)
        {
            Account account = Load();
            account.SavedGame = data;
            Store(account);
        }

        /// <summary>The saved game, or null when none was saved.</summary>
        public static string loadGame()
        {
            return Load().SavedGame;
        }
    }
}
