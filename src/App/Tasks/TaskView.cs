/*
 * Base view for one tutorial hint. Setup stores the task and picks a character sprite for the
 * current location. Start wires the action button to the callback and the skip button to
 * completing every task. Callback must be assigned before either button is pressed or Hide runs.
 */
using Branovia.BitcoinDealer.Library.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Tasks
{
    public class TaskView : MonoBehaviour
    {
        [SerializeField] protected Button _actionButton;
        [SerializeField] protected Image _characterImage;
        [SerializeField, Tooltip("Order by Location enum")] protected Sprite[] _characterSprites;
        [SerializeField] protected Button _skipButton;
        private ICallback _callback;

        protected TaskItem _taskItem;

        public ICallback Callback
        {
            set { _callback = value; }
            get { return _callback; }
        }

        protected virtual void Start()
        {
            _actionButton.onClick.AddListener(() => { _callback.OnActionClicked(this); });
            _skipButton.onClick.AddListener(() =>
            {
                TaskUtils.SkipTasks();
                _callback.OnTaskCompleted();
                Hide();
            });
        }

        public void Hide()
        {
            _callback.OnHidden(this);
            gameObject.SetActive(false);
            // Destroys only this component; the GameObject stays in the scene, inactive.
            Destroy(this);
        }

        public virtual void Setup(TaskItem taskItem)
        {
            _taskItem = taskItem;
            // The Location enum value indexes the sprites, so the array needs one sprite per
            // location in enum order.
            _characterImage.sprite = _characterSprites[(int) FindObjectOfType<BitcoinCommonScene>().Location];
        }

        public interface ICallback
        {
            void OnActionClicked(TaskView view);
            void OnHidden(TaskView view);
            void OnTaskCompleted();
        }
    }
}
