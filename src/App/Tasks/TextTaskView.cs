/*
 * Text variant of the task hint: reward tasks show the task text and a reward line joined by a
 * space, and other tasks show the task text alone.
 */
using Branovia.BitcoinDealer.Library.Collections;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Tasks
{
    public class TextTaskView : TaskView
    {
        [SerializeField] protected LocalizedText _text;

        public override void Setup(TaskItem taskItem)
        {
            base.Setup(taskItem);
            if (taskItem.Reward)
            {
                // The reward amount passed to the format is always 500.
                _text.SetMultiText(" ", new Tuple<string, object[]>(taskItem.TextKey, new object[0]),
                    new Tuple<string, object[]>("TaskController_reward_format", new object[] {TaskController.Reward}));
            }
            else
            {
                _text.SetText(taskItem.TextKey);
            }
        }
    }
}
