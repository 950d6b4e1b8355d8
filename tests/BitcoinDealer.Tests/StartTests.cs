/*
 * Xunit tests covering first start, moving between places, tutorial hints, the rate prompt, saved
 * state and map decorations. Each class derives from Game and drives it with Start, whose returned
 * screen text is checked, and Play, which runs "click path" and "wait seconds" commands and
 * returns the resulting screen. Assertions mostly match "path: text" lines in that screen; a few
 * read static game state, Unity objects or the SQLite file directly. Calling Start again within a
 * test is used as a relaunch over the same saved data, which is how persistence is checked.
 */
using System;
using System.IO;
using System.Linq;
using BitcoinDealer.Player;
using Branovia.BitcoinDealer.App;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.Map;
using Branovia.BitcoinDealer.App.Tasks;
using Branovia.BitcoinDealer.FleaMarket;
using Branovia.BitcoinDealer.Library.View;
using Microsoft.Data.Sqlite;
using UnityEngine;
using Xunit;

namespace BitcoinDealer.Tests
{
    public class StartTests : Game
    {
        [Fact]
        public void FirstStartGrantsStartMoneyOnceAndShowsFirstHint()
        {
            string screen = Start();
            Assert.Contains("location: Home", screen);
            Assert.Contains("_moneyText: $10,000", screen);
            Assert.Contains("TextTask(Clone)/_text:", screen);

            // A second start grants nothing more.
            Assert.Contains("_moneyText: $10,000", Start());
        }
    }

    public class MoveTests : Game
    {
        [Fact]
        public void MapButtonsSelectThenGoAndPcPowerLeadsHome()
        {
            Start();
            // The first click on a map building only selects it and the location stays Map; the
            // second click on the same building goes there.
            Assert.Contains("location: Map", Play("click _mapButton", "click Map/Shop"));
            string shop = Play("click Map/Shop");
            Assert.Contains("location: Shop", shop);
            // Leaving the map removes its objects: no line starts with "Map/", and no MapScene
            // object is left in the scene.
            Assert.DoesNotContain("\nMap/", shop);
            Assert.Null(UnityEngine.Object.FindObjectOfType<MapScene>());

            // The same select-then-go pattern applies to the stock exchange and home; arriving
            // home also drops the exchange's lines.
            Assert.Contains("location: StockExchange", Play("click _mapButton", "click Map/StockExchange", "click Map/StockExchange"));
            string home = Play("click _mapButton", "click Map/Home", "click Map/Home");
            Assert.Contains("location: Home", home);
            Assert.DoesNotContain("\nStockExchange/", home);

            Assert.Contains("location: Comp", Play("click _pcButton"));
            // _powerButtons0 on the computer screen returns home and removes the computer's
            // objects.
            string back = Play("click _powerButtons0");
            Assert.Contains("location: Home", back);
            Assert.DoesNotContain("\nComp/", back);
        }
    }

    public class TutorialTests : Game
    {
        /// <summary>
        /// Clicks the action button count times in one Play and returns only the final screen; the
        /// tutorial tests use it to step through text hints.
        /// </summary>
        private string ClickActions(int count)
        {
            return Play(Enumerable.Repeat("click _actionButton", count).ToArray());
        }

        [Fact]
        public void HintsAdvanceInTaskOrderAcrossLocationsRewardAndSurviveRestart()
        {
            Start();
            // Five action clicks pass the opening home hints and reach the click hint that points
            // to the map.
            string screen = ClickActions(5);
            Assert.Contains("Home/TaskParent/ClickTask(Clone)/_text: Go to the map", screen);
            // At this click hint, one action click moves to the map and shows the map's first text
            // hint.
            screen = ClickActions(1);
            Assert.Contains("Map/TaskParent/TextTask(Clone)/_text: This is the city map.", screen);
            // Twenty-three more clicks go through the map hints and on to the shop, reaching its
            // farm-buying step.
            screen = ClickActions(23);
            Assert.Contains("Shop/TaskParent/TextTask(Clone)/_text: Buy two farms to start mining. Reward: $500", screen);

            // Two farms for $2,000 and $2,250, then the step's $500.
            screen = Play("click Top4", "click _buyButton", "click Bot2", "click _buyButton", "wait 3");
            // The start $10,000 minus $4,250 for the two farms, plus the $500 reward, gives
            // $6,250.
            Assert.Contains("_moneyText: $6,250", screen);
            Assert.Contains("ClickTask(Clone)/_text: Go home", screen);

            // The next step (declared among the home steps, numbered after the shop's) shows after a restart.
            screen = Start();
            Assert.Contains("_moneyText: $6,250", screen);
            Assert.Contains("Home/TaskParent/ClickTask(Clone)/_text: Open the inventory to see your farms.", screen);
        }

        [Fact]
        public void SkipCompletesEveryTask()
        {
            Start();
            string screen = Play("click _skipButton");
            // Skip marks every task in TaskItem.Items complete and removes the hint views. It
            // grants no step rewards, since money stays at $10,000, and a relaunch shows no hints
            // either.
            Assert.All(TaskItem.Items.Keys, task => Assert.True(TaskUtils.IsTaskCompleted(task), task.ToString()));
            Assert.DoesNotContain("TaskParent/", screen);
            Assert.Contains("_moneyText: $10,000", screen);
            Assert.DoesNotContain("TaskParent/", Start());
        }

        [Fact]
        public void GoToHintsLeadFromShopOverMapAndHomeToComp()
        {
            Start();
            // The step after the last home step is the computer's first.
            TaskUtils.SetTaskCompleted(Task.HomeApplyFarmsSlot2, true);
            Start();
            // From the shop, the hint pointing to the computer is shown first. Each action click
            // then moves one place, through the map and home, until the computer's first text hint
            // appears.
            Assert.Contains("Shop/TaskParent/ClickTask(Clone)/_text: Go to the computer",
                Play("click _mapButton", "click Map/Shop", "click Map/Shop"));
            Assert.Contains("Map/TaskParent/ClickTask(Clone)/_text: Go to the computer", ClickActions(1));
            Assert.Contains("Home/TaskParent/ClickTask(Clone)/_text: Go to the computer", ClickActions(1));
            Assert.Contains("Comp/TaskParent/TextTask(Clone)/_text: Your computer:", ClickActions(1));
        }
    }

    public class RateRequestTests : Game
    {
        [Fact]
        public void EveryTenthStartAfterTutorialAsksUntilYes()
        {
            // No rate prompt appears while the tutorial is unfinished.
            Assert.DoesNotContain("_rateDialog", Start());
            Play("click _skipButton");
            // Eleven relaunches after the skip: the first and the eleventh ask and the nine
            // between do not, so the prompt comes on every tenth start counted from the first one.
            bool[] asked = Enumerable.Range(0, 11).Select(i => Start().Contains("_rateDialog")).ToArray();
            Assert.Equal(new[] { true, false, false, false, false, false, false, false, false, false, true }, asked);

            // The console is captured to see the "OpenURL:" line printed by the positive answer,
            // then restored even if the click fails.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Play("click _rateDialog(Clone)/_positiveButton");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=YOUR_PACKAGE_NAME", output.ToString());
            // After a yes, none of eleven further starts asks again.
            Assert.DoesNotContain(true, Enumerable.Range(0, 11).Select(i => Start().Contains("_rateDialog")));
        }
    }

    public class SavedStateTests : Game
    {
        [Fact]
        public void PlayQuitStartKeepsTheState()
        {
            Start();
            Play("click _skipButton", "click _mapButton", "click Map/Shop", "click Map/Shop", "click Top4", "click _buyButton",
                "click _mapButton", "click Map/Home", "click Map/Home", "click Home1/_buttonSetup", "click _selectButton", "wait 3");
            string screen = Start();
            Assert.Contains("_moneyText: $8,000", screen);
            Assert.DoesNotContain("TaskParent/", screen);
            Assert.Contains("Home/Home1/_wireObject", screen);
            // The slot's farm is the one bought, still selected for it.
            screen = Play("click Home1/_buttonSetup");
            Assert.Contains("SelectInventoryView(Clone)/_nameText: Old Graphics Card", screen);
            Assert.Contains("SelectInventoryView(Clone)/_deselectButton", screen);
        }

        [Fact]
        public void TamperedValueIsResetByItsHashCheck()
        {
            Start();
            EngineHost.Reset();
            using (SqliteConnection db = new SqliteConnection("Data Source=" + Path.Combine(DataPath, "data.db")))
            {
                db.Open();
                SqliteCommand update = db.CreateCommand();
                // Overwrites the stored dollar count directly in the database file, leaving its
                // hash as it was.
                update.CommandText = "UPDATE HashedLong SET Value = $value WHERE PrefName = $name";
                update.Parameters.AddWithValue("$value", 99999);
                update.Parameters.AddWithValue("$name", "CurrencyItem_count_Dollar");
                // Exactly one row must change, which proves a row with that pref name exists.
                Assert.Equal(1, update.ExecuteNonQuery());
            }
            // Clearing the pools drops pooled connections, so the game's next start opens the file
            // without sharing this one.
            SqliteConnection.ClearAllPools();

            // The start money is granted once only, so the reset value stays.
            Assert.Contains("_moneyText: $0", Start());
        }

        [Fact]
        public void TamperedRowValuesAreResetAndSavedWithTheirHashes()
        {
            Start();
            // Sets up a single bought farm and a single flea-market listing made from it, so both
            // queries below can use Single.
            Play("click _skipButton", "click _mapButton", "click Map/Shop", "click Map/Shop", "click Top4", "click _buyButton",
                "click _mapButton", "click Map/Home", "click Map/Home", "click _pcButton", "click _fleaMarketButton",
                "click _addButton", "click _selectButton", "click _yesButton");
            // Ticks are taken before the repair, so the re-stamped times can be range-checked
            // against it.
            long before = DateTime.UtcNow.Ticks;
            // Edited in the database without their hashes.
            InventoryUtils.GetAllFarms().Single().Price = 12345;
            FleaMarketProduct product = BitcoinStaticContainer.BitcoinDataHelper.GetFleaMarketProducts().Single();
            product.StartTime = 1;
            product.PriceUpdateTime = 1;
            // The hash-checked getters throw SystemException once a value no longer matches its
            // stored hash.
            Assert.Throws<SystemException>(() => InventoryUtils.GetAllFarms().Single().GetPrice());
            Assert.Throws<SystemException>(() => product.GetStartTime());
            Assert.Throws<SystemException>(() => product.GetPriceUpdateTime());

            Start();
            // On the next start, the tampered price is reset to 0, and both flea-market times are
            // re-stamped to a current tick between before and now.
            Assert.Equal(0, InventoryUtils.GetAllFarms().Single().GetPrice());
            product = BitcoinStaticContainer.BitcoinDataHelper.GetFleaMarketProducts().Single();
            Assert.InRange(product.GetStartTime(), before, DateTime.UtcNow.Ticks);
            Assert.InRange(product.GetPriceUpdateTime(), before, DateTime.UtcNow.Ticks);
        }
    }

    public class MapDecorationTests : Game
    {
        [Fact]
        public void CarsMoveAlongTheirPaths()
        {
            Start();
            Play("click _mapButton");
            GameMovingObjectZ[] cars = UnityEngine.Object.FindObjectsOfType<GameMovingObjectZ>();
            // Three cars are expected on the map, and each must move on its own.
            Assert.Equal(3, cars.Length);
            // The y positions of the four tracks; a car's index in this array sets its depth.
            float[] trackYs = { -2.55f, -2.78f, -2.98f, -3.23f };
            float[] progress = new float[cars.Length];
            int[] moves = new int[cars.Length];
            for (int second = 0; second < 20; second++)
            {
                Play("wait 1");
                for (int i = 0; i < cars.Length; i++)
                {
                    Vector3 now = cars[i].transform.position;
                    // Exact float matching is used, so a car whose y is not exactly one of the
                    // track values is skipped for that second.
                    int track = Array.IndexOf(trackYs, now.y);
                    if (track < 0)
                    {
                        continue; // not yet let onto a track
                    }
                    // From its side's edge (x = -10 facing right, 10 facing left) to the other, at its track's depth.
                    float facing = cars[i].transform.localScale.x;
                    // With facing 1 and Progress 0.5, x is -10 + 10 = 0; with facing -1 and
                    // Progress 0, x is 10.
                    Assert.Equal(-10f * facing + 20f * facing * cars[i].Progress, now.x, 3);
                    // A car on track index 2 (y = -2.98) gives z = -3 / 10 = -0.3.
                    Assert.Equal(-(track + 1) / 10f, now.z, 4);
                    if (cars[i].Progress != progress[i])
                    {
                        moves[i]++;
                    }
                    progress[i] = cars[i].Progress;
                }
            }
            // Each car must have moved in at least five of the twenty seconds.
            Assert.All(moves, count => Assert.True(count >= 5));

            // The screen shows each car where it is.
            string[] before = CarLines(Host.Screen());
            Assert.Equal(3, before.Length);
            // A second later at least one car line on the screen differs, so the screen text
            // follows the cars' positions.
            Assert.NotEqual(before, CarLines(Play("wait 1")));
        }

        private static string[] CarLines(string screen)
        {
            // Keeps only screen lines for cars under the map's cars controller.
            return screen.Split('\n').Where(line => line.StartsWith("Map/CarsController/Car")).ToArray();
        }

        [Fact]
        public void SelectedMapButtonChangesState()
        {
            Start();
            // The screen text shows each map button's animator State integer; the enum checks
            // below read the same value from the Animator.
            Assert.Contains("Map/Shop State=3\n", Play("click _mapButton", "click Map/Shop"));
            Assert.Equal((int)StateMapButtonAnim.State.Selected, State("Map/Shop"));
            Assert.Equal((int)StateMapButtonAnim.State.NotSelected, State("Map/Home"));
            Assert.Equal((int)StateMapButtonAnim.State.NotSelected, State("Map/StockExchange"));

            // Clicking Home selects it and changes Shop's State in the screen text, so only one
            // button is selected at a time.
            Assert.Contains("Map/Shop State=1\n", Play("click Map/Home"));
            Assert.Equal((int)StateMapButtonAnim.State.Selected, State("Map/Home"));
            Assert.Equal((int)StateMapButtonAnim.State.NotSelected, State("Map/Shop"));
        }

        private static int State(string path)
        {
            // Reads the "State" integer parameter of the Animator on the object at path.
            return Host.Find(path).GetComponent<Animator>().GetInteger("State");
        }
    }
}
