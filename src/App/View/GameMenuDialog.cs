/*
 * Settings menu dialog: Start sets the sound toggle and the locale label, then wires every button
 * to a handler. Purchases, restores, saves and loads are asynchronous and report back through
 * callbacks, which show toasts or follow-up dialogs via the scene's BitcoinDialogContainer. A
 * successful load restarts the farm and shop scenes and broadcasts change messages so other views
 * reread state. Successful purchases and restores, and opening the shop, close this menu.
 */
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.PremShop;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.View
{
    public class GameMenuDialog : Dialog
    {
        [SerializeField] private Button _fbButton;
        [SerializeField] private Button _loadButton;
        [SerializeField] private Button _localeButton;
        [SerializeField] private Text _localeText;
        [SerializeField] private Button _noAdButton;
        [SerializeField] private Button _premShopButton;
        [SerializeField] private Button _rateButton;
        [SerializeField] private Button _restorePurchasesButton;
        [SerializeField] private Button _saveButton;
        [SerializeField] private SpriteSwapToggleButton _soundButton;
        [SerializeField] private Button _vipButton;
        [SerializeField] private Button _vkButton;

        protected override void Start()
        {
            base.Start();

            // One toggle drives both players, so it shows checked only when sound and music are
            // both enabled; changing it sets both to the same state.
            _soundButton.IsChecked = StaticContainer.SoundPlayer.IsEnabled() && StaticContainer.MusicPlayer.IsEnabled();
            _soundButton.OnCheckChanged += SetSoundEnabled;

            _noAdButton.onClick.AddListener(() => MakePurchase(PremPurchase.NoAd));
            _vipButton.onClick.AddListener(() => MakePurchase(PremPurchase.Vip));
            _restorePurchasesButton.onClick.AddListener(RestorePurchases);
            _premShopButton.onClick.AddListener(OpenPremPurchases);

            _localeButton.onClick.AddListener(NextLocale);
            UpdateLocaleText();

            // The link buttons open pages in the system browser and leave the menu open.
            _rateButton.onClick.AddListener(OpenAppPage);
            _vkButton.onClick.AddListener(OpenVkPage);
            _fbButton.onClick.AddListener(OpenFbPage);

            _saveButton.onClick.AddListener(SaveGame);
            _loadButton.onClick.AddListener(LoadGame);
        }

        private void SetSoundEnabled(bool isChecked)
        {
            StaticContainer.SoundPlayer.SetEnabled(isChecked);
            StaticContainer.MusicPlayer.SetEnabled(isChecked);
        }

        private void OpenVkPage()
        {
            Application.OpenURL("https://vk.com/example_studio");
        }

        private void OpenAppPage()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.cryptodealer");
        }

        private void NextLocale()
        {
            // After switching, every LocalizedText and LocalizedImage in the scene is told to
            // refresh, and then the button label is updated. FindObjectsOfType skips inactive
            // objects, so hidden ones are not refreshed here.
            var key = StaticContainer.LocaleHelper.GetNextLocaleKey();
            Debug.Log("[GMD] NextLocale : " + key);
            StaticContainer.LocaleHelper.SetLocale(key);

            foreach (var localizedText in FindObjectsOfType<LocalizedText>())
            {
                localizedText.UpdateText();
            }

            foreach (var localizedImage in FindObjectsOfType<LocalizedImage>())
            {
                localizedImage.UpdateSprite();
            }

            UpdateLocaleText();
        }

        private void UpdateLocaleText()
        {
            _localeText.text = StaticContainer.LocaleHelper.GetCurrentLocaleKey();
        }

        private void OpenFbPage()
        {
            Application.OpenURL("https://www.facebook.com/groups/example_group/");
        }

        private void SaveGame()
        {
            // The result arrives through a callback, and both outcomes are reported as a toast
            // from the scene's BitcoinDialogContainer.
            StaticContainer.SavingHelper.SaveGame(success =>
            {
                if (success)
                {
                    FindObjectOfType<BitcoinDialogContainer>().ShowToast("SaveCompleted_success_toast");
                }
                else
                {
                    FindObjectOfType<BitcoinDialogContainer>().ShowToast("SaveCompleted_error_toast");
                }
            });
        }

        private void LoadGame()
        {
            StaticContainer.SavingHelper.LoadGame(success =>
            {
                // On success, the farm and shop controllers restart if present; the
                // null-conditional covers scenes where they are not loaded. Change messages then
                // go out so bank, money, rate and reactor listeners pick up the loaded state
                // before the toast appears.
                if (success)
                {
                    FindObjectOfType<FarmsController>()?.Restart();
                    FindObjectOfType<ShopScene>()?.Restart();

                    Messenger.Broadcast(MessengerKeys.BankMoneyCountChanged);
                    Messenger.Broadcast(MessengerKeys.MoneyCountChanged);
                    Messenger.Broadcast(MessengerKeys.CurrencyRatesChanged);
                    Messenger.Broadcast(MessengerKeys.CurrencyCountChanged);
                    Messenger.Broadcast("MessengerKeys_nuclear_reactor_purchased");

                    FindObjectOfType<BitcoinDialogContainer>().ShowToast("LoadingCompleted_success_toast");
                }
                else
                {
                    FindObjectOfType<BitcoinDialogContainer>().ShowToast("LoadingCompleted_error_toast");
                }
            });
        }

        private void MakePurchase(PremPurchase premPurchase)
        {
            // An already owned purchase is not bought again; the player only gets a toast.
            if (!BitcoinStaticContainer.PremFeaturesState.HasPurchase(premPurchase))
            {
                StaticContainer.PremPurchaseHelper.MakePurchase(PremPurchaseItem.Items[premPurchase].Sku, error =>
                {
                    // A null or empty error string means success: the menu closes and the
                    // completion dialog for that item opens.
                    if (string.IsNullOrEmpty(error))
                    {
                        Hide();
                        FindObjectOfType<BitcoinDialogContainer>()
                            .ShowPremPurchaseCompletedDialog(PremPurchaseItem.Items[premPurchase]);
                    }
                    else
                    {
                        FindObjectOfType<BitcoinDialogContainer>().ShowToast("error_format_string", error);
                    }
                });
            }
            else
            {
                FindObjectOfType<BitcoinDialogContainer>().ShowToast("GameMenuDialog_already_purchased_toast");
            }
        }

        private void RestorePurchases()
        {
            // The restore request runs only inside the action passed to the two-button dialog, not
            // when the menu button is pressed.
            FindObjectOfType<BitcoinDialogContainer>().ShowTwoButtonsDialog("RestorePurchasesDialog_title",
                "RestorePurchasesDialog_message", () =>
                {
                    StaticContainer.PremPurchaseHelper.RestoreCompletedTransactions(error =>
                    {
                        // On success the toast appears before the menu hides; on failure the menu
                        // stays open and shows the error.
                        if (string.IsNullOrEmpty(error))
                        {
                            FindObjectOfType<BitcoinDialogContainer>().ShowToast(
                                "RestorePurchasesDialog_restore_completed_toast");
                            Hide();
                        }
                        else
                        {
                            FindObjectOfType<BitcoinDialogContainer>().ShowToast("error_format_string", error);
                        }
                    });
                });
        }

        private void OpenPremPurchases()
        {
            // Hides this menu before opening the shop dialog.
            Hide();
            FindObjectOfType<BitcoinDialogContainer>().ShowPremPurchaseDialog();
        }
    }
}
