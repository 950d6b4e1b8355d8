/*
 * Creates each game dialog from its own prefab and hands it to the base container. Every Show
 * method clones a serialized prefab with Instantiate and takes the dialog component from the
 * clone. It then passes in the caller's data and handlers, calls the inherited ShowDialog and
 * returns the component so the caller can keep working with the open dialog. Nothing is cached, so
 * each call builds a fresh instance. Setup always runs before ShowDialog, so a dialog has its data
 * and handlers before it is displayed.
 */
using Branovia.BitcoinDealer.App;
using Branovia.BitcoinDealer.App.Computer;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Exchange;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.Post;
using Branovia.BitcoinDealer.App.PremShop;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.App.Stats;
using Branovia.BitcoinDealer.App.View;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Dialogs;
using System.Collections.Generic;
using UnityEngine;

namespace Branovia.BitcoinDealer.App
{
    public class BitcoinDialogContainer : DialogsContainer
    {
        /// <summary>
        /// Prefab references are assigned in the Unity inspector. Each Show method reads its dialog
        /// component from the clone with GetComponent, which returns null when the prefab lacks
        /// that component, so the following setup call would then throw.
        /// </summary>
        [SerializeField]
        private GameObject _inventoryDialogPrefab;
        [SerializeField]
        private GameObject _selectInventoryDialogPrefab;
        [SerializeField]
        private GameObject _shopConfirmDialogPrefab;
        [SerializeField]
        private GameObject _statsDialogPrefab;
        [SerializeField]
        private GameObject _pcExchangeDialog;
        [SerializeField]
        private GameObject _pcExchangeCountDialog;
        [SerializeField]
        private GameObject _pcPurseDialog;
        [SerializeField]
        private GameObject _postPackagesListDialog;
        [SerializeField]
        private GameObject _postPackageContentDialog;
        [SerializeField]
        private GameObject _pcPostOrdersDialog;
        [SerializeField]
        private GameObject _pcFleaMarketDialog;
        [SerializeField]
        private GameObject _pcFleaMarketConfirmDialog;
        [SerializeField]
        private GameObject _pcBankWithdrawDialog;
        [SerializeField]
        private GameObject _exchangeCountDialog;
        [SerializeField]
        private GameObject _menuDialog;
        [SerializeField]
        private GameObject _electricityDialog;
        [SerializeField]
        private GameObject _premShopDialogDialog;
        [SerializeField]
        private GameObject _shopListDialog;
        [SerializeField]
        private GameObject _premPurchaseCompletedDialog;
        [SerializeField]
        private GameObject _exchangeBankDialog;
        [SerializeField]
        private GameObject _rateDialog;

        /// <summary>
        /// The optional premium-buy handler is forwarded to Setup as given.
        /// CommonInterface.ShowInventory passes null here when no HomeScene is in the scene.
        /// </summary>
        public InventoryDialog ShowInventoryDialog(InventoryDialog.ICallback callback, InventoryDialog.PremBuyClickedHandler onPremBuyClicked = null)
        {
            GameObject gameObject = Instantiate(_inventoryDialogPrefab);
            InventoryDialog dialog = gameObject.GetComponent<InventoryDialog>();
            dialog.Setup(callback, onPremBuyClicked);
            ShowDialog(gameObject);
            return dialog;
        }

        /// <summary>
        /// The hidden handler is registered before ShowDialog, so it is attached for the whole time
        /// the dialog can be closed. Both farm lists go to Setup together with the callback.
        /// </summary>
        public SelectInventoryDialog ShowInventorySelectDialog(List<InventoryFarm> farms, List<InventoryFarm> selectedFarms, SelectInventoryDialog.ICallback callback, Dialog.DialogHiddenHandler dialogHiddenHandler = null)
        {
            GameObject gameObject = Instantiate(_selectInventoryDialogPrefab);
            SelectInventoryDialog dialog = gameObject.GetComponent<SelectInventoryDialog>();
            dialog.Setup(farms, selectedFarms, callback);
            dialog.AddHiddenHandler(dialogHiddenHandler);
            ShowDialog(gameObject);
            return dialog;
        }

        public ShopConfirmDialog ShowShopConfirmDialog(FarmShopItem farmShopItem, ShopConfirmDialog.BuyClickedHandler onBuyClicked, ShopConfirmDialog.PremBuyClickedHandler onPremBuyClicked)
        {
            GameObject gameObject = Instantiate(_shopConfirmDialogPrefab);
            ShopConfirmDialog dialog = gameObject.GetComponent<ShopConfirmDialog>();
            dialog.Setup(farmShopItem, onBuyClicked, onPremBuyClicked);
            ShowDialog(gameObject);
            return dialog;
        }

        /// <summary>
        /// This dialog takes only a callback, through SetCallback instead of Setup. ComputerScene
        /// passes a new StaticStatsCallback on every open.
        /// </summary>
        public StatsDialog ShowStatsDialog(StatsDialog.ICallback callback)
        {
            GameObject gameObject = Instantiate(_statsDialogPrefab);
            StatsDialog dialog = gameObject.GetComponent<StatsDialog>();
            dialog.SetCallback(callback);
            ShowDialog(gameObject);
            return dialog;
        }

        /// <summary>
        /// There is no setup call; the dialog is shown exactly as its prefab defines it.
        /// </summary>
        public PcExchangeDialog ShowPcExchangeDialog()
        {
            GameObject gameObject = Instantiate(_pcExchangeDialog);
            PcExchangeDialog dialog = gameObject.GetComponent<PcExchangeDialog>();
            ShowDialog(gameObject);
            return dialog;
        }

        /// <summary>
        /// This dialog takes a single rate plus a Type. The apply handler is set in a separate call
        /// after SetupExchangeDialog, so the dialog has its currency and rate before the handler is
        /// attached.
        /// </summary>
        public PcExchangeCountDialog ShowPcExchangeCountDialog(Currencies.Currency currency, PcExchangeCountDialog.Type type, long rate, ChooseCountDialog.ApplyHandler applyHandler)
        {
            GameObject gameObject = Instantiate(_pcExchangeCountDialog);
            PcExchangeCountDialog dialog = gameObject.GetComponent<PcExchangeCountDialog>();
            dialog.SetupExchangeDialog(currency, type, rate);
            dialog.SetApplyHandler(applyHandler);
            ShowDialog(gameObject);
            return dialog;
        }

        /// <summary>
        /// This method uses its own prefab but reads the same PcExchangeDialog component type as
        /// ShowPcExchangeDialog. The two methods return the same dialog class built from different
        /// prefabs.
        /// </summary>
        public PcExchangeDialog ShowExchangeBankDialog()
        {
            GameObject gameObject = Instantiate(_exchangeBankDialog);
            PcExchangeDialog dialog = gameObject.GetComponent<PcExchangeDialog>();
            ShowDialog(gameObject);
            return dialog;
        }

        public PcPurseDialog ShowPcPurseDialog()
        {
            GameObject gameObject = Instantiate(_pcPurseDialog);
            PcPurseDialog dialog = gameObject.GetComponent<PcPurseDialog>();
            ShowDialog(gameObject);
            return dialog;
        }

        public PackagesListDialog ShowPackagesListDialog()
        {
            GameObject gameObject = Instantiate(_postPackagesListDialog);
            PackagesListDialog dialog = gameObject.GetComponent<PackagesListDialog>();
            ShowDialog(gameObject);
            return dialog;
        }

        /// <summary>
        /// The package content is handed to Setup before the dialog is shown.
        /// </summary>
        public PackageContentDialog ShowPackageContentDialog(PackageContent content)
        {
            GameObject gameObject = Instantiate(_postPackageContentDialog);
            PackageContentDialog dialog = gameObject.GetComponent<PackageContentDialog>();
            dialog.Setup(content);
            ShowDialog(gameObject);
            return dialog;
        }

        public PcPostOrdersListDialog ShowPcPostOrdersListDialog()
        {
            GameObject gameObject = Instantiate(_pcPostOrdersDialog);
            PcPostOrdersListDialog dialog = gameObject.GetComponent<PcPostOrdersListDialog>();
            ShowDialog(gameObject);
            return dialog;
        }

        public PcFleaMarketDialog ShowPcFleaMarketDialog()
        {
            GameObject gameObject = Instantiate(_pcFleaMarketDialog);
            PcFleaMarketDialog dialog = gameObject.GetComponent<PcFleaMarketDialog>();
            ShowDialog(gameObject);
            return dialog;
        }

        /// <summary>
        /// The sprites container is passed along with the farm, so the confirm dialog gets its
        /// sprites from the caller rather than loading them itself.
        /// </summary>
        public PcFleaMarketConfirmDialog ShowPcFleaMarketConfirmDialog(FarmSpritesContainer spritesContainer, InventoryFarm farm, PcFleaMarketConfirmDialog.YesClickHandler onYesClicked)
        {
            GameObject gameObject = Instantiate(_pcFleaMarketConfirmDialog);
            PcFleaMarketConfirmDialog dialog = gameObject.GetComponent<PcFleaMarketConfirmDialog>();
            dialog.Setup(spritesContainer, farm, onYesClicked);
            ShowDialog(gameObject);
            return dialog;
        }

        public PcBankDialog ShowPcBankDialog()
        {
            GameObject gameObject = Instantiate(_pcBankWithdrawDialog);
            PcBankDialog dialog = gameObject.GetComponent<PcBankDialog>();
            ShowDialog(gameObject);
            return dialog;
        }

        /// <summary>
        /// Unlike ShowPcExchangeCountDialog, this one takes separate buy and sell rates and no
        /// Type.
        /// </summary>
        public ExchangeCountDialog ShowExchangeCountDialog(Currencies.Currency currency, long buyRate, long sellRate, ExchangeCountDialog.ApplyHandler onApply)
        {
            GameObject gameObject = Instantiate(_exchangeCountDialog);
            ExchangeCountDialog dialog = gameObject.GetComponent<ExchangeCountDialog>();
            dialog.SetupExchangeDialog(currency, buyRate, sellRate);
            dialog.SetApplyHandler(onApply);
            ShowDialog(gameObject);
            return dialog;
        }

        public GameMenuDialog ShowMenuDialog()
        {
            GameObject gameObject = Instantiate(_menuDialog);
            GameMenuDialog dialog = gameObject.GetComponent<GameMenuDialog>();
            ShowDialog(gameObject);
            return dialog;
        }

        /// <summary>
        /// The forced flag is passed straight to Setup; what it changes is decided inside
        /// ElectricityDialog.
        /// </summary>
        public ElectricityDialog ShowElectricityDialog(bool forced)
        {
            GameObject gameObject = Instantiate(_electricityDialog);
            ElectricityDialog dialog = gameObject.GetComponent<ElectricityDialog>();
            dialog.Setup(forced);
            ShowDialog(gameObject);
            return dialog;
        }

        public PremPurchasesDialog ShowPremPurchaseDialog()
        {
            GameObject gameObject = Instantiate(_premShopDialogDialog);
            PremPurchasesDialog dialog = gameObject.GetComponent<PremPurchasesDialog>();
            ShowDialog(gameObject);
            return dialog;
        }

        /// <summary>
        /// Items is a List&lt;object&gt;, so the list can hold entries of different types;
        /// ShopListDialog.Setup receives them together with both buy handlers.
        /// </summary>
        public ShopListDialog ShowShopListDialog(List<object> items, ShopListDialog.BuyClickedHandler onBuyClicked, ShopListDialog.PremBuyClickedHandler onBuyPremClicked)
        {
            GameObject gameObject = Instantiate(_shopListDialog);
            ShopListDialog dialog = gameObject.GetComponent<ShopListDialog>();
            dialog.Setup(items, onBuyClicked, onBuyPremClicked);
            ShowDialog(gameObject);
            return dialog;
        }

        public PremPurchaseCompletedDialog ShowPremPurchaseCompletedDialog(PremPurchaseItem item)
        {
            GameObject gameObject = Instantiate(_premPurchaseCompletedDialog);
            PremPurchaseCompletedDialog dialog = gameObject.GetComponent<PremPurchaseCompletedDialog>();
            dialog.Setup(item);
            ShowDialog(gameObject);
            return dialog;
        }

        /// <summary>
        /// Builds a three-button dialog with the neutral button disabled, leaving positive and
        /// negative actions. The title and message strings are passed to the setters as written.
        /// BitcoinStaticContainer.Start calls this with only a positive handler, so the negative
        /// handler stays at its null default.
        /// </summary>
        public ThreeButtonDialog ShowRateDialog(ThreeButtonDialog.PositiveHandler positiveHandler, ThreeButtonDialog.NegativeHandler negativeHandler = null)
        {
            GameObject gameObject = Instantiate(_rateDialog);
            // The setters are chained, so each returns the dialog. The second GetComponent call
            // below returns the same component that was configured here.
            gameObject.GetComponent<ThreeButtonDialog>()
                .SetTitle("RateDialog_title")
                .SetMessage("RateDialog_message")
                .SetNeutralEnabled(false)
                .AddPositiveHandler(positiveHandler)
                .AddNegativeHandler(negativeHandler);
            ShowDialog(gameObject);
            return gameObject.GetComponent<ThreeButtonDialog>();
        }
    }
}
