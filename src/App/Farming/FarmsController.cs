/*
 * Keeps one FarmSlotViewData per saved farm slot, which links the slot's FarmView to the inventory
 * farm placed in it and turns elapsed real time into mined coins and money. Init builds the slot
 * list from the saved slot states and sums the power draw of the placed farms. Update then
 * advances one slot per frame and charges electricity about once a second. Dialog callbacks change
 * the saved farm data through FarmUtils first and then refresh the matching view data, keeping
 * _electricityConsumingPerHour in step with what the slots hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.Stats;
using Branovia.BitcoinDealer.App.Tasks;
using Branovia.BitcoinDealer.Library.Collections;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Data;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Farming
{
	public class FarmsController : MonoBehaviour, InventoryDialog.ICallback, StatsDialog.ICallback
	{
		[SerializeField] private GameMovingObjectZ _movingObjectSample;

		/// <summary>
		/// One entry per slot state, in the order GetSlotStates returns them; Update walks this
		/// list by index, and the click handlers check that their entry is still in it.
		/// </summary>
		private List<FarmSlotViewData> _slotDatas = new List<FarmSlotViewData>();
		private GameObjectPool _movingObjectPool;

		private TaskController _taskController;

		/// <summary>
		/// Round-robin position into _slotDatas; it must stay below Count, so Restart resets it
		/// together with the list.
		/// </summary>
		private int _slotUpdateIndex;

		/// <summary>
		/// Sum of PowerConsumptionMicroW over the farms placed in slots; each place that swaps a
		/// slot's farm subtracts the old draw and adds the new one.
		/// </summary>
		private long _electricityConsumingPerHour;
		/// <summary>
		/// UTC tick time up to which electricity has been charged; Init loads it from
		/// ElectricityUtils.
		/// </summary>
		private long _electricityUpdateTime;

		private void Awake()
		{
			// Found in Awake so that it exists before Start runs Init, which hands it to each
			// slot.
			_taskController = FindObjectOfType<TaskController>();
		}

		private void Start()
		{
			// The pool must exist before Init, because a cycle that finishes during the first
			// UpdateProgress calls ShowFlyingCoin.
			_movingObjectPool = new GameObjectPool(_movingObjectSample.gameObject, null);
			Init();
		}

		public void Restart()
		{
			_slotDatas.Clear();
			// The sum is cleared so that Init does not add the current farms on top of the old
			// total.
			_electricityConsumingPerHour = 0;
			_slotUpdateIndex = 0;
			Init();
		}

		private void Init()
		{
			FarmView[] farmViews = FindObjectsOfType<FarmView>();
			long nowTick = DateTime.UtcNow.Ticks;
			var inventoryFarms = InventoryUtils.GetAllFarms().ToList();
			foreach (FarmSlotState slotState in BitcoinStaticContainer.BitcoinDataHelper.GetSlotStates())
			{
				Debug.Log("[FC] Init : "+slotState.Slot);
				// First throws if no FarmView in the scene has this slot; FirstOrDefault leaves
				// farm null when no inventory farm has the saved id, and the slot then shows as
				// empty.
				FarmView view = farmViews.First(v => v.Slot == slotState.Slot);
				InventoryFarm farm = inventoryFarms.FirstOrDefault(f => f.Id == slotState.FarmId);
				FarmSlotViewData slotData = new FarmSlotViewData(this, _taskController, slotState.Slot, slotState, farm, view);
				// Restart subscribes again: handlers of an earlier Init no longer act.
				view.OnButtonClick += (_, __) => { if (_slotDatas.Contains(slotData)) OnFarmButtonClick(slotData); };
				view.OnFarmClick += (_, __) => { if (_slotDatas.Contains(slotData)) OnFarmClick(slotData); };
				// Catches up on mining time that passed since the last run before the slot joins
				// the list.
				slotData.UpdateProgress(nowTick);
				_slotDatas.Add(slotData);
				if (farm != null)
				{
					_electricityConsumingPerHour += FarmTypeItem.Items[farm.FarmType].PowerConsumptionMicroW.Value;
				}
			}
			// The saved charge time is read after the draw is summed, so the time since the last
			// save is billed at the current rate.
			_electricityUpdateTime = ElectricityUtils.GetUpdateTime();
			UpdateElectricityUsage(nowTick);
		}

		public void OnFarmButtonClick(FarmSlot slot, Dialog.DialogHiddenHandler hiddenHandler)
		{
			// First throws if the slot is not in _slotDatas.
			OnFarmButtonClick(_slotDatas.First(data => data.Slot == slot), hiddenHandler);
		}

		private void OnFarmButtonClick(FarmSlotViewData viewData, Dialog.DialogHiddenHandler hiddenHandler = null)
		{
			if (FarmUtils.IsSlotUnlocked(viewData.Slot))
			{
				// The slot's current farm is listed first and preselected, followed by all free
				// farms.
				var farms = new List<InventoryFarm>();
				var selected = new List<InventoryFarm>();
				if (viewData.InventoryFarm != null)
				{
					farms.Add(viewData.InventoryFarm);
					selected.Add(viewData.InventoryFarm);
				}
				farms.AddRange(InventoryUtils.GetFreeFarms());
				FindObjectOfType<BitcoinDialogContainer>()
					.ShowInventorySelectDialog(farms, selected, new SelectFarmCallback(this, viewData.Slot), hiddenHandler);
			}
			else 
			{
				// A locked slot gets a message key chosen by slot: Home5 and Home6 have their own
				// text, and every other slot gets the generic one.
				switch (viewData.Slot)
				{
					case FarmSlot.Home5:
						FindObjectOfType<BitcoinDialogContainer>().ShowOneButtonDialog("FarmSlotLocked_title", "FarmSlotLocked_15k_message", null);
						break;
					case FarmSlot.Home6:
						FindObjectOfType<BitcoinDialogContainer>().ShowOneButtonDialog("FarmSlotLocked_title", "FarmSlotLocked_currency_count_message", null);
						break;
					default:
						FindObjectOfType<BitcoinDialogContainer>().ShowOneButtonDialog("FarmSlotLocked_title", "FarmSlotLocked_message", null);
						break;
				}
			}
		}

		public void OnFarmClick(FarmSlot slot)
		{
			OnFarmClick(_slotDatas.First(data => data.Slot == slot));
		}

		private void OnFarmClick(FarmSlotViewData viewData)
		{
			// Clicks on locked or empty slots do nothing.
			if (FarmUtils.IsSlotUnlocked(viewData.Slot) && viewData.InventoryFarm != null)
			{
				viewData.OnFarmClicked();
			}
		}

		private void Update()
		{
			// Updating one slot each frame
			long nowTicks = DateTime.UtcNow.Ticks;
			if (_slotDatas.Count > 0)
			{
				// With N slots, each slot is refreshed every N frames; the modulo wraps the index
				// back to 0.
				_slotDatas[_slotUpdateIndex].UpdateProgress(nowTicks);
				_slotUpdateIndex = (_slotUpdateIndex + 1) % _slotDatas.Count;
			}

			// Electricity is charged only once more than a second of ticks has passed.
			if (nowTicks - _electricityUpdateTime > TimeSpan.TicksPerSecond)
			{
				UpdateElectricityUsage(nowTicks);
			}
		}

		// Called from Inventory Dialog and Farm Dialog
		public void SetFarmToSlot(FarmSlot slot, InventoryFarm farm)
		{
			// The old farm's draw is removed while FarmTypeItem still describes it, and the new
			// farm's draw is added after SetInventoryFarm has replaced it; with farm null, only
			// the subtraction happens.
			FarmSlotViewData viewData = _slotDatas.First(data => data.Slot == slot);
			if (viewData.FarmTypeItem != null)
			{
				_electricityConsumingPerHour -= viewData.FarmTypeItem.PowerConsumptionMicroW.Value;
			}
			// The previous farm is looked up by the saved FarmId before SetSlotFarm stores the new
			// one.
			FarmUtils.SetSlotFarm(viewData.SlotState, farm, InventoryUtils.GetFarm(viewData.SlotState.FarmId));
			viewData.SetInventoryFarm(farm);
			viewData.SetCurrency(farm != null ? CurrencyItem.Items[farm.Currency] : null);
			if (viewData.FarmTypeItem != null)
			{
				_electricityConsumingPerHour += viewData.FarmTypeItem.PowerConsumptionMicroW.Value;
			}
			viewData.UpdateProgress(DateTime.UtcNow.Ticks);
			if (farm != null)
			{
				// Task progress is reported only when a farm is placed, not when one is removed.
				FindObjectOfType<TaskController>().OnFarmApplied(farm.FarmType);
			}
		}

		// Called from StatsDialog
		public void OnSellFarm(InventoryFarm farm)
		{
			// FirstOrDefault means that selling a farm that sits in no slot changes nothing here.
			FarmSlotViewData viewData = _slotDatas.FirstOrDefault(data => data.InventoryFarm == farm);
			if (viewData != null)
			{
				FarmUtils.SetSlotFarm(viewData.SlotState, null, farm);
				_electricityConsumingPerHour -= FarmTypeItem.Items[farm.FarmType].PowerConsumptionMicroW.Value;
				viewData.SetInventoryFarm(null);
				viewData.SetCurrency(null);
			}
		}

		public void SetFarmOn(InventoryFarm farm, bool on)
		{
			// Acts only on a real change: starting needs a stopped farm with working time left,
			// and stopping needs a running farm; any other call is ignored.
			if (on && !farm.IsWorking() && farm.GetWorkingTimeLeft() > 0)
			{
				FarmUtils.StartMine(farm, DateTime.UtcNow.Ticks);
				FarmSlotViewData viewData = _slotDatas.FirstOrDefault(data => data.InventoryFarm == farm);
				if (viewData != null)
				{
					// Passing the same farm again reloads the start time that StartMine has just
					// changed.
					viewData.SetInventoryFarm(farm);
					viewData.UpdateProgress(DateTime.UtcNow.Ticks);
				}
			}
			else if (!on && farm.IsWorking())
			{
				FarmUtils.StopMine(farm);
				FarmSlotViewData viewData = _slotDatas.FirstOrDefault(data => data.InventoryFarm == farm);
				if (viewData != null)
				{
					viewData.SetInventoryFarm(farm);
					viewData.UpdateProgress(DateTime.UtcNow.Ticks);
				}
			}
		}

		public void SetFarmCurrency(InventoryFarm farm, Currency currency)
		{
			FarmUtils.SetFarmCurrency(farm, currency);
			// First throws if the farm is in no slot.
			FarmSlotViewData viewData = _slotDatas.First(data => data.InventoryFarm == farm);
			viewData.SetCurrency(CurrencyItem.Items[currency]);
			viewData.UpdateProgress(DateTime.UtcNow.Ticks);
		}

		private void UpdateElectricityUsage(long nowTicks)
		{
			// Consumption is given per hour
			long addedElectricity = (long)((nowTicks - _electricityUpdateTime) / (double)TimeSpan.TicksPerHour * _electricityConsumingPerHour);
			_electricityUpdateTime = nowTicks;
			// Usage and the new time are saved only when at least one unit was added.
			if (addedElectricity > 0)
			{
				ElectricityUtils.AddUsedCount(addedElectricity);
				ElectricityUtils.SetUpdateTime(_electricityUpdateTime);
			}
		}

		public void ShowFlyingCoin(Vector3 startPosition, Currency currency)
		{
			GameObject movingObject = _movingObjectPool.Obtain();
			movingObject.SetActive(true);
			// Keeps the pooled object's own depth and takes only x and y from the caller.
			startPosition.z = movingObject.transform.position.z;
			movingObject.GetComponent<SpriteRenderer>().sprite = FindObjectOfType<CurrencySpritesContainer>().GetBigCurrencySprite(currency);

			GameScalingObject scaling = movingObject.GetComponent<GameScalingObject>();
			// Grows to 1.1 in 0.2 s, holds for 0.3 s, then shrinks to 0.1 in 0.4 s: 0.9 s in all,
			// the same as the move's Duration.
			scaling.Duration = 0.2f;
			scaling.Scale(new Vector3(1f, 1f, 1f), new Vector3(1.1f, 1.1f, 1.1f), () =>
			{
				scaling.Duration = 0.3f;
				scaling.Scale(new Vector3(1.1f, 1.1f, 1.1f), new Vector3(1.1f, 1.1f, 1.1f), () =>
				{
					scaling.Duration = 0.4f;
					scaling.Scale(new Vector3(1.1f, 1.1f, 1.1f), new Vector3(0.1f, 0.1f, 0.1f), null);
				});
			});

			GameMovingObjectZ movingZ = movingObject.GetComponent<GameMovingObjectZ>();
			movingZ.Interpolator = new AccelerateInterpolator();
			movingZ.Duration = 0.9f;
			// The path runs from the start to a fixed scene point through a control point halfway
			// between them, raised by 3 units.
			movingZ.Move(startPosition,
				(startPosition + new Vector3(-4.624f, -0.248f)) / 2 + new Vector3(0, 3, 0),
				new Vector3(-4.624f, -0.248f), () =>
				{
					// At the end of the move the coin is hidden and handed back to the pool for
					// reuse.
					movingObject.SetActive(false);
					_movingObjectPool.Free(movingObject);
				});
		}

		/// <summary>
		/// Binds a selection dialog to one slot; both choices go through SetFarmToSlot.
		/// </summary>
		private class SelectFarmCallback : SelectInventoryDialog.ICallback
		{
			private readonly FarmsController _farmsController;
			private readonly FarmSlot _slot;

			public SelectFarmCallback(FarmsController farmsController, FarmSlot slot)
			{
				_farmsController = farmsController;
				_slot = slot;
			}

			public void OnSelectClicked(SelectInventoryDialog dialog, InventoryFarm farm)
			{
				_farmsController.SetFarmToSlot(_slot, farm);
				StaticContainer.SoundPlayer.PlaySound("10_farm_change", 1f);
				// Only a selection closes the dialog; a deselect leaves it open.
				dialog.Hide();
			}

			public void OnDeselectClicked(SelectInventoryDialog dialog, InventoryFarm farm)
			{
				_farmsController.SetFarmToSlot(_slot, null);
				StaticContainer.SoundPlayer.PlaySound("10_farm_change", 1f);
			}
		}

		/// <summary>
		/// Runtime state of one slot: the placed farm, its type and currency, and the start tick of
		/// the current mining cycle, all shown through one FarmView.
		/// </summary>
		private class FarmSlotViewData
		{
			private readonly FarmsController _controller;
			private readonly TaskController _taskController;
			private readonly FarmSlot _slot;
			private readonly FarmSlotState _slotState;
			private InventoryFarm _inventoryFarm;

			/// <summary>
			/// Start tick of the current cycle; a value of 0 makes UpdateProgress show no progress.
			/// </summary>
			private ObusfactedLong _startTime;
			private FarmTypeItem _farmTypeItem;
			private CurrencyItem _currencyItem;
			private readonly FarmView _farmView;

			public FarmSlot Slot => _slot;
			public FarmView FarmView => _farmView;
			public FarmSlotState SlotState => _slotState;
			public InventoryFarm InventoryFarm => _inventoryFarm;
			public FarmTypeItem FarmTypeItem => _farmTypeItem;
			public CurrencyItem CurrencyItem => _currencyItem;

			public long StartTime => _startTime.Value;
			/// <summary>
			/// Cycle length of the farm type, scaled by the current currency; it needs both a
			/// placed farm and a set currency.
			/// </summary>
			public long Duration => FarmTypeItem.Items[_inventoryFarm.FarmType].GetScaledDuration(CurrencyItem.Type);

			public FarmSlotViewData(FarmsController controller, TaskController taskController, FarmSlot farmSlot, FarmSlotState slotState, InventoryFarm inventoryFarm, FarmView farmView)
			{
				_controller = controller;
				_taskController = taskController;
				_slot = farmSlot;
				_slotState = slotState;
				_inventoryFarm = inventoryFarm;
				_farmView = farmView;
            
				// Created before the null check, so SetInventoryFarm can always write its Value.
				_startTime = new ObusfactedLong((inventoryFarm != null) ? inventoryFarm.GetStartTime() : 0);
				if (_inventoryFarm != null)
				{
					_farmTypeItem = FarmTypeItem.Items[inventoryFarm.FarmType];
					_currencyItem = CurrencyItem.Items[inventoryFarm.Currency];
				}
				else
				{
					_farmTypeItem = null;
					_currencyItem = null;
				}

				// Throws when the slot passed in and the slot state disagree.
				if (_slot != slotState.Slot)
				{
					throw new SystemException();
				}

				// A farm with no currency shows the first currency of its farm type; only this
				// view data is set, and the farm's own Currency stays unchanged.
				if (_inventoryFarm != null && _inventoryFarm.Currency == Currency.None)
				{
					SetCurrency(CurrencyItem.Items[_farmTypeItem.CurrencyData.First().Currency]);
				}
				UpdateInventoryFarmView();
				UpdateCurrencyView();
			}

			public void SetInventoryFarm(InventoryFarm inventoryFarm)
			{
				_inventoryFarm = inventoryFarm;
				if (_inventoryFarm != null)
				{
					_farmTypeItem = FarmTypeItem.Items[inventoryFarm.FarmType];
					// The currency is left as it was; callers set it separately with SetCurrency.
					_startTime.Value = inventoryFarm.GetStartTime();
				}
				else
				{
					_farmTypeItem = null;
					_startTime.Value = 0;
				}
				UpdateInventoryFarmView();
			}

			private void UpdateInventoryFarmView()
			{
				if (_inventoryFarm != null)
				{
					_farmView.SetFarmType(_farmTypeItem.Type);
				}
				else
				{
					_farmView.SetFarmType(FarmType.None);
				}
			}

			public void SetCurrency(CurrencyItem currencyItem)
			{
				_currencyItem = currencyItem;
				UpdateCurrencyView();
			}

			private void UpdateCurrencyView()
			{
				if (_currencyItem != null)
				{
					_farmView.SetCurrency(_currencyItem.Type);
				}
				else
				{
					_farmView.SetCurrency(Currency.None);
				}
			}

			public void OnFarmClicked()
			{
				long timePopValue = TimeSpan.TicksPerHour / 2;
				// Moves the cycle start back by half an hour divided by AppConstants.TimeScale, so
				// the cycle ends that much sooner; StartMine saves the new start.
				_startTime.Value -= timePopValue / AppConstants.TimeScale;
				FarmUtils.StartMine(_inventoryFarm, _startTime.Value);
			}

			public void UpdateProgress(long nowTicks)
			{
				// Progress needs a currency, a farm and working time left; otherwise the bar shows
				// 0.
				if (_currencyItem != null && _inventoryFarm != null && _inventoryFarm.GetWorkingTimeLeft() > 0)
				{
					long startTime = _startTime.Value;
					if (startTime > 0)
					{
						// Elapsed time is capped at the farm's remaining working time.
						long realProgressTicks = Math.Min(nowTicks - startTime, _inventoryFarm.WorkingTimeLeft);
						float progress = Mathf.Clamp01((float)((double)realProgressTicks / Duration));
						if (progress < 1f)
						{
							_farmView.SetProgress(progress);
						}
						else
						{
							// Add coins
							long earnedCoinCount = realProgressTicks / Duration;
							// Example: with Duration 100, start 1,000 and now 1,250, the progress
							// is 250 ticks, so 2 coins are earned with 50 ticks left over; the new
							// start of 1,200 keeps those 50 ticks.
							long realCurrentStartTime = realProgressTicks % Duration;
							CurrencyUtils.AddCurrencyCount(_currencyItem, earnedCoinCount);
							// Calculate money for currencies
							long earnedMoney = CurrencyUtils.GetMoneyForCurrency(
								_currencyItem.Type, 
								BitcoinStaticContainer.GameOptions.GetCurrentRealRate(_currencyItem.Type), 
								earnedCoinCount);
							_inventoryFarm.MoneyEarned += earnedMoney;
							FarmUtils.AddFarmedMoneyCount(earnedMoney);

							_taskController.OnCurrencyMined(_slot, earnedMoney);

							// Start new mining
							long newStartTime = nowTicks - realCurrentStartTime;
							FarmUtils.StartMine(_inventoryFarm, newStartTime);
							// Set new startTime
							_startTime.Value = newStartTime;
							// Show flying currency
							_farmView.SetProgress(progress % 1f);
							// Progress was clamped to 1, so the bar set above restarts at 0, and
							// the coin flies from the slot's currency icon.
							_controller.ShowFlyingCoin(_farmView.CurrencyIconPosition, _inventoryFarm.Currency);
							StaticContainer.SoundPlayer.PlaySound("11_coin", 1f);
						}
					}
					else
					{
						FarmView.SetProgress(0);
					}
				}
				else
				{
					FarmView.SetProgress(0);
				}
			}
		}
	}
}
