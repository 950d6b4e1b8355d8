/*
 * Lists post orders the player can buy and turns a confirmed order into a package. Start first
 * lets PostUtils add orders if needed, then reads the order list and binds itself as the list
 * adapter. A click compares the player's money with the price: if there is enough, a confirm
 * dialog appears, otherwise a toast. Confirming charges the money, creates and stores a package
 * stamped with the current time, and tells the task controller. It then removes the order from the
 * list, from storage and from the view.
 */
using System.Collections.Generic;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Post;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.App.Tasks;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Dialogs;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Computer
{
    public class PcPostOrdersListDialog : Dialog, Library.View.ListView.IListAdapter
    {
        [SerializeField]
        private Library.View.ListView _ordersList;

        private List<OrderData> _orderDatas;

        private FarmSpritesContainer _farmSpritesContainer;

        private void Awake()
        {
            _farmSpritesContainer = FindObjectOfType<FarmSpritesContainer>();
        }

        protected override void Start()
        {
            base.Start();

            // Runs before GetOrderDatas so that any orders it adds are included in the list read
            // next.
            PostUtils.AddOrdersIfNeeded();

            _orderDatas = PostUtils.GetOrderDatas();
            _ordersList.SetAdapter(this);
        }

        public int GetItemsCount()
        {
            return _orderDatas.Count;
        }

        public void SetupView(int i, GameObject itemObject)
        {
            itemObject.GetComponent<PcPostOrderListView>().Setup(_farmSpritesContainer, _orderDatas[i], OnOrderClicked);
        }

        private void OnOrderClicked(PcPostOrderListView view, OrderData orderData)
        {
            var price = orderData.GetPrice();
            if (CurrencyUtils.GetMoneyCount() >= price)
                FindObjectOfType<BitcoinDialogContainer>()
                .ShowTwoButtonsDialog("OrdersPcList_confirm_title", "OrdersPcList_confirm_message", () =>
                    {
                        // A zero price or no farm type ends the purchase with nothing charged.
                        if (price == 0 || orderData.GetFarmType() == FarmType.None)
                            return;

                        CurrencyUtils.AddMoneyCount(-price);
                        var package = PostUtils.GetNewPackage(orderData.GetFarmType());
                        package.SetStartTime(System.DateTime.UtcNow.Ticks);
                        PostUtils.AddPackage(package);
                        StaticContainer.SoundPlayer.PlaySound("18_money_spend", 1.0f);
                        Messenger.Broadcast(MessengerKeys.MoneyCountChanged);

                        FindObjectOfType<TaskController>().OnPackageOrdered(package);

                        // The index is taken before removal and passed to the list view so it can
                        // drop the matching row.
                        var index = _orderDatas.IndexOf(orderData);
                        _orderDatas.Remove(orderData);
                        PostUtils.RemoveOrderData(orderData);
                        _ordersList.OnItemRemoved(index);
                    });
            else
            {
                FindObjectOfType<BitcoinDialogContainer>().ShowToast("Toast_no_enough_money");
            }
        }
    }
}
