/*
 * Shows one farm's row in the stats dialog. SetupData fills in its number, icon, daily yield in
 * the selected currency and in money, earnings and time in work. It then shows either on/off
 * controls with a remaining-time bar or a repair button. The row is also the adapter for its own
 * currency picker, which places the farm type's currencies two and one per line. Button clicks go
 * to private handlers that pass _farm to the ICallback given in SetupData, so SetupSprites and
 * SetupData must both run before the row is shown or clicked.
 */
using System;
using Branovia.BitcoinDealer.App.Common;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.App.Tasks;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Stats
{
    public class StatsView : MonoBehaviour, ListView.IListAdapter
    {
        /// <summary>
        /// While the farm works, the bar switches to the low sprites when the fraction of time left
        /// is 0.15 or less.
        /// </summary>
        private const float LowProgressThreshold = 0.15f;

        [SerializeField] private Text _numberText;
        [SerializeField] private Image _farmIcon;
        [SerializeField] private ListView _currenciesList;
        [SerializeField] private Image _currentCurrencyDayIcon;
        [SerializeField] private Text _currentCurrencyInDayText;
        [SerializeField] private Text _dollarInDayText;
        [SerializeField] private Text _extractionSummary;
        [SerializeField] private LocalizedText _timeInWork;
        [SerializeField] private ResizeProgressBar _timeLeftProgress;
        [SerializeField] private LocalizedText _stateText;
        [SerializeField] private Button _onButton;
        [SerializeField] private Button _offButton;
        [SerializeField] private LocalizedText _repairText;
        [SerializeField] private Button _repiarButton;

        [SerializeField] private Sprite _normalBack;
        [SerializeField] private Sprite _normalProgress;

        [SerializeField] private Sprite _lowBack;
        [SerializeField] private Sprite _lowProgress;

        [SerializeField] private Sprite _disabledBack;
        [SerializeField] private Sprite _disabledProgress;

        private FarmSpritesContainer _farmSpritesContainer;
        private CurrencySpritesContainer _currencySpritesContainer;

        private ICallback _callback;

        private InventoryFarm _farm;

        private FarmTypeItem _farmTypeItem;

        private void Start()
        {
            _onButton.onClick.AddListener(SetFarmOn);
            _offButton.onClick.AddListener(SetFarmOff);
            _repiarButton.onClick.AddListener(OnRepairClicked);
        }

        public void SetupSprites(FarmSpritesContainer farmSpritesContainer,
            CurrencySpritesContainer currencySpritesContainer)
        {
            _farmSpritesContainer = farmSpritesContainer;
            _currencySpritesContainer = currencySpritesContainer;
        }

        public void SetupData(int number, InventoryFarm farm, ICallback callback)
        {
            _farm = farm;
            // It is stored before SetAdapter below, because GetItemsCount and SetupView read it.
            _farmTypeItem = FarmTypeItem.Items[farm.FarmType];
            _callback = callback;
            _numberText.text = number.ToString();
            _farmIcon.sprite = _farmSpritesContainer.GetFarmSprite(farm.FarmType, FarmViewSide.Bot);
            _currenciesList.SetAdapter(this);
            _currentCurrencyDayIcon.sprite = _currencySpritesContainer.GetBigCurrencySprite(farm.Currency);
            // Gives the units of the selected currency mined per day: a duration equal to two
            // hours of ticks gives 864,000,000,000 / 72,000,000,000 = 12.
            var currentCurrencyInDay = TimeSpan.TicksPerDay / _farmTypeItem.GetDuration(farm.Currency);
            _currentCurrencyInDayText.text = currentCurrencyInDay.ToString();
            // Daily money is that count valued at the currency's current real rate.
            _dollarInDayText.text = CurrencyUtils
                .GetMoneyForCurrency(farm.Currency,
                    BitcoinStaticContainer.GameOptions.GetCurrentRealRate(farm.Currency),
                    currentCurrencyInDay).ToString();
            _extractionSummary.text = farm.MoneyEarned.ToString();
            _timeInWork.SetText("stats_dialog_time_in_work",
                TextUtils.FormatIntervalHM(_farm.GetTimeInWork(DateTime.UtcNow.Ticks)));
            // A farm with working time left gets the on/off controls. A farm with none is worn out
            // and shows only the repair button with its price.
            if (_farm.GetWorkingTimeLeft() > 0)
            {
                _timeLeftProgress.gameObject.SetActive(true);
                var totalDuration = FarmTypeItem.Items[farm.FarmType].WorkingTime.Value;
                // Gives the fraction of the type's full working time still left: 10 hours left of
                // 100 gives 0.1, which is drawn with the low sprites.
                var timeLeftProgress = _farm.GetWorkingTimeLeft() / (float) totalDuration;
                _timeLeftProgress.SetProgress(timeLeftProgress);
                // Only one of the on and off buttons is visible, matching the farm's working
                // state. A stopped farm's bar uses the disabled sprites whatever its fraction.
                if (_farm.IsWorking())
                {
                    _onButton.gameObject.SetActive(false);
                    _offButton.gameObject.SetActive(true);
                    _stateText.SetText("stats_dialog_active");
                    _timeLeftProgress.BackImage.sprite = timeLeftProgress > LowProgressThreshold ? _normalBack : _lowBack;
                    _timeLeftProgress.ProgressImage.sprite = timeLeftProgress > LowProgressThreshold ? _normalProgress : _lowProgress;
                }
                else
                {
                    _onButton.gameObject.SetActive(true);
                    _offButton.gameObject.SetActive(false);
                    _stateText.SetText("stats_dialog_not_active");
                    _timeLeftProgress.BackImage.sprite = _disabledBack;
                    _timeLeftProgress.ProgressImage.sprite = _disabledProgress;
                }

                _stateText.gameObject.SetActive(true);
                _repiarButton.gameObject.SetActive(false);
            }
            else
            {
                _timeLeftProgress.gameObject.SetActive(false);
                _onButton.gameObject.SetActive(false);
                _offButton.gameObject.SetActive(false);
                _stateText.gameObject.SetActive(false);
                _repiarButton.gameObject.SetActive(true);
                _repairText.SetText("stats_dialog_repair",
                    InventoryUtils.GetRepairPrice(farm));
            }
        }

        /// <summary>
        /// Three currencies fill two lines, so the line count is 2N/3 rounded to the nearest whole
        /// number: 1 currency gives 1 line, 4 give 3, 5 give 3 and 6 give 4.
        /// </summary>
        public int GetItemsCount()
        {
            return Mathf.RoundToInt(_farmTypeItem.CurrencyData.Count / 1.5f);
        }

        public void SetupView(int i, GameObject itemObject)
        {
            var currencyLine = itemObject.GetComponent<StatsCurrencyLineView>();
            var currency1 = i % 2 == 0
                ? _farmTypeItem.CurrencyData[(int) (i * 1.5f)].Currency
                : _farmTypeItem.CurrencyData[Mathf.CeilToInt(i * 1.5f)].Currency;
            var currency2 = i % 2 == 0 && (int) (i * 1.5f) + 1 < _farmTypeItem.CurrencyData.Count
                ? _farmTypeItem.CurrencyData[(int) (i * 1.5f) + 1].Currency
                : Currency.None;
            var selectedCurrency = _farm.Currency;
            currencyLine.Setup(_currencySpritesContainer, currency1, currency2, selectedCurrency,
                OnCurrencyClicked);
        }

        /// <summary>
        /// The dialog callback changes the currency and redraws the row first. The task controller
        /// is then told which currency was picked.
        /// </summary>
        private void OnCurrencyClicked(StatsCurrencyView view, Currency currency)
        {
            _callback.OnCurrencyClicked(this, _farm, currency);
            FindObjectOfType<TaskController>().OnCurrencyChanged(currency);
        }

        private void SetFarmOn()
        {
            _callback.OnOnClicked(this, _farm);
        }

        private void SetFarmOff()
        {
            _callback.OnOffClicked(this, _farm);
        }

        private void OnRepairClicked()
        {
            _callback.OnRepairClicked(this, _farm);
        }

        /// <summary>
        /// Implemented by StatsDialog, which applies each action and redraws the row.
        /// </summary>
        public interface ICallback
        {
            void OnOnClicked(StatsView statsView, InventoryFarm farm);

            void OnOffClicked(StatsView statsView, InventoryFarm farm);

            void OnCurrencyClicked(StatsView statsView, InventoryFarm farm, Currency currency);

            void OnRepairClicked(StatsView statsView, InventoryFarm farm);
        }
    }
}
