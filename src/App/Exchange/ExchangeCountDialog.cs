/*
 * Runs a modal dialog for choosing how many units of one currency to buy from or sell to the bank
 * for dollars. SetupExchangeDialog must be called before the dialog is used: it stores the
 * currency, configures both count views with a rate, an upper bound and a dollar function, and
 * selects Buy. The shared keyboard is attached only to the selected view. Each count change
 * refreshes a preview of the player's currency and dollar balances after the trade. Accept passes
 * type, currency, rate and count to the handler given to SetApplyHandler, and does so at most once
 * per Show.
 */
using System;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Exchange
{
    public class ExchangeCountDialog : Dialog
    {
        [SerializeField] private Image _titleCurrencyIcon;
        [SerializeField] private LocalizedText _titleCurrencyText;
        [SerializeField] private Button _buyViewButton;
        [SerializeField] private Button _sellViewButton;
        [SerializeField] private KeyboardChooseCountView _buyCountView;
        [SerializeField] private KeyboardChooseCountView _sellCountView;
        [SerializeField] private Keyboard _keyboard;

        [SerializeField] private LocalizedText _currencyUpdatedValueText;
        [SerializeField] private LocalizedText _moneyUpdatedValueText;
        [SerializeField] private Image _currencyImage;
        [SerializeField] private Button _acceptButton;
        [SerializeField] private Button _cancelButton;
        private KeyboardChooseCountView _selectedCountView;
        private Type _selectedType;
        private ApplyHandler _onApply;
        private bool _active;
        private Currency _currency;
        private string _dollarFormat;
        private string _currencyFormat;

        private void Awake()
        {
            // Awake runs before Start and before any setup call, so the dollar format keys for
            // rate and result text are in place on both views first.
            _dollarFormat = CurrencyItem.Items[Currency.Dollar].FormatKey;
            _sellCountView.RateTextKey = _dollarFormat;
            _sellCountView.ResultTextKey = _dollarFormat;
            _buyCountView.RateTextKey = _dollarFormat;
            _buyCountView.ResultTextKey = _dollarFormat;
        }

        protected override void Start()
        {
            base.Start();

            // These buttons only switch which count view is active; the count already entered in
            // each view is kept.
            _sellViewButton.onClick.AddListener(() => SetSelectedType(Type.Sell));
            _buyViewButton.onClick.AddListener(() => SetSelectedType(Type.Buy));

            _sellCountView.OnCountChanged += OnCountChanged;
            _buyCountView.OnCountChanged += OnCountChanged;

            _acceptButton.onClick.AddListener(
                () =>
                {
                    // _active is cleared before the handler runs, so a second click before Hide
                    // finishes cannot apply the trade twice.
                    if (_active)
                    {
                        _active = false;
                        // SetApplyHandler must have been called first, because the handler is
                        // invoked directly.
                        _onApply(_selectedType, _currency, _selectedCountView.Rate, _selectedCountView.Count);
                        Hide();
                    }
                });
            _cancelButton.onClick.AddListener(Hide);
        }

        public void SetupExchangeDialog(Currency currency, long buyRate, long sellRate)
        {
            _currency = currency;
            CurrencyItem currencyItem = CurrencyItem.Items[_currency];
            _currencyFormat = currencyItem.FormatKey;

            var currencySpritesContainer = FindObjectOfType<CurrencySpritesContainer>();
            Sprite currencySprite = currencySpritesContainer.GetSmallCurrencySprite(currency);
            _titleCurrencyIcon.sprite = currencySprite;
            _titleCurrencyText.SetText(currencyItem.NameKey);
            _currencyImage.sprite = currencySprite;

            // For Buy, the upper bound is how much currency the bank money covers at buyRate. The
            // lambda ignores its rate argument and always prices at the captured buyRate.
            _buyCountView.Setup(buyRate, 0, CurrencyUtils.GetCurrencyForMoney(currency, buyRate, CurrencyUtils.GetBankMoneyCount()),
                                (r, count) => CurrencyUtils.GetMoneyForCurrency(_currency, buyRate, count));
            _buyCountView.CountTextKey = _currencyFormat;

            // For Sell, the upper bound is the currency the player holds, and proceeds are priced
            // at the captured sellRate.
            _sellCountView.Setup(sellRate, 0, CurrencyUtils.GetCurrencyCount(_currency), (r, count) => CurrencyUtils.GetMoneyForCurrency(_currency, sellRate, count));
            _sellCountView.CountTextKey = _currencyFormat;

            // Buy is the default tab on every setup, and selecting it also fills the preview.
            SetSelectedType(Type.Buy);
        }

        private void SetSelectedType(Type type)
        {
            _selectedType = type;
            switch (_selectedType)
            {
                case Type.Sell:
                    _selectedCountView = _sellCountView;
                    // Only the selected view holds the keyboard, so typed digits reach one view at
                    // a time.
                    _sellCountView.Keyboard = _keyboard;
                    _buyCountView.Keyboard = null;
                    break;
                case Type.Buy:
                    _selectedCountView = _buyCountView;
                    _sellCountView.Keyboard = null;
                    _buyCountView.Keyboard = _keyboard;
                    break;
            }

            // Making the view the last sibling draws it above the other view, which shares the
            // same area.
            _selectedCountView.GetComponent<RectTransform>().SetAsLastSibling();
            // The preview is refreshed at once because switching tabs raises no count-change
            // event.
            OnCountChanged(_selectedCountView.Count, _selectedCountView.Rate);
        }

        public ExchangeCountDialog SetApplyHandler(ApplyHandler onApply)
        {
            _onApply = onApply;
            return this;
        }


        public enum Type
        {
            Sell,
            Buy
        }

        public delegate void ApplyHandler(Type type, Currency currency, long rate, long count);

        /// <summary>
        /// Re-arms Accept each time the dialog is shown.
        /// </summary>
        public override void Show(RectTransform parentTransform)
        {
            base.Show(parentTransform);
            _active = true;
        }

        public override void Hide()
        {
            _active = false;
            base.Hide();
        }

        /// <summary>
        /// Computes the balance preview from the selected type. Sell shows holdings minus count and
        /// bank money plus the proceeds at rate; Buy shows the reverse. With 10 units held and a
        /// count of 3, Buy shows 13 and Sell shows 7.
        /// </summary>
        protected void OnCountChanged(long count, long rate)
        {
            switch (_selectedType)
            {
                case Type.Sell:
                    _currencyUpdatedValueText.SetText(_currencyFormat, CurrencyUtils.GetCurrencyCount(_currency) - count);
                    _moneyUpdatedValueText.SetText(_dollarFormat,
                                                   CurrencyUtils.GetBankMoneyCount() + CurrencyUtils.GetMoneyForCurrency(_currency, rate, count));
                    break;
                case Type.Buy:
                    _currencyUpdatedValueText.SetText(_currencyFormat, CurrencyUtils.GetCurrencyCount(_currency) + count);
                    _moneyUpdatedValueText.SetText(_dollarFormat,
                                                   CurrencyUtils.GetBankMoneyCount() - CurrencyUtils.GetMoneyForCurrency(_currency, rate, count));
                    break;
            }
        }
    }
}
