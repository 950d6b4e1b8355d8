/*
 * Sets up the shared count dialog for buying or selling one currency at a fixed rate, and previews
 * the holdings that would result. The upper limit is the currency held when selling, or the amount
 * the bank balance can buy when buying. The result function converts a currency count to dollars
 * at the rate captured in SetupExchangeDialog; the r argument it receives is not used.
 */
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Computer
{
    public class PcExchangeCountDialog : ChooseCountDialog
    {
        public enum Type
        {
            Sell, Buy
        }

        [SerializeField] private LocalizedText _titleText;
        [SerializeField] private LocalizedText _currencyUpdatedValueText;
        [SerializeField] private LocalizedText _moneyUpdatedValueText;
        [SerializeField] private Image _currencyImage;

        private Currency _currency;
        private Type _type;

        private string _dollarFormatKey;
        private string _currencyFormatKey;

        /// <summary>
        /// Must be called before the count changes, because OnCountChanged depends on the _type,
        /// _currency and format keys set here. Rates, counts and results are formatted as dollar,
        /// currency and dollar respectively.
        /// </summary>
        public void SetupExchangeDialog(Currency currency, Type type, long rate)
        {
            _currency = currency;
            _type = type;
            
            _dollarFormatKey = CurrencyItem.Items[Currency.Dollar].FormatKey;
            _currencyFormatKey = CurrencyItem.Items[_currency].FormatKey;

            CountView.RateTextKey = _dollarFormatKey;
            CountView.CountTextKey = _currencyFormatKey;
            CountView.ResultTextKey = _dollarFormatKey;

            switch (_type)
            {
                case Type.Sell:
                    // Selling can take at most the currency currently owned.
                    Setup(rate, 0, CurrencyUtils.GetCurrencyCount(currency),
                        (r, count) => CurrencyUtils.GetMoneyForCurrency(_currency, rate, count));
                    _titleText.SetText("ExchangePcConfirmDialog_sell_title");
                    break;
                case Type.Buy:
                    // Buying is limited by the bank balance converted to currency at this rate,
                    // not by cash on hand.
                    Setup(rate, 0, CurrencyUtils.GetCurrencyForMoney(currency, rate, CurrencyUtils.GetBankMoneyCount()),
                        (r, count) => CurrencyUtils.GetMoneyForCurrency(_currency, rate, count));
                    _titleText.SetText("ExchangePcConfirmDialog_buy_title");
                    break;
            }

            _currencyImage.sprite = FindObjectOfType<CurrencySpritesContainer>().GetSmallCurrencySprite(currency);
        }

        /// <summary>
        /// Runs the base update first, then previews the new currency holding and bank balance.
        /// Selling adds the dollar value of count to the bank; buying subtracts it.
        /// </summary>
        protected override void OnCountChanged(long count, long rate)
        {
            base.OnCountChanged(count, rate);
            switch (_type)
            {
                case Type.Sell:
                    _currencyUpdatedValueText.SetText(_currencyFormatKey, CurrencyUtils.GetCurrencyCount(_currency) - count);
                    _moneyUpdatedValueText.SetText(_dollarFormatKey, CurrencyUtils.GetBankMoneyCount() + CurrencyUtils.GetMoneyForCurrency(_currency, rate, count));
                    break;
                case Type.Buy:
                    _currencyUpdatedValueText.SetText(_currencyFormatKey, CurrencyUtils.GetCurrencyCount(_currency) + count);
                    _moneyUpdatedValueText.SetText(_dollarFormatKey, CurrencyUtils.GetBankMoneyCount() - CurrencyUtils.GetMoneyForCurrency(_currency, rate, count));
                    break;
            }
        }
    }
}
