/*
 * Keeps a localized text showing the bank balance, formatted with the dollar format key, and
 * refreshes it on each BankMoneyCountChanged broadcast while enabled.
 */
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Exchange
{
    [RequireComponent(typeof(LocalizedText))]
    public class BankBalanceView : MonoBehaviour
    {
        private CurrencyItem _currencyItem;
        private void Awake()
        {
            _currencyItem = CurrencyItem.Items[Currency.Dollar];
        }

        private void OnEnable()
        {
            // Listening only between OnEnable and OnDisable keeps a disabled or destroyed view
            // from being called.
            Messenger.AddListener(MessengerKeys.BankMoneyCountChanged, UpdateCount);
        }

        private void Start()
        {
            // Shows the balance once at start, before any broadcast arrives.
            UpdateCount();
        }

        private void OnDisable()
        {
            Messenger.RemoveListener(MessengerKeys.BankMoneyCountChanged, UpdateCount);
        }

        public void UpdateCount()
        {
            GetComponent<LocalizedText>().SetText(_currencyItem.FormatKey, CurrencyUtils.GetBankMoneyCount());
        }
    }
}
