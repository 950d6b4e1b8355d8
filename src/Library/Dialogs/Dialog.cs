/*
 * Provides the base pop-up. Show activates the object, puts it under a given RectTransform and
 * notifies shown listeners. Hide deactivates the object and notifies hidden listeners, then
 * destroys it, asks Unity to free unused assets and forces a garbage collection, so a dialog
 * cannot be shown again after Hide. Both calls check Visible, so repeated calls do nothing, and
 * the close button and any Button on the dialog's own object are wired to Hide.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.Library.Dialogs
{
    public class Dialog : MonoBehaviour
    {
        [SerializeField] protected Button _closeButton;

        private bool _visible;

        private event DialogShownHandler OnDialogShown;
        private event DialogHiddenHandler OnDialogHidden;

        public bool Visible
        {
            get { return _visible; }
        }

        protected virtual void Start()
        {
            if (_closeButton != null)
            {
                _closeButton.onClick.AddListener(Hide);
            }

            if (GetComponent<Button>() != null)
            {
                // A Button on the dialog's own object makes any tap on that object close the
                // dialog.
                GetComponent<Button>().onClick.AddListener(Hide);
            }
        }

        public virtual void Show(RectTransform parentTransform)
        {
            if (!Visible)
            {
                gameObject.SetActive(true);
                GetComponent<RectTransform>().SetParent(parentTransform);
                _visible = true;
                NotifyListeners();
            }
        }

        public virtual void Hide()
        {
            if (Visible)
            {
                gameObject.SetActive(false);
                _visible = false;
                // Listeners are called before Destroy, while the object still exists, and they
                // receive it as their argument.
                NotifyListeners();
                Destroy(gameObject);
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
            }
        }

        protected void NotifyListeners()
        {
            // The event is chosen from the current Visible state, so this must be called after
            // _visible is updated, as Show and Hide do.
            if (Visible)
            {
                if (OnDialogShown != null)
                    OnDialogShown(gameObject);
            }
            else if (OnDialogHidden != null)
                OnDialogHidden(gameObject);
        }

        /// <summary>
        /// The add and remove methods return the dialog so that calls can be chained.
        /// </summary>
        public Dialog AddShownHandler(DialogShownHandler dialogShownHandler)
        {
            OnDialogShown += dialogShownHandler;
            return this;
        }

        public Dialog RemoveShownHandler(DialogShownHandler dialogShownHandler)
        {
            OnDialogShown -= dialogShownHandler;
            return this;
        }

        public Dialog AddHiddenHandler(DialogHiddenHandler dialogHiddenHandler)
        {
            OnDialogHidden += dialogHiddenHandler;
            return this;
        }

        public Dialog RemoveHiddenHandler(DialogHiddenHandler dialogHiddenHandler)
        {
            OnDialogHidden -= dialogHiddenHandler;
            return this;
        }

        public delegate void DialogShownHandler(GameObject dialog);

        public delegate void DialogHiddenHandler(GameObject dialog);
    }
}
