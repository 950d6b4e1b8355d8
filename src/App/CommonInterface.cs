/*
 * Wires the shared on-screen interface: a money counter kept in sync through the MoneyCountChanged
 * message, and optional buttons that open dialogs or change location. OnEnable subscribes
 * UpdateMoney and OnDisable removes it, so the counter follows money changes only while the object
 * is active. Start sets the counter's format and first value and hooks up whichever buttons were
 * assigned in the inspector. Every field is null-checked, so the same component works in scenes
 * that leave some of them empty. Dialogs and scenes are looked up with FindObjectOfType at click
 * time rather than stored.
 */
using Branovia.BitcoinDealer.App.Common;
using Branovia.BitcoinDealer.App.Exchange;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Home;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.Map;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App
{
    public class CommonInterface : MonoBehaviour
    {
        [SerializeField]
        private CounterText _moneyText;
        [SerializeField]
        private Button _moreMoneyButton;
        [SerializeField]
        private Button _inventoryButton;
        [SerializeField]
        private Button _postButton;
        [SerializeField]
        private Button _menuButton;
        [SerializeField]
        private Button _mapButton;
        [SerializeField]
        private Button _additionalMapButton;

        private void OnEnable()
        {
            Messenger.AddListener(MessengerKeys.MoneyCountChanged, UpdateMoney);
        }

        private void Start()
        {
            if (_moneyText != null)
            {
                // The format comes from the locale text stored under the Dollar currency's
                // FormatKey. It must be set before the first value below is displayed.
                _moneyText.Format = StaticContainer.LocaleHelper.GetText(Currencies.CurrencyItem.Items[Currencies.Currency.Dollar].FormatKey);
            }
            if (_moneyText != null)
            {
                // Passes false for the initial value, while UpdateMoney passes true for later
                // changes.
                _moneyText.SetRealValue(Currencies.CurrencyUtils.GetMoneyCount(), false);
                // Marking the layout is deferred to a coroutine so that it runs after this frame's
                // text change.
                StartCoroutine(UpdateMoneyWidth());
            }
            if (_moreMoneyButton != null)
            {
                _moreMoneyButton.onClick.AddListener(() =>
                {
                    // Flow: the positive button plays a video, and the video's completion callback
                    // adds 1000 money, plays a sound and broadcasts MoneyCountChanged, which
                    // reaches UpdateMoney here. The negative handler is null.
                    FindObjectOfType<BitcoinDialogContainer>().ShowTwoButtonsDialog("home_watch_video_for_money_title", "home_watch_video_for_money_description", 
                        () =>
                        {
                            StaticContainer.AdsHelper.PlayVideo(() =>
                            {
                                Currencies.CurrencyUtils.AddMoneyCount(1000);
                                StaticContainer.SoundPlayer.PlaySound("19_money_get", 1f);
                                Messenger.Broadcast(MessengerKeys.MoneyCountChanged);
                            });
                        }, null);
                });
            }
            if (_inventoryButton != null)
            {
                _inventoryButton.onClick.AddListener(ShowInventory);
            }
            if (_postButton != null)
            {
                _postButton.onClick.AddListener(ShowPackagesList);
            }
            if (_menuButton != null)
            {
                _menuButton.onClick.AddListener(() =>
                {
                    FindObjectOfType<BitcoinDialogContainer>().ShowMenuDialog();
                });
            }
            if (_mapButton != null)
            {
                _mapButton.onClick.AddListener(() =>
                {
                    FindObjectOfType<BitcoinCommonScene>().ChangeLocation(Location.Map);
                });
            }
            if (_additionalMapButton != null)
            {
                _additionalMapButton.onClick.AddListener(() =>
                {
                    FindObjectOfType<BitcoinCommonScene>().ChangeLocation(Location.Map);
                });
            }
        }

        private System.Collections.IEnumerator UpdateMoneyWidth()
        {
            // Waiting until the end of the frame lets the new text be applied first, so the
            // rebuild sizes the counter's RectTransform to the current text.
            yield return new WaitForEndOfFrame();
            LayoutRebuilder.MarkLayoutForRebuild(_moneyText.transform as RectTransform);
        }

        private void OnDisable()
        {
            Messenger.RemoveListener(MessengerKeys.MoneyCountChanged, UpdateMoney);
        }

        private void UpdateMoney()
        {
            if (_moneyText != null)
            {
                _moneyText.SetRealValue(Currencies.CurrencyUtils.GetMoneyCount(), true);
            }
        }

        private void ShowInventory()
        {
            HomeScene homeScene = FindObjectOfType<HomeScene>();
            FarmsController controller = FindObjectOfType<FarmsController>();
            InventoryDialog.ICallback callback = controller;
            // FindObjectOfType returns null when no FarmsController is in the scene, and a
            // StaticCallback is then used instead. The premium-buy handler is likewise supplied
            // only when a HomeScene exists.
            if (callback == null)
            {
                callback = new StaticCallback();
            }
            BitcoinDialogContainer dialogContainer = FindObjectOfType<BitcoinDialogContainer>();
            dialogContainer.ShowInventoryDialog(callback, homeScene != null ? new InventoryDialog.PremBuyClickedHandler(homeScene.OnPremBuyClicked) : null);
        }

        private void ShowPackagesList()
        {
            BitcoinDialogContainer dialogContainer = FindObjectOfType<BitcoinDialogContainer>();
            dialogContainer.ShowPackagesListDialog();
        }
    }
}
