/*
 * Displays one list row for a currency, with its icon, name, amount held, buy and sell rates, and
 * arrows showing each rate's last change. It listens for rate-change messages while enabled and
 * recomputes the rates each time. Buy and sell button presses go to the ICallback given in Setup,
 * along with the row's rate holders. The callback is looked up when a button is pressed, so Setup
 * can run before or after Start.
 */
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Data;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Computer
{
    public class PcExchangeView : MonoBehaviour
    {
        /// <summary>
        /// Receiver for the row's buttons; PcExchangeDialog implements it to open the trade dialog.
        /// </summary>
        public interface ICallback
        {
            void SellCurrency(PcExchangeView view, Currency currency, ObusfactedLong rate);

            void BuyCurrency(PcExchangeView view, Currency currency, ObusfactedLong rate);
        }

        [SerializeField] private Image _currencyIcon;
        [SerializeField] private LocalizedText _currencyNameText;
        [SerializeField] private LocalizedText _currencyCountText;
        [SerializeField] private LocalizedText _buyRateText;
        [SerializeField] private GameObject _buyIconUp;
        [SerializeField] private GameObject _buyIconDown;
        [SerializeField] private Button _buyButton;
        [SerializeField] private LocalizedText _sellRateText;
        [SerializeField] private GameObject _sellIconUp;
        [SerializeField] private GameObject _sellIconDown;
        [SerializeField] private Button _sellButton;

        private ICallback _callback;

        private Currency _currency;
        private CurrencyItem _currencyItem;

        /// <summary>
        /// Rate holders are created once and updated in place; the callbacks receive these same
        /// objects.
        /// </summary>
        private ObusfactedLong _sellRate;
        private ObusfactedLong _buyRate;

        private void Awake()
        {
            _sellRate = new ObusfactedLong();
            _buyRate = new ObusfactedLong();
        }

        /// <summary>
        /// Subscribes only while enabled, so hidden or recycled rows do not react to rate changes.
        /// </summary>
        private void OnEnable()
        {
            Messenger.AddListener(MessengerKeys.CurrencyRatesChanged, UpdateRates);
        }

        private void Start()
        {
            _sellButton.onClick.AddListener(
                () => { _callback.SellCurrency(this, _currency, _sellRate); }
            );

            _buyButton.onClick.AddListener(
                () => { _callback.BuyCurrency(this, _currency, _buyRate); }
            );
        }

        private void OnDisable()
        {
            Messenger.RemoveListener(MessengerKeys.CurrencyRatesChanged, UpdateRates);
        }

        /// <summary>
        /// Sets up the row for a currency. The held amount is shown once here and is not refreshed
        /// by rate messages.
        /// </summary>
        public void Setup(CurrencySpritesContainer spritesContainer, Currency currency, ICallback callback)
        {
            _callback = callback;
            _currency = currency;
            _currencyItem = CurrencyItem.Items[currency];

            _currencyIcon.sprite = spritesContainer.GetSmallCurrencySprite(currency);
            _currencyNameText.SetText(CurrencyItem.Items[currency].NameKey);
            _currencyCountText.SetText(_currencyItem.FormatKey, CurrencyUtils.GetCurrencyCount(currency));

            UpdateRates();
        }

        private void UpdateRates()
        {
            // Dollar has no exchange rate, so its row keeps blank rates.
            if (_currency == Currency.Dollar)
            {
                return;
            }

            var prevBuy = BitcoinStaticContainer.GameOptions.GetPrevBuyRate(_currency);
            var currentBuy = BitcoinStaticContainer.GameOptions.GetCurrentBuyRate(_currency);
            // The buy rate has a 1% markup, truncated: a current rate of 200 shows 202.
            _buyRate.Value = (long) (currentBuy * 1.01);
            _buyRateText.SetText("money_format", _buyRate.Value);
            // The up and down arrows show only when the rate changed; if it is unchanged, both
            // arrows are hidden.
            _buyIconUp.gameObject.SetActive(prevBuy < currentBuy);
            _buyIconDown.gameObject.SetActive(prevBuy > currentBuy);

            var prevSell = BitcoinStaticContainer.GameOptions.GetPrevSellRate(_currency);
            var currentSell = BitcoinStaticContainer.GameOptions.GetCurrentSellRate(_currency);
            // The sell rate has a 1% discount, truncated: a current rate of 200 shows 198.
            _sellRate.Value = (long) (currentSell * 0.99);
            _sellRateText.SetText("money_format", _sellRate.Value);
            _sellIconUp.gameObject.SetActive(prevSell < currentSell);
            _sellIconDown.gameObject.SetActive(prevSell > currentSell);
        }
    }
}
