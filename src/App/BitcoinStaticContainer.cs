/*
 * Extends the shared static container with game start-up rules. Static members expose the data
 * helper, options and premium state. Start grants starting money once and records the first run
 * time once. After the Finish task is completed, Start offers the rating dialog on a repeating
 * count until the player accepts it. Awake fills GameOptions and PremFeaturesState, so code
 * reading them depends on Awake having run on the non-Redundant instance.
 */
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.PremShop;
using Branovia.BitcoinDealer.App.Tasks;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Dialogs;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;

namespace Branovia.BitcoinDealer.App
{
    [RequireComponent(typeof(BitcoinDataHelper))]
    [RequireComponent(typeof(GameOptions))]
    [RequireComponent(typeof(PremFeaturesState))]
    public class BitcoinStaticContainer : StaticContainer
    {
        private const string StartMoneyApplied = "StaticContainer_start_money_applied";
        private const string FirstRunTime = "StaticContainer_start_time";
        private const string RateQuestionCountePpref = "BitcoinCommonScene_rate_counter";

        /// <summary>
        /// This is a cast of the base DataHelper, so it throws InvalidCastException if that helper
        /// is any other type.
        /// </summary>
        public static BitcoinDataHelper BitcoinDataHelper { get { return (BitcoinDataHelper)DataHelper; } }
        public static GameOptions GameOptions;
        public static PremFeaturesState PremFeaturesState;

        protected override void Awake()
        {
            base.Awake();
            if (!Redundant)
            {
                GameOptions = GetComponent<GameOptions>();
                PremFeaturesState = GetComponent<PremFeaturesState>();
            }
        }

        protected override void Start()
        {
            base.Start();

            // Give start money to player
            if (DataHelper.GetLong(StartMoneyApplied) == 0 && Currencies.CurrencyUtils.GetMoneyCount() == 0)
            {
                DataHelper.SetLong(StartMoneyApplied, 1);
                Currencies.CurrencyUtils.AddMoneyCount(10000);
                Messenger.Broadcast(MessengerKeys.MoneyCountChanged);
            }

            // 0 means no time has been stored yet. The UTC ticks of the first run are written once
            // and kept afterwards.
            if (DataHelper.GetLong(FirstRunTime) == 0)
            {
                DataHelper.SetLong(FirstRunTime, DateTime.UtcNow.Ticks);
            }

            if (TaskUtils.IsTaskCompleted(Tasks.Task.Finish))
            {
                long questionCount = BitcoinDataHelper.GetLong(RateQuestionCountePpref);
                // A value of -1 is written when the player accepts the rating, so this check ends
                // the prompts for good.
                if (questionCount >= 0)
                {
                    long showCount = BitcoinDataHelper.AppendLong(RateQuestionCountePpref, 1);
                    // The dialog appears when the count returned by AppendLong ends in 1. For
                    // example, a returned 11 gives 11 % 10 == 1, while 12 through 20 do not.
                    if (showCount % 10 == 1)
                    {
                        FindObjectOfType<BitcoinDialogContainer>().ShowRateDialog(() =>
                        {
                            BitcoinDataHelper.SetLong(RateQuestionCountePpref, -1);
                            Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_PACKAGE_NAME");
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Returns the UTC ticks stored by Start, or 0 if none have been stored yet, the same value
        /// Start treats as unset.
        /// </summary>
        public static long GetFirstRunTime()
        {
            return DataHelper.GetLong(FirstRunTime);
        }

        /// <summary>
        /// The base handling runs first, then PremPurchaseUtils applies the game-side effect of the
        /// purchased sku.
        /// </summary>
        protected override void OnApplyPurchase(string sku)
        {
            base.OnApplyPurchase(sku);
            PremPurchaseUtils.ApplyPurchase(sku);
        }
    }
}
