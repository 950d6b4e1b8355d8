/*
 * Shows a chosen count between a minimum and a maximum, with less and more buttons whose step
 * grows with the size of the count, plus an optional rate text and an optional result text. Setup
 * fixes the rate and the bounds, starts the count at the maximum, and raises OnCountChanged. Every
 * later change goes through SetCount, which bounds the value, redraws through UpdateView and
 * raises the event again.
 */
using Branovia.BitcoinDealer.Library.Utils;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.Library.Dialogs
{
    public class ChooseCountView : MonoBehaviour
    {
        /// <summary>
        /// The rate and result texts are null-checked before use, while _countText is always
        /// written.
        /// </summary>
        [Tooltip("Can be null")] [SerializeField] private LocalizedText _rateText;
        [SerializeField] private string _rateTextKey;

        [SerializeField] private LocalizedText _countText;
        [SerializeField] private string _countTextKey;

        [Tooltip("Can be null")] [SerializeField] private LocalizedText _resultValueText;
        [SerializeField] private string _resultTextKey;

        [SerializeField] private Button _lessButton;
        [SerializeField] private Button _moreButton;

        private ResultValueCalculator _calcResultValue;
        
        private long _rate;
        private long _minCount;
        private long _maxCount;
        private long _count;
        
        public event CountChangeHandler OnCountChanged;

        protected virtual void Start()
        {
            _lessButton.onClick.AddListener(Less);
            _moreButton.onClick.AddListener(More);
        }

        public void Setup(long rate, long minCount, long maxCount,
            ResultValueCalculator calcResultValue = null)
        {
            _rate = rate;
            if (_rateText != null)
            {
                _rateText.SetText(RateTextKey, rate);
            }
            _minCount = minCount;
            _maxCount = maxCount;
            _calcResultValue = calcResultValue;
            
            // The view opens at the largest allowed count.
            _count = _maxCount;
            UpdateView();

            // The event is raised here too, so listeners see the starting values without a button
            // press.
            if (OnCountChanged != null) OnCountChanged(Count, Rate);
        }

        protected virtual void UpdateView()
        {
            _countText.SetText(_countTextKey, _count);
            Debug.Log("[CCV] UpdateView : " + _count + "; " + (_resultValueText != null) + "; " + (_calcResultValue == null) + "; " + (_count * _rate) + "; ");
            if (_resultValueText != null)
            {
                // Without a calculator, the result is count times rate; for example, a count of 3
                // at rate 250 shows 750.
                long resultValue = _calcResultValue == null ? _count * _rate : _calcResultValue(_rate, _count);
                _resultValueText.SetText(_resultTextKey, resultValue);
            }
        }

        private void More()
        {
            // The step is 1 below 10 and otherwise the power of ten of the count's magnitude: 7
            // becomes 8, 10 becomes 20, 250 becomes 350 and 4000 becomes 5000.
            if(_count < 10)
                SetCount(_count + 1);
            else if(_count < 100)
                SetCount(_count + 10);
            else if(_count < 1000)
                SetCount(_count + 100);
            else if(_count < 10000)
                SetCount(_count + 1000);
            else if(_count < 100000)
                SetCount(_count + 10000);
            else if(_count < 1000000)
                SetCount(_count + 100000);
            else if(_count < 10000000)
                SetCount(_count + 1000000);
            else if(_count < 100000000)
                SetCount(_count + 10000000);
            else
                SetCount(_count + 100000000);
        }

        private void Less()
        {
            // Less uses <= where More uses <, so a count sitting on a power of ten steps down by
            // the smaller step and retraces More: 20 goes to 10, 10 to 9, 100 to 90 and 350 to
            // 250.
            if(_count <= 10)
                SetCount(_count - 1);
            else if(_count <= 100)
                SetCount(_count - 10);
            else if(_count <= 1000)
                SetCount(_count - 100);
            else if(_count <= 10000)
                SetCount(_count - 1000);
            else if(_count <= 100000)
                SetCount(_count - 10000);
            else if(_count <= 1000000)
                SetCount(_count - 100000);
            else if(_count <= 10000000)
                SetCount(_count - 1000000);
            else if(_count <= 100000000)
                SetCount(_count - 10000000);
            else
                SetCount(_count - 100000000);
        }

        protected void SetCount(long count)
        {
            // Every change, including a button step that overshoots, passes through MathA.Clamp
            // with the bounds from Setup before it is shown and reported.
            _count = MathA.Clamp(count, _minCount, _maxCount);
            UpdateView();
            if (OnCountChanged != null) OnCountChanged(Count, Rate);
        }

        public long Count
        {
            get { return _count; }
        }

        public long Rate
        {
            get { return _rate; }
        }

        public string RateTextKey
        {
            get { return _rateTextKey; }
            // The rate text is written only in Setup, so a RateTextKey set afterwards takes effect
            // only on a later Setup call.
            set
            {
                _rateTextKey = value;
                UpdateView();
            }
        }

        public string CountTextKey
        {
            get { return _countTextKey; }
            set
            {
                _countTextKey = value;
                UpdateView();
            }
        }

        public LocalizedText CountText
        {
            get { return _countText; }
        }

        public string ResultTextKey
        {
            get { return _resultTextKey; }
            set
            {
                _resultTextKey = value;
                UpdateView();
            }
        }

        public delegate void CountChangeHandler(long count, long rate);

        public delegate long ResultValueCalculator(long rate, long count);
    }
}
