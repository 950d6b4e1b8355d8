/*
 * One row of the inventory farm list. It shows a farm's icon, name, estimated daily income and
 * currency icons, marks whether the farm is active, and offers a sell button for non-premium
 * farms. The row is also the adapter for its nested currency icon list and reads the FarmTypeItem
 * set in SetupData. Call SetupSprites before SetupData, because SetupData and SetupView use the
 * sprite containers. Clicks go to the ICallback given in SetupData, which decides what activating
 * or selling does.
 */
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.PremShop;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.Library.View;
using static Branovia.BitcoinDealer.Library.View.ListView;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Inventory
{
    public class InventoryView : MonoBehaviour, IListAdapter
    {
        /// <summary>
        /// Receives a row's button clicks together with the farm the row shows at that moment.
        /// </summary>
        public interface ICallback
        {
            void OnActiveClicked(InventoryView view, InventoryFarm farm);
            void OnSellClicked(InventoryView view, InventoryFarm farm);
        }

        [SerializeField] private Image _activatSign;
        [SerializeField] private Image _iconImage;
        [SerializeField] private LocalizedText _nameText;
        [SerializeField] private LocalizedText _descriptionText;
        [SerializeField] private LocalizedText _charsText;
        [SerializeField] private ListView _currenciesList;
        [SerializeField] private LocalizedText _priceText;
        [SerializeField] private Button _inactiveButton;
        [SerializeField] private Button _activeButton;
        [SerializeField] private Button _sellButton;

        private FarmSpritesContainer _farmSpritesContainer;
        private CurrencySpritesContainer _currencySpritesContainer;

        private ICallback _callback;
        private InventoryFarm _farm;
        private FarmTypeItem _farmTypeItem;
        
        /// <summary>
        /// Listeners are added once and read _farm and _callback when clicked. A row rebound by a
        /// later SetupData therefore reports its new farm without adding listeners again.
        /// </summary>
        private void Start()
        {
            _activeButton.onClick.AddListener(() =>
            {
                _callback.OnActiveClicked(this, _farm);
            });
            
            _sellButton.onClick.AddListener(() =>
            {
                _callback.OnSellClicked(this, _farm);
            });
        }

        public void SetupSprites(FarmSpritesContainer farmSpritesContainer, CurrencySpritesContainer currencySpritesContainer)
        {
            _farmSpritesContainer = farmSpritesContainer;
            _currencySpritesContainer = currencySpritesContainer;
        }

        public void SetupData(InventoryFarm farm, bool active, ICallback callback)
        {
            _farm = farm;
            _callback = callback;
            // The rest of the row and the currency adapter read this type entry.
            _farmTypeItem = FarmTypeItem.Items[farm.FarmType];
            
            _iconImage.sprite = _farmSpritesContainer.GetFarmSprite(farm.FarmType, FarmViewSide.Bot);
            _nameText.SetText(_farmTypeItem.NameKey);
            _descriptionText.SetText("Farm_description");
            _charsText.SetText("money_format", InventoryUtils.GetApproximateMinePerDay(_farmTypeItem));
            // Set after _farmTypeItem so the currency list counts this farm type's currencies.
            _currenciesList.SetAdapter(this);

            // Active rows show the sign and the active button. Inactive rows show the inactive
            // button instead.
            if (active)
            {
                _activatSign.gameObject.SetActive(true);
                _inactiveButton.gameObject.SetActive(false);
                _activeButton.gameObject.SetActive(true);
            }
            else
            {
                _activatSign.gameObject.SetActive(false);
                _inactiveButton.gameObject.SetActive(true);
                _activeButton.gameObject.SetActive(false);
            }
            
            // Premium farms cannot be sold from this row, so the price and sell button are hidden.
            if (!PremPurchaseUtils.IsFarmPrem(farm.FarmType))
            {
                _priceText.SetText("money_format", InventoryUtils.GetSellPrice(farm));
                _priceText.gameObject.SetActive(true);
                _sellButton.gameObject.SetActive(true);
            }
            else
            {
                _priceText.gameObject.SetActive(false);
                _sellButton.gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// Returns 0 until SetupData has run, so an unbound row's currency list shows nothing.
        /// </summary>
        public int GetItemsCount()
        {
            return _farmTypeItem != null ? _farmTypeItem.CurrencyData.Count : 0;
        }

        public void SetupView(int i, GameObject itemObject)
        {
            itemObject.GetComponent<Image>().sprite = _currencySpritesContainer.GetSmallCurrencySprite(_farmTypeItem.CurrencyData[i].Currency);
        }
    }
}
