/*
 * Static catalogue of currencies. The static constructor maps each Currency value to its
 * localization keys and fraction digits, and separately lists the cryptocurrencies in display
 * order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Branovia.BitcoinDealer.App.Currencies
{
    public class CurrencyItem
    {
        private const string CountPrefPrefix = "CurrencyItem_count_";

        public static IReadOnlyDictionary<Currency, CurrencyItem> Items;
        public static IReadOnlyList<Currency> Cryptocurrencies;

        static CurrencyItem()
        {
            var items = new Dictionary<Currency, CurrencyItem>();
            // None is present with a null value, so a lookup by None succeeds but returns no item.
            items.Add(Currency.None, null);
            // The fourth argument is FractionValue. CurrencyUtils divides count × rate by
            // 10^FractionValue, so Bitcoin's 4 means a rate applies per 10,000 stored units.
            items.Add(Currency.Bitcoin, new CurrencyItem(Currency.Bitcoin, "bitcoin_name", "bitcoin_description", 4, "bitcoin_format"));
            items.Add(Currency.Ethereum, new CurrencyItem(Currency.Ethereum, "ethereum_name", "ethereum_description", 3, "ethereum_format"));
            items.Add(Currency.Litecoin, new CurrencyItem(Currency.Litecoin, "litecoin_name", "litecoin_description", 2, "litecoin_format"));
            items.Add(Currency.Dash, new CurrencyItem(Currency.Dash, "dash_name", "dash_description", 2, "dash_format"));
            items.Add(Currency.Monero, new CurrencyItem(Currency.Monero, "monero_name", "monero_description", 2, "monero_format"));
            items.Add(Currency.Dollar, new CurrencyItem(Currency.Dollar, "dollar_name", "dollar_description", 2, "dollar_format"));

            Items = new ReadOnlyDictionary<Currency, CurrencyItem>(items);

            // Dollar and None are left out, so lists built from this show only these five.
            var cryptocurrencies = new List<Currency>();
            cryptocurrencies.Add(Currency.Bitcoin);
            cryptocurrencies.Add(Currency.Ethereum);
            cryptocurrencies.Add(Currency.Litecoin);
            cryptocurrencies.Add(Currency.Dash);
            cryptocurrencies.Add(Currency.Monero);

            Cryptocurrencies = cryptocurrencies.AsReadOnly();
        }

        public CurrencyItem(Currency type, string nameKey, string descriptionKey, int fractionValue, string formatKey)
        {
            Type = type;
            NameKey = nameKey;
            DescriptionKey = descriptionKey;
            FractionValue = fractionValue;
            FormatKey = formatKey;
        }

        public Currency Type { get; }
        public string NameKey { get; }
        public string DescriptionKey { get; }
        public int FractionValue { get; }
        public string FormatKey { get; }

        public string CountPrefKey
        {
            // Built from the enum name, for example CurrencyItem_count_Bitcoin. Renaming an enum
            // value would change the key under which counts are saved.
            get { return CountPrefPrefix + Type; }
        }
    }
}
