/*
 * Holds a fixed catalogue of guided in-game tasks and the reactions each one has to game events. A
 * static constructor builds one TaskItem per Task value, with its view style, scene, text key,
 * reward flag and optional handler delegates, and publishes the set as the read-only Items
 * dictionary. Outside code calls the public On* methods with a TaskView and an ITaskCallback, and
 * each method forwards to the item's delegate when one is set. The handlers move the player along
 * through ShowTask, SetTaskCompleted and OnTaskCompleted. Several chains follow one pattern: an
 * "open" task shows a dialog and the next info task; the info task leads to an action that a game
 * event completes; then every task in the chain is marked done, the dialog is hidden and the
 * callback is notified.
 */
namespace Branovia.BitcoinDealer.App.Tasks
{
	using System.Collections.Generic;
	using System.Linq;

	using Branovia.BitcoinDealer.App.Currencies;
	using Branovia.BitcoinDealer.App.DataSaving;
	using Branovia.BitcoinDealer.App.Farming;
	using Branovia.BitcoinDealer.App.Computer;
	using Branovia.BitcoinDealer.App.Home;
	using Branovia.BitcoinDealer.App.Inventory;
	using Branovia.BitcoinDealer.App.Map;
	using Branovia.BitcoinDealer.App.Post;
	using Branovia.BitcoinDealer.App.Stats;
	using Branovia.BitcoinDealer.Library.Dialogs;

	using UnityEngine;

	using Dialog = Branovia.BitcoinDealer.Library.Dialogs.Dialog;

	/// <summary> Класс, описывающий запись задачи со всеми данными.
	/// </summary>
	public class TaskItem
	{
		/// <summary>
		/// The Task value this item describes. Only the default branch of OnActionClicked reads it.
		/// The handler lambdas are built in object initializers and do not capture the instance, so
		/// they name their Task values directly.
		/// </summary>
		private readonly Task _task;
		private readonly TaskViewType _taskViewType;
		private readonly Location _targetLocation; // Вынужденное временное решение, чтобы задачи ссылались на всплывающие подсказки через свое место. Возможно перерафотка
		private readonly string _textKey;
		/// <summary>
		/// Exposed through Reward. Six entries set it to true: ShopBuyFarms, HomeApplyFarms,
		/// PcChangeCurrency, PcBankDeposit, PcExchangeBuyCurrency and PcPostMakeOrder. All of them
		/// are finished by a handler rather than by the default action click.
		/// </summary>
		private readonly bool _reward;

		private bool _completed;

		/// <summary>
		/// When this is null, CompletionAllowed returns true, so the task has no extra completion
		/// condition.
		/// </summary>
		private TaskItem.CompletionAllowedDelegate _completionAllowed;
		/// <summary>
		/// Optional per-item reactions, set only through object initializers in the static
		/// constructor. A null handler makes the matching On* method do nothing. The one exception
		/// is _onActionClicked: when it is null, clicking the action completes _task by default.
		/// </summary>
		private TaskItem.TaskShownHandler _onTaskShown;
		private TaskItem.ActionClickedHandler _onActionClicked;
		private TaskItem.FarmPurchasedHandler _onFarmPurchased;
		private TaskItem.FarmAppliedHandler _onFarmApplied;
		private TaskItem.CurrencyChangedHandler _onCurrencyChanged;
		private TaskItem.MoneyDepositedHandler _onMoneyDeposited;
		private TaskItem.CurrencyPurchasedHandler _onCurrencyPurchased;
		private TaskItem.PackageOrderedHandler _onPackageOrdered;
		private TaskItem.CurrencyMinedHandler _onCurrencyMined;

		/// <summary>
		/// When true, OnActionClicked hides the view before running any handler. HomeClick sets it
		/// to false so its view stays up while the player clicks, and its mining handler hides the
		/// view itself.
		/// </summary>
		private bool _autoDismiss = true; 

		// Делегат обработчика выведения задачи
		private delegate void TaskShownHandler(TaskView view, ITaskCallback callback);
		// Делегат определяющий дополнительные условия завершения задачи
		private delegate bool CompletionAllowedDelegate();
		// Делегат обработчика нажатия действий
		private delegate void ActionClickedHandler(TaskView view, ITaskCallback callback);
		// Делегат обработчика первой покупки фермы
		private delegate void FarmPurchasedHandler(TaskView view, FarmType farmType, ITaskCallback callback);
		// Делегат обработчика первой установки фермы
		private delegate void FarmAppliedHandler(TaskView view, FarmType farmType, ITaskCallback callback);
		// Делегат обработчика изменения валюты
		private delegate void CurrencyChangedHandler(TaskView view, Currency currency, ITaskCallback callback);
		// Делегат обработчика покупки валюты на бирже
		private delegate void CurrencyPurchasedHandler(TaskView view, long moneySpent, ITaskCallback callback);
		// Делегат обработчика изменения баланса в офлайн банке
		private delegate void MoneyDepositedHandler(TaskView view, long bankMoneyCount, ITaskCallback callback);
		// Делегат обработчика заказа посылки
		private delegate void PackageOrderedHandler(TaskView view, Package package, ITaskCallback callback);
		// Делегат обработчика добычи валюты фермы
		private delegate void CurrencyMinedHandler(TaskView view, FarmSlot slot, long currencyMoneyValue, ITaskCallback callback);
		

		/// <summary> Создает экземпляр <see cref="TaskItem"/>.
		/// </summary>
		///
		/// <param name="task"> Задача.</param>
		/// <param name="taskViewType"> Стиль отображения задачи.</param>
		/// <param name="targetLocation"> Код сцены, для которой отображается задача.</param>
		/// <param name="textKey"> Ключ текста"</param>
		public TaskItem(Task task,				
				TaskViewType taskViewType,
				Location targetLocation,
				string textKey,
				bool reward = false)
		{
			// No handlers are passed to the constructor. Entries attach them with object
			// initializers, which can reach the private fields because the static constructor is
			// inside this class.
			this._task = task;						
			this._taskViewType = taskViewType;		
			this._targetLocation = targetLocation;
			this._textKey = textKey;
			_reward = reward;
		}

		/// <summary> Выполняет стандартный набор действий завершения задачи.
		/// </summary>
		/// <param name="task"> Задача, которую нужно завершить.</param>
		private static void SetTaskCompletedAndNotify(ITaskCallback callback, Task task)
		{
			// Marks one task as completed and then calls OnTaskCompleted once, so the notification
			// always follows the state change.
			callback.SetTaskCompleted(task, true);
			callback.OnTaskCompleted();
		}

		/// <summary>
		/// Marks every given task and then notifies only once, for example three calls to
		/// SetTaskCompleted followed by one OnTaskCompleted for a three-step chain. If the array is
		/// empty, it still notifies.
		/// </summary>
		private static void SetTasksCompletedAndNotify(ITaskCallback callback, params Task[] tasks)
		{
			foreach (var task in tasks)
				callback.SetTaskCompleted(task, true);
			
			callback.OnTaskCompleted();
		}

		/// <summary>
		/// Same as the plain overload, but also hides a dialog of type T if one is found in the
		/// scene. The tasks are marked before Hide runs, so any hidden handler on that dialog that
		/// checks completion runs after the marking.
		/// </summary>
		private static void SetTasksCompletedAndNotify<T>(ITaskCallback callback, params Task[] tasks) where T : Dialog
		{
			foreach (var task in tasks)
				callback.SetTaskCompleted(task, true);

			// FindObjectOfType returns null when no such object is active, and in that case the
			// Hide step is skipped. If several are active, only one of them is hidden.
			var dialog = Object.FindObjectOfType<T>();
			if (dialog != null)
				dialog.Hide();

			callback.OnTaskCompleted();
		}

		#region -------------------------- EVENTS -------------------------

		/// <summary> Задача отображена в системе Task'ов.
		/// </summary>
		/// <param name="view"> Локальный контроллер. <see cref="TaskView"/>.</param>
		/// <param name="callback"> Функции обратного вызова. <see cref="ITaskCallback"/>.</param>
		public void OnTaskShown(TaskView view, ITaskCallback callback)
		{
			// Only PcCurrencyChanged and Finish set this handler. Both use it to mark themselves
			// completed as soon as they are shown.
			if(_onTaskShown != null)
				_onTaskShown(view, callback);
		}

		/// <summary> Задача выполнена ?.
		/// </summary>
		/// <returns> True - выполнена. False - не выполнена.</returns>
		public bool CompletionAllowed()
		{
			// Returns true when no extra condition is set; otherwise the delegate decides.
			return _completionAllowed == null || _completionAllowed();
		}

		/// <summary> Произошло нажатие на кнопку действия.
		/// </summary>
		/// <param name="view"> Локальный контроллер. <see cref="TaskView"/>.</param>
		/// <param name="callback"> Функции обратного вызова. <see cref="ITaskCallback"/>.</param>
		public void OnActionClicked(TaskView view, ITaskCallback callback)
		{			
			// The view is hidden first, so the handler below runs with the view already hidden.
			// HomeClick is the one entry that turns this off.
			if(_autoDismiss)
				view.Hide();
			// With no custom handler, the click completes this item's own task and notifies.
			// Entries that set an empty handler ({}) make the click only hide the view and leave
			// completion to a later game event.
			if(_onActionClicked == null)
				SetTaskCompletedAndNotify(callback, _task);
			else
				_onActionClicked(view, callback);
		}

		/// <summary> Была куплена первая фермга.
		/// </summary>
		/// <param name="view"> Локальный контроллер. <see cref="TaskView"/>.</param>
		/// <param name="callback"> Функции обратного вызова. <see cref="ITaskCallback"/>.</param>
		public void OnFarmPurchased(TaskView view, FarmType farmType, ITaskCallback callback)
		{
			// Forwards a farm purchase to the item's handler. ShopBuyFarms reacts to it.
			if(_onFarmPurchased != null)
				_onFarmPurchased(view, farmType, callback);
		}

		/// <summary> Была установлена первая фермга.
		/// </summary>
		/// <param name="view"> Локальный контроллер. <see cref="TaskView"/>.</param>
		/// <param name="callback"> Функции обратного вызова. <see cref="ITaskCallback"/>.</param>
		public void OnFarmApplied(TaskView view, FarmType farmType, ITaskCallback callback)
		{
			// Forwards a farm placement to the item's handler if one is set.
			if(_onFarmApplied != null)
				_onFarmApplied(view, farmType, callback);
		}

		/// <summary> Была изменена валюта.
		/// </summary>
		/// <param name="view"> Локальный контроллер. <see cref="TaskView"/>.</param>
		/// <param name="callback"> Функции обратного вызова. <see cref="ITaskCallback"/>.</param>
		public void OnCurrencyChanged(TaskView view, Currency currency, ITaskCallback callback)
		{
			// PcChangeCurrency reacts to this: any currency change finishes its three-step chain.
			if (_onCurrencyChanged != null)
				_onCurrencyChanged(view, currency, callback);
		}

		/// <summary> Был положен <param name="bankMoneyCount"> денег в банк.
		/// </summary>
		/// <param name="view"> Локальный контроллер. <see cref="TaskView"/>.</param>
		/// <param name="callback"> Функции обратного вызова. <see cref="ITaskCallback"/>.</param>
		public void OnMoneyDeposited(TaskView view, long bankMoneyCount, ITaskCallback callback)
		{
			// PcBankDeposit reacts to this. It adds each deposit into a stored total rather than
			// checking a single deposit.
			if(_onMoneyDeposited != null)
				_onMoneyDeposited(view, bankMoneyCount, callback);
		}

		/// <summary> Была куплена валюта на бирже.
		/// </summary>
		/// <param name="view"> Локальный контроллер. <see cref="TaskView"/>.</param>
		/// <param name="callback"> Функции обратного вызова. <see cref="ITaskCallback"/>.</param>
		public void OnCurrencyPurchased(TaskView view, long moneySpent, ITaskCallback callback)
		{
			// PcExchangeBuyCurrency reacts to this. Its handler ignores moneySpent, so any
			// purchase completes the chain.
			if(_onCurrencyPurchased != null)
				_onCurrencyPurchased(view, moneySpent, callback);
		}

		/// <summary> Был сделан заказ в почте.
		/// </summary>
		/// <param name="view"> Локальный контроллер. <see cref="TaskView"/>.</param>
		/// <param name="callback"> Функции обратного вызова. <see cref="ITaskCallback"/>.</param>
		public void OnPackageOrdered(TaskView view, Package package, ITaskCallback callback)
		{
			// PcPostMakeOrder reacts to this. Its handler ignores the package, so any order
			// completes the chain.
			if(_onPackageOrdered != null)
				_onPackageOrdered(view, package, callback);
		}

		/// <summary> Произошла добыча валюты на фарме.
		/// </summary>
		/// <param name="view"> Локальный контроллер. <see cref="TaskView"/>.</param>
		/// <param name="callback"> Функции обратного вызова. <see cref="ITaskCallback"/>.</param>
		public void OnCurrencyMined(TaskView view, FarmSlot slot, long currencyMoneyValue, ITaskCallback callback)
		{
			// HomeClick reacts to this whatever the slot and value, hiding its view and completing
			// itself.
			if(_onCurrencyMined != null)
				_onCurrencyMined(view, slot, currencyMoneyValue, callback);
		}
    #endregion

    #region -------------------------- PROPERTIES	-------------------------

    /// <summary> Возвращает задачу.
    /// </summary>
		public Task Task { get { return _task; } }

		/// <summary> Возвращает стиль отображения задачи.
		/// </summary>
		public TaskViewType TaskViewType { get { return _taskViewType; } }

		/// <summary> Возвращает место, где выполняется задача.
		/// </summary>
		public Location TargetLocation { get { return _targetLocation; } }

		/// <summary> Возвращает ключ текста задачи.
		/// </summary>
		public string TextKey { get { return _textKey; } }

		/// <summary>
		/// True for tasks built with reward set; false by default.
		/// </summary>
		public bool Reward { get { return _reward; } }
		#endregion

		#region -------------------------- CONTENT 	-------------------------

		// Все содержимое задачи хранится здесьь.
		public static IReadOnlyDictionary<Task, TaskItem> Items;

		/// <summary>
		/// Runs once before TaskItem is first used. Dictionary.Add throws on a repeated key, so
		/// each Task value can appear only once here. A Task value with no entry makes the Items
		/// indexer throw KeyNotFoundException.
		/// </summary>
		static TaskItem()
		{
			var items = new Dictionary<Task, TaskItem>();

			// Task.None is present but maps to null, so callers reading Items[Task.None] get null
			// rather than an exception.
			items.Add(Task.None, null);
			// Entries without handlers complete themselves through the default branch of
			// OnActionClicked when the action is clicked.
			items.Add(Task.HomeGreeting,
					new TaskItem(
							Task.HomeGreeting,
							TaskViewType.TextTask,
							Location.Home,
							"Task_home_greeting"
						)
				);
			items.Add(Task.HomeMenuButton,
				new TaskItem(
						Task.HomeMenuButton,
						TaskViewType.HoleTask,
						Location.Home,
						"Task_home_menu_button"
					)
				);
			items.Add(Task.HomeMapButton,
				new TaskItem(
						Task.HomeMapButton,
						TaskViewType.HoleTask,
						Location.Home,
						"Task_home_map_button"
					)
				);
			items.Add(Task.HomeFarmSlot,
				new TaskItem(
						Task.HomeFarmSlot,
						TaskViewType.HoleTask,
						Location.Home,
						"Task_home_farm_slot"
					)
				);
			items.Add(Task.HomeElectricity,
				new TaskItem(
						Task.HomeElectricity,
						TaskViewType.HoleTask,
						Location.Home,
						"Task_home_electricity"
					)
				);

			#region -------- Задачи карты --------

			items.Add(Task.MapInfo,
				new TaskItem(
						Task.MapInfo,
						TaskViewType.TextTask,
						Location.Map,
						"Task_map_info"
					)
				);
			items.Add(Task.MapHome,
				new TaskItem(
						Task.MapHome,
						TaskViewType.HoleTask,
						Location.Map,
						"Task_map_home"
					)
				);
			items.Add(Task.MapExchange,
				new TaskItem(
						Task.MapExchange,
						TaskViewType.HoleTask,
						Location.Map,
						"Task_map_exchange"
					)
				);
			items.Add(Task.MapShop,
				new TaskItem(
						Task.MapShop,
						TaskViewType.HoleTask,
						Location.Map,
						"Task_map_shop"
					)
			);
			#endregion

			#region -------- Задачи биржи --------

			items.Add(Task.ExchangeInfo,
				new TaskItem(
						Task.ExchangeInfo,
						TaskViewType.TextTask,
						Location.StockExchange,
						"Task_exchange_info"
					)
				);
			items.Add(Task.ExchangeLeftScreen,
				new TaskItem(
						Task.ExchangeLeftScreen,
						TaskViewType.HoleTask,
						Location.StockExchange,
						"Task_exchange_left_screen"
						)
				);
			items.Add(Task.ExchangeCenterScreen,
				new TaskItem(
						Task.ExchangeCenterScreen,
						TaskViewType.HoleTask,
						Location.StockExchange,
						"Task_exchange_center_screen"
						)
				);
			items.Add(Task.ExchangeRightScreen,
				new TaskItem(
						Task.ExchangeRightScreen,
						TaskViewType.HoleTask,
						Location.StockExchange,
						"Task_exchange_right_screen"
						)
				);
			items.Add(Task.ExchangeMapButton,
				new TaskItem(
						Task.ExchangeMapButton,
						TaskViewType.HoleTask,
						Location.StockExchange,
						"Task_exchange_map_button"
						)
				);
			items.Add(Task.ExchangeBankAccount,
				new TaskItem
						(
							Task.ExchangeBankAccount,
							TaskViewType.TextTask,
							Location.StockExchange,
							"Task_exchange_bank_account"
						)
				);
			items.Add(Task.ExchangeCurrencyBitcoin,
				new TaskItem(
						Task.ExchangeCurrencyBitcoin,
						TaskViewType.HoleTask,
						Location.StockExchange,
						"Task_exchange_currency_bitcoin"
						)
				);
			items.Add(Task.ExchangeCurrencyEthereum,
				new TaskItem(
						Task.ExchangeCurrencyEthereum,
						TaskViewType.HoleTask,
						Location.StockExchange,
						"Task_exchange_currency_ethereum"
						)
				);
			items.Add(Task.ExchangeCurrencyLitecoin,
				new TaskItem
						(
						  Task.ExchangeCurrencyLitecoin,
						  TaskViewType.HoleTask,
						  Location.StockExchange,
						  "Task_exchange_currency_litecoin"
						)
				);
			items.Add(Task.ExchangeCurrencyDash,
				new TaskItem(
						Task.ExchangeCurrencyDash,
						TaskViewType.HoleTask,
						Location.StockExchange,
						"Task_exchange_currency_dash"
						)
				);
			items.Add(Task.ExchangeCurrencyMonero,
				new TaskItem(
						Task.ExchangeCurrencyMonero,
						TaskViewType.HoleTask,
						Location.StockExchange,
						"Task_exchange_currency_monero"
						)
				);
			#endregion

  		#region -------- Задачи магазина --------
				items.Add(Task.ShopInfo,
					new TaskItem(
							Task.ShopInfo,
							TaskViewType.TextTask,
							Location.Shop,
							"Task_shop_info"
						)
					);
				items.Add(Task.ShopMapButton,
					new TaskItem(
							Task.ShopMapButton,
							TaskViewType.HoleTask,
							Location.Shop,
							"Task_shop_map_button"
						)
					);
  			items.Add(Task.ShopPremButton,
  				new TaskItem(
  						Task.ShopPremButton,
  						TaskViewType.HoleTask,
  						Location.Shop,
  						"Task_shop_prem_button"
  					)
  				);
  			items.Add(Task.ShopItemsListButton,
  				new TaskItem(
  						Task.ShopItemsListButton,
  						TaskViewType.HoleTask,
  						Location.Shop,
  						"Task_shop_items_list_button"
  					)
  				);
    		items.Add(Task.ShopItemInfo,
				  new TaskItem(
						  Task.ShopItemInfo,
						  TaskViewType.HoleTask,
						  Location.Shop,
						  "Task_shop_item_info"
					  )
				  );
    		// The empty action handler means the button only hides the view. Completion waits for
    		// a farm purchase, and the purchased farm type is ignored.
    		items.Add(Task.ShopBuyFarms,
				new TaskItem(Task.ShopBuyFarms,
						TaskViewType.TextTask,			// стиль задачи
						Location.Shop,		// место работы
						"Task_shop_buy_farms",	// ключ текста задачи	
						true
				){
					_onActionClicked = (TaskView view, ITaskCallback callback) => {},
				  _onFarmPurchased = (TaskView view, FarmType type, ITaskCallback callback) =>
						{
							// Counts all farms in the inventory, not only the ones just bought.
							// Example: after the first purchase the count is 1 and nothing
							// happens; after a second purchase it is 2 and the task completes.
							if(InventoryUtils.GetAllFarms().Count() >= 2)
								SetTaskCompletedAndNotify(callback, Task.ShopBuyFarms);
						}
				});
  		#endregion

			#region -------- Задачи Home --------
			// Opens the inventory dialog and immediately shows HomeInventoryInfo over it. If the
			// dialog is closed before that chain completes, this task is shown again.
			items.Add(Task.HomeOpenInventory, 
				new TaskItem(Task.HomeOpenInventory,
						TaskViewType.ClickTask,
						Location.Home,
						"Task_home_open_inventory"
				){
					_onActionClicked = (TaskView view, ITaskCallback callback) =>
						{
							// HomeScene may be missing from the scene. In that case the dialog
							// gets a null prem-buy handler instead of homeScene.OnPremBuyClicked.
							var homeScene = Object.FindObjectOfType<HomeScene>();							
						    var inventoryDialog = Object.FindObjectOfType<BitcoinDialogContainer>().ShowInventoryDialog(
										Object.FindObjectOfType<FarmsController>(),
										homeScene != null ? new InventoryDialog.PremBuyClickedHandler(homeScene.OnPremBuyClicked) : null); 
							
							callback.ShowTask(Task.HomeInventoryInfo);

							// Runs when the inventory dialog hides. After HomeInventoryInfo has
							// marked this task done, the check fails and nothing is shown again.
							inventoryDialog.AddHiddenHandler(
									o => 
									{
										if(!TaskUtils.IsTaskCompleted(Task.HomeOpenInventory))
											callback.ShowTask(Task.HomeOpenInventory);
									});
						}
				});
			items.Add(Task.HomeInventoryInfo,
				new TaskItem(Task.HomeInventoryInfo,
						TaskViewType.TextTask,
						Location.Home,
						"Task_home_inventory_info"
				){
					_onActionClicked = (TaskView view, ITaskCallback callback) => 
						{						
							// Marks both steps of the inventory chain before hiding
							// InventoryDialog. The dialog's hidden handler therefore sees
							// HomeOpenInventory already marked and does not show it again.
							SetTasksCompletedAndNotify<InventoryDialog>(callback, 
									Task.HomeOpenInventory,						                                                    
									Task.HomeInventoryInfo);
						}
				});
		// The action only shows HomeApplyFarmsSlot1. This task is marked completed later by the
		// HomeApplyFarmsSlot2 handler, once two farms are working.
		items.Add(Task.HomeApplyFarms,
				new TaskItem(Task.HomeApplyFarms,
						TaskViewType.TextTask,			// стиль задачи						
						Location.Home,		// место работы
						"Task_home_apply_farms",	// ключ текста задачи	
						true
				){
					_onActionClicked = (TaskView view, ITaskCallback callback) =>						
						{							
							callback.ShowTask(Task.HomeApplyFarmsSlot1);							 
						}
				});
			// Opens the Home1 farm slot. The lambda passed to OnFarmButtonClick decides the
			// outcome: either the step completes and SelectInventoryDialog is hidden, or the same
			// step is shown again.
			items.Add(Task.HomeApplyFarmsSlot1,
				new TaskItem(Task.HomeApplyFarmsSlot1,
						TaskViewType.ClenClickTask,
						Location.Home,
						"",
						false
				){
					_onActionClicked = (TaskView view, ITaskCallback callback) =>
						{
							Object.FindObjectOfType<FarmsController>().OnFarmButtonClick(FarmSlot.Home1, dialog => 
								{
									// Counts working farms across the inventory. Example: with
									// none working the count is 0, which is below 1, so Slot1 is
									// shown again; once one farm works it completes.
									var workingFarmsCount = InventoryUtils.GetWorkingFarms().Count();
									if(workingFarmsCount >= 1)
										SetTasksCompletedAndNotify<SelectInventoryDialog>(callback, Task.HomeApplyFarmsSlot1);
									else
										callback.ShowTask(Task.HomeApplyFarmsSlot1);
								});
						}
				});
			// Same flow as Slot1 but on FarmSlot.Home2, and it needs at least two working farms.
			// Example: with only one working, the count is 1, which is below 2, so Slot2 is shown
			// again.
			items.Add(Task.HomeApplyFarmsSlot2,
				new TaskItem(Task.HomeApplyFarmsSlot2,
						TaskViewType.ClenClickTask,
						Location.Home,
						"",
						false
				){
					_onActionClicked = (TaskView view, ITaskCallback callback) =>
						{
							Object.FindObjectOfType<FarmsController>().OnFarmButtonClick(FarmSlot.Home2, dialog => 
								{
									var workingFarmsCount = InventoryUtils.GetWorkingFarms().Count();
									if(workingFarmsCount >= 2)
									{
										// Marks the parent HomeApplyFarms without notifying, so
										// the next call sends a single OnTaskCompleted covering
										// both it and Slot2.
										callback.SetTaskCompleted(Task.HomeApplyFarms, true);
										SetTasksCompletedAndNotify<SelectInventoryDialog>(callback, Task.HomeApplyFarmsSlot2);
									}
									else
										callback.ShowTask(Task.HomeApplyFarmsSlot2);
								});
						}
				});
			#endregion

			#region -------- Задачи Pc --------

			items.Add(Task.PcInfo,
				new TaskItem(
						Task.PcInfo,
						TaskViewType.TextTask,
						Location.Comp,
						"Task_pc_info"
					)
				);
			// Same open pattern as the inventory chain: it shows the stats dialog and PcStatsInfo,
			// and shows this task again if the dialog closes before this task is completed.
			items.Add(Task.PcOpenStats, 
				new TaskItem(Task.PcOpenStats,
						TaskViewType.ClickTask,
						Location.Comp,
						"Task_pc_open_stats"
				){
					_onActionClicked = (TaskView view, ITaskCallback callback) =>
						{
						    var statsDialog = Object.FindObjectOfType<BitcoinDialogContainer>().ShowStatsDialog(new StaticStatsCallback());

							callback.ShowTask(Task.PcStatsInfo);

							statsDialog.AddHiddenHandler(
									o => 
									{
										if(!TaskUtils.IsTaskCompleted(Task.PcOpenStats))
											callback.ShowTask(Task.PcOpenStats);
									});
						}
				});
			// Hands the player on to PcChangeCurrency without completing anything yet.
			items.Add(Task.PcStatsInfo,
				new TaskItem(Task.PcStatsInfo,
						TaskViewType.TextTask,
						Location.Comp,
						"Task_pc_stats_info"
				){
					_onActionClicked = (TaskView view, ITaskCallback callback) => 
						{
							callback.ShowTask(Task.PcChangeCurrency);
						}
				});
			// The action click only hides the view. Any currency change completes the whole stats
			// chain through the plain overload, so no dialog is hidden here.
			items.Add(Task.PcChangeCurrency,
				new TaskItem(Task.PcChangeCurrency,
						TaskViewType.TextTask,
						Location.Comp,
						"Task_pc_change_currency",
						true
				){
					_onActionClicked = (TaskView view, ITaskCallback callback) => {},
					_onCurrencyChanged = (view, currency, callback) => 
							{
								SetTasksCompletedAndNotify(callback, 
										Task.PcOpenStats, 
										Task.PcStatsInfo, 
										Task.PcChangeCurrency);
                Debug.Log("[TI] _onCurrencyChanged : " + currency);
							}
					});
			// Marks itself completed as soon as it is shown, without a notification. The later
			// action click marks it again, hides StatsDialog and sends the notification.
			items.Add(Task.PcCurrencyChanged,
				new TaskItem(Task.PcCurrencyChanged,
						TaskViewType.TextTask,
						Location.Comp,
						"Task_pc_currency_changed"
				){
					_onTaskShown = (view, callback) => callback.SetTaskCompleted(Task.PcCurrencyChanged, true),
					_onActionClicked = (TaskView view, ITaskCallback callback) => 
						{
							SetTasksCompletedAndNotify<StatsDialog>(callback, Task.PcCurrencyChanged);
						}
				});
			// Open pattern for the bank dialog, followed by PcBankInfo.
			items.Add(Task.PcOpenBank,
				new TaskItem(Task.PcOpenBank,
						TaskViewType.ClickTask,
						Location.Comp,
						"Task_pc_open_bank"
				){
					_onActionClicked = (TaskView view, ITaskCallback callback) =>
						{
						    var pcBankDialog = Object.FindObjectOfType<BitcoinDialogContainer>().ShowPcBankDialog();

							callback.ShowTask(Task.PcBankInfo);
				
							pcBankDialog.AddHiddenHandler(
									o => 
									{
										if(!TaskUtils.IsTaskCompleted(Task.PcOpenBank))
											callback.ShowTask(Task.PcOpenBank);
									});
						}
				});
			// Moves on to PcBankDeposit.
			items.Add(Task.PcBankInfo,
				new TaskItem(Task.PcBankInfo,
						TaskViewType.TextTask,
						Location.Comp,
						"Task_pc_bank_info"
				){
					_onActionClicked = (TaskView view, ITaskCallback callback) => 
					{
						callback.ShowTask(Task.PcBankDeposit);
					}
				});
			// Completion waits for deposits. The action click only hides the view.
			items.Add(Task.PcBankDeposit,
				new TaskItem(Task.PcBankDeposit,
						TaskViewType.TextTask,
						Location.Comp,
						"Task_pc_bank_deposit",
						true
				){
					_onActionClicked = (TaskView view, ITaskCallback callback) => {},
					_onMoneyDeposited = (view, depositedAmount, callback) => 
					{
						// AppendLong receives the stored key and this deposit, and its result is
						// compared as the running total. Example: if the target were 100, deposits
						// of 40 then 70 would give 40 (no) and then 110 (completes).
						var depositedTotal = BitcoinStaticContainer.BitcoinDataHelper.AppendLong(TaskUtils.DepositTaskValuePref, depositedAmount);
						if(depositedTotal >= TaskUtils.DepositTaskTargetValue)
								SetTasksCompletedAndNotify<PcBankDialog>(callback,
										Task.PcOpenBank,
										Task.PcBankInfo,
										Task.PcBankDeposit);
					}
				});
			// Open pattern for the exchange dialog, followed by PcExchangeInfo.
			items.Add(Task.PcOpenExchange,
				new TaskItem(Task.PcOpenExchange,
						TaskViewType.ClickTask,
						Location.Comp,
						"Task_pc_open_exchange"
				){
					_onActionClicked = (TaskView view, ITaskCallback callback) =>
						{
						    var pcExchangeDialog = Object.FindObjectOfType<BitcoinDialogContainer>().ShowPcExchangeDialog();
                            callback.ShowTask(Task.PcExchangeInfo);
							
							pcExchangeDialog.AddHiddenHandler(
									o => 
									{
										if(!TaskUtils.IsTaskCompleted(Task.PcOpenExchange))
											callback.ShowTask(Task.PcOpenExchange);
									});
						}
				});
			// Moves on to PcExchangeBuyCurrency.
			items.Add(Task.PcExchangeInfo,
				new TaskItem(Task.PcExchangeInfo,
						TaskViewType.TextTask,
						Location.Comp,
						"Task_pc_exchange_info"
				){
					_onActionClicked = (TaskView view, ITaskCallback callback) => 
					{
						callback.ShowTask(Task.PcExchangeBuyCurrency);
					}
				});
			// The first currency purchase of any size completes the exchange chain and hides
			// PcExchangeDialog.
			items.Add(Task.PcExchangeBuyCurrency,
				new TaskItem(Task.PcExchangeBuyCurrency,
						TaskViewType.TextTask,
						Location.Comp,
						"Task_pc_exchange_buy_currency",
						true
				){
					_onActionClicked = (TaskView view, ITaskCallback callback) => {},
					_onCurrencyPurchased = (view, moneySpent, callback) => 
						{
							SetTasksCompletedAndNotify<PcExchangeDialog>(callback, 
									Task.PcOpenExchange, 
									Task.PcExchangeInfo, 
									Task.PcExchangeBuyCurrency);
						}
				});
			// Open pattern for the post orders list dialog, followed by PcPostInfo.
			items.Add(Task.PcOpenPost,
				new TaskItem(Task.PcOpenPost,
						TaskViewType.ClickTask,
						Location.Comp,
						"Task_pc_open_post"
				){
					_onActionClicked = (TaskView view, ITaskCallback callback) =>
						{						
							var postOrderDialog = Object.FindObjectOfType<BitcoinDialogContainer>().ShowPcPostOrdersListDialog();

							callback.ShowTask(Task.PcPostInfo);
				
							postOrderDialog.AddHiddenHandler(
									o => 
									{
										if(!TaskUtils.IsTaskCompleted(Task.PcOpenPost))
											callback.ShowTask(Task.PcOpenPost);
									});
						}
				});
			// Moves on to PcPostMakeOrder.
			items.Add(Task.PcPostInfo,
				new TaskItem(Task.PcPostInfo,
						TaskViewType.TextTask,
						Location.Comp,
						"Task_pc_post_info"
				){
					_onActionClicked = (TaskView view, ITaskCallback callback) => 
					{
						callback.ShowTask(Task.PcPostMakeOrder);
					}
				});
			// The first package order completes the post chain and hides PcPostOrdersListDialog.
			items.Add(Task.PcPostMakeOrder,
				new TaskItem(Task.PcPostMakeOrder,
						TaskViewType.TextTask,
						Location.Comp,
						"Task_pc_postmake_order",
						true
				){
					_onActionClicked = (view,callback) => {},
					_onPackageOrdered = (view, package, callback) => 
					{
						SetTasksCompletedAndNotify<PcPostOrdersListDialog>(callback, 
								Task.PcOpenPost, 
								Task.PcPostInfo, 
								Task.PcPostMakeOrder);
					}
				});
			#endregion

			#region -------- Задачи с посылками --------

			// Open pattern for the packages list dialog, followed by HomePackagesListInfo.
			items.Add(Task.HomeOpenPackagesList,
					new TaskItem(Task.HomeOpenPackagesList,
							TaskViewType.ClickTask,
							Location.Home,
							"Task_home_open_packages_list"
					){
						_onActionClicked = (TaskView view,ITaskCallback callback) =>
							{							
								var packagesListDialog = Object.FindObjectOfType<BitcoinDialogContainer>().ShowPackagesListDialog();

								callback.ShowTask(Task.HomePackagesListInfo);

								packagesListDialog.AddHiddenHandler(
										o => 
										{
											if(!TaskUtils.IsTaskCompleted(Task.HomeOpenPackagesList))
												callback.ShowTask(Task.HomeOpenPackagesList);
										});
							}
					});
				// Clicking the info action completes both package tasks and hides
				// PackagesListDialog, so the list dialog's hidden handler does not show the open
				// task again.
				items.Add(Task.HomePackagesListInfo,
						new TaskItem(Task.HomePackagesListInfo,
								TaskViewType.TextTask,
								Location.Home,
								"Task_home_packages_list_info"
						){
							_onActionClicked = (TaskView view,ITaskCallback callback) => 
								{

									SetTasksCompletedAndNotify<PackagesListDialog>(callback, Task.HomeOpenPackagesList, Task.HomePackagesListInfo);
							}
						});
			#endregion

			// The view stays visible while each click is passed to the Home1 farm. The task
			// finishes only when a mining event arrives.
			items.Add(Task.HomeClick, 
				new TaskItem(Task.HomeClick,
						TaskViewType.ClickTask,
						Location.Home,						
						"Task_click"
				){
					_autoDismiss = false,
					_onActionClicked = (TaskView view, ITaskCallback callback) =>
					{
						// Each action click becomes a farm click on Home1. This can be repeated,
						// because the view is not hidden and nothing is completed here.
						Object.FindObjectOfType<FarmsController>().OnFarmClick(FarmSlot.Home1);
					},
					_onCurrencyMined = (view, slot, currencyValue, callback) => {
							// Hides the view here because _autoDismiss is off for this item.
							view.Hide();
							SetTaskCompletedAndNotify(callback, Task.HomeClick);
						}
				});

			// Completes and notifies as soon as it is shown. It has no action handler, so clicking
			// its action would run the default completion again.
			items.Add(Task.Finish,
				new TaskItem(Task.Finish,
						TaskViewType.TextTask,
						Location.Home,
						"Task_finish"
				){
					_onTaskShown = (view, callback) => 
						{
							SetTaskCompletedAndNotify(callback, Task.Finish);
						}
				});			

			// Wrapped read-only so callers cannot add or remove entries. The TaskItem objects
			// themselves are shared by all callers.
			Items = new System.Collections.ObjectModel.ReadOnlyDictionary<Task, TaskItem>(items);
		}

		/// <summary> Обработчик обратного вызова. Вызывает обработчик для вью.
		/// </summary>
		public interface ITaskCallback
		{
			/// <summary>
			/// Called once after a batch of tasks is marked completed by the helpers.
			/// SetTaskCompleted on its own does not trigger it.
			/// </summary>
			void OnTaskCompleted ();

			/// <summary> Отобразить подсказку
			/// </summary>
			/// <param name="task"></param>
			void ShowTask(Task task);

			/// <summary> Задать параметр completed  для подсказки   
			/// </summary>
			/// <param name="task"> Подсказка/задача </param>
			/// <param name="completed"></param>
			void SetTaskCompleted(Task task, bool completed);
		}
		#endregion
	}
}
