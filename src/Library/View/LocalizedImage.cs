/*
 * Picks the sprite for the current locale key from a list set in the inspector and shows it at the
 * sprite's native size.
 */
using static Branovia.BitcoinDealer.Library.Common.StaticContainer;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.Library.View
{
	/// <summary>
	/// Displays sprite according to current locale
	/// </summary>
	[RequireComponent(typeof(Image))]
	public class LocalizedImage : MonoBehaviour
	{
		[SerializeField]
		private LocalizedImageData[] _imageDatas;
		void Start(){
			UpdateSprite();
		}
		public void UpdateSprite(){

			Image image = GetComponent<Image>();
			string localeString = LocaleHelper.GetCurrentLocaleKey();
			
			bool applied = false;
			//iterate image datas and find one for current locale, apply it. If none found - clear the sprite:
			foreach( LocalizedImageData data in _imageDatas)
			{
				// The first entry whose key matches exactly wins; later entries for the same
				// locale are ignored.
				if( data.LocaleString.Equals(localeString))
				{
					image.sprite = data.Sprite;
					// Resizes the Image's rect to the sprite's pixel size, so each locale's sprite
					// keeps its own dimensions.
					image.SetNativeSize();
					applied = true;
					break;
				}
			}
			
			if(applied == false)
			{
				// With no match the Image has no sprite, rather than keeping the previous locale's
				// sprite.
				image.sprite = null;
			}
		}
	}

	/// <summary>
	/// Single data piece for <see cref="LocalizedImage"/> ex. "en" + SomeSprite.
	/// </summary>
	[Serializable]
	public class LocalizedImageData
	{
		[SerializeField]
		private string _localeString;

		public string LocaleString
		{
			get{ return _localeString;}
		}

		[SerializeField]
		private Sprite _sprite;

		public Sprite Sprite
		{
			get{ return _sprite;}
		}
	}
}
