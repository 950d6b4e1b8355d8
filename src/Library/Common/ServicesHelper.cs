/*
 * Wraps the VoxelBusters GameServices API for sign-in, sign-out, achievement and leaderboard
 * screens, score reports and achievement progress. Every public method that takes a handler
 * reports false at once when _available is false. The Show methods sign the user in first if
 * needed and then call themselves again, so one call may open a sign-in prompt followed by the UI.
 * OnSignInChanged tells listeners the sign-in state, even when the requested state was already in
 * effect.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.Achievement;
using VoxelBusters.NativePlugins.Score;
using Debug = UnityEngine.Debug;

namespace Branovia.BitcoinDealer.Library.Common {
    public class ServicesHelper : MonoBehaviour {
        /// <summary>
        /// Callback for sign operation
        /// </summary>
        /// <param name="signed">Signed value</param>
        public delegate void SignInChangeHandler(bool signed);

        /// <summary>
        /// Raised with true after a sign-in or false after a sign-out, also when no change was
        /// needed; never raised on failure.
        /// </summary>
        public event SignInChangeHandler OnSignInChanged;

        /// <summary>
        /// Callback for operation
        /// </summary>
        /// <param name="success">Value indicating success</param>
        public delegate void OperationCompletedHandler(bool success);

        /// <summary>
        /// Callback for operation
        /// </summary>
        private OperationCompletedHandler _operationCompletedHandler;

        /// <summary>
        /// Set in OnEnable from GameServices.IsAvailable and not refreshed afterwards.
        /// </summary>
        private bool _available;

        private bool _initialized;

        void OnEnable() {
            _available = NPBinding.GameServices.IsAvailable();
        }

        /// <summary>
        /// Get value indicating services signin state
        /// </summary>
        public bool IsSignedInServices() {
            // Both conditions are required, so an unavailable service reads as signed out.
            return _available && NPBinding.GameServices.LocalUser.IsAuthenticated;
        }

        /// <summary>
        /// Make signin operation
        /// </summary>
        /// <param name="completedHandler">operation handler</param>
        public void SignInServices(OperationCompletedHandler completedHandler) {
            if (!_available) {
                completedHandler.Invoke(false);
                return;
            }
            // If already signed in, the event and the handler fire synchronously with true and no
            // authentication is attempted.
            if (NPBinding.GameServices.LocalUser.IsAuthenticated) {
                OnSignInChanged?.Invoke(true);
                completedHandler.Invoke(true);
                return;
            }
            NPBinding.GameServices.LocalUser.Authenticate((bool success, string error) => {
                if (success) {
                    OnSignInChanged?.Invoke(true);
                }
                // The handler gets only the success flag; the error text is only logged.
                completedHandler.Invoke(success);
                Debug.Log("[ServiceHelper] SignInServices : success='" + success + "'; error='" + error + "'");
            });
        }

        /// <summary>
        /// Make signout operation
        /// </summary>
        /// <param name="completedHandler">operation handler</param>
        public void SignOutServices(OperationCompletedHandler completedHandler) {
            if (!_available) {
                completedHandler.Invoke(false);
                return;
            }
            // Already being signed out counts as success and is reported immediately.
            if (!NPBinding.GameServices.LocalUser.IsAuthenticated) {
                OnSignInChanged?.Invoke(false);
                completedHandler.Invoke(true);
                return;
            }
            NPBinding.GameServices.LocalUser.SignOut((bool success, string error) => {
                if (success) {
                    OnSignInChanged?.Invoke(false);
                }
                completedHandler.Invoke(success);
                Debug.Log("[ServiceHelper] SignOutServices : success='" + success + "'; error='" + error + "'");
            });
        }

        /// <summary>
        /// Show achievements if signed in. No sign in otherwise
        /// </summary>
        /// <param name="completedHandler">Operation complete handler</param>
        public void ShowAchevs(OperationCompletedHandler completedHandler) {
            if (!_available) {
                completedHandler.Invoke(false);
                return;
            }
            if (!IsSignedInServices()) {
                // Signs in first and, on success, re-enters ShowAchevs, which now takes the
                // signed-in branch. A failed sign-in yields false and shows nothing.
                SignInServices((bool success) => {
                    if (success) {
                        ShowAchevs(completedHandler);
                    }
                    else {
                        completedHandler.Invoke(false);
                    }
                });
            }
            else {
                NPBinding.GameServices.ShowAchievementsUI((string error) => {
                    // Success means the UI call returned a null or empty error string.
                    completedHandler.Invoke(string.IsNullOrEmpty(error));
                    Debug.Log("[ServiceHelper] ShowAchevs : error='" + error + "'");
                });
            }
        }

        /// <summary>
        /// Show leaderboard if signed in. No sign in otherwise
        /// </summary>
        public void ShowLeaderbord(string leaderboardId, OperationCompletedHandler completedHandler) {
            if (!_available) {
                completedHandler.Invoke(false);
                return;
            }
            if (!IsSignedInServices()) {
                SignInServices((bool success) => {
                    if (success) {
                        ShowLeaderbord(leaderboardId, completedHandler);
                    }
                    else {
                        completedHandler.Invoke(false);
                    }
                });
            }
            else {
                NPBinding.GameServices.ShowLeaderboardUIWithGlobalID(leaderboardId, eLeaderboardTimeScope.ALL_TIME,
                    (string error) => {
                        completedHandler.Invoke(string.IsNullOrEmpty(error));
                        Debug.Log("[ServiceHelper] ShowLeaderbord : error='" + error + "'");
                    });
            }
        }

        /// <summary>
        /// Send current score to server if signed in
        /// </summary>
        /// <param name="value"></param>
        public void SendScore(string leaderboardId, long value) {
            // Unlike SendAchiev, this reports the score without a sign-in check; the result is
            // only logged.
            if (!_available) {
                return;
            }
            NPBinding.GameServices.ReportScoreWithGlobalID(leaderboardId, value, (bool success, string error) => {
                Debug.Log("[ServiceHelper] SendCoins : success='" + success + "'; error='" + error + "'");
            });
        }

        /// <summary>
        /// Send score to achive with value 1
        /// </summary>
        /// <param name="achievId">Achievement id</param>
        public void SendAchiev(string achievId) {
            // Shortcut that reports a value of one step.
            SendAchiev(achievId, 1);
        }

        /// <summary>
        /// Send score to achive
        /// </summary>
        /// <param name="achievId">Achievemnet id</param>
        /// <param name="value">Value in total</param>
        public void SendAchiev(string achievId, long value) {
            // Progress is reported only for a signed-in user; otherwise the call is silently
            // dropped.
            if (!_available || !IsSignedInServices()) {
                return;
            }
            Debug.Log("[ServicesHelper] SendUpAchiev : id='" + achievId + "'; v=" + value + "; sv=" + value + "; sc=" + NPBinding.GameServices.GetNoOfStepsForCompletingAchievement(achievId));
            int steps = NPBinding.GameServices.GetNoOfStepsForCompletingAchievement(achievId);
            // Converts a step count into a percentage of the achievement's total steps, capped at
            // 100; e.g. 3 of 10 steps gives 30, and 15 of 10 gives 100. The double cast avoids
            // integer division.
            double percent = value / (double)steps * 100;
            if (percent > 100) {
                percent = 100;
            }

            NPBinding.GameServices.ReportProgressWithGlobalID(achievId, percent, (bool success, string error) => {
                Debug.Log("[ServicesHelper] SendAchiev: success='" + success + "'; error='" + error + "'");
            });
        }
    }
}
