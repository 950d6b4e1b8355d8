/*
 * Feeds recent rate updates to a ListView that always has six slots. On Start and on each
 * CurrencyRatesChanged broadcast, it copies GameOptions.RateUpdates into a local list and tells
 * the list view to rebind. Slots beyond the copied count are bound with null and appear empty.
 */
using System.Collections.Generic;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.Assertions;

namespace Branovia.BitcoinDealer.App.Exchange
{
    public class ExchangeRateUpdatesList : MonoBehaviour, ListView.IListAdapter
    {
        /// <summary>
        /// The slot count is fixed, whatever the number of updates. With 4 updates, slots 4 and 5
        /// are blank; with 9 updates, only the first six appear.
        /// </summary>
        private const int MaxItemsCount = 6;

        [SerializeField] private ListView _listView;
        private CurrencySpritesContainer _spritesContainer;
        private readonly List<GameOptions.RateUpdate> _rateUpdates = new List<GameOptions.RateUpdate>();

        private void Awake()
        {
            // The sprite container is found in Awake so that it exists before Start binds any
            // view.
            _spritesContainer = FindObjectOfType<CurrencySpritesContainer>();
        }

        private void OnEnable()
        {
            Messenger.AddListener(MessengerKeys.CurrencyRatesChanged, UpdateItems);
        }

        private void Start()
        {
            // The adapter must be set before the first UpdateItems call triggers a rebind.
            _listView.SetAdapter(this);
            UpdateItems();
        }

        private void OnDisable()
        {
            Messenger.RemoveListener(MessengerKeys.CurrencyRatesChanged, UpdateItems);
        }

        private void UpdateItems()
        {
            _rateUpdates.Clear();
            _rateUpdates.AddRange(BitcoinStaticContainer.GameOptions.RateUpdates);
            _listView.OnItemsChanged();
        }

        public int GetItemsCount()
        {
            return MaxItemsCount;
        }

        public void SetupView(int i, GameObject itemObject)
        {
            ExchangeRateUpdateView exchangeRateUpdateView = itemObject.GetComponent<ExchangeRateUpdateView>();

            // Indices past the copied updates fall through to null, which blanks the slot.
            if (i < _rateUpdates.Count)
            {
                exchangeRateUpdateView.Setup(_spritesContainer, _rateUpdates[i]);
            }
            else
            {
                exchangeRateUpdateView.Setup(_spritesContainer, null);
            }
        }
    }
}
