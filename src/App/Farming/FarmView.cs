/*
 * Drives the scene object for one farm slot. It swaps in a copy of the farm model for the slot's
 * FarmType and side, and tints the setup button to show an empty, locked or occupied slot. It also
 * shows the mined currency's coin icon with a fill level for progress. Clicks on the view and on
 * its setup button go out through OnFarmClick and OnButtonClick with the current slot. The coin
 * icon appears only once both a farm object and a currency are set.
 */
using Branovia.BitcoinDealer.App.Currencies;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Farming
{
	public class FarmView : MonoBehaviour, IPointerClickHandler
	{
		public delegate void FarmClickHandler(FarmView view, FarmSlot slot);

		public delegate void ButtonClickHandler(FarmView view, FarmSlot slot);

		private static readonly Color TransparentButtonColor = new Color(1f, 1f, 1f, 0.6f);

		private static readonly Color BlockedTransparentButtonColor = new Color(1f, 1f, 1f, 0.3f);

		private static readonly Color OpaqueButtonColor = Color.white;

		[SerializeField]
		private FarmSlot _slot;

		[SerializeField]
		private FarmViewSide _side;

		[SerializeField]
		private Image _coinImage;

		[SerializeField]
		private Image _coinImageBack;

		[SerializeField]
		private Button _buttonSetup;

		[SerializeField]
		private GameObject _wireObject;

		private GameObject _farmObject;

		private FarmType _currFarmType;

		private Currency _currency;

		/// <summary>
		/// Lets the first SetFarmType call run even when the type equals the default FarmType.None.
		/// </summary>
		private bool _farmTypeUpdated;

		public event FarmClickHandler OnFarmClick;

		public event ButtonClickHandler OnButtonClick;

		[UsedImplicitly]
		private void Start()
		{
			_buttonSetup.onClick.AddListener(delegate
			{
				// Reads _slot at click time, so a later change through Slot is seen.
				this.OnButtonClick(this, _slot);
			});
		}

		public void SetFarmType(FarmType type)
		{
			// Repeat calls with the same type are skipped, so the farm object is not rebuilt.
			if (!_farmTypeUpdated || type != _currFarmType)
			{
				_currFarmType = type;
				if (_farmObject != null)
				{
					_farmObject.SetActive(false);
					Object.Destroy(_farmObject);
				}
				if (type != FarmType.None)
				{
					// Samples come from the FarmSamplesContainer found in the scene, matched to
					// this view's side; the copy is moved to this view's position.
					GameObject farmSample = Object.FindObjectOfType<FarmSamplesContainer>().GetFarmObjectSample(type, _side);
					_farmObject = Object.Instantiate(farmSample);
					_farmObject.transform.position = transform.position;
					_farmObject.SetActive(true);
					_buttonSetup.GetComponent<Image>().color = OpaqueButtonColor;
					if (_wireObject != null)
					{
						_wireObject.SetActive(true);
					}
				}
				else
				{
					if (_wireObject != null)
					{
						_wireObject.SetActive(false);
					}
					// Empty slots show the button at 0.6 alpha when unlocked and 0.3 when locked.
					if (FarmUtils.IsSlotUnlocked(_slot))
					{
						_buttonSetup.GetComponent<Image>().color = TransparentButtonColor;
					}
					else
					{
						_buttonSetup.GetComponent<Image>().color = BlockedTransparentButtonColor;
					}
				}
				_farmTypeUpdated = true;
				// The coin icon depends on _farmObject, so it is refreshed after the object
				// changes.
				UpdateCurrencyView();
			}
		}

		public void SetCurrency(Currency currency)
		{
			_currency = currency;
			UpdateCurrencyView();
		}

		private void UpdateCurrencyView()
		{
			if (_currency != Currency.None && _farmObject != null)
			{
				CurrencySpritesContainer currencySpritesContainer = Object.FindObjectOfType<CurrencySpritesContainer>();
				Sprite bigCurrencySprite = currencySpritesContainer.GetBigCurrencySprite(_currency);
				_coinImage.sprite = bigCurrencySprite;
				// Both images get the same sprite, and only the front one's fillAmount changes in
				// SetProgress.
				_coinImageBack.sprite = bigCurrencySprite;
				_coinImage.gameObject.SetActive(true);
				_coinImageBack.gameObject.SetActive(true);
			}
			else
			{
				_coinImage.gameObject.SetActive(false);
				_coinImageBack.gameObject.SetActive(false);
			}
		}

		public void SetProgress(float progress)
		{
			// Unity clamps fillAmount to the range 0 to 1.
			_coinImage.fillAmount = progress;
		}

		public FarmSlot Slot
		{
			get
			{
				return _slot;
			}
			set
			{
				_slot = value;
			}
		}

		/// <summary>
		/// Converting the world position to Vector2 drops z.
		/// </summary>
		public Vector2 CurrencyIconPosition => _coinImage.transform.position;

		public void OnPointerClick(PointerEventData eventData)
		{
			this.OnFarmClick(this, _slot);
		}
	}
}
