/*
 * A message pop-up with a localized title and message and up to three buttons. The positive and
 * negative buttons run their handlers and then hide the dialog; the neutral button only hides it.
 * A prefab without a negative or neutral button leaves that field unset. Setup calls are chained
 * and made before Show.
 */
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.Library.Dialogs
{
    public class ThreeButtonDialog : Dialog
    {
        [SerializeField] private LocalizedText _titleText;
        [SerializeField] private LocalizedText _messageText;
        [SerializeField] private Button _positiveButton;
        [SerializeField] private Button _negativeButton;
        [SerializeField] private Button _neutralButton;

        private event PositiveHandler OnPositive;
        private event NegativeHandler OnNegative;

        protected override void Start()
        {
            base.Start();

            _positiveButton.onClick.AddListener(() =>
            {
                if (OnPositive != null)
                    OnPositive();
                Hide();
            });

            if (_negativeButton != null)
            {
                _negativeButton.onClick.AddListener(() =>
                {
                    if (OnNegative != null)
                        OnNegative();
                    Hide();
                });
            }

            if (_neutralButton != null)
            {
                _neutralButton.onClick.AddListener(Hide);
            }
        }

        /// <summary>
        /// Null or no args use the locale text as it is; otherwise it is a format for the args.
        /// </summary>
        public ThreeButtonDialog SetTitle(string textKey, params object[] args)
        {
            _titleText.SetText(textKey, args);
            return this;
        }

        public ThreeButtonDialog SetMessage(string textKey, params object[] args)
        {
            _messageText.SetText(textKey, args);
            return this;
        }

        public ThreeButtonDialog SetNeutralEnabled(bool enabled)
        {
            if (_neutralButton != null)
                _neutralButton.gameObject.SetActive(enabled);
            return this;
        }

        public ThreeButtonDialog AddPositiveHandler(PositiveHandler positiveHandler)
        {
            OnPositive += positiveHandler;
            return this;
        }

        public ThreeButtonDialog AddNegativeHandler(NegativeHandler negativeHandler)
        {
            OnNegative += negativeHandler;
            return this;
        }

        public delegate void PositiveHandler();

        public delegate void NegativeHandler();
    }
}
