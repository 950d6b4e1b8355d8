/*
 * Acts as one currency button in the stats picker. Setup stores the currency and the handler and
 * shows the currency's big sprite, and a click reports this view and its currency back through the
 * handler.
 */
using Branovia.BitcoinDealer.App.Currencies;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Stats
{
    public class StatsCurrencyView : MonoBehaviour
    {
        [SerializeField] private Button _iconImageButton;
        [SerializeField] private Image _highlightImage;

        private CurrencyClickHandler _onClick;
        private Currency _currency;

        private void Start()
        {
            // The lambda reads the fields at click time, so a later Setup on a reused view changes
            // what is reported.
            _iconImageButton.onClick.AddListener(() => _onClick(this, _currency));
        }

        public void Setup(CurrencySpritesContainer spritesContainer, Currency currency, CurrencyClickHandler onClick)
        {
            _currency = currency;
            _onClick = onClick;
            _iconImageButton.GetComponent<Image>().sprite = spritesContainer.GetBigCurrencySprite(currency);
        }

        public void SetHighlighted(bool highlighted)
        {
            _highlightImage.gameObject.SetActive(highlighted);
        }

        public delegate void CurrencyClickHandler(StatsCurrencyView view, Currency currency);
    }
}
