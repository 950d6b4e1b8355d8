/*
 * Runs a two-tab bank transfer dialog that moves dollars between the bank account and cash,
 * charging a commission on each transfer. The Withdraw and Deposit tabs each have their own count
 * view, and one keyboard is shared between them. SetSelectedType decides which view receives
 * keyboard input and is read on accept, and OnCountChanged previews both balances for the active
 * tab. A task can lock the bank: withdrawals are then refused and deposits are capped by the
 * task's limit. The accept handler clamps the amount, applies both balance changes, broadcasts
 * them and closes the dialog.
 */
using System;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.PremShop;
using Branovia.BitcoinDealer.App.Tasks;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.Utils;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Computer
{
    /// <summary>
    /// Transfer dialog; the tab selected in _selectedType and _selectedCountView must always refer
    /// to the same side.
    /// </summary>
    public class PcBankDialog : Dialog
    {
        /// <summary>
        /// Fraction of the transferred amount charged as commission; GetComissionValue applies it
        /// with a minimum of 1 for any positive amount.
        /// </summary>
        public const double ComissionValue = 0.03;
        
        private enum Type
        {
            Withdraw, Deposit
        }

        [SerializeField] private Button _withdrawViewButton;
        [SerializeField] private KeyboardChooseCountView _withdrawCountView;
        [SerializeField] private LocalizedText _withdrawAccountValueText;
        [SerializeField] private LocalizedText _withdrawCashValueText;

        [SerializeField] private Button _depositViewButton;
        [SerializeField] private KeyboardChooseCountView _depositCountView;
        [SerializeField] private LocalizedText _depositCashValueText;
        [SerializeField] private LocalizedText _depositAccountValueText;

        [SerializeField] private LocalizedText _commisionInfoText;

        [SerializeField] private Keyboard _keyboard;
        [SerializeField] private Button _acceptButton;
        [SerializeField] private Button _cancelButton;

        [SerializeField] private Sprite _selectedSprite;
        [SerializeField] private Sprite _notSelectedSprite;

        /// <summary>
        /// Allows only one transfer per dialog: set in Start, cleared on the first accepted
        /// non-zero amount.
        /// </summary>
        private bool _active;

        /// <summary>
        /// Count view of the active tab; SetSelectedType assigns it, and the accept handler reads
        /// its Count.
        /// </summary>
        private KeyboardChooseCountView _selectedCountView;
        private Type _selectedType;

        private string _dollarFormatKey;
        private bool _lockedByTask;

        private void Awake()
        {
            _dollarFormatKey = CurrencyItem.Items[Currency.Dollar].FormatKey;
            // The lock state is read once here, so a task change while the dialog is open does not
            // affect it.
            _lockedByTask = TaskUtils.BankActionsLocked();
        }

        protected override void Start()
        {
            base.Start();
            _active = true;

            _withdrawViewButton.onClick.AddListener(
                () =>
                {
                    SetSelectedType(Type.Withdraw);
                }
            );
            
            _withdrawCountView.OnCountChanged += OnCountChanged;
            _withdrawCountView.CountTextKey = _dollarFormatKey;
            // The withdraw cap leaves room for the commission: with 1000 in the bank the cap is
            // 1000 − 30 = 970, and with 0 it is Math.Max(0, 0) = 0.
            var bankMoneyCount = CurrencyUtils.GetBankMoneyCount();
            _withdrawCountView.Setup(1, 0, Math.Max(0, bankMoneyCount - GetComissionValue(bankMoneyCount)));

            _depositViewButton.onClick.AddListener(
                () =>
                {
                    SetSelectedType(Type.Deposit);
                }
            );
            _depositCountView.OnCountChanged += OnCountChanged;
            _depositCountView.CountTextKey = _dollarFormatKey;
            var moneyCount = CurrencyUtils.GetMoneyCount();
            var depositMax = Math.Max(0, moneyCount - GetComissionValue(moneyCount));
            // Under a task lock the deposit cap is the smaller of the task's maximum and the
            // commission-adjusted cash.
            if (!_lockedByTask)
                _depositCountView.Setup(1, 0, depositMax);
            else
                _depositCountView.Setup(1, 0, Math.Min(TaskUtils.GetBankMaxDepositValue(), depositMax));

            if (BitcoinStaticContainer.PremFeaturesState.HasPurchase(PremPurchase.NoCommission))
            {
                _commisionInfoText.SetText("PcBankDialog_no_commision_info");
            }
            else
            {
                _commisionInfoText.SetText("PcBankDialog_comission_info");
            }

            _acceptButton.onClick.AddListener(
                () =>
                {
                    if (_active)
                    {
                        // Zero is rejected before _active is cleared, so the dialog stays usable
                        // after accepting nothing.
                        var count = _selectedCountView.Count;
                        Debug.Log($"[PcBankDialog] _acceptButton.onClick : {count}");
                        if (count == 0) return;
                        _active = false;
                        switch (_selectedType)
                        {
                            case Type.Withdraw:
                                // The amount is clamped again against the live balance because
                                // money may have changed since Start computed the caps.
                                count = MathA.Clamp(count, 0, CurrencyUtils.GetBankMoneyCount());
                                // The commission is taken from the side the money leaves: the bank
                                // on withdraw, cash on deposit. The receiving side gets the plain
                                // amount.
                                CurrencyUtils.AddBankMoneyCount(-count - GetComissionValue(count));
                                CurrencyUtils.AddMoneyCount(count);
                                StaticContainer.SoundPlayer.PlaySound("19_money_get");
                                break;
                            case Type.Deposit:
                                count = MathA.Clamp(count, 0, CurrencyUtils.GetMoneyCount());
                                CurrencyUtils.AddBankMoneyCount(count);
                                CurrencyUtils.AddMoneyCount(-count - GetComissionValue(count));
                                // Only deposits are reported to the TaskController, which is found
                                // by scene search on each deposit.
                                FindObjectOfType<TaskController>().OnMoneyDeposited(count);
                                StaticContainer.SoundPlayer.PlaySound("18_money_spend");
                                break;
                        }

                        // Both balances change in either direction, so both change messages are
                        // broadcast before the dialog hides.
                        Messenger.Broadcast(MessengerKeys.MoneyCountChanged);
                        Messenger.Broadcast(MessengerKeys.BankMoneyCountChanged);
                        Hide();
                    }
                }
            );

            _cancelButton.onClick.AddListener(Hide);
            _keyboard.HideImmediately();

            // When the bank is locked the dialog opens on Deposit, because SetSelectedType ignores
            // Withdraw in that case.
            SetSelectedType(_lockedByTask ? Type.Deposit : Type.Withdraw);
        }

        /// <summary>
        /// Previews the balances for the active tab after a transfer of count: the paying side
        /// minus count and commission, the receiving side plus count. The rate value is only
        /// logged.
        /// </summary>
        private void OnCountChanged(long count, long rate)
        {
            Debug.Log("[PcBankDialog] OnCountChanged: " + count + "; " + rate + ";");
            switch (_selectedType)
            {
                case Type.Withdraw:
                    _withdrawAccountValueText.SetText(_dollarFormatKey, CurrencyUtils.GetBankMoneyCount() - count - GetComissionValue(count));
                    _withdrawCashValueText.SetText(_dollarFormatKey, CurrencyUtils.GetMoneyCount() + count);
                    break;
                case Type.Deposit:
                    _depositCashValueText.SetText(_dollarFormatKey, CurrencyUtils.GetMoneyCount() - count - GetComissionValue(count));
                    _depositAccountValueText.SetText(_dollarFormatKey, CurrencyUtils.GetBankMoneyCount() + count);
                    break;
            }
        }

        /// <summary>
        /// Switches tabs: the keyboard is attached to the chosen count view and detached from the
        /// other one, so input reaches only one view.
        /// </summary>
        private void SetSelectedType(Type type)
        {
            if (_lockedByTask && type == Type.Withdraw)
                return;

            _selectedType = type;
            switch (_selectedType)
            {
                case Type.Withdraw:
                    _selectedCountView = _withdrawCountView;
                    _withdrawCountView.Keyboard = _keyboard;
                    _depositCountView.Keyboard = null;
                    // Button sprites are swapped only when both sprites are assigned; otherwise
                    // the button images stay as they are.
                    if (_selectedSprite != null && _notSelectedSprite != null)
                    {
                        _withdrawViewButton.GetComponent<Image>().sprite = _selectedSprite;
                        _depositViewButton.GetComponent<Image>().sprite = _notSelectedSprite;
                    }

                    break;
                case Type.Deposit:
                    _selectedCountView = _depositCountView;
                    _withdrawCountView.Keyboard = null;
                    _depositCountView.Keyboard = _keyboard;
                    if (_selectedSprite != null && _notSelectedSprite != null)
                    {
                        _withdrawViewButton.GetComponent<Image>().sprite = _notSelectedSprite;
                        _depositViewButton.GetComponent<Image>().sprite = _selectedSprite;
                    }

                    break;
            }

            // Moving the chosen view to the last sibling draws it above the other view in the same
            // parent.
            _selectedCountView.GetComponent<RectTransform>().SetAsLastSibling();
            // Refreshes the preview right away, because switching tabs does not itself raise
            // OnCountChanged.
            OnCountChanged(_selectedCountView.Count, _selectedCountView.Rate);
        }

        /// <summary>
        /// Returns 0 when the NoCommission purchase is owned. Otherwise it returns 3% truncated,
        /// with a minimum of 1 for positive values: 1000 gives 30, 20 gives max(1, 0) = 1, 0 gives
        /// 0.
        /// </summary>
        private long GetComissionValue(long processingValue)
        {
            if (BitcoinStaticContainer.PremFeaturesState.HasPurchase(PremPurchase.NoCommission))
            {
                return 0;
            }
            
            return MathA.Max(processingValue > 0 ? 1 : 0, (long)(processingValue * ComissionValue));
        }
    }
}
