/*
 * Drives the exchange screen: a clock that refreshes once a second, a bank button, and the
 * currency trade flow. OpenCurrencyExchangeDialog reads the current buy and sell rates and opens
 * the count dialog with CompleteExchange as its apply handler. CompleteExchange performs the bank
 * trade at the rate the dialog reports, plays a sound, and broadcasts balance-change messages so
 * that listeners refresh.
 */
using System.Collections.Generic;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.PremShop;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Utils;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Exchange
{
    public class ExchangeLocation : MonoBehaviour
    {
        private const string TimeFormat = "HH:mm";
        private const string DateFormat = "dd/MM";

        [SerializeField] private Text _timeText;
        [SerializeField] private Text _dateText;
        [SerializeField] private Button _bankButton;

        private void OnEnable()
        {
            // The clock coroutine is started on each enable and stopped in OnDisable, so only one
            // copy runs.
            StartCoroutine(UpdateTime());
        }

        private void Start()
        {
            _bankButton.onClick.AddListener(() => FindObjectOfType<BitcoinDialogContainer>().ShowExchangeBankDialog());
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// The loop never exits on its own; only StopAllCoroutines or deactivation ends it.
        /// </summary>
        private IEnumerator<WaitForSeconds> UpdateTime()
        {
            while (true)
            {
                System.DateTime nowDate = System.DateTime.Now;
                // Uses device local time, not UTC, with a 24-hour clock and a day/month date.
                _timeText.text = nowDate.ToString(TimeFormat);
                _dateText.text = nowDate.ToString(DateFormat);
                yield return new WaitForSeconds(1);
            }
        }

        public void OpenCurrencyExchangeDialog(Currency currency)
        {
            // Rates are read once here; the dialog keeps these values even if rates change while
            // it is open.
            long buyRate = BitcoinStaticContainer.GameOptions.GetCurrentBuyRate(currency);
            long sellRate = BitcoinStaticContainer.GameOptions.GetCurrentSellRate(currency);

            FindObjectOfType<BitcoinDialogContainer>().ShowExchangeCountDialog(currency, buyRate, sellRate, CompleteExchange);
        }

        /// <summary>
        /// Receives the rate chosen in the dialog, not a fresh one, so the trade matches what the
        /// preview showed.
        /// </summary>
        private void CompleteExchange(ExchangeCountDialog.Type type, Currency currency, long rate, long count)
        {
            switch (type)
            {
                case ExchangeCountDialog.Type.Sell:
                    CurrencyUtils.SellCurrencyByBank(currency, rate, count);
                    StaticContainer.SoundPlayer.PlaySound("19_money_get", 1f);
                    break;
                case ExchangeCountDialog.Type.Buy:
                    CurrencyUtils.BuyCurrencyByBank(currency, rate, count);
                    StaticContainer.SoundPlayer.PlaySound("18_money_spend", 1f);
                    break;
            }

            OnExchangeCompleted(currency);
        }

        private void OnExchangeCompleted(Currency currency)
        {
            // Both messages are sent for either direction, since every trade changes both the
            // money and the currency balance.
            Messenger.Broadcast(MessengerKeys.BankMoneyCountChanged);
            Messenger.Broadcast(MessengerKeys.CurrencyCountChanged);
        }
    }
}
