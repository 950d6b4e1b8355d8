/*
 * Performs the same movement as the 2D mover but with Vector3 points, so depth is animated too and
 * not forced to 0. The two-point Move passes a negative-infinity middle to the three-point one,
 * and UpdateProgress reads that as a straight line. Update advances progress each frame.
 * UpdateProgress eases progress, places the object and fires the completion delegate once raw
 * progress reaches 1.
 */
using System;
using Branovia.BitcoinDealer.Library.Collections;
using UnityEngine;

namespace Branovia.BitcoinDealer.Library.View
{
    /// <summary>
    ///     Moves game object from start position to dest position in time
    /// </summary>
    public class GameMovingObjectZ : MonoBehaviour, IPoolable
    {
        public delegate void OnComplete();

        [SerializeField] private float _duration = 0.6f;
        private IInterpolator _interpolator;
        private OnComplete _onComplete;
        private Vector3 _startPosition;
        private Vector3 _middlePosition;
        private Vector3 _destPosition;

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
                _progress = Mathf.Clamp01(value);
                UpdateProgress();
            }
        }

        public IInterpolator Interpolator
        {
            get { return _interpolator; }
            set { _interpolator = value; }
        }

        public void Move(Vector3 start, Vector3 dest, OnComplete onComplete)
        {
            Move(start, Vector3.negativeInfinity, dest, onComplete);
        }

        public void Move(Vector3 start, Vector3 middle, Vector3 dest, OnComplete onComplete)
        {
            Reset();
            _startPosition = start;
            _middlePosition = middle;
            _destPosition = dest;
            _onComplete = onComplete;
            transform.position = _startPosition;
            // A Duration of zero or less completes inside Move, placing the object at dest and
            // calling onComplete.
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
                // The Progress getter returns the raw field, so this adds frame time over Duration
                // to _progress; the clamp makes it exactly 1 at the end.
                _progress = Mathf.Clamp01(Progress + Time.deltaTime / Duration);
                UpdateProgress();
            }
        }

        private void UpdateProgress()
        {
            float p = _interpolator == null ? _progress : _interpolator.Apply(_progress);
            if (float.IsNegativeInfinity(_middlePosition.x))
            {
                transform.position = Vector3.Lerp(_startPosition, _destPosition, p);
            }
            else
            {
                transform.position = Library.Utils.MathA.Bezier(_startPosition, _middlePosition, _destPosition, p);
            }
            // Checked on raw progress, so stopping does not depend on what the interpolator
            // returns.
            if (Progress >= 1f)
            {
                _active = false;
                if (_onComplete != null)
                {
                    _onComplete();
                }
            }
        }

        #region IPoolable implementation

        public void Reset()
        {
            // Goes through the Progress setter, so it also places the object at the start of the
            // path stored so far; Move then overwrites the path and position.
            Progress = 0f;
        }

        #endregion
    }
}
