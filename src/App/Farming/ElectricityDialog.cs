/*
 * Handles electricity billing for the farm. ElectricityUtils keeps persisted counters for unpaid
 * use in micro-watt-hours, the total already paid, an update time and the last pay time, and
 * decides when payment is forced. ElectricityDialog reads the unpaid amount once in Start and
 * shows the old and new meter readings, the consumption, the tariff and the price. Pay charges the
 * money, moves that amount from used to paid, and stamps the pay time. Setup(true) hides close and
 * cancel, blocks Hide until payment succeeds, and skips the balance check.
 */
using System;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.PremShop;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Data;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.Utils;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Farming
{
    public class ElectricityDialog : Dialog
    {
        [SerializeField] private LocalizedText _prevValueText;
        [SerializeField] private LocalizedText _currValueText;
        [SerializeField] private LocalizedText _consumedText;
        [SerializeField] private LocalizedText _costText;
        [SerializeField] private LocalizedText _payForMonthText;
        [SerializeField] private LocalizedText _summText;
        [SerializeField] private Button _cancelButton;
        [SerializeField] private Button _payButton;

        /// <summary>
        /// Captured once in Start, so use that accrues while the dialog is open is neither shown
        /// nor billed.
        /// </summary>
        private ObusfactedLong _countToPayMicroWH;
        private bool _forced;

        protected override void Start()
        {
            base.Start();

            _cancelButton.onClick.AddListener(Hide);
            _payButton.onClick.AddListener(Pay);

            // Readings are stored in micro units and shown in whole units by integer division, so
            // 2,500,000 displays as 2.
            _prevValueText.SetText("ElectricityDialog_w_format", ElectricityUtils.GetPaidCount() / ElectricityUtils.MicroInOne);
            _countToPayMicroWH = new ObusfactedLong(ElectricityUtils.GetUsedCountMicroWH());
            _currValueText.SetText("ElectricityDialog_w_format", (ElectricityUtils.GetPaidCount() + _countToPayMicroWH.Value) / ElectricityUtils.MicroInOne);
            
            Debug.Log("[ElectricityDialog] Start : " + ElectricityUtils.GetPaidCount() / ElectricityUtils.MicroInOne + "; " + (ElectricityUtils.GetPaidCount() + _countToPayMicroWH.Value) / ElectricityUtils.MicroInOne + "; " + _countToPayMicroWH.Value);
            _consumedText.SetText("ElectricityDialog_w_format", _countToPayMicroWH.Value / ElectricityUtils.MicroInOne);
            _costText.SetText("money_format", ElectricityUtils.PriceFor100KWH);
            _payForMonthText.SetText("money_format", CalculatePrice());
            _summText.SetText("money_format", CalculatePrice());
        }

        public void Setup(bool forced)
        {
            _forced = forced;
            // _closeButton comes from the base Dialog; a forced bill offers no way out except
            // paying.
            _closeButton.gameObject.SetActive(!forced);
            _cancelButton.gameObject.SetActive(!forced);
        }

        public override void Hide()
        {
            // A forced dialog ignores Hide until Pay clears _forced.
            if (!_forced) base.Hide();
        }

        /// <summary>
        /// The price is the tariff times kWh divided by 100; the double cast avoids integer
        /// truncation and overflow of the long product. For example, 300 kWh is 3e11
        /// micro-watt-hours, giving 2 × 3e11 / 1e9 / 100 = 6.
        /// </summary>
        private long CalculatePrice()
        {
            return MathA.Round(ElectricityUtils.PriceFor100KWH * (double)_countToPayMicroWH.Value / ElectricityUtils.MicroInKilo / 100);
        }

        private void Pay()
        {
            long price = CalculatePrice();
            Debug.Log("[ElectricityDialog] Pay : " + price + "; " + _countToPayMicroWH.Value + "; ");
            // A forced bill under $0.50 rounds to $0 and is settled free: else that dialog could never close.
            if (price == 0 && !_forced)
            {
                return;
            }

            // A forced payment goes through even when money is short.
            if (CurrencyUtils.GetMoneyCount() >= price || _forced)
            {
                CurrencyUtils.AddMoneyCount(-price);
                // The used counter is reduced by the captured amount instead of being zeroed, so
                // use added after Start stays unpaid.
                ElectricityUtils.AddUsedCount(-_countToPayMicroWH.Value);
                ElectricityUtils.AddPaidCount(_countToPayMicroWH.Value);
                ElectricityUtils.SetLastPayTime(DateTime.UtcNow.Ticks);
                StaticContainer.SoundPlayer.PlaySound("18_money_spend", 1f);

                Messenger.Broadcast(MessengerKeys.MoneyCountChanged);

                // _forced must be cleared before Hide, otherwise the override would refuse to
                // close.
                if (_forced)
                {
                    _forced = false;
                }

                Hide();
            }
            else
            {
                // Only reached when the payment is not forced.
                FindObjectOfType<BitcoinDialogContainer>().ShowToast("Toast_no_enough_money");
            }
        }
    }

    public static class ElectricityUtils
    {
        /// <summary>
        /// The tariff is in money units per 100 kWh.
        /// </summary>
        public const long PriceFor100KWH = 2;
        /// <summary>
        /// One kilo-unit equals 1e9 micro-units (1e6 micro per unit times 1e3).
        /// </summary>
        public const long MicroInKilo = 1000000000;
        public const long MicroInOne = 1000000;
        /// <summary>
        /// A tick is 100 ns, so 7 × 86,400 s × 1e7 gives this value.
        /// </summary>
        public const long MaxPayInterval = 6048000000000; // 7 дней

        private const string ElectricityUsedPrefKey = "ElectricityUtils_electricity_used";
        private const string ElectricityTimePrefKey = "ElectricityUtils_electricity_time";
        private const string ElectricityPaidValuePrefKey = "ElectricityUtils_electricity_paid_count";
        private const string ElectricityPayTime = "ElectricityUtils_pay_time";

        /// <returns> Потребление в микроватт*часах</returns>
        public static long GetUsedCountMicroWH()
        {
            return StaticContainer.DataHelper.GetLong(ElectricityUsedPrefKey);
        }

        public static long AddUsedCount(long count)
        {
            return StaticContainer.DataHelper.AppendLong(ElectricityUsedPrefKey, count);
        }

        /// <returns> Тики</returns>
        public static long GetUpdateTime()
        {
            // A stored 0 means the time was never set, so the current time is returned without
            // being saved.
            long value = StaticContainer.DataHelper.GetLong(ElectricityTimePrefKey);
            return value > 0 ? value : DateTime.UtcNow.Ticks;
        }

        public static void SetUpdateTime(long time)
        {
            StaticContainer.DataHelper.SetLong(ElectricityTimePrefKey, time);
        }

        public static long GetPaidCount()
        {
            return StaticContainer.DataHelper.GetLong(ElectricityPaidValuePrefKey);
        }

        public static long AddPaidCount(long count)
        {
            return StaticContainer.DataHelper.AppendLong(ElectricityPaidValuePrefKey, count);
        }

        public static long GetLastPayTime()
        {
            // The first read saves the current time, so the seven-day interval counts from the
            // first check rather than from zero.
            long time = StaticContainer.DataHelper.GetLong(ElectricityPayTime);
            if (time > 0) return time;

            long now = DateTime.UtcNow.Ticks;
            SetLastPayTime(now);
            return now;
        }

        public static void SetLastPayTime(long time)
        {
            StaticContainer.DataHelper.SetLong(ElectricityPayTime, time);
        }

        public static bool NeedForcePayElectricity()
        {
            // All three conditions must hold: more than 1 Wh unpaid, no NuclearReactor purchase,
            // and more than seven days since the last payment.
            return GetUsedCountMicroWH() > MicroInOne
                   && !BitcoinStaticContainer.PremFeaturesState.HasPurchase(PremPurchase.NuclearReactor)
                   && DateTime.UtcNow.Ticks - GetLastPayTime() > MaxPayInterval;
        }
    }
}
