/*
 * Jobs 10-13: the shop, the inventory, farms and mining at home, and electricity, played through
 * the player's clicks. Stored times are moved back only through the game's own Utils classes; a
 * clock jump while Home stays loaded moves the farms controller's electricity time back.
 */
using System;
using System.Reflection;
using BitcoinDealer.Player;
using Branovia.BitcoinDealer.App.Farming;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;

namespace BitcoinDealer.Tests
{
    /// <summary>
    /// Game gives each test a fresh data folder, so purchases and saved times never carry over
    /// between tests; calling Start again restarts on the saved state.
    /// </summary>
    public class HomeAndShopTests : Game
    {
        /// <summary>
        /// Each location walk clicks its map spot twice, as the exchange walk does.
        /// </summary>
        private static readonly string[] ToShop = { "click _mapButton", "click Map/Shop", "click Map/Shop" };
        private static readonly string[] ToHome = { "click _mapButton", "click Map/Home", "click Map/Home" };

        /// <summary>Skips the tutorial, buys the farms of the given shop views and goes home.</summary>
        private string BuyAndGoHome(params string[] views)
        {
            Start();
            // Skipping the tutorial opens farm placement and selling for these tests.
            Play("click _skipButton");
            Play(ToShop);
            foreach (string view in views)
            {
                // Each shop slot is opened and bought in turn; all purchases happen before going
                // home.
                Play("click Shop/" + view, "click _buyButton");
            }
            return Play(ToHome);
        }

        /// <summary>Skips the tutorial, buys the Dual GPU Rig (Ethereum first) and places it in Home1.</summary>
        private string PlaceFarm()
        {
            BuyAndGoHome("Bot4");
            // With only one farm in the inventory, the select button needs no index; the wait lets
            // the farm appear.
            return Play("click Home1/_buttonSetup", "click SelectInventoryView(Clone)/_selectButton", "wait 1");
        }

        private static float Progress()
        {
            // Image.fillAmount runs from 0 to 1, so this shows how far Home1's current coin cycle
            // has got.
            return Host.Find("Home1/_coinImage").GetComponent<Image>().fillAmount;
        }

        [Fact]
        public void ShopBuyTakesPricePutsFarmInInventoryAndSellsOutSlot()
        {
            Start();
            string screen = Play(ToShop);
            // A fresh game starts with $10,000, and Top4 costs $2,000.
            Assert.Contains("Shop/Top4/_priceText: $2,000", screen);

            screen = Play("click Top4", "click _buyButton", "wait 3");
            // 10,000 - 2,000; the wait lets the shown money catch up.
            Assert.Contains("_moneyText: $8,000", screen);
            Assert.DoesNotContain("Shop/Top4", screen);
            Assert.Contains("InventoryView(Clone)/_nameText: Old Graphics Card", Play("click _inventoryButton"));

            // Restarts on the same data folder; Top4 must still be gone, so the sold-out slot is
            // stored.
            Start();
            Assert.DoesNotContain("Shop/Top4", Play(ToShop));
        }

        [Fact]
        public void ShopListBuysAndResetVideoRefillsSlots()
        {
            Start();
            Play(ToShop);
            string screen = Play("click _shopListButton");
            // ShopItemView [1] is the same farm as the Bot2 slot, since buying it removes Bot2.
            Assert.Contains("ShopItemView(Clone)[1]/_nameText: Gamer PC", screen);
            Assert.Contains("DefaultPremPurchaseView(Clone)[0]/_nameText: Golden Rig", screen);

            screen = Play("click ShopItemView(Clone)[1]/_buyButton", "wait 3");
            // 10,000 - 7,750 shows that it cost $2,250.
            Assert.Contains("_moneyText: $7,750", screen);
            Assert.DoesNotContain("Shop/Bot2", screen);

            screen = Play("click _resetPurchaseTimeButton", "click _positiveButton", "wait 1");
            // After the reset video, Bot2 is offered again at the same $2,250.
            Assert.Contains("Shop/Bot2/_priceText: $2,250", screen);
        }

        [Fact]
        public void ShopWithTooLittleMoneyShowsToastAndKeepsMoney()
        {
            Start();
            Play(ToShop);
            // Top4 costs $2,000 and Bot2 $2,250, which leaves 5,750; the asserts below put each
            // Bot4 purchase at $2,650 (5,750 - 2 x 2,650 = 450).
            Play("click Top4", "click _buyButton", "click Bot2", "click _buyButton", "click Bot4", "click _buyButton");
            // The reset video refills the slots, so Bot4 and Top4 can be bought again.
            Play("click _resetPurchaseTimeButton", "click _positiveButton", "wait 1", "click Bot4", "click _buyButton");

            // With $450 left, Top4 at $2,000 cannot be bought.
            string screen = Play("click Top4", "click _buyButton");
            Assert.Contains("_toastPrefab(Clone): Not enough money", screen);
            screen = Play("wait 3");
            Assert.Contains("_moneyText: $450", screen);
            // The failed purchase leaves Top4 in the shop.
            Assert.Contains("Shop/Top4/_priceText: $2,000", screen);
        }

        [Fact]
        public void LockedShopFarmShowsItsDialogAndPremiumButtonOpensOffers()
        {
            Start();
            Play(ToShop);
            string screen = Play("click Top5");
            // A locked farm shows its unlock message in place of the buy confirmation.
            Assert.Contains("_messageText: Mine coins worth more than $3,100 to unlock this farm.", screen);
            Assert.DoesNotContain("_shopConfirmDialogPrefab", screen);

            // Nuclear Reactor is row [1] of the premium offers, the row the reactor test buys.
            Assert.Contains("_premShopDialogDialog(Clone)/_listView/DefaultPremPurchaseView(Clone)[1]/_nameText: Nuclear Reactor",
                Play("click _positiveButton", "click _premShopButton"));
        }

        [Fact]
        public void InventorySellAsksThenAddsHalfPriceAndFreesTheSlot()
        {
            // Leaves $3,100 after Top4, Bot2 and Bot4 at $2,000, $2,250 and $2,650.
            BuyAndGoHome("Top4", "Bot2", "Bot4");
            // Puts the first inventory farm into Home1, so row [0] is active and row [1] inactive.
            Play("click Home1/_buttonSetup", "click SelectInventoryView(Clone)[0]/_selectButton");
            string screen = Play("click _inventoryButton");
            Assert.Contains("InventoryView(Clone)[0]/_activeButton", screen);
            Assert.Contains("InventoryView(Clone)[1]/_inactiveButton", screen);
            Assert.Contains("DefaultPremPurchaseView(Clone)/_nameText: Diamond Rig", screen);

            screen = Play("click InventoryView(Clone)[0]/_sellButton");
            Assert.Contains("_messageText: Sell this farm for half its price?", screen);
            screen = Play("click _positiveButton", "wait 3");
            // $3,100 plus half of Top4's $2,000.
            Assert.Contains("_moneyText: $4,100", screen);
            Assert.DoesNotContain("Old Graphics Card", screen);

            // Selling a placed farm empties its slot; 0 is the empty farm id.
            Assert.Equal(0, SlotFarmId(FarmSlot.Home1));
        }

        [Fact]
        public void InventorySellAwayFromHomeFreesTheSlot()
        {
            BuyAndGoHome("Top4");
            Play("click Home1/_buttonSetup", "click SelectInventoryView(Clone)/_selectButton");
            // Sells from the shop, away from Home.
            Play(ToShop);
            Play("click _inventoryButton", "click _sellButton", "click _positiveButton");

            Play(ToHome);
            // No select button means the inventory is empty and the farm is gone.
            Assert.DoesNotContain("_selectButton", Play("click Home1/_buttonSetup"));
            Assert.Equal(0, SlotFarmId(FarmSlot.Home1));
        }

        [Fact]
        public void InventorySwitchOffFreesSlotAndSellIsBlockedBeforeFarmStep()
        {
            Start();
            Play(ToShop);
            string screen = Play("click Top4", "click _buyButton", "click _inventoryButton", "click _sellButton");
            // Before the tutorial reaches its farm step, the sale is refused with this message.
            Assert.Contains("_messageText: You can sell farms once your first farms are at work.", screen);

            // Closes the message and the inventory, then skips the tutorial so placement and
            // selling open up.
            Play("click _positiveButton", "click _closeButton", "click _skipButton");
            Play(ToHome);
            Play("click Home1/_buttonSetup", "click SelectInventoryView(Clone)/_selectButton");
            // The active button switches the placed farm off.
            screen = Play("click _inventoryButton", "click _activeButton");
            Assert.Contains("InventoryView(Clone)/_inactiveButton", screen);
            Assert.Equal(0, SlotFarmId(FarmSlot.Home1));
        }

        [Fact]
        public void EmptyInventoryLeadsToShop()
        {
            Start();
            string screen = Play("click Home1/_buttonSetup");
            // An empty list shows a button to the shop instead of the list.
            Assert.Contains("_selectInventoryDialogPrefab(Clone)/_emptyListButton", screen);
            Assert.DoesNotContain("_selectInventoryDialogPrefab(Clone)/_listParent", screen);
            Assert.Contains("location: Shop", Play("click _emptyListButton"));
            // The inventory's empty-list button also leads to the shop.
            Assert.Contains("location: Shop", Play("click _inventoryButton", "click _emptyListButton"));
        }

        [Fact]
        public void PlacedFarmMinesByTheClockAndClicksFinishACycle()
        {
            PlaceFarm();
            // The placed farm's model is in the scene and its id is in the saved slot.
            Assert.NotNull(Host.Find("FarmType3Top(Clone)"));
            Assert.NotEqual(0, SlotFarmId(FarmSlot.Home1));
            float before = Progress();

            // One click plus a second of game time moves the fill by 0.15 to 0.25.
            Play("click Home/Home1", "wait 1");
            Assert.InRange(Progress() - before, 0.15f, 0.25f);

            // Five more clicks finish the cycle, so the fill starts again near 0.
            Play("click Home/Home1", "click Home/Home1", "click Home/Home1", "click Home/Home1", "click Home/Home1", "wait 0.4");
            Assert.InRange(Progress(), 0f, 0.3f);
            // Finishing a cycle spawns a moving coin and plays the 11_coin sound.
            Assert.NotNull(Host.Find("_movingObjectSample(Clone)"));
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip != null && a.clip.name == "11_coin");
            string screen = Play("click _pcButton", "click _purseButton");
            Assert.Contains("PcPurseView(Clone)[1]/_currencyNameText: Ethereum", screen);
            // The newline after 1 makes the count exactly 1 and not, for example, 10; the mined
            // coin is Ethereum, the rig's first currency.
            Assert.Contains("PcPurseView(Clone)[1]/_counText: 1\n", screen);
        }

        [Fact]
        public void LockedHomeSlotsShowTheirDialogs()
        {
            Start();
            // Each locked slot shows its own condition; _positiveButton closes one dialog before
            // the next opens.
            Assert.Contains("more than $15,000", Play("click Home5/_buttonSetup"));
            Assert.Contains("each of the five cryptocurrencies", Play("click _positiveButton", "click Home6/_buttonSetup"));
            Assert.Contains("after a few days", Play("click _positiveButton", "click Home7/_buttonSetup"));
        }

        [Fact]
        public void Home5UnlocksAfterTutorialWithMoreThan15k()
        {
            Start();
            Play("click _skipButton");
            // Six videos raise $10,000 to $16,000, above the $15,000 that Home5 needs.
            for (int i = 0; i < 6; i++)
            {
                Play("click _moreMoneyButton", "click _positiveButton", "wait 1");
            }
            Assert.Contains("_selectInventoryDialogPrefab", Play("click Home5/_buttonSetup"));
        }

        [Fact]
        public void Home7UnlocksADayAfterFirstRunHome8AfterThree()
        {
            Start();
            // Moves the stored first-run time two days back through the game's own data helper.
            Branovia.BitcoinDealer.Library.Common.StaticContainer.DataHelper.SetLong("StaticContainer_start_time",
                DateTime.UtcNow.AddDays(-2).Ticks);
            Assert.Contains("_selectInventoryDialogPrefab", Play("click Home7/_buttonSetup"));
            // Two days open Home7 but not Home8.
            Assert.Contains("after a few days", Play("click _closeButton", "click Home8/_buttonSetup"));
        }

        [Fact]
        public void ElectricityAccruesAndPayingTakesPriceAndZeroesDebt()
        {
            PlaceFarm();
            // The cancel button shows that the bill is not forced yet.
            string screen = Play("click ElectricityCounterView");
            Assert.Contains("_electricityDialog(Clone)/_cancelButton", screen);
            Play("click _cancelButton");

            // 850 W for 30 days: 612 kWh at $2 per 100 kWh.
            ElectricityUtils.SetUpdateTime(DateTime.UtcNow.AddDays(-30).Ticks);
            // Restarting makes the game pick up the update time moved back 30 days.
            Start();
            screen = Play("click ElectricityCounterView");
            // 850 W x 720 h = 612,000 Wh.
            Assert.Contains("_consumedText: 612,000 Wh", screen);
            // 612 kWh at $2 per 100 kWh is $12.24, shown as $12.
            Assert.Contains("_summText: $12", screen);

            screen = Play("click _payButton", "wait 3");
            // PlaceFarm leaves $7,350 after the $2,650 rig, and paying $12 leaves $7,338.
            Assert.Contains("_moneyText: $7,338", screen);
            Assert.DoesNotContain("_electricityDialog", screen);
            // Paying sets the consumed count back to zero.
            Assert.Contains("_consumedText: 0 Wh", Play("click ElectricityCounterView"));

            // A sold farm no longer counts while Home stays loaded (the clock jumps 30 days on).
            Play("click _cancelButton", "click _inventoryButton", "click _sellButton", "click _twoButtonsDialogPrefab(Clone)/_positiveButton");
            // Home stays loaded, so the live controller's private field is moved back 30 days
            // rather than the stored time. With the farm sold, the same 30 days that gave 612,000
            // Wh above now give 0.
            typeof(FarmsController).GetField("_electricityUpdateTime", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(UnityEngine.Object.FindObjectOfType<FarmsController>(), DateTime.UtcNow.AddDays(-30).Ticks);
            // The wait lets the controller apply the jump.
            Assert.Contains("_consumedText: 0 Wh", Play("wait 1", "click ElectricityCounterView"));
        }

        [Fact]
        public void ElectricityUnpaidForSevenDaysIsForcedAtHome()
        {
            PlaceFarm();
            // Moves the update time 8 days back; the restart that follows accrues it.
            ElectricityUtils.SetUpdateTime(DateTime.UtcNow.AddDays(-8).Ticks);
            Start();
            // Sets the last payment 8 days back, so the next Start finds it more than seven days
            // old.
            ElectricityUtils.SetLastPayTime(DateTime.UtcNow.AddDays(-8).Ticks);

            string screen = Start();
            // A forced bill offers only the pay button.
            Assert.Contains("_electricityDialog(Clone)/_payButton", screen);
            Assert.DoesNotContain("_electricityDialog(Clone)/_cancelButton", screen);
            Assert.DoesNotContain("_electricityDialog(Clone)/_closeButton", screen);
            Assert.DoesNotContain("_electricityDialog", Play("click _payButton"));
            // Once the bill is paid, a restart no longer forces it.
            Assert.DoesNotContain("_electricityDialog", Start());
        }

        [Fact]
        public void ForcedElectricityBillRoundingToZeroStillCloses()
        {
            PlaceFarm();
            // Two hours with the 850 W rig give 1,700 Wh, 3.4 cents at $2 per 100 kWh.
            ElectricityUtils.SetUpdateTime(DateTime.UtcNow.AddHours(-2).Ticks);
            Start();
            // Removes the farm, so nothing more accrues.
            Play("click Home1/_buttonSetup", "click _deselectButton");
            ElectricityUtils.SetLastPayTime(DateTime.UtcNow.AddDays(-8).Ticks);

            string screen = Start();
            // The 3.4 cents round to $0, yet paying must still close the forced dialog.
            Assert.Contains("_summText: $0", screen);
            Assert.DoesNotContain("_electricityDialog", Play("click _payButton"));
            Assert.DoesNotContain("_electricityDialog", Start());
        }

        [Fact]
        public void ElectricityWithTooLittleMoneyShowsToast()
        {
            BuyAndGoHome("Top4", "Bot2", "Bot4");
            Play("click Home1/_buttonSetup", "click SelectInventoryView(Clone)[0]/_selectButton");
            Play("click Home2/_buttonSetup", "click SelectInventoryView(Clone)[0]/_selectButton");
            // The third farm is the only one left in the list, so no index is needed.
            Play("click Home3/_buttonSetup", "click SelectInventoryView(Clone)/_selectButton");

            // 2,560 W for 7 years: about 157 MWh, more than the $3,100 left.
            ElectricityUtils.SetUpdateTime(DateTime.UtcNow.AddDays(-7 * 365).Ticks);
            Start();
            // 2,560 W for 61,320 h is about 156,979 kWh, which at $2 per 100 kWh comes to about
            // $3,140.
            string screen = Play("click ElectricityCounterView", "click _payButton");
            Assert.Contains("_toastPrefab(Clone): Not enough money", screen);
            // The payment fails and the dialog stays open.
            Assert.Contains("_electricityDialog(Clone)/_payButton", screen);
            // Money is unchanged.
            Assert.Contains("_moneyText: $3,100", Play("wait 3"));
        }

        [Fact]
        public void ElectricityWithReactorShowsReactorDialog()
        {
            Start();
            Billing.PaidForTests = true;
            Play(ToShop);
            // Offer [1] is the Nuclear Reactor, as the locked-farm test shows.
            Play("click _premShopButton", "click DefaultPremPurchaseView(Clone)[1]/_buyButton", "wait 1");
            Play(ToHome);
            string screen = Play("click ElectricityCounterView");
            // With the reactor owned, the counter opens a reactor message instead of the bill.
            Assert.DoesNotContain("_electricityDialog", screen);
            Assert.Contains("_oneButtonDialogPrefab(Clone)/_titleText: Nuclear reactor", screen);
        }

        private static int SlotFarmId(FarmSlot slot)
        {
            // Reads the stored slot state; the tests treat 0 as a slot with no farm.
            return Branovia.BitcoinDealer.App.BitcoinStaticContainer.BitcoinDataHelper.GetSlotState(slot).FarmId;
        }
    }
}
