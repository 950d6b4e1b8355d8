/*
 * Serves the game's texts from one string table per locale: a flat JSON object (key -> text) read
 * from Resources/Locales/<locale>. The table loads on first use, because scene objects can ask for
 * texts in their own Start or Awake before this component has run. The chosen locale is kept in
 * PlayerPrefs; locales cycle en -> ru -> en. A key missing from the table is returned as is.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Branovia.BitcoinDealer.Library.L10n
{
    public class LocaleHelper : MonoBehaviour
    {
        private const string PrefName = "LocaleHelper_locale";
        private static readonly string[] Locales = { "en", "ru" };

        private string _localeKey;
        private Dictionary<string, string> _texts;

        public string GetText(string key)
        {
            if (_texts == null)
            {
                var asset = Resources.Load<TextAsset>("Locales/" + GetCurrentLocaleKey());
                _texts = asset != null
                    ? JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text)
                    : new Dictionary<string, string>();
            }
            string text;
            return _texts.TryGetValue(key, out text) ? text : key;
        }

        public string GetCurrentLocaleKey()
        {
            if (_localeKey == null)
            {
                // An unknown stored value falls back to the first locale.
                _localeKey = PlayerPrefs.GetString(PrefName, Locales[0]);
                if (Array.IndexOf(Locales, _localeKey) < 0)
                {
                    _localeKey = Locales[0];
                }
            }
            return _localeKey;
        }

        public string GetNextLocaleKey()
        {
            return Locales[(Array.IndexOf(Locales, GetCurrentLocaleKey()) + 1) % Locales.Length];
        }

        /// <summary>
        /// Only switches the table; callers refresh the texts already shown.
        /// </summary>
        public void SetLocale(string localeKey)
        {
            _localeKey = localeKey;
            _texts = null;
            PlayerPrefs.SetString(PrefName, localeKey);
            PlayerPrefs.Save();
        }
    }
}
