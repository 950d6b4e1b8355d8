/*
 * Jobs 4-7: money for a video, the exchange's rates (offline and from a price service on this
 * machine), trading at the exchange and the exchange's bank dialog.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BitcoinDealer.Player;
using Xunit;

namespace BitcoinDealer.Tests
{
    /// <summary>
    /// Each test gets a new instance, so Game's constructor gives it a fresh data folder and the
    /// closed-port price address. The class lists IDisposable again so that the interface call made
    /// after each test reaches the Dispose below, which hides Game's and calls it itself.
    /// </summary>
    public class ExchangeTests : Game, IDisposable
    {
        /// <summary>
        /// A string.Format template: doubled braces come out as literal JSON braces. {0}, {1} and
        /// {2} fill the USD prices of BTC, LTC and XMR, while ETH stays at 700 and DASH at 500.
        /// </summary>
        private const string Rates = "{{\"BTC\":{{\"USD\":{0}}},\"ETH\":{{\"USD\":700}},\"LTC\":{{\"USD\":{1}}},\"DASH\":{{\"USD\":500}},\"XMR\":{{\"USD\":{2}}}}}";
        /// <summary>
        /// Opens the map and clicks the StockExchange spot twice, the same pattern the Shop and
        /// Home walks use.
        /// </summary>
        private static readonly string[] ToExchange = { "click _mapButton", "click StockExchange", "click StockExchange" };
        /// <summary>
        /// Moves money into the bank from the computer; tests that run these clicks see a bank
        /// balance of $3,000 before trading.
        /// </summary>
        private static readonly string[] DepositAtComp =
            { "click _pcButton", "click _bankWithdrawDialog", "click _depositViewButton", "click _acceptButton", "click _powerButtons0" };

        /// <summary>
        /// Stays null unless Serve ran, which is why Dispose checks it for null.
        /// </summary>
        private HttpListener _prices;
        /// <summary>
        /// Read again on every request, so assigning new JSON changes what the next rate fetch gets
        /// without restarting the listener.
        /// </summary>
        private string _pricesJson;

        [Fact]
        public void VideoAddsThousand()
        {
            Start();
            // The starting $10,000 plus the $1,000 the video adds.
            Assert.Contains("_moneyText: $11,000", Play("click _moreMoneyButton", "click _positiveButton", "wait 3"));
        }

        [Fact]
        public void RatesComeFromPriceServiceAndUpdatesListShowsLatestChanges()
        {
            // BTC 10,000, LTC 100 and XMR 200 all differ from the built-in rates, so every
            // currency reports a change.
            Serve(string.Format(Rates, 10000, 100, 200));
            Start();
            Play(ToExchange);
            // Row [4] is the fifth update row, so waiting for it means all five currencies have
            // reported.
            string screen = PlayUntil(s => s.Contains("ExchangeRateUpdateView(Clone)[4]/_rateText"));
            // The board does not show the served price itself: buy must lie from 10,100 to 10,400
            // and sell from 9,900 to 10,500 around the served 10,000.
            Assert.InRange(Number(screen, "Bitcoin/_buyRateText"), 10100, 10400);
            Assert.InRange(Number(screen, "Bitcoin/_sellRateText"), 9900, 10500);
            Assert.Contains("Board/Bitcoin/_buyIconUp", screen);
            Assert.Contains("Board/Bitcoin/_sellIconUp", screen);
            // Newest first, per currency against the built-in rates: XMR 172, DASH 449, LTC 123, ETH 681, BTC 6847.
            Assert.Equal(new[] { "+$28", "+$51", "-$23", "+$19", "+$3,153" }, Rows(screen));
            // Row [2] is LTC at 100 - 123 = -23, the only fall in the list.
            Assert.Contains("ExchangeRateUpdateView(Clone)[2]/_iconDown", screen);

            // Second fetch: BTC 10,100, LTC 90 and XMR 210, with ETH and DASH unchanged.
            _pricesJson = string.Format(Rates, 10100, 90, 210);
            // Moves game time on past the next rate fetch; PlayUntil then gives the HTTP reply
            // real time to arrive.
            Play("wait 9");
            // The XMR row, 210 - 200 = +10, is the newest once the second fetch is shown.
            screen = PlayUntil(s => Rows(s)[0] == "+$10");
            // Only the three changed currencies add rows (XMR +10, LTC -10, BTC +100). Six rows
            // are expected in all, so ETH's +$19 and BTC's +$3,153 from the first fetch are no
            // longer listed.
            Assert.Equal(new[] { "+$10", "-$10", "+$100", "+$28", "+$51", "-$23" }, Rows(screen));
        }

        [Fact]
        public void OfflineRatesDriftFromSavedOnes()
        {
            // The first run fetches from the service, so the saved rates are the served ones.
            Serve(string.Format(Rates, 10000, 100, 200));
            Start();
            Play(ToExchange);
            // Row [0] shows that the first fetch has arrived.
            PlayUntil(s => s.Contains("ExchangeRateUpdateView(Clone)[0]/_rateText"));
            // From here on, requests go to the closed port 9, the offline branch; the listener
            // keeps running but is no longer asked.
            Environment.SetEnvironmentVariable("WEB_REQUEST_BASE_URL", "http://127.0.0.1:9");

            // Restarts on the same data folder, so the saved rates carry over.
            Start();
            string first = Play(ToExchange);
            Play("wait 9");
            // Waits until a buy or sell rate on the board changes; with no fetch answered, any
            // change is offline drift.
            string screen = PlayUntil(s => Board(s) != Board(first));
            // The drifted rates stay in the same band around the saved 10,000 as the served ones
            // did.
            Assert.InRange(Number(screen, "Bitcoin/_buyRateText"), 10100, 10400);
            Assert.InRange(Number(screen, "Bitcoin/_sellRateText"), 9900, 10500);
            // No update row appears, since no fetch succeeded after the restart.
            Assert.DoesNotContain("ExchangeRateUpdateView(Clone)[0]/_rateText", screen);
        }

        [Fact]
        public void BuyAndSellMoveBankMoneyAtShownRate()
        {
            Start();
            // The four deletes clear the count field before 1, 0, 0, 0 is typed, which the asserts
            // below read as 10.00 LTC, a count with two decimals.
            string screen = Play(DepositAtComp.Concat(ToExchange).Concat(new[] { "click Litecoin/_button", "click _buyCountView/_keyboardButton",
                "click _deleteButton", "click _deleteButton", "click _deleteButton", "click _deleteButton",
                "click _numberButtons1", "click _numberButtons0", "click _numberButtons0", "click _numberButtons0" }).ToArray());
            // Number keeps only digits, so a rate shown as $120 reads as 120 whole dollars.
            long buyRate = Number(screen, "_buyCountView/_rateText");
            Assert.Contains("_buyCountView/_countText: 10.00 LTC", screen);
            Assert.Contains("_currencyUpdatedValueText: 10.00 LTC", screen);
            // The preview takes ten coins at the buy rate from the $3,000 bank balance; at a rate
            // of 120 that is 3,000 - 1,200 = 1,800.
            Assert.Equal(3000 - 10 * buyRate, Number(screen, "_moneyUpdatedValueText"));

            // One press of _lessButton takes 10.00 down to 9.00, and only accept moves money.
            screen = Play("click _buyCountView/_lessButton", "click _acceptButton");
            Assert.Contains("BalanceLitecoin: 9.00 LTC", screen);
            Assert.Equal(3000 - 9 * buyRate, Number(screen, "BankBalanceView"));

            // The sell count opens at the 9.00 LTC held; one step down leaves 8.00 to sell and
            // 1.00 kept.
            screen = Play("click Litecoin/_button", "click _sellViewButton", "click _sellCountView/_lessButton");
            long sellRate = Number(screen, "_sellCountView/_rateText");
            Assert.Contains("_currencyUpdatedValueText: 1.00 LTC", screen);
            screen = Play("click _acceptButton");
            Assert.Contains("BalanceLitecoin: 1.00 LTC", screen);
            // The sale pays 8 coins at the sell rate, read before accept, back into the bank.
            Assert.Equal(3000 - 9 * buyRate + 8 * sellRate, Number(screen, "BankBalanceView"));
        }

        [Fact]
        public void CancelChangesNothing()
        {
            Start();
            string before = Play(DepositAtComp.Concat(ToExchange).ToArray());
            // Opens the BTC count dialog, changes the count, then cancels.
            string screen = Play("click Bitcoin/_button", "click _buyCountView/_lessButton", "click _cancelButton");
            Assert.DoesNotContain("_exchangeCountDialog", screen);
            Assert.Contains("BankBalanceView: $3,000", screen);
            Assert.Contains("BalanceBitcoin: 0.0000 BTC", screen);
            // BalanceDollar must equal the value from before the dialog opened, not a fixed
            // amount.
            Assert.Equal(Number(before, "BalanceDollar"), Number(screen, "BalanceDollar"));
        }

        [Fact]
        public void CountStaysWithinWhatBankPaysAndWhatIsHeld()
        {
            Start();
            // The BTC dialog opens on the largest count the bank can pay for.
            string screen = Play(DepositAtComp.Concat(ToExchange).Concat(new[] { "click Bitcoin/_button" }).ToArray());
            // Read in ten-thousandths of a coin, so "0.2675 BTC" gives 2675.
            long max = Number(screen, "_buyCountView/_countText");
            // The cost of that count is the whole $3,000 bank balance.
            Assert.Equal(3000, Number(screen, "_buyCountView/_resultValueText"));
            // Neither a step up nor a typed 9 may raise the count past the maximum.
            screen = Play("click _buyCountView/_moreButton", "click _buyCountView/_keyboardButton", "click _numberButtons9");
            Assert.Equal(max, Number(screen, "_buyCountView/_countText"));

            // With no BTC held, pressing more and accept on the sell side must change neither
            // balance.
            screen = Play("click _sellViewButton", "click _sellCountView/_moreButton", "click _acceptButton");
            Assert.Contains("BankBalanceView: $3,000", screen);
            Assert.Contains("BalanceBitcoin: 0.0000 BTC", screen);
        }

        [Fact]
        public void WithoutBankMoneyNothingIsBought()
        {
            Start();
            // No deposit is made here, so the bank holds nothing.
            string screen = Play(ToExchange.Concat(new[] { "click Bitcoin/_button" }).ToArray());
            Assert.Contains("_buyCountView/_countText: 0.0000 BTC", screen);
            screen = Play("click _buyCountView/_moreButton", "click _acceptButton");
            Assert.Contains("BalanceBitcoin: 0.0000 BTC", screen);
            // The $10,000 outside the bank is untouched too.
            Assert.Contains("BalanceDollar: $10,000", screen);
        }

        [Fact]
        public void BankDialogShowsBalanceAndTradesFiveCurrencies()
        {
            Start();
            // The bank dialog opens from the exchange after the $3,000 deposit.
            string screen = Play(DepositAtComp.Concat(ToExchange).Concat(new[] { "click _bankButton" }).ToArray());
            Assert.Equal(3000, Number(screen, "_exchangeBankDialog(Clone)/_moneyCountText"));
            foreach (string name in new[] { "Bitcoin", "Ethereum", "Litecoin", "Dash", "Monero" })
            {
                Assert.Contains("_currencyNameText: " + name, screen);
            }
            // Each currency row has one buy button and one sell button, counted by lines ending in
            // the button's name.
            Assert.Equal(5, screen.Split('\n').Count(l => l.EndsWith("/_buyButton")));
            Assert.Equal(5, screen.Split('\n').Count(l => l.EndsWith("/_sellButton")));

            // Buys through the first row's dialog after one step down.
            screen = Play("click PcExchangeView(Clone)[0]/_buyButton", "click _lessButton");
            long rate = Number(screen, "_pcExchangeCountDialog(Clone)/_rateText");
            // Read in ten-thousandths of a coin, as Number's summary shows for BTC.
            long count = Number(screen, "_pcExchangeCountDialog(Clone)/_countText");
            // A rate update while the count dialog is open does not change the price shown in it.
            Play("wait 9");
            // Board leaves out the dialog's _rateText, so this waits only for the board rates to
            // change.
            PlayUntil(s => Board(s) != Board(screen));
            screen = Play("click _acceptButton");
            Assert.Equal(count, Number(screen, "PcExchangeView(Clone)[0]/_currencyCountText"));
            // The cost is count times rate over 10,000, rounded up: a count of 2,675 at a rate of
            // 10,001 costs 2,675.2675, paid as $2,676, which leaves $324.
            Assert.Equal(3000 - (long)Math.Ceiling(count * rate / 10000.0), Number(screen, "BankBalanceView"));
        }

        /// <summary>Serves the price JSON on a free loopback port and points the game's requests at it.</summary>
        private void Serve(string json)
        {
            _pricesJson = json;
            // Binding port 0 lets the OS choose a free port; the probe is then stopped so
            // HttpListener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _prices = new HttpListener();
            // HttpListener prefixes must end in a slash.
            _prices.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _prices.Start();
            // Runs in the background so the test thread can keep playing; each request gets the
            // JSON as it stands at that moment.
            Task.Run(async () =>
            {
                while (_prices.IsListening)
                {
                    HttpListenerContext context = await _prices.GetContextAsync();
                    byte[] body = Encoding.UTF8.GetBytes(_pricesJson);
                    await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
                    // Closing the response ends the reply, so the game's request completes.
                    context.Response.Close();
                }
            });
            // Overrides the closed-port address that Game's constructor set.
            Environment.SetEnvironmentVariable("WEB_REQUEST_BASE_URL", "http://127.0.0.1:" + port);
        }

        /// <summary>Runs game time in small steps, giving the web request real time, until the screen shows what is awaited.</summary>
        private string PlayUntil(Func<string, bool> done)
        {
            string screen = Host.Screen();
            // At most 100 steps of 30 ms real sleep and 0.1 game seconds each: about 3 seconds of
            // sleep and 10 game seconds.
            for (int i = 0; i < 100 && !done(screen); i++)
            {
                Thread.Sleep(30);
                screen = Play("wait 0.1");
            }
            // Passes the last screen as the failure message.
            Assert.True(done(screen), screen);
            return screen;
        }

        /// <summary>The number on the line whose path ends with the given one, in its smallest unit ("$7,113" is 7113, "0.2675 BTC" is 2675).</summary>
        private static long Number(string screen, string path)
        {
            // Single fails if no line or several lines match, so each path must be unique on the
            // screen; this is why tests include clone indices.
            string line = screen.Split('\n').Single(l => l.Contains(path + ": "));
            // Keeps only digits and minus signs: "-$23" becomes -23 and "$3,153" becomes 3153; a
            // value with no digits throws.
            return long.Parse(new string(line.Substring(line.IndexOf(": ") + 2).Where(c => char.IsDigit(c) || c == '-').ToArray()));
        }

        private static string[] Rows(string screen)
        {
            // Returns the update-list values in screen order, which the tests expect to be newest
            // first.
            return screen.Split('\n').Where(l => l.Contains("ExchangeRateUpdateView(Clone)") && l.Contains("/_rateText: "))
                .Select(l => l.Substring(l.IndexOf(": ") + 2)).ToArray();
        }

        private static string Board(string screen)
        {
            // Matches _buyRateText and _sellRateText but not the lowercase _rateText, so update
            // rows and dialog rates are left out.
            return string.Join("\n", screen.Split('\n').Where(l => l.Contains("RateText: ")));
        }

        public new void Dispose()
        {
            // Closes the price listener before Game deletes the data folder.
            _prices?.Close();
            base.Dispose();
        }
    }
}
