/*
 * One row of the farm selection dialog. It shows a farm's icon, name, estimated daily income and
 * currency icons, plus a select or deselect button depending on whether the farm is already
 * chosen. It is the adapter for the nested currency icon list and reads the FarmTypeItem set in
 * SetupData. SetupSprites must run before SetupData, and clicks go to the ICallback given in
 * SetupData.
 */
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.Library.View;
using static Branovia.BitcoinDealer.Library.View.ListView;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Inventory
{
    public class SelectInventoryView : MonoBehaviour, IListAdapter
    {
        public interface ICallback
        {
            void OnSelectClicked(SelectInventoryView view, InventoryFarm farm);
            void OnDeselectClicked(SelectInventoryView view, InventoryFarm farm);
        }

        [SerializeField] private Image _iconImage;
        [SerializeField] private LocalizedText _nameText;
        [SerializeField] private LocalizedText _descriptionText;
        [SerializeField] private LocalizedText _charsText;
        [SerializeField] private ListView _currenciesList;
        [SerializeField] private GameObject _selectSign;
        [SerializeField] private Button _selectButton;
        [SerializeField] private Button _deselectButton;
        
        private FarmSpritesContainer _farmSpritesContainer;
        private CurrencySpritesContainer _currencySpritesContainer;

        private ICallback _callback;
        private InventoryFarm _farm;
        private FarmTypeItem _farmTypeItem;
        
        /// <summary>
        /// Listeners read _farm and _callback when clicked, so rebinding the row with SetupData
        /// redirects clicks without adding listeners again.
        /// </summary>
        private void Start()
        {
            _selectButton.onClick.AddListener(() =>
            {
                _callback.OnSelectClicked(this, _farm);
            });
            
            _deselectButton.onClick.AddListener(() =>
            {
                _callback.OnDeselectClicked(this, _farm);
            });
        }

        public void SetupSprites(FarmSpritesContainer farmSpritesContainer, CurrencySpritesContainer currencySpritesContainer)
        {
            _farmSpritesContainer = farmSpritesContainer;
            _currencySpritesContainer = currencySpritesContainer;
        }

        public void SetupData(InventoryFarm farm, bool selected, ICallback callback)
        {
            _farm = farm;
            _callback = callback;
            _farmTypeItem = FarmTypeItem.Items[farm.FarmType];
            
            _iconImage.sprite = _farmSpritesContainer.GetFarmSprite(farm.FarmType, FarmViewSide.Bot);
            _nameText.SetText(_farmTypeItem.NameKey);
            _descriptionText.SetText("Farm_description");
            _charsText.SetText("money_format", InventoryUtils.GetApproximateMinePerDay(_farmTypeItem));
            // The adapter is set after _farmTypeItem so the currency count matches this farm type.
            _currenciesList.SetAdapter(this);
            // A selected row shows the sign and only the deselect button. An unselected row shows
            // only the select button.
            _selectSign.SetActive(selected);
            _selectButton.gameObject.SetActive(!selected);
            _deselectButton.gameObject.SetActive(selected);
        }
        
        /// <summary>
        /// Zero before SetupData, so an unbound row shows no currency icons.
        /// </summary>
        public int GetItemsCount()
        {
            return _farmTypeItem != null ? _farmTypeItem.CurrencyData.Count : 0;
        }

        /// <summary>
        /// i runs over the type's CurrencyData, matching GetItemsCount.
        /// </summary>
        public void SetupView(int i, GameObject itemObject)
        {
            itemObject.GetComponent<Image>().sprite = _currencySpritesContainer.GetSmallCurrencySprite(_farmTypeItem.CurrencyData[i].Currency);
        }
    }
}
