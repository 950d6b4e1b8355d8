/*
 * Persists farm placement and mining state and decides which farm slots are open. A farm counts as
 * mining while its start time is non-zero. Placing it or changing its currency restarts the clock
 * at the current UTC ticks, StopMine sets it back to 0, and each change is saved through
 * BitcoinDataHelper at once. Slots Home5 and Home6 open through flags that OnMoneyAdded and
 * OnMoneyCurrencyAdded set once their conditions hold, while Home7 to Home9 open by time since
 * first run.
 */
using System;
using System.Linq;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Tasks;

namespace Branovia.BitcoinDealer.App.Farming
{
	public static class FarmUtils
	{
		private const string FarmedMoneyCount = "FarmUtils_farmed_money_count";

		private const string FarmSlotUnlockPrefPrefix = "FarmUtils_farm_slot_unlocked_";

		/// <summary>
		/// A non-null newFarm gets the slot and a fresh start time, and if it has no currency yet
		/// it takes the first currency listed for its kind. A null newFarm empties the slot by
		/// setting id 0. In either case prevFarm is stopped afterwards.
		/// </summary>
		public static void SetSlotFarm(FarmSlotState slotState, InventoryFarm newFarm, InventoryFarm prevFarm)
		{
			if (newFarm != null)
			{
				slotState.SetFarmId(newFarm.Id);
				newFarm.SetStartTime(DateTime.UtcNow.Ticks);
				if (newFarm.Currency == Currency.None)
				{
					FarmTypeItem farmTypeItem = FarmTypeItem.Items[newFarm.FarmType];
					newFarm.SetCurrency(farmTypeItem.CurrencyData.First().Currency);
				}
				BitcoinStaticContainer.BitcoinDataHelper.Save(slotState);
				BitcoinStaticContainer.BitcoinDataHelper.Save(newFarm);
			}
			else
			{
				slotState.SetFarmId(0);
				BitcoinStaticContainer.BitcoinDataHelper.Save(slotState);
			}
			if (prevFarm != null)
			{
				StopMine(prevFarm);
			}
		}

		/// <summary>
		/// Restarting the start time means progress under the previous currency is not carried
		/// over.
		/// </summary>
		public static void SetFarmCurrency(InventoryFarm farm, Currency currency)
		{
			farm.SetCurrency(currency);
			farm.SetStartTime(DateTime.UtcNow.Ticks);
			BitcoinStaticContainer.BitcoinDataHelper.Save(farm);
		}

		public static void StartMine(InventoryFarm farm, long startTime)
		{
			farm.SetStartTime(startTime);
			BitcoinStaticContainer.BitcoinDataHelper.Save(farm);
		}

		public static void StopMine(InventoryFarm farm)
		{
			farm.SetStartTime(0L);
			BitcoinStaticContainer.BitcoinDataHelper.Save(farm);
		}

		public static long GetFarmedMoneyCount()
		{
			return BitcoinStaticContainer.BitcoinDataHelper.GetLong(FarmedMoneyCount);
		}

		public static void AddFarmedMoneyCount(long count)
		{
			BitcoinStaticContainer.BitcoinDataHelper.AppendLong(FarmedMoneyCount, count);
		}

		public static bool IsSlotUnlocked(FarmSlot slot)
		{
			// A first-run time of 0 is treated as now, so the elapsed time is 0 and the time-gated
			// slots stay locked.
			long firstRunTime = BitcoinStaticContainer.GetFirstRunTime();
			long ticks = DateTime.UtcNow.Ticks;
			if (firstRunTime == 0L)
			{
				firstRunTime = ticks;
			}
			switch (slot)
			{
			case FarmSlot.None:
			case FarmSlot.Home1:
			case FarmSlot.Home2:
			case FarmSlot.Home3:
			case FarmSlot.Home4:
				return true;
			case FarmSlot.Home5:
				// The key is the prefix followed by the enum name, matching the key written in
				// OnMoneyAdded.
				return BitcoinStaticContainer.BitcoinDataHelper.GetLong(FarmSlotUnlockPrefPrefix + FarmSlot.Home5) > 0;
			case FarmSlot.Home6:
				return BitcoinStaticContainer.BitcoinDataHelper.GetLong(FarmSlotUnlockPrefPrefix + FarmSlot.Home6) > 0;
			case FarmSlot.Home7:
				// Home7 needs strictly more than one day since first run; Home8 and Home9 use
				// larger fixed tick thresholds.
				return ticks - firstRunTime > TimeSpan.TicksPerDay;
			case FarmSlot.Home8:
				return ticks - firstRunTime > 2592000000000L;
			case FarmSlot.Home9:
				return ticks - firstRunTime > 6048000000000L;
			// Any FarmSlot value not listed above throws.
			default:
				throw new ArgumentOutOfRangeException("slot", slot, null);
			}
		}

		public static void OnMoneyAdded()
		{
			// Sets the Home5 flag only once. It needs both more than 15000 money and Task.Finish
			// completed, and nothing here clears the flag afterwards.
			if (BitcoinStaticContainer.BitcoinDataHelper.GetLong(FarmSlotUnlockPrefPrefix + FarmSlot.Home5) <= 0 && CurrencyUtils.GetMoneyCount() > 15000L && TaskUtils.IsTaskCompleted(Task.Finish))
			{
				BitcoinStaticContainer.BitcoinDataHelper.SetLong(FarmSlotUnlockPrefPrefix + FarmSlot.Home5, 1L);
			}
		}

		public static void OnMoneyCurrencyAdded()
		{
			if (BitcoinStaticContainer.BitcoinDataHelper.GetLong(FarmSlotUnlockPrefPrefix + FarmSlot.Home6) <= 0)
			{
				Currency[] currencies = new Currency[5]
				{
					Currency.Bitcoin,
					Currency.Ethereum,
					Currency.Litecoin,
					Currency.Dash,
					Currency.Monero
				};
				// Every one of the five currencies must have a count above 0 at the same time.
				if (currencies.All((Currency c) => CurrencyUtils.GetCurrencyCount(c) > 0))
				{
					BitcoinStaticContainer.BitcoinDataHelper.SetLong(FarmSlotUnlockPrefPrefix + FarmSlot.Home6, 1L);
				}
			}
		}
	}
}
