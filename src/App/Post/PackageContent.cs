/*
 * Holds what an opened package gives: an optional farm and an amount of one currency.
 * PackageContentDialog shows the farm when Farm is non-null and the currency when the count is
 * above zero.
 */
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;

namespace Branovia.BitcoinDealer.App.Post
{
	public class PackageContent
	{
		private InventoryFarm _farm;
		private Currency _currency;
		private long _currencyCount;

		public PackageContent(InventoryFarm farm, Currency currency, long currencyCount)
		{
			_farm = farm;
			_currency = currency;
			_currencyCount = currencyCount;
		}
		
		public InventoryFarm Farm
		{
			get { return _farm; }
		}

		public Currency Currency
		{
			get { return _currency; }
		}

		public long CurrencyCount
		{
			get { return _currencyCount; }
		}
	}
}
