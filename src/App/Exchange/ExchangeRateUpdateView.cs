/*
 * Fills one slot of the rate-update list. Given a RateUpdate, it shows the currency's small icon,
 * the rate change through the update format key, and an arrow that matches the sign of the change.
 * Given null, it hides every element so the slot looks empty.
 */
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Exchange
{
    public class ExchangeRateUpdateView : MonoBehaviour
    {
        [SerializeField] private Image _currencyIcon;
        [SerializeField] private LocalizedText _rateText;
        [SerializeField] private GameObject _iconUp;
        [SerializeField] private GameObject _iconDown;

        public void Setup(CurrencySpritesContainer spritesContainer, GameOptions.RateUpdate rateUpdate)
        {
            if (rateUpdate != null)
            {
                _currencyIcon.gameObject.SetActive(true);
                _currencyIcon.sprite = spritesContainer.GetSmallCurrencySprite(rateUpdate.Currency);
                _rateText.gameObject.SetActive(true);
                _rateText.SetText("ExchangeLocation_update_format", rateUpdate.RateChange);
                Debug.Log("[ERUV] Setup : " + StaticContainer.LocaleHelper.GetText("ExchangeLocation_update_format"));
                // A zero change shows neither arrow; a RateChange of -5 shows only the down arrow.
                _iconUp.gameObject.SetActive(rateUpdate.RateChange > 0);
                _iconDown.gameObject.SetActive(rateUpdate.RateChange < 0);
            }
            else
            {
                // Null marks an unused slot, so all four elements are hidden rather than left with
                // stale data.
                _currencyIcon.gameObject.SetActive(false);
                _rateText.gameObject.SetActive(false);
                _iconUp.gameObject.SetActive(false);
                _iconDown.gameObject.SetActive(false);
            }
        }
    }
}
