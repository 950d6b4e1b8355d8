/*
 * Reads and changes saved currency counts and a separate bank balance, each a long under its own
 * DataHelper key, and converts between currency units and money. Positive currency additions
 * notify FarmUtils, while bank changes notify nothing. Bank trades check the balance or held count
 * first and change nothing when it falls short.
 */
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Utils;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Currencies
{
	public static class CurrencyUtils
	{
	    private const string BankAccountPref = "CurrencyUtils_bank_account";

	    public static long GetCurrencyCount(Currency currency)
	    {
		    return GetCurrencyCount(CurrencyItem.Items[currency]);
	    }

	    public static long GetCurrencyCount(CurrencyItem currencyItem)
	    {
	        return StaticContainer.DataHelper.GetLong(currencyItem.CountPrefKey);
	    }

	    public static long AddCurrencyCount(Currency currency, long count)
	    {
		    return AddCurrencyCount(CurrencyItem.Items[currency], count);
	    }

		public static long AddCurrencyCount(CurrencyItem currencyItem, long count)
		{
			var result = StaticContainer.DataHelper.AppendLong(currencyItem.CountPrefKey, count);
			// Only gains notify FarmUtils: dollars through OnMoneyAdded and other currencies
			// through OnMoneyCurrencyAdded. Spending notifies neither.
			if (count > 0)
			{
				if (currencyItem.Type == Currency.Dollar)
					FarmUtils.OnMoneyAdded();
				else
					FarmUtils.OnMoneyCurrencyAdded();
		    }
			return result;
		}

	    public static long GetMoneyCount()
	    {
		    return GetCurrencyCount(Currency.Dollar);
	    }

	    public static long AddMoneyCount(long count)
	    {
		    return AddCurrencyCount(Currency.Dollar, count);
	    }

        public static long GetBankMoneyCount()
	    {
	        return StaticContainer.DataHelper.GetLong(BankAccountPref);
	    }

	    public static long AddBankMoneyCount(long count)
	    {
	        return StaticContainer.DataHelper.AppendLong(BankAccountPref, count);
        }

	    public static bool BuyCurrencyByBank(Currency currency, long rate, long count)
	    {
	        var moneyToCurrency = GetMoneyForCurrency(currency, count, rate);
	        // Nothing is changed when the bank holds less than the cost.
	        if (moneyToCurrency <= GetBankMoneyCount())
	        {
                AddCurrencyCount(currency, count);
	            AddBankMoneyCount(-moneyToCurrency);
	            return true;
	        }
	        return false;
	    }

        public static bool SellCurrencyByBank(Currency currency, long rate, long count)
        {
            // Selling needs at least count units held; otherwise it returns false with no change.
            if (count <= GetCurrencyCount(currency))
            {
                AddCurrencyCount(currency, -count);
                AddBankMoneyCount(GetMoneyForCurrency(currency, rate, count));
                return true;
            }
            return false;
        }

        public static long GetMoneyForCurrency(Currency currency, long rate, double currencyCount)
	    {
	        // Rounds up. Example: Bitcoin (FractionValue 4), 12345 units at rate 3 gives 37035 /
	        // 10000 = 3.7035, so 4.
	        return MathA.Ceil(currencyCount * rate / Mathf.Pow(10f, CurrencyItem.Items[currency].FractionValue));
	    }
        public static long GetCurrencyForMoney(Currency currency, long rate, long moneyCount)
        {
            // Rounds down. Example: Bitcoin, 4 money at rate 3 gives 4 / 3 × 10000 = 13333.33, so
            // 13333 units.
            return MathA.Floor(moneyCount / (double)rate * Mathf.Pow(10f, CurrencyItem.Items[currency].FractionValue));
        }
    }
}
