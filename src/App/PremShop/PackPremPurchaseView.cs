/*
 * Fills one premium-shop row for a pack: icon, name, description, the pack price beside the summed
 * price of its parts, and a purchased sign or buy button from PremFeaturesState. SetupSprites has
 * to run before SetupData, which reads the sprite container. SetupData has to run before the buy
 * button is clicked, since the click handler hands the stored item to the stored delegate.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.PremShop
{
    public class PackPremPurchaseView : MonoBehaviour
    {
        [SerializeField]
        private Image _purchasedSign;

        [SerializeField]
        private Image _iconImage;
        [SerializeField]
        private Library.View.LocalizedText _nameText;
        [SerializeField]
        private Library.View.LocalizedText _descriptionText;
        [SerializeField]
        private Library.View.LocalizedText _prevPriceText;
        [SerializeField]
        private Library.View.LocalizedText _priceText;

        private PremPurchaseSpritesContainer _premPurchaseSpritesContainer;

        [SerializeField]
        private Button _buyButton;

        private PremPurchaseSpritesContainer _spritesContainer;

        private BuyClickHandler _onBuyClicked;

        private PackPremPurchaseItem _premPurchaseItem;

        private void Start()
        {
            _buyButton.onClick.AddListener(() =>
            {
                _onBuyClicked.Invoke(this, _premPurchaseItem);
            });
        }

        public void SetupSprites(PremPurchaseSpritesContainer premPurchaseSpritesContainer)
        {
            _premPurchaseSpritesContainer = premPurchaseSpritesContainer;
        }

        public void SetupData(PackPremPurchaseItem premPurchaseItem, BuyClickHandler onBuyClicked)
        {
            _premPurchaseItem = premPurchaseItem;
            _onBuyClicked = onBuyClicked;

            _iconImage.sprite = _premPurchaseSpritesContainer.GetSprite(premPurchaseItem.PremPurchase);
            StartCoroutine(FixIconSize());

            _nameText.SetText(premPurchaseItem.NameKey);
            _descriptionText.SetText(premPurchaseItem.DescriptionKey);

            // Shows what the bundled items cost separately, next to the pack's own PriceCents.
            _prevPriceText.SetText("real_money_format", _premPurchaseItem.PackItemsPriceCents);
            _priceText.SetText("real_money_format", _premPurchaseItem.PriceCents);

            // Owned packs show the sign and hide the buy button.
            if (BitcoinStaticContainer.PremFeaturesState.HasPurchase(premPurchaseItem.PremPurchase))
            {
                _purchasedSign.gameObject.SetActive(true);
                _buyButton.gameObject.SetActive(false);
            }
            else
            {
                _purchasedSign.gameObject.SetActive(false);
                _buyButton.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Waits until the end of the frame before resizing the icon to its sprite's native size.
        /// </summary>
        private IEnumerator FixIconSize()
        {
            yield return new WaitForEndOfFrame();
            _iconImage.SetNativeSize();
        }

        /// <summary>
        /// The item parameter is typed as the base PremPurchaseItem, though this view passes its
        /// PackPremPurchaseItem.
        /// </summary>
        public delegate void BuyClickHandler(PackPremPurchaseView view, PremPurchaseItem premPurchaseItem);
    }
}
