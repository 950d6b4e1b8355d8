/*
 * Row view that shows one currency's icon, localized name, held count and current buy and sell
 * rates, all read once in Setup.
 */
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Computer
{
    public class PcPurseView : MonoBehaviour
    {
        [SerializeField]
        private Image _currencyIcon;

        [SerializeField]
        private LocalizedText _currencyNameText;
        [SerializeField]
        private LocalizedText _buyRateText;
        [SerializeField]
        private LocalizedText _sellRateText;

        [SerializeField]
        private Text _counText;

        private Currency _currency;

        //__________ PUBLIC METHODS __________

        public void Setup(CurrencySpritesContainer spritesContainer, Currency currency)
        {
            _currency = currency;

            _currencyIcon.sprite = spritesContainer.GetSmallCurrencySprite(currency);
            _currencyNameText.SetText(CurrencyItem.Items[currency].NameKey);
            // The count is the raw stored long, not scaled by the currency's FractionValue.
            _counText.text = CurrencyUtils.GetCurrencyCount(currency).ToString();
            // Rates are read from GameOptions when Setup runs, so the row shows the rates of that
            // moment.
            _buyRateText.SetText("PursePcDialog_buy_rate", BitcoinStaticContainer.GameOptions.GetCurrentBuyRate(_currency));
            _sellRateText.SetText("PursePcDialog_sell_rate", BitcoinStaticContainer.GameOptions.GetCurrentSellRate(_currency));
        }
    }
}
