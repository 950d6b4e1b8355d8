/*
 * Holds a fixed, read-only catalogue of farm kinds keyed by FarmType. Each entry has a name key,
 * power figure, price, working time and the currencies it can mine. For each currency,
 * CurrencyDurationData turns a per-day yield into the number of ticks needed to mine one smallest
 * unit, using that currency's FractionValue from CurrencyItem.Items. GetDuration reads that figure
 * for one currency and shortens it when premium purchases are held, and GetScaledDuration also
 * divides it by AppConstants.TimeScale. NormalFarmTypes lists the non-premium kinds apart from the
 * catalogue.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.PremShop;
using Branovia.BitcoinDealer.Library.Data;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Farming
{
	public class FarmTypeItem
	{
		/// <summary>
		/// One mineable currency of a farm kind, with the time it takes to produce one smallest
		/// unit of it.
		/// </summary>
		public class CurrencyDurationData
		{
			public CurrencyDurationData(Currency currency, double perDayFloatReal)
			{
				Currency = currency;
				// perDayFloatReal is a yield in whole coins per day. Multiplying by 10 to the
				// FractionValue gives smallest units per day, and dividing a day's ticks by that
				// gives ticks per unit. For example, if FractionValue were 8, a yield of 0.011
				// becomes 1,100,000 units per day, and 864,000,000,000 / 1,100,000 truncates to
				// 785,454 ticks per unit. A higher yield therefore gives a shorter Duration.
				Duration = new ObusfactedLong((long)(TimeSpan.TicksPerDay / (perDayFloatReal * Mathf.Pow(10f, CurrencyItem.Items[currency].FractionValue))));
			}

			public Currency Currency { get; }

			public ObusfactedLong Duration { get; }
		}

		/// <summary>
		/// FarmType.None maps to null, so a lookup with None succeeds but returns no item, and
		/// callers must check for null. The premium kinds have a price of 0 and a working time far
		/// larger than the normal kinds.
		/// </summary>
		public static readonly IReadOnlyDictionary<FarmType, FarmTypeItem> Items = new ReadOnlyDictionary<FarmType, FarmTypeItem>(new Dictionary<FarmType, FarmTypeItem>
		{
			{
				FarmType.None,
				null
			},
			{
				FarmType.Type1,
				new FarmTypeItem(FarmType.Type1, "FarmType_type_1_name", new ObusfactedLong(810000000L), new ObusfactedLong(2000L), new ObusfactedLong(181440000000000L), new CurrencyDurationData[1]
				{
					new CurrencyDurationData(Currency.Dash, 0.011)
				})
			},
			{
				FarmType.Type2,
				new FarmTypeItem(FarmType.Type2, "FarmType_type_2_name", new ObusfactedLong(900000000L), new ObusfactedLong(2250L), new ObusfactedLong(181440000000000L), new CurrencyDurationData(Currency.Bitcoin, 0.00083), new CurrencyDurationData(Currency.Litecoin, 0.051))
			},
			{
				FarmType.Type3,
				new FarmTypeItem(FarmType.Type3, "FarmType_type_3_name", new ObusfactedLong(850000000L), new ObusfactedLong(2650L), new ObusfactedLong(181440000000000L), new CurrencyDurationData(Currency.Ethereum, 0.0094), new CurrencyDurationData(Currency.Monero, 0.037))
			},
			{
				FarmType.Type4,
				new FarmTypeItem(FarmType.Type4, "FarmType_type_4_name", new ObusfactedLong(1050000000L), new ObusfactedLong(3100L), new ObusfactedLong(181440000000000L), new CurrencyDurationData(Currency.Ethereum, 0.0111), new CurrencyDurationData(Currency.Dash, 0.017))
			},
			{
				FarmType.Type5,
				new FarmTypeItem(FarmType.Type5, "FarmType_type_5_name", new ObusfactedLong(800000000L), new ObusfactedLong(3600L), new ObusfactedLong(181440000000000L), new CurrencyDurationData(Currency.Bitcoin, 0.00138), new CurrencyDurationData(Currency.Litecoin, 0.084), new CurrencyDurationData(Currency.Monero, 0.051))
			},
			{
				FarmType.Type6,
				new FarmTypeItem(FarmType.Type6, "FarmType_type_6_name", new ObusfactedLong(1050000000L), new ObusfactedLong(4200L), new ObusfactedLong(181440000000000L), new CurrencyDurationData(Currency.Ethereum, 0.0154), new CurrencyDurationData(Currency.Monero, 0.06))
			},
			{
				FarmType.Type7,
				new FarmTypeItem(FarmType.Type7, "FarmType_type_7_name", new ObusfactedLong(800000000L), new ObusfactedLong(4900L), new ObusfactedLong(181440000000000L), new CurrencyDurationData(Currency.Bitcoin, 0.00191))
			},
			{
				FarmType.Type8,
				new FarmTypeItem(FarmType.Type8, "FarmType_type_8_name", new ObusfactedLong(800000000L), new ObusfactedLong(5800L), new ObusfactedLong(181440000000000L), new CurrencyDurationData(Currency.Dash, 0.033), new CurrencyDurationData(Currency.Litecoin, 0.14))
			},
			{
				FarmType.Type9,
				new FarmTypeItem(FarmType.Type9, "FarmType_type_9_name", new ObusfactedLong(1050000000L), new ObusfactedLong(7300L), new ObusfactedLong(181440000000000L), new CurrencyDurationData(Currency.Ethereum, 0.0277))
			},
			{
				FarmType.Type10,
				new FarmTypeItem(FarmType.Type10, "FarmType_type_10_name", new ObusfactedLong(2000000000L), new ObusfactedLong(9000L), new ObusfactedLong(181440000000000L), new CurrencyDurationData(Currency.Bitcoin, 0.00385), new CurrencyDurationData(Currency.Dash, 0.056), new CurrencyDurationData(Currency.Monero, 0.143))
			},
			{
				FarmType.Type11,
				new FarmTypeItem(FarmType.Type11, "FarmType_type_11_name", new ObusfactedLong(630000000L), new ObusfactedLong(11000L), new ObusfactedLong(181440000000000L), new CurrencyDurationData(Currency.Litecoin, 0.279))
			},
			{
				FarmType.Type12,
				new FarmTypeItem(FarmType.Type12, "FarmType_type_12_name", new ObusfactedLong(750000000L), new ObusfactedLong(14000L), new ObusfactedLong(181440000000000L), new CurrencyDurationData(Currency.Bitcoin, 0.00589), new CurrencyDurationData(Currency.Monero, 0.219))
			},
			{
				FarmType.Type13,
				new FarmTypeItem(FarmType.Type13, "FarmType_type_13_name", new ObusfactedLong(410000000L), new ObusfactedLong(17500L), new ObusfactedLong(181440000000000L), new CurrencyDurationData(Currency.Ethereum, 0.071), new CurrencyDurationData(Currency.Litecoin, 0.457), new CurrencyDurationData(Currency.Dash, 0.109))
			},
			{
				FarmType.PremType1,
				new FarmTypeItem(FarmType.PremType1, "FarmType_prem_type_1_name", new ObusfactedLong(600000000L), new ObusfactedLong(0L), new ObusfactedLong(1814400000000000000L), new CurrencyDurationData(Currency.Bitcoin, 0.00997), new CurrencyDurationData(Currency.Ethereum, 0.095), new CurrencyDurationData(Currency.Litecoin, 0.61), new CurrencyDurationData(Currency.Dash, 0.145), new CurrencyDurationData(Currency.Monero, 0.37))
			},
			{
				FarmType.PremType2,
				new FarmTypeItem(FarmType.PremType2, "FarmType_prem_type_2_name", new ObusfactedLong(500000000L), new ObusfactedLong(0L), new ObusfactedLong(1814400000000000000L), new CurrencyDurationData(Currency.Bitcoin, 0.01496), new CurrencyDurationData(Currency.Ethereum, 0.142), new CurrencyDurationData(Currency.Litecoin, 0.915), new CurrencyDurationData(Currency.Dash, 0.217), new CurrencyDurationData(Currency.Monero, 0.556))
			},
			{
				FarmType.PremType3,
				new FarmTypeItem(FarmType.PremType3, "FarmType_prem_type_3_name", new ObusfactedLong(400000000L), new ObusfactedLong(0L), new ObusfactedLong(1814400000000000000L), new CurrencyDurationData(Currency.Bitcoin, 0.01994), new CurrencyDurationData(Currency.Ethereum, 0.189), new CurrencyDurationData(Currency.Litecoin, 1.22), new CurrencyDurationData(Currency.Dash, 0.29), new CurrencyDurationData(Currency.Monero, 0.74))
			}
		});

		/// <summary>
		/// Only Type1 to Type13, in order; None and the premium kinds are left out.
		/// </summary>
		public static readonly IReadOnlyList<FarmType> NormalFarmTypes = new List<FarmType>
		{
			FarmType.Type1,
			FarmType.Type2,
			FarmType.Type3,
			FarmType.Type4,
			FarmType.Type5,
			FarmType.Type6,
			FarmType.Type7,
			FarmType.Type8,
			FarmType.Type9,
			FarmType.Type10,
			FarmType.Type11,
			FarmType.Type12,
			FarmType.Type13
		}.AsReadOnly();

		/// <summary>
		/// The order of currencyData matters: FarmUtils.SetSlotFarm uses the first entry as the
		/// default currency of a newly placed farm.
		/// </summary>
		public FarmTypeItem(FarmType type, string nameKey, ObusfactedLong powerConsumptionMicroW, ObusfactedLong price, ObusfactedLong workingTime, params CurrencyDurationData[] currencyData)
		{
			Type = type;
			NameKey = nameKey;
			PowerConsumptionMicroW = powerConsumptionMicroW;
			Price = price;
			WorkingTime = workingTime;
			CurrencyData = currencyData;
		}

		public FarmType Type { get; }

		public string NameKey { get; }

		public ObusfactedLong PowerConsumptionMicroW { get; }

		public ObusfactedLong Price { get; }

		public ObusfactedLong WorkingTime { get; }

		/// <summary>
		/// Every kind in Items lists at least one entry, so First() on it succeeds for those kinds.
		/// </summary>
		public IReadOnlyList<CurrencyDurationData> CurrencyData { get; }

		/// <summary>
		/// Returns ticks per smallest unit for the given currency, adjusted for premium purchases.
		/// First throws InvalidOperationException when the farm kind does not list the currency, so
		/// callers should pass one of its CurrencyData entries.
		/// </summary>
		public long GetDuration(Currency currency)
		{
			long num = CurrencyData.First((CurrencyDurationData data) => data.Currency == currency).Duration.Value;
			// The two bonuses stack: with both purchases a duration of 900 becomes 450 after the
			// Vip halving and 300 after the Prem division, one third of the base. Integer division
			// and the cast truncate, so each step rounds down.
			if (BitcoinStaticContainer.PremFeaturesState.HasPurchase(PremPurchase.Vip))
			{
				num /= 2;
			}
			if (BitcoinStaticContainer.PremFeaturesState.HasPurchase(PremPurchase.Prem))
			{
				num = (long)((double)num / 1.5);
			}
			return num;
		}

		/// <summary>
		/// Integer division truncates the result, which reaches 0 when the duration is smaller than
		/// AppConstants.TimeScale.
		/// </summary>
		public long GetScaledDuration(Currency currency)
		{
			return GetDuration(currency) / AppConstants.TimeScale;
		}
	}
}
