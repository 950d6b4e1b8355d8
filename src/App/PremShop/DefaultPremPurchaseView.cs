/*
 * Fills one premium-shop row from a PremPurchaseItem: icon, name, description, price, and either a
 * purchased sign or a buy button depending on PremFeaturesState. SetupSprites must run before
 * SetupData, which reads the sprite container. SetupData must run before any click, since the
 * button hands the stored item to the stored delegate. For farm items the row also shows the
 * farm's mining rate and acts as the currency ListView's adapter; other items hide both.
 */
using System.Collections;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.Library.Collections;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.PremShop
{
    public class DefaultPremPurchaseView : MonoBehaviour, ListView.IListAdapter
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
        private Library.View.LocalizedText _charsText;
        [SerializeField]
        private ListView _currenciesList;
        
        [SerializeField]
        private Library.View.LocalizedText _priceText;

        private PremPurchaseSpritesContainer _premPurchaseSpritesContainer;
        private CurrencySpritesContainer _currencySpritesContainer;

        [SerializeField]
        private Button _buyButton;

        private PremPurchaseSpritesContainer _spritesContainer;

        private BuyClickHandler _onBuyClicked;

        private PremPurchaseItem _premPurchaseItem;
        private FarmTypeItem _farmTypeItem;

        private void Start()
        {
            // Registered once and reads the fields at click time, so a later SetupData changes
            // what is reported.
            _buyButton.onClick.AddListener(() =>
            {
                _onBuyClicked.Invoke(this, _premPurchaseItem);
            });
        }

        public void SetupSprites(PremPurchaseSpritesContainer premPurchaseSpritesContainer, CurrencySpritesContainer currencySpritesContainer)
        {
            _premPurchaseSpritesContainer = premPurchaseSpritesContainer;
            _currencySpritesContainer = currencySpritesContainer;
        }

        public void SetupData(PremPurchaseItem premPurchaseItem, BuyClickHandler onBuyClicked)
        {
            _premPurchaseItem = premPurchaseItem;
            _onBuyClicked = onBuyClicked;

            _iconImage.sprite = _premPurchaseSpritesContainer.GetSprite(premPurchaseItem.PremPurchase);
            // Applies the sprite's native size at the end of the frame rather than right after the
            // sprite is set.
            StartCoroutine(FixIconSize());

            _nameText.SetText(premPurchaseItem.NameKey);
            _descriptionText.SetText(premPurchaseItem.DescriptionKey);

            if (_premPurchaseItem is FarmPremPurchaseItem)
            {
                _farmTypeItem = FarmTypeItem.Items[((FarmPremPurchaseItem) premPurchaseItem).FarmType];
                
                // Joins the Farm_description text and the approximate daily mining amount,
                // formatted as money, with a space.
                _charsText.SetMultiText(" ",
                    new Tuple<string, object[]>("Farm_description", new object[0]),
                    new Tuple<string, object[]>("money_format", new object[] { InventoryUtils.GetApproximateMinePerDay(_farmTypeItem) }));
                _charsText.gameObject.SetActive(true);

                // Set after _farmTypeItem is assigned, since GetItemsCount and SetupView read it.
                _currenciesList.SetAdapter(this);
                _currenciesList.gameObject.SetActive(true);
            }
            else
            {
                _charsText.gameObject.SetActive(false);
                _currenciesList.gameObject.SetActive(false);
            }

            // The price goes to the real_money_format text in cents.
            _priceText.SetText("real_money_format", _premPurchaseItem.PriceCents);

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

        private IEnumerator FixIconSize()
        {
            yield return new WaitForEndOfFrame();
            _iconImage.SetNativeSize();
        }

        public int GetItemsCount() {
            // Zero rows when no farm item has been set up, otherwise one per entry in the farm's
            // currency data.
            return _farmTypeItem != null ? _farmTypeItem.CurrencyData.Count : 0;
        }

        public void SetupView(int i, GameObject itemObject) {
            // Uses the currency sprite container from SetupSprites, which must have run before the
            // list lays out rows.
            itemObject.GetComponent<Image>().sprite = _currencySpritesContainer.GetSmallCurrencySprite(_farmTypeItem.CurrencyData[i].Currency);
        }

        /// <summary>
        /// Receives the clicked row and the item it was set up with.
        /// </summary>
        public delegate void BuyClickHandler(DefaultPremPurchaseView view, PremPurchaseItem premPurchaseItem);
    }
}
