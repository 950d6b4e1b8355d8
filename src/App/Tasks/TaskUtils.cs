/*
 * Tutorial progress is stored as one long value per task in BitcoinDataHelper, and the
 * farm-selling and bank gates are read from those values. The current task is the one after the
 * highest completed task in enum order.
 */
using System.Linq;
using Branovia.BitcoinDealer.Library.Collections;

namespace Branovia.BitcoinDealer.App.Tasks
{
    public static class TaskUtils
    {
        public const long DepositTaskTargetValue = 2000;
        public const long DepositTaskMaxValue = 3000;
        public const string DepositTaskValuePref = "TaskController_task_completed_";

        private const string TaskCompletePrefPrefix = "TaskController_task_completed_";

        /// <summary>
        /// Task.None always counts as done; for any other task, a stored value above zero counts as
        /// done.
        /// </summary>
        public static bool IsTaskCompleted(Task task)
        {
            return task == Task.None ||
                   BitcoinStaticContainer.BitcoinDataHelper.GetLong(TaskCompletePrefPrefix + task) > 0;
        }

        public static void SetTaskCompleted(Task task, bool completed)
        {
            BitcoinStaticContainer.BitcoinDataHelper.SetLong(TaskCompletePrefPrefix + task, completed ? 1 : 0);
        }

        public static bool SellFarmAllowed()
        {
            return IsTaskCompleted(Task.HomeApplyFarms);
        }

        public static bool BankActionsLocked()
        {
            return !IsTaskCompleted(Task.PcBankDeposit);
        }

        public static long GetBankMaxDepositValue()
        {
            // Cap minus the stored amount: a stored 1200 leaves 1800.
            return DepositTaskMaxValue -
                   BitcoinStaticContainer.BitcoinDataHelper.GetLong(DepositTaskValuePref);
        }

        public static Task GetCurrentTask()
        {
            Task[] tasks = TaskItem.Items.Keys.OrderBy(t => (int) t).ToArray();
            // Scans from the last task backwards; with A, B, C and only B done it returns C, and
            // if C is done it returns Task.None.
            for (var i = tasks.Length - 1; i >= 0; i--)
            {
                var task = tasks[i];
                if (IsTaskCompleted(task))
                {
                    if (i + 1 < tasks.Length)
                    {
                        return tasks[i + 1];
                    }
                    return Task.None;
                }
            }
            // Reached when no listed task is done, so the list needs at least two entries.
            return tasks[1];
        }

        public static void SkipTasks()
        {
            foreach (var task in TaskItem.Items.Keys)
            {
                SetTaskCompleted(task, true);
            }
        }
    }
}
