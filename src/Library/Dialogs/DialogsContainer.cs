/*
 * Scene object that shows pop-ups under a dialogs parent (its own RectTransform if none is set):
 * dialogs made by subclasses, the common one-button and two-button message dialogs, and toasts. A
 * toast is a copy of the toast prefab with a localized text, destroyed after the toast duration.
 */
using System.Collections;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;

namespace Branovia.BitcoinDealer.Library.Dialogs
{
    public class DialogsContainer : MonoBehaviour
    {
        [SerializeField] private RectTransform _dialogsParent;
        /// <summary>
        /// Root: ThreeButtonDialog with only a positive button.
        /// </summary>
        [SerializeField] private GameObject _oneButtonDialogPrefab;
        /// <summary>
        /// Root: ThreeButtonDialog with positive and negative buttons.
        /// </summary>
        [SerializeField] private GameObject _twoButtonsDialogPrefab;
        /// <summary>
        /// Root: RectTransform, Text and LocalizedText.
        /// </summary>
        [SerializeField] private GameObject _toastPrefab;
        [SerializeField] private float _toastDuration = 2;

        private RectTransform DialogsParent
        {
            get { return _dialogsParent != null ? _dialogsParent : GetComponent<RectTransform>(); }
        }

        protected void ShowDialog(GameObject dialogObject)
        {
            dialogObject.GetComponent<Dialog>().Show(DialogsParent);
        }

        public void ShowOneButtonDialog(string titleKey, string messageKey, ThreeButtonDialog.PositiveHandler onOk = null)
        {
            ShowThreeButtonDialog(_oneButtonDialogPrefab, titleKey, null, messageKey, null, onOk, null);
        }

        public void ShowOneButtonDialog(string titleKey, object[] titleArgs, string messageKey, object[] messageArgs)
        {
            ShowThreeButtonDialog(_oneButtonDialogPrefab, titleKey, titleArgs, messageKey, messageArgs, null, null);
        }

        public void ShowTwoButtonsDialog(string titleKey, string messageKey, ThreeButtonDialog.PositiveHandler onPositive,
            ThreeButtonDialog.NegativeHandler onNegative = null)
        {
            ShowThreeButtonDialog(_twoButtonsDialogPrefab, titleKey, null, messageKey, null, onPositive, onNegative);
        }

        public void ShowToast(string textKey, params object[] args)
        {
            GameObject toast = Instantiate(_toastPrefab, DialogsParent);
            toast.GetComponent<LocalizedText>().SetText(textKey, args);
            StartCoroutine(DestroyToast(toast));
        }

        private void ShowThreeButtonDialog(GameObject prefab, string titleKey, object[] titleArgs, string messageKey,
            object[] messageArgs, ThreeButtonDialog.PositiveHandler onPositive, ThreeButtonDialog.NegativeHandler onNegative)
        {
            GameObject dialogObject = Instantiate(prefab);
            dialogObject.GetComponent<ThreeButtonDialog>()
                .SetTitle(titleKey, titleArgs)
                .SetMessage(messageKey, messageArgs)
                .SetNeutralEnabled(false)
                .AddPositiveHandler(onPositive)
                .AddNegativeHandler(onNegative);
            ShowDialog(dialogObject);
        }

        private IEnumerator DestroyToast(GameObject toast)
        {
            yield return new WaitForSeconds(_toastDuration);
            Destroy(toast);
        }
    }
}
