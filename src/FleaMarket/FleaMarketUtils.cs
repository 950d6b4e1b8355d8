/*
 * Pricing and timing for putting an inventory farm on the flea market.
 */
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using UnityEngine;

namespace Branovia.BitcoinDealer.FleaMarket
{
    public static class FleaMarketUtils
    {
        public static long GetStartPrice(InventoryFarm farm)
        {
            FarmTypeItem farmTypeItem = FarmTypeItem.Items[farm.FarmType];
            long price = farmTypeItem.Price.Value;
            long workingTime = farmTypeItem.WorkingTime.Value;
            // A quarter of the farm type's price, scaled by remaining working time: price 1000,
            // working time 100 and 40 left gives 100.
            return (long)((double)price * farm.GetWorkingTimeLeft() / workingTime * 0.25);
        }

        public static long GetDuration(InventoryFarm farm)
        {
            return System.TimeSpan.TicksPerHour;
        }
    }
}
