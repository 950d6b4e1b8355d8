/*
 * Shows a list of every cryptocurrency, with the bank balance, and carries out bank trades. The
 * dialog is the list adapter that builds each row and the callback that the rows call for Sell and
 * Buy. A button press opens the count dialog with the row's current rate, and confirming it
 * applies the trade through CurrencyUtils. The handler then refreshes the balance text and that
 * row, plays a sound and broadcasts both currency and bank changes. Purchases are also reported to
 * the TaskController as a dollar amount.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.Tasks;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Data;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Computer
{
    public class PcExchangeDialog : Dialog, ListView.IListAdapter, PcExchangeView.ICallback
    {
        [SerializeField] private LocalizedText _moneyCountText;
        [SerializeField] private ListView _currenciesList;
        private CurrencySpritesContainer _spritesContainer;
        /// <summary>
        /// The currency order is fixed when the dialog is created; list indices and IndexOf lookups
        /// depend on it.
        /// </summary>
        private readonly List<Currency> _listCurrencies = CurrencyItem.Cryptocurrencies.ToList();

        private void Awake()
        {
            // The sprite container is found in Awake so it is ready before Start sets the adapter
            // and rows are built.
            _spritesContainer = FindObjectOfType<CurrencySpritesContainer>();
        }

        protected override void Start()
        {
            base.Start();

            _currenciesList.SetAdapter(this);

            UpdateMoneyCount();
        }

        private void UpdateMoneyCount()
        {
            _moneyCountText.SetText("dollar_format", CurrencyUtils.GetBankMoneyCount().ToString());
            StartCoroutine(UpdateMoneyWidth());
        }

        /// <summary>
        /// Waits for the end of the frame, so the new text has been applied, and then asks the
        /// layout to rebuild the text's RectTransform so its size matches the new value.
        /// </summary>
        private IEnumerator UpdateMoneyWidth()
        {
            yield return new WaitForEndOfFrame();
            LayoutRebuilder.MarkLayoutForRebuild(_moneyCountText.transform as RectTransform);
        }

        public int GetItemsCount()
        {
            return _listCurrencies.Count;
        }

        /// <summary>
        /// Row i shows _listCurrencies[i]; the row calls back into this dialog for trades.
        /// </summary>
        public void SetupView(int i, GameObject itemObject)
        {
            PcExchangeView view = itemObject.GetComponent<PcExchangeView>();
            view.Setup(_spritesContainer, _listCurrencies[i], this);
        }

        /// <summary>
        /// Only the rate's Value at the time of the click is passed on, so later rate updates do
        /// not change this trade.
        /// </summary>
        public void SellCurrency(PcExchangeView view, Currency currency, ObusfactedLong rate)
        {
            FindObjectOfType<BitcoinDialogContainer>().ShowPcExchangeCountDialog(currency,
                PcExchangeCountDialog.Type.Sell, rate.Value, (r, count) =>
                {
                    ApplySellCurrency(currency, r, count);
                });
        }

        private void ApplySellCurrency(Currency currency, long rate, long count)
        {
            CurrencyUtils.SellCurrencyByBank(currency, rate, count);
            UpdateMoneyCount();
            // Only the row of the traded currency is refreshed, found by its position in
            // _listCurrencies.
            _currenciesList.OnItemChanged(_listCurrencies.IndexOf(currency));
            StaticContainer.SoundPlayer.PlaySound("19_money_get");
            Messenger.Broadcast(MessengerKeys.CurrencyCountChanged);
            Messenger.Broadcast(MessengerKeys.BankMoneyCountChanged);
        }

        public void BuyCurrency(PcExchangeView view, Currency currency, ObusfactedLong rate)
        {
            FindObjectOfType<BitcoinDialogContainer>().ShowPcExchangeCountDialog(currency,
                PcExchangeCountDialog.Type.Buy, rate.Value, (r, count) =>
                {
                    ApplyBuyCurrency(currency, r, count);
                    // The task is credited with the dollar cost of the purchase, computed again
                    // from the confirmed rate and count.
                    FindObjectOfType<TaskController>().OnCurrencyPurchased(
                        CurrencyUtils.GetMoneyForCurrency(currency, r, count));
                });
        }

        private void ApplyBuyCurrency(Currency currency, long rate, long count)
        {
            CurrencyUtils.BuyCurrencyByBank(currency, rate, count);
            UpdateMoneyCount();
            _currenciesList.OnItemChanged(_listCurrencies.IndexOf(currency));
            StaticContainer.SoundPlayer.PlaySound("18_money_spend");
            Messenger.Broadcast(MessengerKeys.CurrencyCountChanged);
            Messenger.Broadcast(MessengerKeys.BankMoneyCountChanged);
        }
    }
}
