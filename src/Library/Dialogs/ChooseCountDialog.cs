/*
 * Shows a pop-up in which the player picks a count with a ChooseCountView, then passes the
 * confirmed rate and count to a handler the caller supplies. Callers chain Setup and
 * SetApplyHandler, then call Show. Accept fires the handler and then hides the dialog, while
 * cancel only hides it, and hiding destroys the dialog.
 */
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.Library.Dialogs
{
    [RequireComponent(typeof(ChooseCountView))]
    public class ChooseCountDialog : Dialog
    {
        [SerializeField] private Button _acceptButton;
        [SerializeField] private Button _cancelButton;

        private ApplyHandler _onApply;
        private bool _active;
        
        protected ChooseCountView CountView { get; private set; }
        
        private void Awake()
        {
            CountView = GetComponent<ChooseCountView>();
            // The subscription is made in Awake so that the OnCountChanged hook also sees the
            // event Setup raises, which can come before Start has run.
            CountView.OnCountChanged += OnCountChanged;
        }

        protected override void Start()
        {
            base.Start();

            _acceptButton.onClick.AddListener(delegate
            {
                // _active is cleared before the handler runs, so a second tap during the same
                // showing cannot apply twice. A handler must be set before accept is pressed.
                if (_active)
                {
                    _active = false;
                    
                    _onApply(CountView.Rate, CountView.Count);
                    Hide();
                }
            });

            _cancelButton.onClick.AddListener(Hide);
        }

        protected virtual void OnCountChanged(long count, long rate)
        {
        }

        public ChooseCountDialog Setup(long rate, long minCount, long maxCount, ChooseCountView.ResultValueCalculator calcResultValue = null)
        {
            CountView.Setup(rate, minCount, maxCount, calcResultValue);
            return this;
        }

        public ChooseCountDialog SetApplyHandler(ApplyHandler onApply)
        {
            _onApply = onApply;
            return this;
        }

        public override void Show(RectTransform parentTransform)
        {
            base.Show(parentTransform);
            _active = true;
        }
        
        public override void Hide()
        {
            _active = false;
            base.Hide();
        }

        public delegate void ApplyHandler(long rate, long count);
    }
}
