// Stand-in for the native plug-in's game services: always available; the local user's sign-in and sign-out
// succeed; the achievements/leaderboard UI and score/progress reports answer without error. Callbacks come on
// a later frame.
using System;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eLeaderboardTimeScope
    {
        ALL_TIME
    }

    public class GameServices
    {
        public LocalUser LocalUser { get; } = new LocalUser();

        public bool IsAvailable()
        {
            return true;
        }

        public void ShowAchievementsUI(Action<string> onCompletion)
        {
            EngineHost.RunLater(() => onCompletion(null));
        }

        public void ShowLeaderboardUIWithGlobalID(string globalID, eLeaderboardTimeScope timeScope, Action<string> onCompletion)
        {
            EngineHost.RunLater(() => onCompletion(null));
        }

        public void ReportScoreWithGlobalID(string globalID, long score, Action<bool, string> onCompletion)
        {
            EngineHost.RunLater(() => onCompletion(true, null));
        }

        public int GetNoOfStepsForCompletingAchievement(string globalID)
        {
            return 1;
        }

        public void ReportProgressWithGlobalID(string globalID, double percentComplete, Action<bool, string> onCompletion)
        {
            EngineHost.RunLater(() => onCompletion(true, null));
        }
    }

    public class LocalUser
    {
        public bool IsAuthenticated { get; private set; }

        public void Authenticate(Action<bool, string> onCompletion)
        {
            EngineHost.RunLater(() =>
            {
                IsAuthenticated = true;
                onCompletion(true, null);
            });
        }

        public void SignOut(Action<bool, string> onCompletion)
        {
            EngineHost.RunLater(() =>
            {
                IsAuthenticated = false;
                onCompletion(true, null);
            });
        }
    }
}

// The game imports these two namespaces without using anything from them; a namespace exists only with a type in it.
namespace VoxelBusters.NativePlugins.Achievement
{
    internal static class NamespaceAnchor
    {
    }
}

namespace VoxelBusters.NativePlugins.Score
{
    internal static class NamespaceAnchor
    {
    }
}
