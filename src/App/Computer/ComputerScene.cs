/*
 * Wires the computer screen's buttons. Every power button returns to the Home location, and each
 * other button opens its dialog through the BitcoinDialogContainer found at click time. Start also
 * opens the post orders dialog right away when SceneData holds true under ShowPostDialogDataKey.
 * Only the purse button is null-checked.
 */
using Branovia.BitcoinDealer.App.Exchange;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Map;
using Branovia.BitcoinDealer.App.Stats;
using Branovia.BitcoinDealer.Library.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Computer
{
    public class ComputerScene : MonoBehaviour
    {
        /// <summary>
        /// This key is read from StaticContainer.SceneData in Start; its value is expected to be a
        /// boxed bool.
        /// </summary>
        public const string ShowPostDialogDataKey = "ComputerScene_shop_post";
        [SerializeField]
        private Button[] _powerButtons;
        [SerializeField]
        private Button _statsButton;
        [SerializeField]
        private Button _exchangeButton;
        [SerializeField]
        private Button _purseButton;
        [SerializeField]
        private Button _postOrdersButton;
        [SerializeField]
        private Button _fleaMarketButton;
        [SerializeField]
        private Button _bankWithdrawDialog;

        /// <summary>
        /// Returns the array itself, so callers see and can change the same buttons this scene
        /// wired.
        /// </summary>
        public Button[] PowerButtons { get { return _powerButtons; } }

        private void Start()
        {
            foreach (var button in _powerButtons)
            {
                button.onClick.AddListener(GoHome);
            }
            _statsButton.onClick.AddListener(ShowStatsDialog);
            _exchangeButton.onClick.AddListener(ShowExchangeDialog);
            if (_purseButton != null)
            {
                _purseButton.onClick.AddListener(ShowPurseDialog);
            }
            _postOrdersButton.onClick.AddListener(ShowOrdersDialog);
            _fleaMarketButton.onClick.AddListener(ShowFleaDialog);
            _bankWithdrawDialog.onClick.AddListener(ShowBankWithdrawDialog);
            // The null check comes before the unboxing cast, because casting null to bool throws
            // NullReferenceException.
            if (StaticContainer.SceneData.GetObject(ShowPostDialogDataKey) != null && (bool)StaticContainer.SceneData.GetObject(ShowPostDialogDataKey))
            {
                ShowOrdersDialog();
            }
        }

        private void GoHome()
        {
            FindObjectOfType<BitcoinCommonScene>().ChangeLocation(Location.Home);
        }

        private void ShowStatsDialog()
        {
            BitcoinDialogContainer dialogContainer = FindObjectOfType<BitcoinDialogContainer>();
            // A new StaticStatsCallback is created for each opening of the dialog.
            dialogContainer.ShowStatsDialog(new StaticStatsCallback());
        }

        private void ShowExchangeDialog()
        {
            BitcoinDialogContainer dialogContainer = FindObjectOfType<BitcoinDialogContainer>();
            dialogContainer.ShowPcExchangeDialog();
        }

        private void ShowPurseDialog()
        {
            BitcoinDialogContainer dialogContainer = FindObjectOfType<BitcoinDialogContainer>();
            dialogContainer.ShowPcPurseDialog();
        }

        private void ShowOrdersDialog()
        {
            BitcoinDialogContainer dialogContainer = FindObjectOfType<BitcoinDialogContainer>();
            dialogContainer.ShowPcPostOrdersListDialog();
        }

        private void ShowFleaDialog()
        {
            BitcoinDialogContainer dialogContainer = FindObjectOfType<BitcoinDialogContainer>();
            dialogContainer.ShowPcFleaMarketDialog();
        }

        private void ShowBankWithdrawDialog()
        {
            BitcoinDialogContainer dialogContainer = FindObjectOfType<BitcoinDialogContainer>();
            dialogContainer.ShowPcBankDialog();
        }
    }
}
