/*
 * Looks up farm sprites in two serialized arrays, choosing the array by view side.
 */
using System;
using Branovia.BitcoinDealer.App.Farming;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Shop
{
	public class FarmSpritesContainer : MonoBehaviour
	{
		[Tooltip("Order by FarmType enum")]
		[SerializeField]
		private Sprite[] _botFarmSprites;

		[Tooltip("Order by FarmType enum")]
		[SerializeField]
		private Sprite[] _topFarmSprites;

		public Sprite GetFarmSprite(FarmType farmType, FarmViewSide farmViewSide)
		{
			switch (farmViewSide)
			{
				case FarmViewSide.Top:
					// The enum value is used as the index, so each array's order must match
					// FarmType, and a value out of range throws.
					return _topFarmSprites[(int)farmType];
				case FarmViewSide.Bot:
					return _botFarmSprites[(int)farmType];
				default:
					throw new ArgumentOutOfRangeException("farmViewSide", farmViewSide, null);
			}
		}
	}
}
