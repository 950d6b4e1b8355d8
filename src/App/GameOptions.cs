/*
 * Keeps buy, sell and reference prices for five cryptocurrencies and refreshes them every ten
 * seconds from a web price feed while the component is enabled. Each reading becomes whole-number
 * rates, with buy and sell prices drawn at random around the fetched price. The newest set is
 * saved under per-currency keys so the next launch starts from it. Two snapshots are held,
 * previous and current: the getters read them, and their reference-rate differences feed a short
 * newest-first change list. Local data is read lazily once, before any getter or refresh touches
 * the snapshots, and built-in prices are used when the stored values are unusable.
 */
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.Library;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;

namespace Branovia.BitcoinDealer.App
{
    public class GameOptions : MonoBehaviour
    {
        /// <summary>
        /// Mirrors the feed's JSON for JsonUtility, with one field per symbol, each holding a USD
        /// price; the field names must match the response keys for parsing to fill them.
        /// </summary>
        [Serializable]
        private class LoadedData
        {
            public Price BTC;
            public Price ETH;
            public Price LTC;
            public Price DASH;
            public Price XMR;

            public override string ToString ()
            {
                return $"BTC={BTC}; ETH={ETH}; DASH={DASH}; LTC={LTC}; XMR={XMR};";
            }
        }

        [Serializable]
        private class Price
        {
            public double USD;

            public override string ToString ()
            {
                return USD.ToString ();
            }
        }

        /// <summary>
        /// One rate snapshot, holding for each currency the rounded reference rate plus the derived
        /// buy and sell rates, all as whole numbers.
        /// </summary>
        private class ObusfactedData
        {
            public Dictionary<Currency, long> RealRates = new Dictionary<Currency, long> ();
            public Dictionary<Currency, long> BuyRates = new Dictionary<Currency, long> ();
            public Dictionary<Currency, long> SellRates = new Dictionary<Currency, long> ();

            public ObusfactedData ()
            {
            }

            /// <summary>
            /// Turns a fetched reading into a snapshot, drawing fresh random buy and sell rates for
            /// each of the five currencies.
            /// </summary>
            public void Setup (LoadedData data)
            {
                SetupCurrency (Currency.Bitcoin, data.BTC.USD);
                SetupCurrency (Currency.Ethereum, data.ETH.USD);
                SetupCurrency (Currency.Litecoin, data.LTC.USD);
                SetupCurrency (Currency.Dash, data.DASH.USD);
                SetupCurrency (Currency.Monero, data.XMR.USD);
            }

            /// <summary>
            /// Math.Round uses its default to-even midpoint rule. For example, at 6847 the buy
            /// multiplier range 1.01–1.04 gives 6915 to 7121, and the sell range 0.99–1.05 gives
            /// 6779 to 7189.
            /// </summary>
            private void SetupCurrency (Currency currency, double realRate)
            {
                RealRates[currency] = (long) Math.Round (realRate);
                BuyRates[currency] = (long) Math.Round (realRate * Random.Range (MinBuyMultiplier, MaxBuyMultiplier));
                SellRates[currency] = (long) Math.Round (realRate * Random.Range (MinSellMultiplier, MaxSellMultiplier));
            }

            /// <summary>
            /// Copies another snapshot's values into this one; because the values are longs, later
            /// changes to the source's maps do not reach this instance.
            /// </summary>
            public void Setup (ObusfactedData data)
            {
                // Only BuyRates is emptied first; RealRates and SellRates entries are overwritten
                // key by key.
                BuyRates.Clear ();

                foreach (KeyValuePair<Currency, long> pair in data.RealRates)
                {
                    RealRates[pair.Key] = pair.Value;
                }

                foreach (KeyValuePair<Currency, long> pair in data.BuyRates)
                {
                    BuyRates[pair.Key] = pair.Value;
                }

                foreach (KeyValuePair<Currency, long> pair in data.SellRates)
                {
                    SellRates[pair.Key] = pair.Value;
                }
            }

            /// <summary>
            /// Keeps the source's reference rates but draws new buy and sell rates around them, so
            /// trading prices move while the reference rates, and with them the change list, stay
            /// the same.
            /// </summary>
            public void SetupNew (ObusfactedData data)
            {
                BuyRates.Clear ();

                foreach (KeyValuePair<Currency, long> pair in data.RealRates)
                {
                    SetupCurrency (pair.Key, pair.Value);
                }
            }

            /// <summary>
            /// True only when every cryptocurrency listed by CurrencyItem has a positive value in
            /// all three maps, so a snapshot with any absent, zero or negative entry is rejected.
            /// </summary>
            public bool Valid ()
            {
                return CurrencyItem.Cryptocurrencies.All (c =>
                        RealRates.ContainsKey (c) && RealRates[c] > 0 && BuyRates.ContainsKey (c) && BuyRates[c] > 0 &&
                        SellRates.ContainsKey (c) && SellRates[c] > 0);
            }

            public override string ToString ()
            {
                return string.Join (" | ", BuyRates.Keys.Select (c => $"{c} = {BuyRates[c]} : {SellRates[c]};"));
            }
        }

        /// <summary>
        /// One change-list entry: a currency and how far its rounded reference rate moved from the
        /// previous snapshot to the current one, positive when it rose.
        /// </summary>
        public class RateUpdate
        {
            private Currency _currency;
            private long _rateChange;

            public RateUpdate (Currency currency, long rateChange)
            {
                _currency = currency;
                _rateChange = rateChange;
            }

            public Currency Currency { get { return _currency; } }

            public long RateChange { get { return _rateChange; } }
        }


        /// <summary>
        /// Cap on the change list; entries past this count are dropped, oldest first.
        /// </summary>
        private const int RateUpdatesMaxCount = 10;

        private const string RealRatePrefPrefix = "GameOptions_real_rate_";
        private const string BuyRatePrefPrefix = "GameOptions_buy_rate_";
        /// <summary>
        /// Buy rates land 1 to 4 percent above the reference rate.
        /// </summary>
        private const float MinBuyMultiplier = 1.01f;
        private const float MaxBuyMultiplier = 1.04f;
        private const string SellRatePrefPrefix = "GameOptions_sell_rate_";
        /// <summary>
        /// Sell rates land anywhere from 1 percent below to 5 percent above the reference rate.
        /// </summary>
        private const float MinSellMultiplier = 0.99f;
        private const float MaxSellMultiplier = 1.05f;

        private const string RequestUrl = "https://min-api.cryptocompare.com/data/pricemulti?fsyms=BTC,ETH,LTC,DASH,XMR&tsyms=USD";

        /// <summary>
        /// Set once local data has been read, so storage is read at most once per component
        /// instance.
        /// </summary>
        private bool _loaded;
        private ObusfactedData _currentData = new ObusfactedData();
        /// <summary>
        /// Replaced by the old current snapshot on each successful or failed refresh, so it holds
        /// the reading before the newest one.
        /// </summary>
        private ObusfactedData _prevData = new ObusfactedData();
        /// <summary>
        /// Newest first, and handed out by reference through RateUpdates.
        /// </summary>
        private List<RateUpdate> _rateUpdates = new List<RateUpdate> ();

        private void OnEnable ()
        {
            // Restarts the refresh loop on each enable, so a re-enabled component fetches at once;
            // OnDisable stops it.
            StartCoroutine (LoadRates ());
            Debug.Log ("[GameOptions] OnEnable :");
        }

        private void OnDisable ()
        {
            StopAllCoroutines ();
            Debug.Log ("[GameOptions] OnDisable :");
        }

        /// <summary>
        /// Every getter and every refresh calls this first, so the snapshots hold data before they
        /// are read or compared.
        /// </summary>
        private void LoadLocalDataIfNeeded ()
        {
            if (_loaded)
            {
                return;
            }

            ObusfactedData loadedData = new ObusfactedData ();

            foreach (Currency c in CurrencyItem.Cryptocurrencies)
            {
                loadedData.RealRates[c] = BitcoinStaticContainer.BitcoinDataHelper.GetLong (RealRatePrefPrefix + c);
                loadedData.BuyRates[c] = BitcoinStaticContainer.BitcoinDataHelper.GetLong (BuyRatePrefPrefix + c);
                loadedData.SellRates[c] = BitcoinStaticContainer.BitcoinDataHelper.GetLong (SellRatePrefPrefix + c);
            }

            // Stored values are used only if all of them are present and positive; otherwise
            // built-in prices are randomized.
            if (loadedData.Valid ())
            {
                _prevData.Setup (loadedData);
                _currentData.Setup (loadedData);
            }
            else
            {
                _prevData.Setup (new LoadedData {
                    BTC = new Price { USD = 6847 },
                    ETH = new Price { USD = 681 },
                    LTC = new Price { USD = 123 },
                    DASH = new Price { USD = 449 },
                    XMR = new Price { USD = 172 }
                });
                // The current snapshot copies the previous one, so both match and the change-list
                // pass below adds nothing at start.
                _currentData.Setup (_prevData);
            }

            _loaded = true;

            ReadRateUpdates ();
        }

        /// <summary>
        /// Writes each map under its prefix plus the currency's string form, the same keys
        /// LoadLocalDataIfNeeded reads.
        /// </summary>
        private void SaveCurrentData ()
        {
            foreach (KeyValuePair<Currency, long> pair in _currentData.RealRates)
            {
                BitcoinStaticContainer.BitcoinDataHelper.SetLong (RealRatePrefPrefix + pair.Key, pair.Value);
            }

            foreach (KeyValuePair<Currency, long> pair in _currentData.BuyRates)
            {
                BitcoinStaticContainer.BitcoinDataHelper.SetLong (BuyRatePrefPrefix + pair.Key, pair.Value);
            }

            foreach (KeyValuePair<Currency, long> pair in _currentData.SellRates)
            {
                BitcoinStaticContainer.BitcoinDataHelper.SetLong (SellRatePrefPrefix + pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Returns the midpoint of the buy and sell rates rather than the stored reference rate,
        /// and integer division truncates: buy 7001 and sell 6800 give 6900.
        /// </summary>
        public long GetCurrentRealRate (Currency currency)
        {
            LoadLocalDataIfNeeded ();

            return (_currentData.BuyRates[currency] + _currentData.SellRates[currency]) / 2;
        }

        public long GetPrevRealRate (Currency currency)
        {
            LoadLocalDataIfNeeded ();

            return (_prevData.BuyRates[currency] + _prevData.SellRates[currency]) / 2;
        }

        public long GetCurrentBuyRate (Currency currency)
        {
            LoadLocalDataIfNeeded ();

            return _currentData.BuyRates[currency];
        }

        public long GetCurrentSellRate (Currency currency)
        {
            LoadLocalDataIfNeeded ();

            return _currentData.SellRates[currency];
        }

        public long GetPrevBuyRate (Currency currency)
        {
            LoadLocalDataIfNeeded ();

            return _prevData.BuyRates[currency];
        }

        public long GetPrevSellRate (Currency currency)
        {
            LoadLocalDataIfNeeded ();

            return _prevData.SellRates[currency];
        }

        /// <summary>
        /// Live list, newest first, holding at most RateUpdatesMaxCount entries after each refresh.
        /// </summary>
        public List<RateUpdate> RateUpdates { get { return _rateUpdates; } }

        private IEnumerator LoadRates ()
        {
            // Runs until the coroutine is stopped, sending one request every ten seconds.
            while (true)
            {
                UnityWebRequest www = UnityWebRequest.Get (RequestUrl);
                yield return www.SendWebRequest ();

                // A failed request still advances the rates: the current snapshot becomes
                // previous, and new buy and sell rates are drawn around the same reference rates.
                if (www.isNetworkError ||
                    www.isHttpError)
                {
                    // This must run before the swap; otherwise a first refresh would compare
                    // against an empty snapshot and the change-list lookup would fail.
                    LoadLocalDataIfNeeded ();
                    _prevData = _currentData;
                    _currentData = new ObusfactedData ();
                    _currentData.SetupNew (_prevData);
                    SaveCurrentData ();
                    ReadRateUpdates ();

                    Messenger.Broadcast (MessengerKeys.CurrencyRatesChanged);
                }
                else
                {
                    LoadedData ld = JsonUtility.FromJson<LoadedData> (www.downloadHandler.text);
                    // The reading is accepted only if all five prices are positive; otherwise the
                    // snapshots stay as they were, though listeners are still notified.
                    if (ld.BTC.USD > 0 && ld.ETH.USD > 0 && ld.DASH.USD > 0 && ld.LTC.USD > 0 && ld.XMR.USD > 0)
                    {
                        LoadLocalDataIfNeeded ();
                        // The old current object becomes previous and a new object is built, so
                        // the two snapshots keep separate dictionaries.
                        _prevData = _currentData;
                        _currentData = new ObusfactedData ();
                        _currentData.Setup (ld);
                        SaveCurrentData ();
                        ReadRateUpdates ();
                    }

                    Messenger.Broadcast (MessengerKeys.CurrencyRatesChanged);
                }

                yield return new WaitForSeconds (10);
            }
        }

        /// <summary>
        /// Adds one entry per currency whose reference rate changed, each inserted at index 0, so
        /// later currencies in one pass end up ahead of earlier ones. If all five change on three
        /// refreshes, the list reaches 15 and is cut back to the 10 newest.
        /// </summary>
        private void ReadRateUpdates ()
        {
            foreach (Currency c in CurrencyItem.Cryptocurrencies)
            {
                long rateChange = _currentData.RealRates[c] - _prevData.RealRates[c];
                if (rateChange != 0)
                {
                    _rateUpdates.Insert (0, new RateUpdate (c, rateChange));
                }
            }

            if (_rateUpdates.Count > RateUpdatesMaxCount)
            {
                _rateUpdates.RemoveRange (RateUpdatesMaxCount, _rateUpdates.Count - RateUpdatesMaxCount);
            }
        }
    }
}
