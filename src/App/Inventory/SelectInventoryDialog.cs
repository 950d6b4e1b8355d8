/*
 * Dialog that lists farms for the player to pick, marks the ones already chosen, and reports one
 * select or deselect to its caller before it closes. It adapts the list to SelectInventoryView
 * rows and acts as their callback, passing each click on through its own ICallback. When there are
 * no farms, the list is hidden and a button moves the scene to the shop location. Setup must
 * supply the farms and the callback before any row is clicked.
 */
using System.Collections.Generic;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Map;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using static Branovia.BitcoinDealer.Library.View.ListView;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Inventory
{
    public class SelectInventoryDialog : Dialog, IListAdapter, SelectInventoryView.ICallback
    {
        [SerializeField] private GameObject _listParent;
        [SerializeField] private ListView _listView;
        [SerializeField] private Button _emptyListButton;
        
        private FarmSpritesContainer _farmSpritesContainer;
        private CurrencySpritesContainer _currencySpritesContainer;

        /// <summary>
        /// Start empty so the list reports zero items before Setup.
        /// </summary>
        private List<InventoryFarm> _inventoryFarms = new List<InventoryFarm>();
        private List<InventoryFarm> _selectedFarms = new List<InventoryFarm>();
        private ICallback _callback;

        /// <summary>
        /// The sprite containers come from the scene, not the inspector, and are passed to every
        /// row in SetupView.
        /// </summary>
        private void Awake()
        {
            _farmSpritesContainer = (FarmSpritesContainer) FindObjectOfType(typeof(FarmSpritesContainer));
            _currencySpritesContainer = (CurrencySpritesContainer) FindObjectOfType(typeof(CurrencySpritesContainer));
        }
        
        protected override void Start()
        {
            base.Start();
            _listView.SetAdapter(this);

            _emptyListButton.onClick.AddListener(() =>
            {
                ((BitcoinCommonScene) FindObjectOfType(typeof(BitcoinCommonScene))).ChangeLocation(Location.Shop);
            });
        }
        
        /// <summary>
        /// Keeps the caller's list references, not copies. The callback is stored after the list
        /// refresh, and rows report to this dialog rather than to _callback directly.
        /// </summary>
        public void Setup(List<InventoryFarm> inventoryFarms, List<InventoryFarm> selectedFarms, ICallback callback)
        {
            _inventoryFarms = inventoryFarms;
            _selectedFarms = selectedFarms;
            _listView.OnItemsChanged();
            UpdateEmptyState();
            _callback = callback;
        }

        public int GetItemsCount()
        {
            return _inventoryFarms.Count;
        }

        public void SetupView(int i, GameObject itemObject)
        {
            var view = itemObject.GetComponent<SelectInventoryView>();
            view.SetupSprites(_farmSpritesContainer, _currencySpritesContainer);
            // A farm counts as selected when List.Contains finds an entry in _selectedFarms that
            // is equal to it.
            view.SetupData(_inventoryFarms[i], _selectedFarms.Contains(_inventoryFarms[i]), this);
            
            UpdateEmptyState();
        }

        private void UpdateEmptyState()
        {
            if (GetItemsCount() == 0)
            {
                _listParent.SetActive(false);
                _emptyListButton.gameObject.SetActive(true);
            }
            else
            {
                _listParent.SetActive(true);
                _emptyListButton.gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// Every selection or deselection closes the dialog, so only one farm changes each time it
        /// is opened.
        /// </summary>
        public void OnSelectClicked(SelectInventoryView view, InventoryFarm farm)
        {
            _callback.OnSelectClicked(this, farm);
            Hide();
        }

        public void OnDeselectClicked(SelectInventoryView view, InventoryFarm farm)
        {
            _callback.OnDeselectClicked(this, farm);
            Hide();
        }

        public interface ICallback
        {
            void OnSelectClicked(SelectInventoryDialog dialog, InventoryFarm farm);
            void OnDeselectClicked(SelectInventoryDialog dialog, InventoryFarm farm);
        }
    }
}
