/*
 * Shows one currency's current buy and sell rates in dollar format, each with an up or down arrow
 * that compares it with the previous rate. Clicking the row opens the exchange dialog for that
 * currency through ExchangeLocation. The row refreshes on Start and on every CurrencyRatesChanged
 * broadcast received while it is enabled.
 */
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Exchange
{
    public class ExchangeItem : MonoBehaviour
    {
        [SerializeField] private Currency _currency;
        [SerializeField] private LocalizedText _buyRateText;
        [SerializeField] private GameObject _buyIconUp;
        [SerializeField] private GameObject _buyIconDown;
        [SerializeField] private LocalizedText _sellRateText;
        [SerializeField] private GameObject _sellIconUp;
        [SerializeField] private GameObject _sellIconDown;
        [SerializeField] private Button _button;

        private string _dollarFormatKey;

        private void Awake()
        {
            _dollarFormatKey = CurrencyItem.Items[Currency.Dollar].FormatKey;
        }

        private void OnEnable()
        {
            // The subscription is paired with OnDisable, so disabled rows stop updating and hold
            // no listener.
            Messenger.AddListener(MessengerKeys.CurrencyRatesChanged, UpdateRates);
        }

        private void Start()
        {
            // ExchangeLocation is looked up at click time rather than cached.
            _button.onClick.AddListener(() => FindObjectOfType<ExchangeLocation>().OpenCurrencyExchangeDialog(_currency));
            UpdateRates();
        }

        private void OnDisable()
        {
            Messenger.RemoveListener(MessengerKeys.CurrencyRatesChanged, UpdateRates);
        }

        private void UpdateRates()
        {
            var prevBuyRate = BitcoinStaticContainer.GameOptions.GetPrevBuyRate(_currency);
            var buyRate = BitcoinStaticContainer.GameOptions.GetCurrentBuyRate(_currency);
            _buyRateText.SetText(_dollarFormatKey, buyRate);
            // Equal rates hide both arrows. With a previous rate of 100 and a current rate of 120,
            // only the up arrow shows.
            _buyIconUp.gameObject.SetActive(prevBuyRate < buyRate);
            _buyIconDown.gameObject.SetActive(prevBuyRate > buyRate);

            var prevSellRate = BitcoinStaticContainer.GameOptions.GetPrevSellRate(_currency);
            var sellRate = BitcoinStaticContainer.GameOptions.GetCurrentSellRate(_currency);
            _sellRateText.SetText(_dollarFormatKey, sellRate);
            _sellIconUp.gameObject.SetActive(prevSellRate < sellRate);
            _sellIconDown.gameObject.SetActive(prevSellRate > sellRate);
        }
    }
}
