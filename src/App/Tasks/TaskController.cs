/*
 * Runs the task flow. It takes the current task from TaskUtils, and if that task belongs to
 * another location, it first shows a click task that moves one location toward it. Otherwise it
 * instantiates the task's view under the TaskParent canvas. Game events and view callbacks are
 * forwarded to the current TaskItem, whose completion leads back to ChooseTask. _currentTask and
 * _currentTaskView are shared by all these paths and replaced on each ShowTask.
 */
using UnityEngine;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.App.Post;
using Branovia.BitcoinDealer.App.Map;

namespace Branovia.BitcoinDealer.App.Tasks
{
	public class TaskController : MonoBehaviour, ITaskEventHandler, TaskItem.ITaskCallback, TaskView.ICallback
	{
		/// <summary>
		/// Money paid once per task, when it first becomes completed and its item has Reward set.
		/// </summary>
		public const long Reward = 500;

		/// <summary>
		/// ShowTask indexes this by (int)TaskViewType, so the order must follow that enum.
		/// </summary>
		[Tooltip("Order by TaskViewType enum")]
		[SerializeField]
		private GameObject[] _taskViews;

		private Canvas _parent;

		private TaskItem _currentTask;

		private TaskView _currentTaskView;

		private void Awake()
		{
			_parent = FindObjectOfType<TaskParent>().GetComponent<Canvas>();
		}

		private void Start()
		{
			ChooseTask();
		}
		
		public void SetTaskCompleted(Task task, bool completed)
		{
			// Read before saving, so marking an already completed task again pays nothing. A first
			// call with completed true pays, and a repeat call does not.
			bool newlyCompleted = completed && !TaskUtils.IsTaskCompleted(task);
			TaskUtils.SetTaskCompleted(task, completed);
			if (newlyCompleted && TaskItem.Items.ContainsKey(task) && TaskItem.Items[task] != null && TaskItem.Items[task].Reward)
			{
				CurrencyUtils.AddMoneyCount(Reward);
				Messenger.Broadcast(MessengerKeys.MoneyCountChanged);                
				StaticContainer.SoundPlayer.PlaySound("19_money_get", 1);
			}
		}

		private void ChooseTask()
		{	
			// A null entry makes both steps below do nothing.
			_currentTask = TaskItem.Items[TaskUtils.GetCurrentTask()];
			if (!MoveByClickIfNeeded()) ShowTaskIfNeeded();
		}

		private bool MoveByClickIfNeeded()
		{
			if (_currentTask != null)
			{
				Location currentLocation = FindObjectOfType<BitcoinCommonScene>().Location;
				Location targetLocation = _currentTask.TargetLocation;

				// Routing rules: Comp goes to Home; Shop and Exchange go to Map; Home goes to Map
				// unless the target is Comp; Map goes to the target unless it is Comp, then Home.
				// For example, Shop to Comp runs Shop, Map, Home, Comp, one click task per hop.
				if (targetLocation != currentLocation)
				{
					Location nextLocation = targetLocation;

					if (currentLocation == Location.Comp)
					{
						nextLocation = Location.Home;
					}
					else if (currentLocation == Location.Shop || currentLocation == Location.StockExchange || (currentLocation == Location.Home && targetLocation != Location.Comp))
					{
						nextLocation = Location.Map;
					}
					else if (currentLocation == Location.Map && targetLocation != Location.Comp || (currentLocation == Location.Home && targetLocation == Location.Comp))
					{
						nextLocation = targetLocation;
					}
					else if (currentLocation == Location.Map && targetLocation == Location.Comp)
					{
						nextLocation = Location.Home;
					}

					Task task = Task.None;
					string text = string.Empty;
					// The text names the final target while the task names the next hop, so every
					// hop on the way shows the same message.
					switch (targetLocation)
					{
						case Location.Home:
							text = "TaskController_move_home";
							break;
						case Location.Map:
							text = "TaskController_move_map";
							break;
						case Location.Shop:
							text = "TaskController_move_shop";
							break;
						case Location.StockExchange:
							text = "TaskController_move_exchange";
							break;
						case Location.Comp:
							text = "TaskController_move_pc";
							break;
					}

					switch (nextLocation)
					{
						case Location.Home:
							task = Task.MoveHome;
							break;
						case Location.Map:
							task = Task.MoveMap;
							break;
						case Location.Shop:
							task = Task.MoveShop;
							break;
						case Location.StockExchange:
							task = Task.MoveExchange;
							break;
						case Location.Comp:
							task = Task.MovePc;
							break;
					}

					// Move steps carry no reward. LocationChangeCallback takes this controller's
					// place as the view callback, so a click changes scene rather than reaching
					// the task item.
					ShowTask(new TaskItem(task, TaskViewType.ClickTask, nextLocation, text, false), new LocationChangeCallback(nextLocation, this));

					Debug.Log("[TC] MoveByClickIfNeeded : " + nextLocation);

					// True stops ChooseTask from showing the real task in the wrong location.
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Callback for move steps: a click switches location, while hide and completion events do
		/// nothing.
		/// </summary>
		private class LocationChangeCallback : TaskView.ICallback
		{
			private Location _nextLocation;
			private readonly TaskView.ICallback _callback;

			public LocationChangeCallback(Location nextLocation, TaskView.ICallback callback)
			{
				this._nextLocation = nextLocation;
				_callback = callback;
			}

			public void OnActionClicked(TaskView view)
			{
				FindObjectOfType<BitcoinCommonScene>().ChangeLocation(_nextLocation);

				Debug.Log("[LocationChangeCallback] OnActionClicked : " + _nextLocation);
			}

			public void OnHidden(TaskView view)
			{
			}

			public void OnTaskCompleted()
			{
			}
		}

		private bool ShowTaskIfNeeded()
		{
			// A task that does not allow completion shows no view. The result is false in every
			// case.
			if (_currentTask != null && _currentTask.CompletionAllowed())
			{
				ShowTask(_currentTask);
			}

			return false;
		}

		/// <summary>
		/// Re-reads the current task from TaskUtils and shows its next step.
		/// </summary>
		public void OnTaskCompleted()
		{			
			ChooseTask();
		}
		
		public void ShowTask(Task task)
		{
			ShowTask(TaskItem.Items[task]);
		}

		private void ShowTask(TaskItem taskItem)
		{
			ShowTask(taskItem, this);
		}

		private void ShowTask(TaskItem taskItem, TaskView.ICallback callback)
		{
			_currentTask = taskItem;
			// A new view is instantiated on each call, parented to the TaskParent canvas found in
			// Awake.
			GameObject taskViewGameObject = Instantiate(_taskViews[(int)taskItem.TaskViewType], _parent.GetComponent<Transform>());
			TextTaskView taskView = taskViewGameObject.GetComponent<TextTaskView>();
			taskView.Setup(taskItem);
			// Assigned after Setup, so Setup runs without a callback.
			taskView.Callback = callback;
			_currentTaskView = taskView;
			// The item is told last, once the view is set up and stored.
			taskItem.OnTaskShown(_currentTaskView, this);
		}

		public void OnActionClicked()
		{
			// With no current task, a click only hides the open view.
			if (_currentTask != null)
			{
				_currentTask.OnActionClicked(_currentTaskView, this);
			}
			else
			{
				if (_currentTaskView != null)
				{
					_currentTaskView.Hide();
				}
			}
		}

		/// <summary>
		/// Each game event goes to the current task with its view and this controller, and is
		/// dropped while no task is set.
		/// </summary>
		public void OnFarmPurchased(FarmType farmType)
		{
			if (_currentTask == null) return;
			_currentTask.OnFarmPurchased(_currentTaskView, farmType, this);
		}

		public void OnFarmApplied(FarmType farmType)
		{
			if (_currentTask == null) return;
			_currentTask.OnFarmApplied(_currentTaskView, farmType, this);
		}

		public void OnCurrencyChanged(Currency currency)
		{
			if (_currentTask == null) return;
			_currentTask.OnCurrencyChanged(_currentTaskView, currency, this);
		}

		public void OnMoneyDeposited(long bankMoneyCount)
		{
			if (_currentTask == null) return;
			_currentTask.OnMoneyDeposited(_currentTaskView, bankMoneyCount, this);
		}

		public void OnCurrencyPurchased(long moneySpent)
		{
			if (_currentTask == null) return;
			_currentTask.OnCurrencyPurchased(_currentTaskView, moneySpent, this);
		}

		public void OnPackageOrdered(Package package)
		{
			if (_currentTask == null) return;
			_currentTask.OnPackageOrdered(_currentTaskView, package, this);
		}

		public void OnCurrencyMined(FarmSlot slot, long currencyMoneyValue)
		{
			if (_currentTask == null) return;
			_currentTask.OnCurrencyMined(_currentTaskView, slot, currencyMoneyValue, this);
		}

		public void OnActionClicked(TaskView view)
		{						
			OnActionClicked();
		}

		public void OnHidden(TaskView view)
		{
			// Cleared only when the hidden view is the current one, so an older view hiding later
			// does not drop a newer one.
			if (_currentTaskView == view)
			{
				_currentTaskView = null;
			}
		}
	}
}
