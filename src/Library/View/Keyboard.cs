/*
 * On-screen numeric keyboard. Digit buttons 0-9 and the delete button report to the current
 * callback; the hide button hides the keyboard. It is shown and hidden by activating its own
 * object, and it tells the callback each time its visibility changes. Several views may share one
 * keyboard: the view that sets Callback last receives the input.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.Library.View
{
    public class Keyboard : MonoBehaviour
    {
        public interface ICallback
        {
            void OnNumberInput(int number);

            void OnDeleteNumber();

            void OnVisibilityChanged(bool visible);
        }

        /// <summary>
        /// Index = digit.
        /// </summary>
        [SerializeField] private Button[] _numberButtons;
        [SerializeField] private Button _deleteButton;
        [SerializeField] private Button _hideButton;

        private ICallback _callback;

        public ICallback Callback
        {
            set { _callback = value; }
        }

        public bool Visible
        {
            get { return gameObject.activeSelf; }
        }

        private void Awake()
        {
            for (int i = 0; i < _numberButtons.Length; i++)
            {
                int number = i;
                _numberButtons[i].onClick.AddListener(() =>
                {
                    if (_callback != null)
                        _callback.OnNumberInput(number);
                });
            }

            _deleteButton.onClick.AddListener(() =>
            {
                if (_callback != null)
                    _callback.OnDeleteNumber();
            });
            _hideButton.onClick.AddListener(HideImmediately);
        }

        public void Show()
        {
            SetVisible(true);
        }

        public void HideImmediately()
        {
            SetVisible(false);
        }

        private void SetVisible(bool visible)
        {
            // Only real changes are reported, so a callback never starts a second caret blink.
            if (Visible == visible)
                return;

            gameObject.SetActive(visible);
            if (_callback != null)
                _callback.OnVisibilityChanged(visible);
        }
    }
}
