/*
 * Shows a long value on the Text component of the same object and, when asked to animate, steps
 * the shown number toward a target each frame like a cash counter. SetRealValue stores the target
 * and a signed per-second speed. Update moves the displayed value by that speed, at least one unit
 * per frame and never past the target, then calls UpdateText. UpdateText writes the text and runs
 * the handlers: the change handler once for each new shown value, and the complete handler once
 * per SetRealValue call, when the shown value reaches the target.
 */
using Branovia.BitcoinDealer.Library.Utils;
using UnityEngine;

namespace Branovia.BitcoinDealer.Library.View
{
	/// <summary>
	/// controls the apearing of text like in ATMs :) 
	/// </summary>
	[RequireComponent(typeof(UnityEngine.UI.Text))]
    public class CounterText : MonoBehaviour
	{
        /// <summary>
        /// Seconds over which an animated change is spread; the speed is the difference divided by
        /// this, so bigger jumps count faster.
        /// </summary>
        private const double Time = 2.0;
        public delegate void CompleteHandlerDelegate();
        public delegate void ChangeHandlerDelegate(long value);

        private CompleteHandlerDelegate _completeHandler;
        public CompleteHandlerDelegate CompleteHandler
        {
            get { return _completeHandler; }
            set { _completeHandler = value; }
        }

        private ChangeHandlerDelegate _changeHandler;
        public ChangeHandlerDelegate ChangeHandler
        {
            get { return _changeHandler; }
            set { _changeHandler = value; }
        }

        private string _format;

        public string Format
        {
            set { _format = value; }
            get { return _format; }
        }

        private UnityEngine.UI.Text _text;
        private long _realValue;
        private long _displayedValue;
        private long _prevDisplayedValue;
        /// <summary>
        /// Signed units per second: positive counts up, negative counts down, and zero means
        /// nothing is pending.
        /// </summary>
        private long _changeSpeed;

        void Awake()
        {
            _text = GetComponent<UnityEngine.UI.Text>();
        }

        void Update()
        {
            if (_displayedValue != _realValue)
            {
                if (_changeSpeed > 0)
                {
                    // The step is speed times frame time cast to long, but at least 1, and
                    // MathA.Min stops it at the target. Example: from 0 to 100 the speed is 50; at
                    // 60 frames a second 50 × 0.0167 ≈ 0.83, so each frame adds 1 and the count
                    // takes about 100 frames rather than 2 seconds.
                    _displayedValue = MathA.Min(_displayedValue + (long)Mathf.Max(_changeSpeed * UnityEngine.Time.deltaTime, 1.0f), _realValue);

                }
                else
                {
                    _displayedValue = MathA.Max(_displayedValue + (long)Mathf.Min(_changeSpeed * UnityEngine.Time.deltaTime, -1.0f), _realValue);
                }
                UpdateText();
            }
        }

        /// <summary>
        /// Each SetRealValue clears this, so the complete handler fires once per request; it starts
        /// true so nothing fires before the first request.
        /// </summary>
        private bool _completeHandled = true;

        public void SetRealValue(long realValue, bool animated)
        {
            _completeHandled = false;

            if (animated)
            {
                this._realValue = realValue;
                double speed = (realValue - _displayedValue) / Time;
                if (speed > 0d)
                {
                    _changeSpeed = MathA.Ceil(speed);
                }
                else
                {
                    _changeSpeed = MathA.Floor(speed);
					
                }
				// Zero speed means the target already equals the shown value, so it is applied at
				// once; Update would otherwise never call UpdateText and the complete handler
				// would not fire.
				if( _changeSpeed == 0 ){
					ApplyRealValue(realValue);
				}
            }
            else
            {
                ApplyRealValue(realValue);
            }
        }

        public long GetRealValue()
        {
            return _realValue;
        }

        private void ApplyRealValue(long realValue)
        {

            _changeSpeed = 0;
            _realValue = realValue;
            _displayedValue = realValue;
            UpdateText();
        }

        private void UpdateText()
        {
            if (_format != null)
            {
                _text.text = string.Format(_format, _displayedValue);
                
            }
            else
            {
                _text.text = _displayedValue.ToString();
                
            }
            if (_prevDisplayedValue != _displayedValue)
            {
                if (_changeHandler != null)
                {
                    _changeHandler(_displayedValue);
                }
                _prevDisplayedValue = _displayedValue;
            }

            if (_realValue == _displayedValue && !_completeHandled)
            {
                _completeHandled = true;
                if (_completeHandler != null)
                {
                    _completeHandler();
                }

            }
        }
    }
}
