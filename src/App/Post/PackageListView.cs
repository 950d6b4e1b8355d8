/*
 * One row in the package list. The box is either still delivering, shown faded with a countdown
 * and a watch-video button that moves delivery one hour earlier, or delivered, with an open
 * button. The row gets animation events from PackageAnimView and reports open clicks and animation
 * steps to its owner's ICallback. Setup must run before any button or countdown fires, since they
 * all read _package and _callback.
 */
using System;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Post
{
    public class PackageListView : MonoBehaviour, PackageAnimView.ICallback
    {
        public interface ICallback
        {
            void OnOpenClicked(PackageListView view, Package package);
            void OnOpenBoxSpriteApplied(PackageListView view, Package package);
            void OnOpenBoxAnimCompleted(PackageListView view, Package package);
        }
        
        [SerializeField] private PackageAnimView _packageView;
        [SerializeField] private LocalizedText _packageStateText;
        [SerializeField] private LocalizedText _openText;
        [SerializeField] private CountdownTimer _timer;
        [SerializeField] private Button _buttonOpen;
        [SerializeField] private Button _videoButton;

        [SerializeField] private Sprite _closedBox;
        [SerializeField] private Sprite _openedBox;

        private ICallback _callback;
        private Package _package;
        /// <summary>
        /// A quarter-alpha tint marks a box still on its way.
        /// </summary>
        private readonly Color _transparentColor = new Color(1, 1, 1, 0.25f);

        private void Awake()
        {
            _packageView.Callback = this;
            // When the countdown ends, UpdateView runs again, so the row switches to delivered
            // without any outside call.
            _timer.OnCountdownEnd += OnCountdownEnd;
        }

        private void Start()
        {
            _buttonOpen.onClick.AddListener(OnOpenClicked);
            _videoButton.onClick.AddListener(() =>
            {
                FindObjectOfType<BitcoinDialogContainer>().ShowTwoButtonsDialog("PackagesListDialog_watch_video_title", "PackagesListDialog_watch_video_message", delegate
                {
                    StaticContainer.AdsHelper.PlayVideo(() =>
                    {
                        // Moves the start back by one hour in ticks (3600*1000*10000 =
                        // 36,000,000,000), which ends delivery an hour sooner. GetStartTime checks
                        // the hash first and throws if it fails. The package is saved and the row
                        // redrawn, so it may now show as delivered.
                        _package.SetStartTime(_package.GetStartTime() - 3600L * 1000 * 10000);
                        PostUtils.SavePackage(_package);
                        UpdateView();
                    });
                });
            });
        }
        
        
        public void Setup(Package package, ICallback callback)
        {
            _package = package;
            _callback = callback;
            UpdateView();
        }

        private void UpdateView()
        {
	        // DateTime ticks are 100-ns units, the same unit as StartTime and Package durations.
	        long ticks = DateTime.UtcNow.Ticks;
            // Each refresh resets the row to a closed, still box, so an opened sprite or a running
            // animation does not carry over.
            _packageView.GetComponent<Image>().sprite = _closedBox;
            _packageView.GetComponent<Image>().SetNativeSize();
            _packageView.GetComponent<Animation>().Stop();

            // Delivering while start plus duration is still in the future. For example, start T
            // with the full duration stays delivering until T+2,592,000,000,000 ticks. Raw
            // StartTime and the unchecked duration are used, so redrawing never runs a hash check.
            if (_package.StartTime + _package.GetUncheckedDuration() > ticks)
            {
                _packageView.GetComponent<Image>().color = _transparentColor;
                _packageStateText.SetText("PackagesListDialog_delivering");
                _openText.SetText("PackagesListDialog_open");
                _timer.gameObject.SetActive(true);
                _timer.StartCountdown(_package.StartTime, _package.GetUncheckedDuration());
                _buttonOpen.gameObject.SetActive(false);
                _videoButton.gameObject.SetActive(true);
            }
            else
            {
                _packageView.GetComponent<Image>().color = Color.white;
                _packageStateText.SetText("PackagesListDialog_delivered");
                _openText.SetText("PackagesListDialog_open_question");
                _timer.gameObject.SetActive(false);
                _timer.StopCountdown();
                _buttonOpen.gameObject.SetActive(true);
                _videoButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Hides the open button while the box animates, so it cannot be pressed again.
        /// </summary>
        public void ShowAnimation()
        {
            _packageView.GetComponent<Animation>().Play();
            _buttonOpen.gameObject.SetActive(false);
        }

        private void OnOpenClicked()
        {
            _callback.OnOpenClicked(this, _package);
        }
        
        public void OnOpenBoxSpriteApplied()
        {
            // The opened sprite is swapped in at the animation point PackageAnimView reports, then
            // the owner is told.
            _packageView.GetComponent<Image>().sprite = _openedBox;
            _packageView.GetComponent<Image>().SetNativeSize();
            _callback.OnOpenBoxSpriteApplied(this, _package);
        }
        
        public void OnOpenBoxAnimCompleted()
        {
            _callback.OnOpenBoxAnimCompleted(this, _package);
            // The owner is told first, then the animation is stopped.
            _packageView.GetComponent<Animation>().Stop();
        }

        private void OnCountdownEnd()
        {
            UpdateView();
        }
    }
}
