/*
 * Implements the stats dialog's callback by passing each action straight to FarmUtils.
 */
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using System;

namespace Branovia.BitcoinDealer.App.Stats
{
    public class StaticStatsCallback : StatsDialog.ICallback
    {
        public void SetFarmOn(InventoryFarm farm, bool on)
        {
            if (on)
            {
                // Starting passes the current UTC tick count as the farm's start time.
                FarmUtils.StartMine(farm, DateTime.UtcNow.Ticks);
            }
            else
            {
                FarmUtils.StopMine(farm);
            }
        }

        public void SetFarmCurrency(InventoryFarm farm, Currency currency)
        {
            FarmUtils.SetFarmCurrency(farm, currency);
        }
    }
}
