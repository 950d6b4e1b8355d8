/*
 * Jobs 18 (premium shop and purchases) and 19 (game menu). The store stand-in answers unpaid;
 * only these tests switch it to paid, after the game has started.
 */
using System;
using System.IO;
using AppodealAds.Unity.Api;
using BitcoinDealer.Player;
using Branovia.BitcoinDealer.App;
using Branovia.BitcoinDealer.App.PremShop;
using Branovia.BitcoinDealer.Library.Common;
using VoxelBusters.NativePlugins;
using Xunit;

namespace BitcoinDealer.Tests
{
    /// <summary>
    /// Tests for the premium shop, purchase restore and the game menu. Each test drives the game
    /// through Play's scripted clicks and waits, then checks the returned screen text or static
    /// game state.
    /// </summary>
    public class MenuAndPremiumTests : Game
    {
        // Sorted by price in the premium dialog.
        private const string FatWallet = "DefaultPremPurchaseView(Clone)[3]/_buyButton";
        /// <summary>
        /// The bracketed number picks one clone among views of the same name. So FatWallet is the
        /// buy button of the default purchase at index 3 in price order, and StarterPack that of
        /// the first pack.
        /// </summary>
        private const string StarterPack = "PackPremPurchaseView(Clone)[0]/_buyButton";

        [Fact]
        public void UnpaidStoreAppliesNoPurchaseAndRestoreFindsNothing()
        {
            Start();
            // Tries a money pack from the shop, then no-ads and VIP from the menu, while the store
            // answers unpaid. The one-second waits let any purchase result reach the screen before
            // it is captured, and no completion dialog may appear.
            string screen = Play("click _menuButton", "click _premShopButton", "click " + FatWallet, "wait 1",
                "click _premShopDialogDialog(Clone)/_closeButton", "click _menuButton", "click _noAdButton", "wait 1",
                "click _vipButton", "wait 1");
            Assert.DoesNotContain("_premPurchaseCompletedDialog", screen);

            // Restore is confirmed through _positiveButton and still reports completion, although
            // nothing was bought.
            screen = Play("click _restorePurchasesButton", "click _positiveButton", "wait 0.5");
            Assert.Contains("_toastPrefab(Clone): Restore completed", screen);
            // Money stays at the $10,000 start grant, read after three more seconds of play.
            Assert.Contains("_moneyText: $10,000", Play("wait 3"));
            Assert.False(BitcoinStaticContainer.PremFeaturesState.HasPurchase(PremPurchase.NoAd));
            Assert.False(BitcoinStaticContainer.PremFeaturesState.HasPurchase(PremPurchase.Vip));
            // With neither NoAd nor Vip owned, the ad banner is still shown.
            Assert.True(Appodeal.BannerVisible);
        }

        [Fact]
        public void MenuSoundAndMusicSwitchTogetherAndLanguageCycles()
        {
            Start();
            // One sound button turns off both the sound player and the music player.
            Play("click _menuButton", "click _soundButton");
            Assert.False(StaticContainer.SoundPlayer.IsEnabled() || StaticContainer.MusicPlayer.IsEnabled());

            // A second Start checks that the off state survives a relaunch and that the button
            // shows the unchecked sprite.
            Start();
            Play("click _menuButton");
            Assert.Equal("_uncheckedSprite", Host.Find("_soundButton").GetComponent<UnityEngine.UI.Image>().sprite.name);
            Assert.False(StaticContainer.SoundPlayer.IsEnabled() || StaticContainer.MusicPlayer.IsEnabled());

            // The locale button cycles en to ru and back to en, and the task hint text switches
            // language at once.
            string screen = Play("click _localeButton");
            Assert.Contains("_localeText: ru", screen);
            Assert.Contains("TextTask(Clone)/_text: Добро пожаловать", screen);
            screen = Play("click _localeButton");
            Assert.Contains("_localeText: en", screen);
            Assert.Contains("TextTask(Clone)/_text: Welcome", screen);
        }

        [Fact]
        public void MenuLinksPrintTheirUrls()
        {
            Start();
            // The link buttons print "OpenURL:" lines to the console. Restoring the writer in
            // finally keeps a failing click from leaving later tests writing into this
            // StringWriter.
            TextWriter stdout = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                Play("click _menuButton", "click _rateButton", "click _vkButton", "click _fbButton");
            }
            finally
            {
                Console.SetOut(stdout);
            }
            // Trimming and splitting by newline gives one entry per opened link, in click order:
            // rate, then vk, then fb. Any extra printed line fails the equality.
            Assert.Equal(new[]
            {
                "OpenURL: https://play.google.com/store/apps/details?id=com.example.cryptodealer",
                "OpenURL: https://vk.com/example_studio", "OpenURL: https://www.facebook.com/groups/example_group/"
            }, printed.ToString().Trim().Split(Environment.NewLine));
        }

        [Fact]
        public void LoadRestoresTheSavedStateAndRestartsFarms()
        {
            Start();
            // Saves while money is still the $10,000 start value.
            Assert.Contains("_toastPrefab(Clone): Game saved", Play("click _menuButton", "click _saveButton", "wait 0.5"));
            // Earns $1,000 after the save through _moreMoneyButton, so a successful load must
            // bring the money back to $10,000.
            Play("click _menuDialog(Clone)/_closeButton", "wait 2", "click _moreMoneyButton", "click _positiveButton", "wait 3");
            Assert.Contains("_moneyText: $11,000", Host.Screen());

            string screen = Play("click _menuButton", "click _loadButton", "wait 0.5");
            Assert.Contains("_toastPrefab(Clone): Game loaded", screen);
            Assert.Contains("_moneyText: $10,000", Play("wait 3"));

            // Farms restarted once: a slot opens one dialog.
            Play("click _menuDialog(Clone)/_closeButton", "click Home1/_buttonSetup", "click _selectInventoryDialogPrefab(Clone)/_closeButton");
        }

        [Fact]
        public void LoadWithoutASaveChangesNothing()
        {
            Start();
            // With no save made earlier, load fails with a toast and the money is unchanged.
            Assert.Contains("_toastPrefab(Clone): Could not load the game", Play("click _menuButton", "click _loadButton", "wait 0.5"));
            Assert.Contains("_moneyText: $10,000", Host.Screen());
        }

        [Fact]
        public void PaidMoneyPackIsAddedOnceAndNotRestored()
        {
            Start();
            Billing.PaidForTests = true;
            // Fat Wallet adds $10,000 to the $10,000 start grant, giving the $20,000 checked
            // below.
            string screen = Play("click _menuButton", "click _premShopButton", "click " + FatWallet, "wait 1");
            Assert.Contains("_premPurchaseCompletedDialog(Clone)/_titleText: Fat Wallet", screen);
            Assert.Contains("_moneyText: $20,000", Play("wait 3"));

            // The money pack is not restored, so money stays at $20,000 and is not doubled.
            Play("click _okButton", "click _menuButton", "click _restorePurchasesButton", "click _positiveButton", "wait 3");
            Assert.Contains("_moneyText: $20,000", Host.Screen());
        }

        [Fact]
        public void PaidPacksEachGiveTheirItemsAndRestoreOnlyTheLastingOnes()
        {
            Start();
            Billing.PaidForTests = true;
            // A paid VIP shows its completion dialog and hides the banner; clicking VIP again only
            // shows a toast.
            Assert.Contains("_titleText: VIP", Play("click _menuButton", "click _vipButton", "wait 1"));
            Assert.False(Appodeal.BannerVisible);
            Assert.Contains("_toastPrefab(Clone): Already purchased", Play("click _okButton", "click _menuButton", "click _vipButton"));

            // Buys the starter pack, then restores, so the restore runs after VIP and the pack are
            // both owned.
            Play("click _premShopButton", "click " + StarterPack, "wait 1", "click _okButton", "wait 3",
                "click _menuButton", "click _restorePurchasesButton", "click _positiveButton", "wait 3");
            string screen = Play("click _inventoryButton");
            Assert.Contains("_moneyText: $20,000", screen);
            Assert.Contains("InventoryView(Clone)/_nameText: Golden Rig", screen);
            // There is no second inventory view, so the restore did not add another Golden Rig
            // from the pack.
            Assert.DoesNotContain("InventoryView(Clone)[1]", screen);
        }
    }
}
