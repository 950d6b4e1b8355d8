/*
 * Shows a dialog that lists every farm placed in a slot, one StatsView row per farm. Start pairs
 * each slot state holding a farm id with the inventory farm of that id, and the list view draws
 * rows through this adapter. Row buttons report back through StatsView.ICallback. Each handler
 * passes the change on to the ICallback given by SetCallback, which must be set before any click,
 * and then redraws that farm's row.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Branovia.BitcoinDealer.App.Common;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.App.Tasks;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Collections;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Stats
{
    public class StatsDialog : Dialog, ListView.IListAdapter, StatsView.ICallback
    {
        [SerializeField] private ListView _listView;

        private List<InventoryFarm> _farms;

        private FarmSpritesContainer _farmSpritesContainer;
        private CurrencySpritesContainer _currencySpritesContainer;

        private ICallback _callback;

        /// <summary>
        /// The sprite containers are looked up in Awake so they exist before any row is drawn.
        /// </summary>
        private void Awake()
        {
            _farmSpritesContainer = FindObjectOfType<FarmSpritesContainer>();
            _currencySpritesContainer = FindObjectOfType<CurrencySpritesContainer>();
        }

        protected override void Start()
        {
            base.Start();

            var farmSlotStates = BitcoinStaticContainer.BitcoinDataHelper.GetSlotStates();
            var inventoryFarms = InventoryUtils.GetAllFarms();
            // Slots with a FarmId of 0 or less are empty. First throws if a slot names an id that
            // is absent from the inventory.
            _farms = farmSlotStates.Where(state => state.FarmId > 0)
                .Select(state => inventoryFarms.First(farm => farm.Id == state.FarmId)).ToList();

            // The adapter is set only after _farms is filled, since GetItemsCount and SetupView
            // read it.
            _listView.SetAdapter(this);
        }

        public void SetCallback(ICallback callback)
        {
            _callback = callback;
        }

        public int GetItemsCount()
        {
            return _farms.Count;
        }

        public void SetupView(int i, GameObject itemObject)
        {
            var statsView = itemObject.GetComponent<StatsView>();
            statsView.SetupSprites(_farmSpritesContainer, _currencySpritesContainer);
            // Rows are numbered from 1. Sprites are passed before the data because SetupData uses
            // them.
            statsView.SetupData(i + 1, _farms[i], this);
        }

        public void OnOnClicked(StatsView statsView, InventoryFarm farm)
        {
            _callback.SetFarmOn(farm, true);
            // The row is found by the farm's position in _farms, so only that row is redrawn.
            _listView.OnItemChanged(_farms.IndexOf(farm));
        }

        public void OnOffClicked(StatsView statsView, InventoryFarm farm)
        {
            _callback.SetFarmOn(farm, false);
            _listView.OnItemChanged(_farms.IndexOf(farm));
        }

        public void OnCurrencyClicked(StatsView statsView, InventoryFarm farm, Currency currency)
        {
            _callback.SetFarmCurrency(farm, currency);
            _listView.OnItemChanged(_farms.IndexOf(farm));
        }

        /// <summary>
        /// The repair goes ahead when money is at least the price, so 100 money against a price of
        /// 100 leaves 0. Otherwise a toast is shown and nothing changes.
        /// </summary>
        public void OnRepairClicked(StatsView statsView, InventoryFarm farm)
        {
            var price = InventoryUtils.GetRepairPrice(farm);
            if (CurrencyUtils.GetMoneyCount() >= price)
            {
                CurrencyUtils.AddMoneyCount(-price);
                Messenger.Broadcast(MessengerKeys.MoneyCountChanged);
                var repairWorkingTime = InventoryUtils.GetFarmRepairWorkingTime(farm);
                // Stopped first, so the time since the worn-out farm's last start is not taken from the new working time.
                _callback.SetFarmOn(farm, false);
                farm.SetWorkingTimeLeft(repairWorkingTime);
                _callback.SetFarmOn(farm, true);
                _listView.OnItemChanged(_farms.IndexOf(farm));
                StaticContainer.SoundPlayer.PlaySound("21_repair_sound", 1f);
                Debug.Log("[StatsDialog] OnRepairClicked : repired");
            }
            else
            {
                FindObjectOfType<BitcoinDialogContainer>().ShowToast("Toast_no_enough_money");
            }
        }

        public interface ICallback
        {
            void SetFarmOn(InventoryFarm farm, bool on);

            void SetFarmCurrency(InventoryFarm farm, Currency currency);
        }
    }
}
