/*
 * Moves its transform from a start point to a destination over Duration seconds, either on a
 * straight line or on a curve from MathA.Bezier that uses a middle point. Move stores the path and
 * resets progress. Update advances progress by frame time. UpdateProgress eases progress through
 * the optional interpolator, places the object, and once raw progress reaches 1 it stops and calls
 * the completion delegate. Points are Vector2, so the transform's z is set to 0.
 */
using System;
using Branovia.BitcoinDealer.Library.Collections;
using UnityEngine;

namespace Branovia.BitcoinDealer.Library.View
{
    /// <summary>
    ///     Moves game object from start position to dest position in time
    /// </summary>
    public class GameMovingObject : MonoBehaviour, IPoolable
    {
        public delegate void OnComplete();

        [SerializeField] private float _duration = 0.6f;
        private IInterpolator _interpolator;
        private OnComplete _onComplete;
        private Vector2 _startPosition;
        private Vector2 _middlePosition;
        private Vector2 _destPosition;

        private bool _active;
        private float _progress;

        public float Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        public float Progress
        {
            get { return _progress; }
            set
            {
                // Setting Progress moves the object at once, and a value of 1 also fires the
                // completion delegate, even after Stop.
                _progress = Mathf.Clamp01(value);
                UpdateProgress();
            }
        }

        public IInterpolator Interpolator
        {
            get { return _interpolator; }
            set { _interpolator = value; }
        }

        public void Move(Vector2 start, Vector2 dest, OnComplete onComplete)
        {
            Reset();
            _startPosition = start;
            // Negative infinity marks that there is no middle point; UpdateProgress checks only
            // its x to choose the straight line.
            _middlePosition = Vector2.negativeInfinity;
            _destPosition = dest;
            _onComplete = onComplete;
            transform.position = _startPosition;
            // A Duration of zero or less finishes inside Move: progress is 1, so UpdateProgress
            // places the object at dest and calls onComplete before Move returns.
            if (Duration > 0f)
            {
                _progress = 0f;
                _active = true;
            }
            else
            {
                _progress = 1f;
                _active = false;
            }
            UpdateProgress();
        }

        public void Move(Vector2 start, Vector2 middle, Vector2 dest, OnComplete onComplete)
        {
            Reset();
            _startPosition = start;
            _middlePosition = middle;
            _destPosition = dest;
            _onComplete = onComplete;
            transform.position = _startPosition;
            if (Duration > 0f)
            {
                _progress = 0f;
                _active = true;
            }
            else
            {
                _progress = 1f;
                _active = false;
            }
            UpdateProgress();
        }

        public void Stop()
        {
            _active = false;
        }

        private void Update()
        {
            if (_active)
            {
                // Example: with the default 0.6 s at 60 frames a second, each frame adds about
                // 0.028, so the move takes about 36 frames.
                _progress = Mathf.Clamp01(_progress + Time.deltaTime / Duration);
                UpdateProgress();
            }
        }

        private void UpdateProgress()
        {
            // Completion is tested on raw progress, not the eased value, so an interpolator that
            // never returns 1 still ends the move.
            float p = _interpolator == null ? _progress : _interpolator.Apply(_progress);
            if (float.IsNegativeInfinity(_middlePosition.x))
            {
                transform.position = Vector2.Lerp(_startPosition, _destPosition, p);
            }
            else
            {
                transform.position = Library.Utils.MathA.Bezier(_startPosition, _middlePosition,_destPosition, p);
            }
            if (_progress >= 1f)
            {
                _active = false;
                if (_onComplete != null)
                {
                    _onComplete();
                }
            }
        }

        #region IPoolable implementation

        /// <summary>
        /// Zeroes progress only; the path and callback stay until the next Move replaces them, and
        /// the interpolator stays set.
        /// </summary>
        public void Reset()
        {
            _progress = 0f;
        }

        #endregion
    }
}
