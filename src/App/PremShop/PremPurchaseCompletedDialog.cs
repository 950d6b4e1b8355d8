/*
 * Dialog presenting a premium purchase item's icon, title and details. Awake finds the sprite
 * containers and wires OK to Hide, so Setup has to come after Awake. Setup picks one of two
 * layouts. Farm items show a farm description, a mining-rate line and a currency list with this
 * dialog as adapter; other items show only the plain description.
 */
using System.Collections;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.Library.Collections;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.PremShop
{
    public class PremPurchaseCompletedDialog : Dialog, ListView.IListAdapter
    {
        [SerializeField]
        private Image _iconImage;
        [SerializeField]
        private Library.View.LocalizedText _titleText;
        [SerializeField]
        private Library.View.LocalizedText _descriptionText;

        [SerializeField]
        private Library.View.LocalizedText _farmDescriptionText;
        [SerializeField]
        private Library.View.LocalizedText _farmCharsText;
        [SerializeField]
        private ListView _farmCurrenciesList;

        [SerializeField]
        private Button _okButton;

        private PremPurchaseSpritesContainer _premPurchaseSpritesContainer;
        private CurrencySpritesContainer _currencySpritesContainer;
        
        private FarmTypeItem _farmTypeItem;

        private void Awake()
        {
            _premPurchaseSpritesContainer = FindObjectOfType<PremPurchaseSpritesContainer>();
            _currencySpritesContainer = FindObjectOfType<CurrencySpritesContainer>();

            _okButton.onClick.AddListener(Hide);
        }

        public void Setup(PremPurchaseItem premPurchaseItem)
        {
            _iconImage.sprite = _premPurchaseSpritesContainer.GetSprite(premPurchaseItem.PremPurchase);
            // Resizes the icon to its native size once the frame ends.
            StartCoroutine(FixIconSize());
            
            _titleText.SetText(premPurchaseItem.NameKey);

            // Each branch turns on its own widgets and turns off the other set, so one dialog can
            // show either kind.
            if (premPurchaseItem is FarmPremPurchaseItem)
            {
                _descriptionText.gameObject.SetActive(false);

                _farmDescriptionText.gameObject.SetActive(true);
                _farmCharsText.gameObject.SetActive(true);
                _farmCurrenciesList.gameObject.SetActive(true);

                _farmTypeItem = FarmTypeItem.Items[((FarmPremPurchaseItem) premPurchaseItem).FarmType];
                _farmDescriptionText.SetText(premPurchaseItem.DescriptionKey);
                
                _farmTypeItem = FarmTypeItem.Items[((FarmPremPurchaseItem) premPurchaseItem).FarmType];
                // Joins the Farm_description text and the approximate daily amount, formatted as
                // money, with a space.
                _farmCharsText.SetMultiText(" ",
                    new Tuple<string, object[]>("Farm_description", new object[0]),
                    new Tuple<string, object[]>("money_format", new object[] { InventoryUtils.GetApproximateMinePerDay(_farmTypeItem) }));
                
                // Set last so the list reads the farm item assigned above.
                _farmCurrenciesList.SetAdapter(this);
            }
            else
            {
                _descriptionText.gameObject.SetActive(true);
                
                _farmDescriptionText.gameObject.SetActive(false);
                _farmCharsText.gameObject.SetActive(false);
                _farmCurrenciesList.gameObject.SetActive(false);

                _descriptionText.SetText(premPurchaseItem.DescriptionKey);
            }
        }

        private IEnumerator FixIconSize()
        {
            yield return new WaitForEndOfFrame();
            _iconImage.SetNativeSize();
        }

        public int GetItemsCount()
        {
            // Zero rows until a farm item has been set up.
            return _farmTypeItem != null ? _farmTypeItem.CurrencyData.Count : 0;
        }

        public void SetupView(int i, GameObject itemObject)
        {
            // One small currency icon per entry in the farm's currency data.
            itemObject.GetComponent<Image>().sprite =
                _currencySpritesContainer.GetSmallCurrencySprite(_farmTypeItem.CurrencyData[i].Currency);
        }
    }
}
