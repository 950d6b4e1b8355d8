/*
 * Shows a button whose image is visible only while the nuclear reactor premium purchase is owned,
 * refreshing when a purchase message arrives. On click, it opens either a reactor-owned notice or
 * the electricity dialog.
 */
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.PremShop;
using Branovia.BitcoinDealer.Library;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Home
{
    [RequireComponent (typeof (Button))]
    public class ElectricityCounterView : MonoBehaviour
    {
        private readonly static Color _transparentColor = new Color (0, 0, 0, 0);
        private readonly static Color _normalColor = Color.white;

        /// <summary>
        /// Subscribed while enabled and removed in OnDisable, so a disabled view ignores the
        /// message.
        /// </summary>
        private void OnEnable ()
        {
            Messenger.AddListener ("MessengerKeys_nuclear_reactor_purchased", UpdateView);
        }

        private void Start ()
        {
            // Added in Start, which runs once, so re-enabling the object does not register the
            // click handler twice.
            GetComponent<Button>().onClick.AddListener (OnClick);
            UpdateView ();
        }

        private void OnDisable ()
        {
            Messenger.RemoveListener ("MessengerKeys_nuclear_reactor_purchased", UpdateView);
        }

        private void UpdateView ()
        {
            if (BitcoinStaticContainer.PremFeaturesState.HasPurchase (PremPurchase.NuclearReactor))
            {
                GetComponent<Image>().color = _normalColor;
            }
            else
            {
                // Only the color becomes transparent; the button itself stays active and
                // clickable.
                GetComponent<Image>().color = _transparentColor;
            }
        }

        private void OnClick ()
        {
            if (BitcoinStaticContainer.PremFeaturesState.HasPurchase (PremPurchase.NuclearReactor))
            {
                FindObjectOfType<BitcoinDialogContainer>().ShowOneButtonDialog ("NuclearReactorPurchasedDialog_title", "NuclearReactorPurchasedDialog_message");
            }
            else
            {
                // Passes false here, where HomeScene passes true when electricity payment is
                // forced.
                FindObjectOfType<BitcoinDialogContainer>().ShowElectricityDialog (false);
            }
        }
    }
}
