/*
 * Shows the player's balance of one serialized currency in a LocalizedText. It refreshes on Start
 * and on each currency-count-changed message received while the object is enabled.
 */
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Exchange
{
    [RequireComponent(typeof(LocalizedText))]
    public class CurrenycBalanceView : MonoBehaviour
    {
        [SerializeField]
        private Currency _currency;
        private CurrencyItem _currencyItem;

        public Currency Currency
        {
            get
            {
                return _currency;
            }
        }

        /// <summary>
        /// Looks up the currency item once; UpdateCount depends on it being set.
        /// </summary>
        void Awake()
        {
            _currencyItem = CurrencyItem.Items[_currency];
        }
        
		void OnEnable()
        {
            Messenger.AddListener(MessengerKeys.CurrencyCountChanged, UpdateCount);
        }
        
		void Start()
        {
            UpdateCount();
        }
		
		void OnDisable()
        {
			Messenger.RemoveListener(MessengerKeys.CurrencyCountChanged, UpdateCount);
		}
        
		public void UpdateCount()
        {
            // Formats the current count with the currency's format key.
            GetComponent<LocalizedText>().SetText(_currencyItem.FormatKey, new object[]{CurrencyUtils.GetCurrencyCount(_currency)});
		}
    }
}
