/*
 * Shows a two-frame press animation: while the object is enabled, a coroutine swaps between the up
 * and down images every _interval seconds without end, and SetActive starts or stops it by
 * enabling or disabling the whole object.
 */
using UnityEngine;
using System.Collections.Generic;
using Branovia.BitcoinDealer.Library.Common;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Branovia.BitcoinDealer.App.Tasks
{
	public class AutoClicker : MonoBehaviour
	{
		[SerializeField]
		private Image _upImage;
		[SerializeField]
		private Image _downImage;
		[SerializeField]		
		private float _interval = 0.1f;

		private bool _active = false;

		public bool Active
		{
			get
			{
				return _active;
			}
		}
				
		public void SetActive(bool active)
		{
			_active = active;

			if (_active)
			{
				gameObject.SetActive(true);
			}
			else
			{				
				gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Unity stops a behaviour's coroutines when its object is disabled, so each re-enable
		/// starts a fresh loop that begins on the up image.
		/// </summary>
		private void OnEnable()
		{
			StartCoroutine(AlternateImages());
		}

		private IEnumerator<WaitForSeconds> AlternateImages()
		{
			while (true)
			{
				_upImage.gameObject.SetActive(true);
				_downImage.gameObject.SetActive(false);

				yield return new WaitForSeconds(_interval);

				_upImage.gameObject.SetActive(false);
				_downImage.gameObject.SetActive(true);

				yield return new WaitForSeconds(_interval);
			}																			
		}
	}
}
