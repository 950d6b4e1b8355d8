/*
 * Reads and saves farms through BitcoinStaticContainer.BitcoinDataHelper, and works out prices,
 * daily income and unlock state from the FarmTypeItem.Items table. Farms are grouped by matching
 * their ids against slot states (working) and flea market products (listed). The filtered lists
 * are deferred LINQ queries that run when they are enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;

namespace Branovia.BitcoinDealer.App.Inventory
{
    public static class InventoryUtils
    {
        public static IEnumerable<InventoryFarm> GetAllFarms()
        {
            return BitcoinStaticContainer.BitcoinDataHelper.GetFarms();
        }
        
        /// <summary>
        /// Leaves out only farms on the flea market, so farms in slots are kept. The id projection
        /// is not turned into a list, so each Contains runs it again.
        /// </summary>
        public static IEnumerable<InventoryFarm> GetInventoryFarms()
        {
            IEnumerable<int> usedFarmIds = BitcoinStaticContainer.BitcoinDataHelper.GetFleaMarketProducts().Select(product => product.GetFarmId());
            return BitcoinStaticContainer.BitcoinDataHelper.GetFarms().Where(farm => !usedFarmIds.Contains(farm.Id));
        }

        public static IEnumerable<InventoryFarm> GetFreeFarms()
        {
            // Slot ids are copied to a list when the method is called, so flea market ids can be
            // added to it. A farm is free only when it is in neither set.
            var usedFarmIds = BitcoinStaticContainer.BitcoinDataHelper.GetSlotStates().Select(state => state.GetFarmId()).ToList();
            usedFarmIds.AddRange(BitcoinStaticContainer.BitcoinDataHelper.GetFleaMarketProducts().Select(product => product.GetFarmId()));

            return BitcoinStaticContainer.BitcoinDataHelper.GetFarms().Where(farm => !usedFarmIds.Contains(farm.Id));
        }
        
        public static IEnumerable<InventoryFarm> GetWorkingFarms()
        {
            var usedFarmIds = BitcoinStaticContainer.BitcoinDataHelper.GetSlotStates().Select(state => state.GetFarmId()).ToList();

            return BitcoinStaticContainer.BitcoinDataHelper.GetFarms().Where(farm => usedFarmIds.Contains(farm.Id));
        }
        
        public static InventoryFarm GetFarm(int id)
        {
            return BitcoinStaticContainer.BitcoinDataHelper.GetFarm(id);
        }

        public static void AddFarm(InventoryFarm farm)
        {
            SaveFarm(farm);
        }

        public static void SaveFarm(InventoryFarm farm)
        {
            BitcoinStaticContainer.BitcoinDataHelper.Save(farm);
        }

        public static void DeleteFarm(InventoryFarm farm)
        {
            BitcoinStaticContainer.BitcoinDataHelper.Delete(farm);
        }

        /// <summary>
        /// Averages one day of mining over the type's currencies. 24*60*60*10000000.0 is one day in
        /// 100-nanosecond ticks. If Duration is in those ticks, the division gives cycles per day:
        /// a one-hour Duration of 36,000,000,000 gives 24. The result is truncated to long, and an
        /// empty CurrencyData makes Average throw.
        /// </summary>
        public static long GetApproximateMinePerDay(FarmTypeItem item)
        {
            return (long) item.CurrencyData.Average(data => CurrencyUtils.GetMoneyForCurrency(data.Currency,BitcoinStaticContainer.GameOptions.GetCurrentRealRate(data.Currency),24 * 60 * 60 * 10000000.0 / data.Duration.Value));
        }
        
        /// <summary>
        /// Half of what was paid for this farm, using integer division: 1001 gives 500.
        /// </summary>
        public static long GetSellPrice(InventoryFarm farm)
        {
            return farm.Price / 2;
        }
        
        /// <summary>
        /// Uses the type's catalogue price, not farm.Price: a price of 3000 gives 1500.
        /// </summary>
        public static long GetRepairPrice(InventoryFarm farm)
        {
            return (long)(FarmTypeItem.Items[farm.FarmType].Price.Value * 0.5f);
        }
        
        public static long GetFarmRepairWorkingTime(InventoryFarm farm)
        {
            return FarmTypeItem.Items[farm.FarmType].WorkingTime.Value;
        }

        /// <summary>
        /// A type is unlocked if it is outside NormalFarmTypes, if it is Type1 to Type3, or if
        /// farmed money is strictly above its price. With a price of 5000, farmed money of 5000
        /// stays locked and 5001 unlocks.
        /// </summary>
        public static bool IsFarmUnlocked(FarmType farmType)
        {
            return !FarmTypeItem.NormalFarmTypes.Contains(farmType)
                || farmType == FarmType.Type1
                || farmType == FarmType.Type2
                || farmType == FarmType.Type3
                || FarmUtils.GetFarmedMoneyCount() > FarmTypeItem.Items[farmType].Price.Value;
        }
    }
}
