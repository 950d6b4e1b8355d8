/*
 * Lists the player's farms in a recycled list view, interleaved with premium farm offers, and lets
 * the player take a farm out of its slot or sell it. Setup rebuilds the item list from stored
 * farms and slot states; the list view then asks this adapter for the count, a view type per row,
 * and row binding. Slot changes and sales go back through the caller's ICallback, and premium
 * offer clicks go through an optional handler. Setup must supply a callback before rows are
 * clicked, since the click handlers call it directly. With no items, only a button leading to the
 * shop is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Map;
using Branovia.BitcoinDealer.App.PremShop;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.App.Tasks;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.DropJump.App.Products;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Inventory
{
    public class InventoryDialog : Dialog, TypedListView.IListAdapter, InventoryView.ICallback
    {
        /// <summary>
        /// Supplied through Setup. OnActiveClicked calls SetFarmToSlot with a null farm for the
        /// farm's slot, and OnSellFarm runs before the farm is deleted from storage.
        /// </summary>
        public interface ICallback
        {
            void SetFarmToSlot (FarmSlot slot, InventoryFarm farm);

            void OnSellFarm (InventoryFarm farm);
        }

        /// <summary>
        /// Optional; without one, clicks on offers do nothing.
        /// </summary>
        public delegate void PremBuyClickedHandler (InventoryDialog dialog, PremPurchaseItem premPurchaseItem);

        [SerializeField]
        private GameObject _listParent = null;
        [SerializeField]
        private TypedListView _listView = null;
        [SerializeField]
        private Button _emptyListButton = null;

        private FarmSpritesContainer _farmSpritesContainer;
        private CurrencySpritesContainer _currencySpritesContainer;
        private PremPurchaseSpritesContainer _premPurchaseSpritesContainer;

		private ICallback _callback;
        private PremBuyClickedHandler _onPremBuyClicked;

		private List<object> _items = new List<object> ();
        /// <summary>
        /// Snapshot of slot assignments taken in Setup; a farm row counts as active when any slot
        /// holds its farm id.
        /// </summary>
        private List<FarmSlotState> _slotStates = new List<FarmSlotState>();

        private void Awake ()
        {
            _farmSpritesContainer = FindObjectOfType <FarmSpritesContainer>();
            _currencySpritesContainer = FindObjectOfType <CurrencySpritesContainer>();
            _premPurchaseSpritesContainer = FindObjectOfType<PremPurchaseSpritesContainer>();
        }

        protected override void Start ()
        {
            base.Start ();

            _listView.SetAdapter (this);

            _emptyListButton.onClick.AddListener (() =>
            {
                FindObjectOfType<BitcoinCommonScene>().ChangeLocation (Location.Shop);
            });
        }

        /// <summary>
        /// Each insert shifts later items, so offers sit at final positions 3, 7 and 12. For
        /// example, 10 farms become 11 items after the first insert, 12 after the second and 13
        /// after the third. Two farms get no offers, and exactly 3 farms get only the first, placed
        /// at the end.
        /// </summary>
        public void Setup (ICallback callback, PremBuyClickedHandler onPremBuyClicked = null)
        {
			_callback = callback;
            _onPremBuyClicked = onPremBuyClicked;

            _slotStates.Clear ();
            _slotStates.AddRange (BitcoinStaticContainer.BitcoinDataHelper.GetSlotStates ());

			_items.Clear ();
			_items.AddRange (InventoryUtils.GetInventoryFarms ());
            if (_items.Count >= 3)
            {
                _items.Insert (3, PremPurchaseItem.Items[PremPurchase.Farm3]);
            }

            if (_items.Count >= 7)
            {
                _items.Insert (7, PremPurchaseItem.Items[PremPurchase.Farm2]);
            }

            if (_items.Count >= 12)
            {
                _items.Insert (12, PremPurchaseItem.Items[PremPurchase.Farm1]);
            }

            // Tells the list view to rebind all rows before the empty state is chosen.
            _listView.OnItemsChanged ();

            UpdateEmptyState ();
        }

        /// <summary>
        /// Zero items hides the list and shows the shop button.
        /// </summary>
        private void UpdateEmptyState ()
        {
            if (GetItemsCount () == 0)
            {
                _listParent.SetActive (false);
                _emptyListButton.gameObject.SetActive (true);
            }
            else
            {
                _listParent.SetActive (true);
                _emptyListButton.gameObject.SetActive (false);
            }
        }

		public int GetItemsCount ()
		{
			return _items.Count;
		}

        /// <summary>
        /// Type 0 is a farm row; type 1 is any other item, which SetupView treats as a premium
        /// offer.
        /// </summary>
        public int GetViewTypeNumber (int position)
        {
            if (_items[position] is InventoryFarm)
            {
                return 0;
            }

            return 1;
        }

        public void SetupView (int position, int type, GameObject itemObject)
        {
            var item = _items [position];

            if (type == 0)
            {
                InventoryFarm farm = (InventoryFarm) _items[position];
                InventoryView view = itemObject.GetComponent<InventoryView> ();
                view.SetupSprites (_farmSpritesContainer, _currencySpritesContainer);

                bool isActive = _slotStates.Any (state => state.FarmId == farm.Id);
                view.SetupData (farm, isActive, this);
            }
            else
            {
                DefaultPremPurchaseView view = itemObject.GetComponent <DefaultPremPurchaseView>();
                view.SetupSprites (_premPurchaseSpritesContainer, _currencySpritesContainer);
                view.SetupData ((PremPurchaseItem) item, (v, ppi) => { OnPremBuyClicked (ppi); });
            }
        }

        /// <summary>
        /// Finds the slot holding this farm, asks the callback to put no farm there, then rebinds
        /// the rows.
        /// </summary>
        public void OnActiveClicked (InventoryView view, InventoryFarm farm)
        {
            FarmSlot slot = _slotStates.First (ss => ss.FarmId == farm.Id).Slot;
            _callback.SetFarmToSlot (slot, null);

            _listView.OnItemsChanged ();

            StaticContainer.SoundPlayer.PlaySound ("10_farm_change");
        }

        /// <summary>
        /// Selling is allowed only when TaskUtils permits it; otherwise an explanatory dialog
        /// appears.
        /// </summary>
        public void OnSellClicked (InventoryView view, InventoryFarm farm)
        {
            if (TaskUtils.SellFarmAllowed ())
            {
                FindObjectOfType<BitcoinDialogContainer> ().ShowTwoButtonsDialog ("inventory_dialog_sell_dialog_title", "inventory_dialog_sell_dialog_message",
                    () =>
                    {
                        // Money is added at the price from InventoryUtils, and the money-changed
                        // message is sent before the farm is removed.
                        CurrencyUtils.AddMoneyCount (InventoryUtils.GetSellPrice (farm));
                        StaticContainer.SoundPlayer.PlaySound ("19_money_get");
                        Messenger.Broadcast (MessengerKeys.MoneyCountChanged);

                        _callback.OnSellFarm (farm);
                        InventoryUtils.DeleteFarm (farm);

                        // The index is read before removal, since the list view needs the removed
                        // row's old position.
                        int index = _items.IndexOf(farm);
                        _items.Remove (farm);

                        _listView.OnItemRemoved (index);
                        // Switches to the empty state if this was the last item.
                        UpdateEmptyState ();
                        StaticContainer.SoundPlayer.PlaySound ("10_farm_change");
                    });
            }
            else
            {
                FindObjectOfType<BitcoinDialogContainer>().ShowOneButtonDialog ("inventory_dialog_sell_blocked_dialog_title", "inventory_dialog_sell_blocked_dialog_message");
            }
        }

        private void OnPremBuyClicked (PremPurchaseItem premPurchaseItem)
        {
            // Does nothing when no handler was given to Setup.
            _onPremBuyClicked?.Invoke (this, premPurchaseItem);
        }
    }
}
