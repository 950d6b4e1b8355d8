/*
 * Shows progress by shrinking a progress image along one axis while one of its edges stays fixed.
 * Awake records the image's starting local position and size as the full bar. SetProgress clamps
 * the value, scales the width or height by it, and shifts the centre by half the removed length
 * toward the fixed edge.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.Library.View
{
    public class ResizeProgressBar : MonoBehaviour
    {
        [SerializeField]
        private Direction _direction;

        [SerializeField]
        private Image _backImage;

        public Image BackImage
        {
            get { return _backImage; }
        }
        
        [SerializeField]
        private Image _progressImage;

        public Image ProgressImage
        {
            get { return _progressImage; }
        }

        private RectTransform _progressImageTransform;

        private Vector3 _initPosition;

        private Vector2 _initSize;
        
        void Awake()
        {
            _progressImageTransform = _progressImage.GetComponent<RectTransform>();
            _initPosition = new Vector3(_progressImageTransform.localPosition.x,
                _progressImageTransform.localPosition.y, _progressImageTransform.localPosition.z);
            _initSize = new Vector2(_progressImageTransform.sizeDelta.x, _progressImageTransform.sizeDelta.y);
        }
        
        public void SetProgress(float progress)
        {
            // Values outside 0..1 are pinned, so the bar never grows past full size or gets a
            // negative size.
            progress = Mathf.Clamp01(progress);
            switch (_direction)
            {
                case Direction.Left:
                    _progressImageTransform.sizeDelta = new Vector2(_initSize.x * progress, _initSize.y);
                    // Moving the centre back by half the removed width keeps the left edge in
                    // place, given a centred pivot. Example: width 200 at progress 0.25 gives
                    // width 50 and moves the centre 75 left, so the left edge stays at the
                    // original x minus 100.
                    _progressImageTransform.localPosition = new Vector3(_initPosition.x - _initSize.x * (1f - progress) * 0.5f,
                        _initPosition.y, _initPosition.z);
                    break;
                case Direction.Right:
                    _progressImageTransform.sizeDelta = new Vector2(_initSize.x * progress, _initSize.y);
                    _progressImageTransform.localPosition = new Vector3(_initPosition.x + _initSize.x * (1f - progress) * 0.5f,
                        _initPosition.y, _initPosition.z);
                    break;
                case Direction.Top:
                    _progressImageTransform.sizeDelta = new Vector2(_initSize.x, _initSize.y * progress);
                    _progressImageTransform.localPosition = new Vector3(_initPosition.x,
                        _initPosition.y + _initSize.y * (1f - progress) * 0.5f, _initPosition.z);
                    break;
                case Direction.Bot:
                    _progressImageTransform.sizeDelta = new Vector2(_initSize.x, _initSize.y * progress);
                    _progressImageTransform.localPosition = new Vector3(_initPosition.x,
                        _initPosition.y - _initSize.y * (1f - progress) * 0.5f, _initPosition.z);
                    break;
                default:
                    // Reached only when an integer outside the four named values is cast to
                    // Direction.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Names the edge that stays fixed: Left and Bot keep the left or bottom edge, while Right
        /// and Top keep the right or top edge.
        /// </summary>
        public enum Direction
        {
            Left,
            Right,
            Top,
            Bot
        }
    }
}
