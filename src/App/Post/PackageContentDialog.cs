/*
 * A dialog that shows what a package held. Setup turns the farm and currency sections on or off
 * separately. Each call fills their images from sprite containers found in the scene, and uses the
 * farm type's name key as the description. The OK button hides the dialog.
 */
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Post
{
	public class PackageContentDialog : Dialog
	{
		[SerializeField] private GameObject _farmParent;
		[SerializeField] private Image _farmImage;

		[SerializeField] private GameObject _currencyParent;
		[SerializeField] private Image _currencyImage;

		[SerializeField] private LocalizedText _currencyCountText;

		[SerializeField] private LocalizedText _descriptionText;

		[SerializeField] private Button _okButton;

		private PackageContent _content;

		protected override void Start()
		{
			base.Start();
			// The listener is added once per dialog instance, in Start, not in each Setup call.
			_okButton.onClick.AddListener(Hide);
		}

		public void Setup(PackageContent content)
		{
			_content = content;

			if (_content.Farm != null)
			{
				_farmParent.gameObject.SetActive(true);
				_farmImage.sprite = FindObjectOfType<FarmSpritesContainer>().GetFarmSprite(content.Farm.FarmType, FarmViewSide.Bot);
			}
			else
			{
				_farmParent.gameObject.SetActive(false);
			}

			// A count of zero or less hides the currency section, and Currency is not read.
			if (content.CurrencyCount > 0)
			{
				_currencyParent.SetActive(true);
				_currencyImage.sprite = FindObjectOfType<CurrencySpritesContainer>().GetBigCurrencySprite(content.Currency);
                _currencyCountText.SetText("money_format", content.CurrencyCount);
			}
			else
			{
				_currencyParent.SetActive(false);
			}
			
			// With no farm, the description text is not set and keeps what it showed before.
			if (content.Farm != null)
			{
				_descriptionText.SetText(FarmTypeItem.Items[content.Farm.FarmType].NameKey);
			}
		}
	}
}
