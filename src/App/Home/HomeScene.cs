/*
 * Wires the home screen: the PC button moves to the computer location, and electricity payment is
 * demanded at start when required. Premium purchases started from a dialog report success with a
 * completion dialog and failure with a toast.
 */
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Map;
using Branovia.BitcoinDealer.App.PremShop;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Home
{
    public class HomeScene : MonoBehaviour
    {
        [SerializeField]
        private Button _pcButton = null;

        private void Start ()
        {
            _pcButton.onClick.AddListener (() =>
            {
                FindObjectOfType<BitcoinCommonScene>().ChangeLocation (Location.Comp);
            });

            // Checked once, when the scene starts.
            if (ElectricityUtils.NeedForcePayElectricity ())
            {
                FindObjectOfType<BitcoinDialogContainer>().ShowElectricityDialog (true);
            }
        }

        /// <summary>
        /// Its parameters fit InventoryDialog.PremBuyClickedHandler, because an InventoryDialog is
        /// a Dialog; the dialog argument itself is not used here.
        /// </summary>
        public void OnPremBuyClicked (Dialog dialog, PremPurchaseItem premPurchaseItem)
        {
            StaticContainer.PremPurchaseHelper.MakePurchase (premPurchaseItem.Sku, (error) =>
            {
                // A null or empty error string means the purchase succeeded.
                if (string.IsNullOrEmpty (error))
                {
                    FindObjectOfType<BitcoinDialogContainer>().ShowPremPurchaseCompletedDialog (premPurchaseItem);
                }
                else
                {
                    FindObjectOfType<BitcoinDialogContainer>().ShowToast ("error_format_string", error);
                }
            });
        }
    }
}
