/*
 * Fills one line of the currency picker with up to two currency buttons and hides either half when
 * its currency is None. A button is highlighted when its currency is the farm's selected one, and
 * both buttons share the same click handler.
 */
using Branovia.BitcoinDealer.App.Currencies;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Stats
{
    public class StatsCurrencyLineView : MonoBehaviour
    {
        [SerializeField] private StatsCurrencyView _view1;
        [SerializeField] private StatsCurrencyView _view2;

        public void Setup(CurrencySpritesContainer currencySpritesContainer, Currency currency1, Currency currency2,
            Currency selectedCurrency, StatsCurrencyView.CurrencyClickHandler onClick)
        {
            if (currency1 != Currency.None)
            {
                _view1.Setup(currencySpritesContainer, currency1, onClick);
                _view1.SetHighlighted(currency1 == selectedCurrency);
                _view1.gameObject.SetActive(true);
            }
            else
            {
                _view1.gameObject.SetActive(false);
            }

            // StatsView passes None here for odd lines and for a lone last currency, which hides
            // this half.
            if (currency2 != Currency.None)
            {
                _view2.Setup(currencySpritesContainer, currency2, onClick);
                _view2.SetHighlighted(currency2 == selectedCurrency);
                _view2.gameObject.SetActive(true);
            }
            else
            {
                _view2.gameObject.SetActive(false);
            }
        }
    }
}
