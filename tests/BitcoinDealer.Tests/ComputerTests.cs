/*
 * Drives the game's computer screens with scripted clicks and waits, then checks each result in
 * two places: the text dump of the screen that Play and Host.Screen return, and the saved state
 * read through the app's utility classes. Every test but the tutorial one skips the tutorial with
 * _skipButton, and the wallet starts at 10,000, so the money figures below are worked out from
 * that. To make timers run out without waiting, several tests move a saved start time back by
 * whole hours and save it again. The three helpers at the end read numbers and counts out of the
 * screen text.
 */
using System;
using System.Linq;
using Branovia.BitcoinDealer.App;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.Post;
using Branovia.BitcoinDealer.App.Tasks;
using BitcoinDealer.Player;
using Xunit;

namespace BitcoinDealer.Tests
{
    /// <summary>The PC's jobs: bank, exchange, post orders and packages, flea market, stats.</summary>
    public class ComputerTests : Game
    {
        /// <summary>
        /// One hour in DateTime ticks, the unit of every saved start time and of the append time
        /// changed below.
        /// </summary>
        private static readonly long Hour = TimeSpan.TicksPerHour;

        [Fact]
        public void BankDepositAndWithdrawMoveBothBalancesWithCommission()
        {
            Start();
            Play("click _skipButton", "click _pcButton", "click _bankWithdrawDialog", "click _depositViewButton",
                "click _depositCountView/_keyboardButton", "click _deleteButton", "click _deleteButton",
                "click _deleteButton", "click _deleteButton", "click _acceptButton", "click _numberButtons1",
                "click _numberButtons0", "click _numberButtons0", "click _numberButtons0", "click _acceptButton");
            // Accepting 0 keeps the dialog open and accepting.
            Assert.Equal(1000, CurrencyUtils.GetBankMoneyCount());
            // The deposit takes its commission from the wallet on top of the amount: 10,000 -
            // 1,000 - 30 = 8,970. The $30 is 3% of $1,000.
            Assert.Contains("_moneyText: $8,970", Play("wait 3"));

            Play("click _bankWithdrawDialog", "click _withdrawCountView/_keyboardButton", "click _deleteButton",
                "click _deleteButton", "click _deleteButton", "click _numberButtons5", "click _numberButtons0",
                "click _numberButtons0", "click _acceptButton");
            // The withdrawal's commission comes out of the bank, not the wallet. The bank has
            // 1,000 - 500 - 15 = 485 (15 is 3% of 500), and the wallet gains the full amount:
            // 8,970 + 500 = 9,470.
            Assert.Equal(485, CurrencyUtils.GetBankMoneyCount());
            Assert.Contains("_moneyText: $9,470", Play("wait 3"));
        }

        [Fact]
        public void BankDuringTutorialDepositStepAllowsOnlyDepositUpToItsLimit()
        {
            Start();
            // Starting a second time resumes from saved progress. The currency-change step is
            // already marked done, so the tutorial picks up at the bank deposit step.
            TaskUtils.SetTaskCompleted(Task.PcCurrencyChanged, true);
            Start();
            // The step's hints open the bank; withdraw cannot be chosen, so accept deposits.
            Assert.Contains("_depositCountView/_countText: $3,000", Play("click _pcButton", "click _actionButton",
                "click _actionButton", "click _withdrawViewButton", "click _depositCountView/_moreButton"));
            // One delete turns the offered 3000 into 300. That is below the step's 3,000 limit, so
            // the deposit task stays open.
            Play("click _depositCountView/_keyboardButton", "click _deleteButton", "click _acceptButton");
            Assert.Equal(300, CurrencyUtils.GetBankMoneyCount());
            Assert.False(TaskUtils.IsTaskCompleted(Task.PcBankDeposit));

            // Back at "open the bank" (the deposit hint stays beside it). With less in the wallet than the
            // limit left (3000 - 300), the offer is the wallet less its commission.
            CurrencyUtils.AddMoneyCount(730 - CurrencyUtils.GetMoneyCount());
            Assert.Contains("_depositCountView/_countText: $709", Play("click ClickTask(Clone)/_actionButton",
                "click TextTask(Clone)[1]/_actionButton", "click _depositCountView/_moreButton"));
            // Accepting $709 empties the wallet, because 709 plus the $21 commission is exactly
            // 730.
            Play("click _acceptButton");
            Assert.Equal(0, CurrencyUtils.GetMoneyCount());
            CurrencyUtils.AddMoneyCount(10000);

            // The limit left is 3000 - 300 - 709.
            Assert.Contains("_depositCountView/_countText: $1,991", Play("click ClickTask(Clone)/_actionButton",
                "click TextTask(Clone)[1]/_actionButton"));

            // This deposit fills the limit and completes the step. The bank then holds 300 + 709 +
            // 1,991 = 3,000, and the withdraw offer is that sum less $90.
            Play("click _acceptButton", "click _bankWithdrawDialog");
            Assert.True(TaskUtils.IsTaskCompleted(Task.PcBankDeposit));
            Assert.Contains("_withdrawCountView/_countText: $2,910", Host.Screen());
        }

        [Fact]
        public void PcExchangeBuysAndSellsAtTheShownRateWithBankMoney()
        {
            Start();
            // Accepting the deposit dialog without typing takes its default offer, which leaves
            // 9,700 in the bank, the base of the check below.
            Play("click _skipButton", "click _pcButton", "click _bankWithdrawDialog", "click _depositViewButton",
                "click _acceptButton", "click _exchangeButton", "click PcExchangeView(Clone)[0]/_buyButton");
            // The rate is read while the dialog is still open, so the expected cost uses the same
            // rate the purchase used.
            long rate = ShownRate();
            Play("click _acceptButton");
            long bitcoins = CurrencyUtils.GetCurrencyCount(Currency.Bitcoin);
            Assert.True(bitcoins > 0);
            // The bitcoins are paid for from the bank: 9,700 less their value at the read rate.
            Assert.Equal(9700 - CurrencyUtils.GetMoneyForCurrency(Currency.Bitcoin, rate, bitcoins),
                CurrencyUtils.GetBankMoneyCount());

            long bank = CurrencyUtils.GetBankMoneyCount();
            Play("click PcExchangeView(Clone)[0]/_sellButton");
            // The sell dialog shows its own rate, which is read again rather than reusing the buy
            // rate.
            rate = ShownRate();
            Play("click _acceptButton");
            Assert.Equal(0, CurrencyUtils.GetCurrencyCount(Currency.Bitcoin));
            Assert.Equal(bank + CurrencyUtils.GetMoneyForCurrency(Currency.Bitcoin, rate, bitcoins),
                CurrencyUtils.GetBankMoneyCount());
        }

        [Fact]
        public void PostOrderPaysItsPriceAndCreatesAPackage()
        {
            Start();
            string screen = Play("click _skipButton", "click _pcButton", "click _postOrdersButton");
            // A fresh game lists three orders; Lines counts one screen line per order button.
            Assert.Equal(3, Lines(screen, "_orderButton"));
            long price = PostUtils.GetOrderDatas().First().Price;
            Assert.Contains("PcPostOrderListView(Clone)[0]/_priceText: $" + price.ToString("N0"), screen);

            screen = Play("click PcPostOrderListView(Clone)[0]/_orderButton", "click _positiveButton");
            Assert.Equal(2, Lines(screen, "_orderButton"));
            // The price is paid from the wallet, not the bank: 10,000 less the first order's
            // price.
            Assert.Equal(10000 - price, CurrencyUtils.GetMoneyCount());
            Assert.Equal(FarmType.Type1, PostUtils.GetPackages().Single().FarmType);
        }

        [Fact]
        public void PostAddsOneOrderPerTwoHoursUpToTen()
        {
            Start();
            Play("click _skipButton", "click _pcButton", "click _postOrdersButton", "click _closeButton");
            // With the append time five hours back, the next opening adds two orders: 3 + 5 / 2
            // rounded down = 5.
            BitcoinStaticContainer.BitcoinDataHelper.SetLong("PostUtils_orders_append_time", DateTime.UtcNow.Ticks - 5 * Hour);
            Assert.Equal(5, Lines(Play("click _postOrdersButton"), "_orderButton"));

            Play("click _closeButton");
            BitcoinStaticContainer.BitcoinDataHelper.SetLong("PostUtils_orders_append_time", DateTime.UtcNow.Ticks - 100 * Hour);
            // A hundred hours would add fifty orders, but the list stops at ten.
            Assert.Equal(10, Lines(Play("click _postOrdersButton"), "_orderButton"));
        }

        [Fact]
        public void PostOrderWithTooLittleMoneyShowsToast()
        {
            Start();
            Play("click _skipButton", "click _pcButton", "click _bankWithdrawDialog", "click _depositViewButton",
                "click _acceptButton");
            // After the default deposit, the wallet holds less than the first order's price, so
            // the order shows a toast and creates no package.
            string screen = Play("click _postOrdersButton", "click PcPostOrderListView(Clone)[0]/_orderButton");
            Assert.Contains("Not enough money", screen);
            Assert.Empty(PostUtils.GetPackages());
        }

        [Fact]
        public void PackageCountsDownVideoTakesAnHourAndOpeningGivesAFortyPercentFarm()
        {
            Start();
            Play("click _skipButton", "click _pcButton", "click _postOrdersButton",
                "click PcPostOrderListView(Clone)[0]/_orderButton", "click _positiveButton", "click _powerButtons0");
            // A new package's timer starts at 03:00.
            Assert.Contains("PackageListView(Clone)/_timer: 03:00", Play("click _postButton"));
            // Watching the video and confirming takes one hour off the timer.
            Assert.Contains("PackageListView(Clone)/_timer: 02:00", Play("click _videoButton", "click _positiveButton", "wait 1"));

            Package package = PostUtils.GetPackages().Single();
            package.SetStartTime(package.GetStartTime() - 2 * Hour);
            PostUtils.SavePackage(package);
            Play("click _closeButton", "click _postButton", "click _buttonOpen", "wait 3");
            Assert.Contains("_postPackageContentDialog(Clone)/_descriptionText: Old Graphics Card", Host.Screen());
            Assert.Contains("_emptyListButton", Host.Screen());

            InventoryFarm farm = InventoryUtils.GetAllFarms().Single();
            FarmTypeItem item = FarmTypeItem.Items[FarmType.Type1];
            // The cast truncates toward zero; a price of 1,001, for example, would give 400.
            Assert.Equal((long)(item.Price.Value * 0.4), farm.GetPrice());
            Assert.Equal((long)(item.WorkingTime.Value * 0.4), farm.GetWorkingTimeLeft());
            Assert.Empty(PostUtils.GetPackages());
        }

        [Fact]
        public void EmptyPackagesListLeadsToThePcPost()
        {
            Start();
            string screen = Play("click _skipButton", "click _postButton", "click _emptyListButton");
            // The empty list's button switches the location to the computer and opens the order
            // list, where ordering asks for confirmation in a two-button dialog.
            Assert.Contains("location: Comp", screen);
            Assert.Equal(3, Lines(screen, "_orderButton"));
            Assert.Contains("_twoButtonsDialogPrefab(Clone)/_positiveButton",
                Play("click PcPostOrderListView(Clone)[0]/_orderButton"));
        }

        [Fact]
        public void FleaMarketListsAFreeFarmAndCompletingSellsIt()
        {
            Start();
            // Buying Top4 leaves 8,000 in the wallet, the base of the sale check below.
            BuyFarm("Top4");
            string screen = Play("click _pcButton", "click _fleaMarketButton", "click _addButton", "click _selectButton",
                "click _yesButton");
            Assert.Contains("PcFleaMarketListView(Clone)/_priceText: $500", screen);
            Assert.Contains("PcFleaMarketListView(Clone)/_timer: 01:00", screen);

            var product = BitcoinStaticContainer.BitcoinDataHelper.GetFleaMarketProducts().Single();
            // Two hours back passes the listing's one-hour timer. Save stores the change so that
            // reopening the flea market sees the listing as finished.
            product.SetStartTime(product.GetStartTime() - 2 * Hour);
            BitcoinStaticContainer.BitcoinDataHelper.Save(product);
            long price = product.GetPrice();
            Assert.Contains("_moneyText: $" + (8000 + price).ToString("N0"),
                Play("click _closeButton", "click _fleaMarketButton", "click _completeButton", "wait 3"));
            Assert.Equal(8000 + price, CurrencyUtils.GetMoneyCount());
            Assert.Empty(InventoryUtils.GetAllFarms());
            Assert.DoesNotContain("PcFleaMarketListView", Host.Screen());
        }

        [Fact]
        public void FleaMarketDropsAListingWhoseFarmIsGone()
        {
            Start();
            BuyFarm("Top4");
            Play("click _pcButton", "click _fleaMarketButton", "click _addButton", "click _selectButton", "click _yesButton",
                "click _closeButton");
            // Deleting the farm outside the flea market leaves its listing behind in storage.
            InventoryUtils.DeleteFarm(InventoryUtils.GetAllFarms().Single());

            // Reopening the flea market drops that listing from the saved products and shows the
            // add slot in its place.
            string screen = Play("click _fleaMarketButton");
            Assert.DoesNotContain("PcFleaMarketListView", screen);
            Assert.Contains("_newItemView/_addButton", screen);
            Assert.Empty(BitcoinStaticContainer.BitcoinDataHelper.GetFleaMarketProducts());
        }

        [Fact]
        public void StatsShowWorkingFarmAndChangeItsCurrencyAndState()
        {
            Start();
            BuyFarm("Bot2");
            // Setting the farm up in Home1 starts it working, so the stats list it as number 1
            // with nothing extracted yet.
            string screen = Play("click Home1/_buttonSetup", "click _selectButton", "click _pcButton", "click _statsButton");
            Assert.Contains("StatsView(Clone)/_numberText: 1", screen);
            Assert.Contains("StatsView(Clone)/_stateText: Working", screen);
            Assert.Contains("StatsView(Clone)/_extractionSummary: 0", screen);

            // Choosing the second currency icon switches the farm to Litecoin and highlights that
            // icon.
            Play("click _view2/_iconImageButton");
            Assert.Equal(Currency.Litecoin, InventoryUtils.GetAllFarms().Single().Currency);
            Assert.True(Host.Find("_view2/_highlightImage").activeSelf);

            // Off and on change both the saved working flag and the state text shown.
            Assert.Contains("StatsView(Clone)/_stateText: Stopped", Play("click _offButton"));
            Assert.False(InventoryUtils.GetAllFarms().Single().IsWorking());
            Assert.Contains("StatsView(Clone)/_stateText: Working", Play("click _onButton"));
        }

        [Fact]
        public void StatsRepairOfAWornOutFarmPaysAndRestoresWorkingTime()
        {
            Start();
            BuyFarm("Bot2");
            Play("click Home1/_buttonSetup", "click _selectButton", "click _pcButton");
            // Left alone for 9 days: longer than the farm's working time (210 game days, 24 per real day).
            InventoryFarm farm = InventoryUtils.GetAllFarms().Single();
            FarmUtils.StopMine(farm);
            // Nine real days are 216 game days, more than the 210-day working time (210 / 24 =
            // 8.75 real days), so the farm is worn out.
            farm.SetStartTime(DateTime.UtcNow.Ticks - 9 * 24 * Hour);
            InventoryUtils.SaveFarm(farm);

            string screen = Play("click _statsButton");
            Assert.Contains("_repairText:", screen);
            screen = Play("click _repiarButton", "wait 3");
            Assert.Contains("_moneyText: $6,625", screen);
            // The one-hour margin allows for game time that passes after the repair.
            Assert.True(farm.GetWorkingTimeLeft() > FarmTypeItem.Items[FarmType.Type2].WorkingTime.Value - Hour);
            Assert.Contains("StatsView(Clone)/_stateText: Working", screen);
            Assert.DoesNotContain("_repairText", screen);
            // It worked its 210 game days (5,040 h) and no more.
            Assert.Contains("StatsView(Clone)/_timeInWork: In work: 5040:00", screen);
        }

        /// <summary>Skips the tutorial, buys the shop slot's farm and comes back Home.</summary>
        private void BuyFarm(string shopSlot)
        {
            Play("click _skipButton", "click _mapButton", "click Map/Shop", "click Map/Shop", "click " + shopSlot,
                "click _buyButton", "click _mapButton", "click Map/Home", "click Map/Home");
        }

        /// <summary>
        /// Takes the only rate line on the screen and keeps what follows '$' without its commas, so
        /// "$12,345" gives 12345. Single throws if there is no such line or more than one.
        /// </summary>
        private static long ShownRate()
        {
            string line = Host.Screen().Split('\n').Single(l => l.Contains("_pcExchangeCountDialog(Clone)/_rateText:"));
            return long.Parse(line.Substring(line.IndexOf('$') + 1).Replace(",", ""));
        }

        /// <summary>
        /// Counts screen lines that end with the given name, so any path ending in it matches, such
        /// as "PcPostOrderListView(Clone)[0]/_orderButton".
        /// </summary>
        private static int Lines(string screen, string end)
        {
            return screen.Split('\n').Count(l => l.EndsWith(end));
        }
    }
}
