/*
 * Animates the transform's local scale from a start value to a target over Duration seconds,
 * easing progress through the optional interpolator. Either Scale overload resets progress,
 * records both end values and starts the animation. Update makes every change after that, and when
 * progress reaches 1 it stops and calls the completion delegate.
 */
using Branovia.BitcoinDealer.Library.Collections;
using UnityEngine;

namespace Branovia.BitcoinDealer.Library.View
{
    /// <summary>
    /// Scales game object from start scale to dest scale in time
    /// </summary>
    public class GameScalingObject : MonoBehaviour, IPoolable
    {
        public delegate void OnComplete();

        [SerializeField]
        private float _duration = 0.6f;

        public float Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        private IInterpolator _interpolator;

        public IInterpolator Interpolator
        {
            get { return _interpolator; }
            set { _interpolator = value; }
        }

        private Vector3 _startScale;
        private Vector3 _destScale;

        private OnComplete _onComplete;
        private bool _active;
        private float _progress;

        /// <summary>
        /// Starts from the object's current scale, so a second call during an animation continues
        /// from the partial scale.
        /// </summary>
        public void Scale(Vector3 dest, OnComplete onComplete = null)
        {
            Reset();
            _startScale = transform.localScale;
            _destScale = dest;
            _onComplete = onComplete;
            transform.localScale = _startScale;
            _active = true;
        }

        public void Scale(Vector3 start, Vector3 dest, OnComplete onComplete = null)
        {
            Reset();
            _startScale = start;
            _destScale = dest;
            _onComplete = onComplete;
            transform.localScale = _startScale;
            _active = true;
        }

        public void Stop()
        {
            _active = false;
        }

        void Update()
        {
            if (_active)
            {
                // There is no zero-duration branch here: with Duration 0 and a positive frame time
                // the division gives infinity, which clamps to 1 and finishes on the first frame.
                _progress = Mathf.Clamp01(_progress + Time.deltaTime / Duration);
                float p = _interpolator == null ? _progress : _interpolator.Apply(_progress);
                transform.localScale = Vector3.Lerp(_startScale, _destScale, p);
                if (_progress >= 1f)
                {
                    _active = false;
                    if (_onComplete != null)
                    {
                        _onComplete();
                    }
                }
            }
        }

        #region IPoolable implementation

        public void Reset()
        {
            _progress = 0f;
        }

        #endregion
    }
}
