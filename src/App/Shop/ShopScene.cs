/*
 * Runs the shop screen: a fixed set of slot views, each offered a farm picked for its slot, plus
 * buttons for the premium shop, a list of the offers and resetting redeem times after an ad. Start
 * wires the buttons and slot clicks once and builds the offers through SetupFarms, which Restart
 * repeats after clearing the offer list. _farmShopItems mirrors the offers on display. Buying one
 * with money charges it, adds the farm to the inventory, empties its slot view, drops it from the
 * list and stores the purchase time for that slot. Premium buys go through the purchase helper and
 * close the dialog only when it reports no error.
 */
using System.Collections.Generic;
using UnityEngine;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.App.Tasks;
using Branovia.BitcoinDealer.Library;
using System;
using Branovia.BitcoinDealer.App.Currencies;
using UnityEngine.UI;
using Branovia.BitcoinDealer.App.DataSaving;
using System.Linq;
using Branovia.BitcoinDealer.App.PremShop;

namespace Branovia.BitcoinDealer.App.Shop
{
    public class ShopScene : MonoBehaviour
    {
        [SerializeField]
        private ShopFarmView[] _farmViews;

        [SerializeField]
        private Button _shopListButton;

        [SerializeField]
        private Button _premShopButton;

        [SerializeField]
        private Button _resetPurchaseTimeButton;

        private FarmSpritesContainer _spritesContainer;

        /// <summary>
        /// Offers on display, shared between the slot views and the list dialog; GetFarmView maps
        /// an entry back to its view.
        /// </summary>
        private List<FarmShopItem> _farmShopItems = new List<FarmShopItem>();

        void Start()
        {
            _spritesContainer = FindObjectOfType<FarmSpritesContainer>();

            _premShopButton.onClick.AddListener(ShowPremShopDialog);
            _shopListButton.onClick.AddListener(ShowShopListDialog);
            _resetPurchaseTimeButton.onClick.AddListener(ShowResetRedeemTimeDialog);

            foreach (var shopView in _farmViews)
                shopView.OnClick += OnFarmViewClick;

            SetupFarms();
        }

        /// <summary>
        /// Handlers wired in Start stay attached, so only the offers are rebuilt.
        /// </summary>
        public void Restart()
        {
            _farmShopItems.Clear();
            SetupFarms();
        }

        private void SetupFarms()
        {
            // The best and locked types are computed once and passed into every slot lookup.
            var bestTypes = ShopUtils.GetBestFarmTypes();
            var lockedTypes = ShopUtils.GetLockedFarmTypes();

            foreach (var farmView in _farmViews)
            {
                var farmType = ShopUtils.GetFarmTypeForSlot(farmView.ShopSlot, bestTypes, lockedTypes);

                // A slot shows nothing when no farm type fits it or it has already been redeemed,
                // and such slots add no entry to _farmShopItems.
                if (farmType != FarmType.None && !ShopUtils.SlotReedemed(farmView.ShopSlot))
                {
                    var newFarm = ShopUtils.GetNewFarm(farmType);

                    // The price is read from the farm type's table when the offer is built and
                    // kept in the item.
                    var item = new FarmShopItem(newFarm, FarmTypeItem.Items[newFarm.FarmType].Price.Value);
                    farmView.SetupFarm(_spritesContainer, item);

                    _farmShopItems.Add(item);
                }
                else
                {
                    farmView.SetupFarm(_spritesContainer, null);
                }
            }
        }

        private void ShowPremShopDialog()
        {
            FindObjectOfType<BitcoinDialogContainer>().ShowPremPurchaseDialog();
        }

        private void ShowShopListDialog()
        {
            // Only unlocked farms go into the list, so locked offers appear only as slot views.
            var values = new List<object>(_farmShopItems.Where(item => InventoryUtils.IsFarmUnlocked(item.Farm.FarmType)));

            FindObjectOfType<BitcoinDialogContainer>().ShowShopListDialog(values, (dialog, item) =>
            {
                // The list dialog gives back only the item, so the slot view is found by matching
                // it against each view's current item.
                OnBuyClicked(GetFarmView(item), dialog, item);
            }, OnPremBuyClicked );
        }

        private void ShowResetRedeemTimeDialog()
        {
            FindObjectOfType<BitcoinDialogContainer>().ShowTwoButtonsDialog("shop_reset_redeem_time_dialog_title", "shop_reset_redeem_time_dialog_message", () =>
            {
                FindObjectOfType<AdsHelper>().PlayVideo(() =>
                {
                    // Runs only inside the video callback, and Restart then rebuilds every slot.
                    ShopUtils.ResetReedemTime();
                    Restart();
                });
            }, null);
        }

        private void OnFarmViewClick(ShopFarmView view, FarmShopItem farmShopItem)
        {
            if (InventoryUtils.IsFarmUnlocked(farmShopItem.Farm.FarmType))
            {
                if (farmShopItem.Farm != null)
                {
                    FindObjectOfType<BitcoinDialogContainer>().ShowShopConfirmDialog(farmShopItem,
                        (dialog, fsi) => OnBuyClicked(view, dialog, fsi),
                        (dialog, ppi) => OnPremBuyClicked(dialog, ppi)
                    );
                    StaticContainer.SoundPlayer.PlaySound("07_click");
                }
            }
            else
            {
                if (farmShopItem.Farm != null)
                {
                    // The locked message is formatted with the farm type's price.
                    FindObjectOfType<DialogsContainer>().ShowOneButtonDialog("shop_locked_dialog_title", new object[] { }, "shop_locked_dialog_message", new object[]{
                        FarmTypeItem.Items[farmShopItem.Farm.FarmType].Price.Value,
                    });
                }
            }
        }

        private void OnBuyClicked(ShopFarmView farmView, Dialog dialog, FarmShopItem farmShopItem)
        {
            if (farmShopItem == null) return;

            // Example: with 500 money and a price of 300, the check passes and 200 remains. With
            // 200 money the purchase stops and a toast is shown.
            if (CurrencyUtils.GetMoneyCount() >= farmShopItem.Price)
            {
                CurrencyUtils.AddMoneyCount(-farmShopItem.Price);

                InventoryUtils.AddFarm(farmShopItem.Farm);
                StaticContainer.SoundPlayer.PlaySound("18_money_spend");
                Messenger.Broadcast(MessengerKeys.MoneyCountChanged);

                // Clearing the view and the list entry keeps the shown offers and _farmShopItems
                // in step.
                farmView.SetupFarm(_spritesContainer, null);
                _farmShopItems.Remove(farmShopItem);

                // Records the purchase moment for this slot as UTC ticks.
                ShopUtils.SetRedeemTime(farmView.ShopSlot, DateTime.UtcNow.Ticks);

                dialog.Hide();

                Debug.Log("[ShopScene] OnBuyClicked : purchased");

                FindObjectOfType<TaskController>().OnFarmPurchased(farmShopItem.Farm.FarmType);
            }
            else
            {
                FindObjectOfType<BitcoinDialogContainer>().ShowToast("Toast_no_enough_money");
            }
        }

        private void OnPremBuyClicked(Dialog dialog, PremPurchaseItem premPurchaseItem)
        {
            StaticContainer.PremPurchaseHelper.MakePurchase(premPurchaseItem.Sku, error =>
            {
                // A null or empty error string counts as success.
                if (string.IsNullOrEmpty(error))
                {
                    dialog.Hide();
                    FindObjectOfType<BitcoinDialogContainer>().ShowPremPurchaseCompletedDialog(premPurchaseItem);
                }
                else
                    FindObjectOfType<BitcoinDialogContainer>().ShowToast("error_format_string", error);
            });
        }

        private ShopFarmView GetFarmView(FarmShopItem farmShopItem)
        {
            // Each slot's current item is compared with ==, and null is returned when no slot
            // holds it.
            foreach (var farmView in _farmViews)
                if (farmView.FarmShopItem == farmShopItem)
                    return farmView;

            return null;
        }
    }
}
