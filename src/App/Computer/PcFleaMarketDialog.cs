/*
 * Lists the player's flea market listings, each tying a saved product to an inventory farm, and
 * lets the player put a free farm up for sale or collect a finished sale. On Awake it loads farms
 * and saved products and deletes any product whose farm no longer exists. It then acts as the list
 * adapter, binding each row to its product and matching farm. Adding takes three steps: the add
 * row opens an inventory picker, a pick opens a confirm dialog, and confirming builds and saves a
 * new product. Collecting deletes the farm and the product and pays out the product's price.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.FleaMarket;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Dialogs;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Computer
{
    public class PcFleaMarketDialog : Dialog, Library.View.ListView.IListAdapter, SelectInventoryDialog.ICallback
    {
        [SerializeField]
        private Library.View.ListView _fleaMarketList;
        [SerializeField]
        private PcFleaMarketNewItemListView _newItemView;

        private FarmSpritesContainer _spritesContainer;
        private List<InventoryFarm> _farms;
        private List<FleaMarketProduct> _products;

        private void Awake()
        {
            _farms = InventoryUtils.GetAllFarms().ToList();
            _products = BitcoinStaticContainer.BitcoinDataHelper.GetFleaMarketProducts();

            // Iterates over a copy so products can be removed from _products inside the loop. This
            // pruning is what lets SetupView use First and still always find a matching farm.
            foreach (var product in _products.ToList())
            {
                if (_farms.FirstOrDefault(farm => product.FarmId == farm.Id) == null)
                {
                    BitcoinStaticContainer.BitcoinDataHelper.Delete(product);
                    _products.Remove(product);
                }
            }

            _spritesContainer = FindObjectOfType<FarmSpritesContainer>();
        }

        protected override void Start()
        {
            base.Start();

            _fleaMarketList.SetAdapter(this);
            _newItemView.Setup(OnAddClicked);
            // Moves the add row to the end so it stays below the product rows.
            _newItemView.GetComponent<RectTransform>().SetAsLastSibling();
        }

        public int GetItemsCount()
        {
            return _products.Count;
        }

        public void SetupView(int i, GameObject itemObject)
        {
            itemObject.GetComponent<PcFleaMarketListView>()
                .Setup(_spritesContainer, _products[i], _farms.First(farm => farm.Id == _products[i].GetFarmId()),
                    OnCompleteClicked);
        }

        private void OnCompleteClicked(PcFleaMarketListView view, FleaMarketProduct product, InventoryFarm farm)
        {
            // Pays out only once start time plus duration, both in ticks, has passed. An earlier
            // click does nothing.
            if (product.GetStartTime() + product.GetDuration() <= DateTime.UtcNow.Ticks)
            {
                InventoryUtils.DeleteFarm(farm);
                BitcoinStaticContainer.BitcoinDataHelper.Delete(product);
                CurrencyUtils.AddMoneyCount(product.Price);
                Messenger.Broadcast(MessengerKeys.MoneyCountChanged);

                // The index is read before removal, because IndexOf returns -1 once the product is
                // gone.
                _fleaMarketList.OnItemRemoved(_products.IndexOf(product));
                _products.Remove(product);
            }
        }

        public void OnYesClicked(InventoryFarm farm)
        {
            // The price update time starts equal to the start time, so the first price rise is
            // measured from the moment of listing.
            var product = new FleaMarketProduct();
            var now = DateTime.UtcNow.Ticks;
            product.SetFarmId(farm.Id);
            product.SetStartTime(now);
            product.SetDuration(FleaMarketUtils.GetDuration(farm));
            product.SetPrice(FleaMarketUtils.GetStartPrice(farm));
            product.SetPriceUpdateTime(now);

            BitcoinStaticContainer.BitcoinDataHelper.Save(product);
            _products.Add(product);
            _fleaMarketList.OnItemAdded();
            // The new row is appended after the add row, so the add row is moved back to the end.
            _newItemView.GetComponent<RectTransform>().SetAsLastSibling();
        }

        public void OnAddClicked()
        {
            // Only free farms that are not premium can be offered.
            var farms = InventoryUtils.GetFreeFarms()
                .Where(f => !Branovia.BitcoinDealer.App.PremShop.PremPurchaseUtils.IsFarmPrem(f.FarmType))
                .ToList();
            FindObjectOfType<BitcoinDialogContainer>().ShowInventorySelectDialog(farms, new List<InventoryFarm>(), this);
        }

        public void OnSelectClicked(SelectInventoryDialog dialog, InventoryFarm farm)
        {
            FindObjectOfType<BitcoinDialogContainer>()
                .ShowPcFleaMarketConfirmDialog(_spritesContainer, farm, () => { OnYesClicked(farm); });
        }

        public void OnDeselectClicked(SelectInventoryDialog dialog, InventoryFarm farm)
        {
        }
    }
}
