/*
 * Lets the player type a count on an on-screen numeric keyboard and shows a blinking caret after
 * the count text. As the keyboard's callback it turns digit and delete presses into new counts
 * through the base SetCount. It starts or stops the caret blink when the keyboard shows or hides.
 * After each view refresh it moves the caret to the end of the text once layout has run.
 */
using System.Collections;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.Library.View
{
    /// <summary>
    /// View for selecting count value with numeric <see cref="Keyboard"/>
    /// </summary>
    public class KeyboardChooseCountView : ChooseCountView, Keyboard.ICallback
    {
        [SerializeField]
        private Button _keyboardButton;
        [SerializeField]
        private Keyboard _keyboard;
        [SerializeField]
        private GameObject _caretObject;

        private Vector2 _caretInitPosition;
        private Coroutine _caretUpdateCoroutine;

		void Awake () {
            _caretInitPosition = _caretObject.transform.position;
            // Starts with the caret hidden and not blinking until the keyboard reports that it is
            // visible.
            OnVisibilityChanged(false);
		}

		protected override void Start () {
            base.Start();
            _keyboardButton.onClick.AddListener(() => _keyboard.Show());
            if (_keyboard != null)
            {
                _keyboard.Callback = this;
                _keyboard.HideImmediately();
            }
        }

        #region IKeyboardCallback implementation

        public void OnNumberInput(int number)
        {
            // Appends a decimal digit: with Count 12, pressing 3 gives 123.
            SetCount(Count * 10 + number);
        }

        public void OnDeleteNumber()
        {
            // Integer division drops the last digit: 123 becomes 12, and 0 stays 0.
            SetCount(Count / 10);
        }

        public void OnVisibilityChanged(bool visible)
        {
            if (visible)
            {
                if (_caretUpdateCoroutine != null) StopCoroutine(_caretUpdateCoroutine);
                _caretUpdateCoroutine = StartCoroutine(BlinkCaret());
            }
            else
            {
                if (_caretUpdateCoroutine != null)
                {
                    StopCoroutine(_caretUpdateCoroutine);
                    _caretUpdateCoroutine = null;
                }
                _caretObject.SetActive(false);
            }
        }

        #endregion

        protected override void UpdateView()
        {
            base.UpdateView();
            StartCoroutine(UpdateCaretPosition());
        }

        private IEnumerator UpdateCaretPosition()
        {
            // Waits for the end of the frame so the text has been laid out with the new count
            // before its width is measured.
            yield return new WaitForEndOfFrame();
            float textWidth = TextViewUtils.GetOneLineTextWidth(CountText.GetComponent<Text>());
            // Half the text width, capped at the text box width and scaled by the text's x scale, right of
            // the caret's initial x. Example: text 80 wide in a box 200 wide at scale 1 gives x = 40.
            float x = Mathf.Min(textWidth, CountText.GetComponent<RectTransform>().sizeDelta.x) / 2f * CountText.transform.localScale.x;
            _caretObject.transform.position = new Vector2(_caretInitPosition.x + x, _caretInitPosition.y);
        }

        private IEnumerator BlinkCaret()
        {
            while (true)
            {
                _caretObject.SetActive(true);
                // The caret shows for 0.3 s and hides for 0.2 s in each cycle; the loop ends only
                // when OnVisibilityChanged stops the coroutine.
                yield return new WaitForSeconds(0.3f);
                _caretObject.SetActive(false);
                yield return new WaitForSeconds(0.2f);
            }
        }

        public Keyboard Keyboard
        {
            get { return _keyboard; }
            set
            {
                _keyboard = value;
                if (_keyboard != null)
                {
                    _keyboard.Callback = this;
                }
                // Keeps the caret in step with the new keyboard's visibility; a null or hidden
                // keyboard stops the blink.
                OnVisibilityChanged(_keyboard != null && _keyboard.Visible);
            }
        }
    }
}
