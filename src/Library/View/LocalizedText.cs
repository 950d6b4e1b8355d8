/*
 * Fills a Text on the same object either with a literal string or with one or more locale texts
 * looked up by key. Each setter replaces the stored key list, delimiter and format base, then
 * calls UpdateText. UpdateText builds the string in one of two ways: it joins the looked-up texts
 * with the delimiter, or it passes them as arguments to a format base. Start applies the inspector
 * key only if no setter ran before it.
 */
using System.Collections.Generic;
using Branovia.BitcoinDealer.Library.Collections;
using static Branovia.BitcoinDealer.Library.Common.StaticContainer;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.Library.View
{
	/// <summary>
	/// Displays text from locale using key, or just set exact string
	/// </summary>
	public class LocalizedText : MonoBehaviour
	{
		[SerializeField]
		private string _textKey = string.Empty;

		/// <summary>
		/// Each entry is a locale key and optional format arguments; null arguments mean the
		/// looked-up text is used unchanged.
		/// </summary>
		private List<Tuple<string, object[]>> _textKeyArgsPairList = new List<Tuple<string, object[]>>();

		private string _exactText = string.Empty;

		private string _formattedBase;

		private string _delimeter;

		/// <summary>
		/// False means exact-text mode; this flag is separate from the component's enabled flag.
		/// </summary>
		private bool _enabled = true;
		private bool _textApplied;

		void Start()
		{
			// UpdateText sets this flag, so text set by another script before Start is not
			// overwritten by the inspector key.
			if (!_textApplied)
			{
				SetText (_textKey);
				UpdateText();
			}
		}

		public void SetExactText(string text)
		{
			_enabled = false;
			_exactText = text;
			UpdateText();
		}

		public void SetText(string textKey)
		{
			_enabled = true;
			_formattedBase = string.Empty;
			_delimeter = string.Empty;
			_textKeyArgsPairList.Clear();
			_textKeyArgsPairList.Add(new Tuple<string, object[]>(textKey, null));
			UpdateText();
		}
		
		public void SetText(string textKey, params object[] args)
		{
			_enabled = true;
			_formattedBase = string.Empty;
			_delimeter = string.Empty;
			_textKeyArgsPairList.Clear();
			_textKeyArgsPairList.Add(new Tuple<string, object[]>(textKey, args));
			UpdateText();
		}
		
		/// <summary>
		/// Example: delimiter ", " with keys a and b gives the text for a, then ", ", then the text
		/// for b; no delimiter follows the last entry.
		/// </summary>
		public void SetMultiText(string delimiter, params string[] textKeys)
		{
			_enabled = true;
			_formattedBase = null;
			_delimeter = delimiter;
			_textKeyArgsPairList.Clear();

			foreach (var textKey in textKeys)
			{
				_textKeyArgsPairList.Add(new Tuple<string, object[]>(textKey, null));
			}
			UpdateText();
		}

		public void SetMultiText(string delimiter, params Tuple<string, object[]>[] textData)
		{
			_enabled = true;
			_formattedBase = null;
			_delimeter = delimiter;
			_textKeyArgsPairList.Clear();
            _textKeyArgsPairList.AddRange(textData);
			UpdateText();
		}
		
		/// <summary>
		/// Example: base "{0} / {1}" with two keys puts the first key's text at {0} and the second
		/// key's text at {1}.
		/// </summary>
		public void SetFormattedMultiText(string formatedBase, params string[] textKeys)
		{
			_enabled = true;
			_formattedBase = formatedBase;
			_delimeter = string.Empty;
			_textKeyArgsPairList.Clear();
			
			foreach (var textKey in textKeys)
			{
				_textKeyArgsPairList.Add(new Tuple<string, object[]>(textKey, null));
			}
			UpdateText();
		}
		
		public void SetFormattedMultiText(string formatedBase, Tuple<string, object[]>[] textData)
		{
			_enabled = true;
			_formattedBase = formatedBase;
			_delimeter = string.Empty;
			_textKeyArgsPairList.Clear();
			_textKeyArgsPairList.AddRange(textData);
			UpdateText();
		}

		public void UpdateText()
		{
			_textApplied = true;
			if (!_enabled)
			{
				ApplyText(_exactText);
				return;
			}
			
			if (string.IsNullOrEmpty(_formattedBase))
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				
				for (var i = 0; i < _textKeyArgsPairList.Count; i++)
				{
					var couple = _textKeyArgsPairList[i];
					// An empty key still counts as an entry: it adds nothing but keeps the
					// delimiters around it.
					if (!string.IsNullOrEmpty(couple.Item1) && couple.Item2 != null)
					{
						sb.Append(string.Format(LocaleHelper.GetText(couple.Item1), couple.Item2));
					}
					else if (!string.IsNullOrEmpty(couple.Item1))
					{
						sb.Append(LocaleHelper.GetText(couple.Item1));
					}
					else
					{
						sb.Append(string.Empty);
					}
					if (i < _textKeyArgsPairList.Count - 1)
					{
						sb.Append(_delimeter);
					}
				}
				ApplyText(sb.ToString());
			}
			else
			{
				//formatted local text:
				string[] argsStrings = new string[_textKeyArgsPairList.Count];
				for (var i = 0; i < _textKeyArgsPairList.Count; i++)
				{
					var couple = _textKeyArgsPairList[i];
					if (!string.IsNullOrEmpty(couple.Item1) && couple.Item2 != null)
					{
						argsStrings[i] = string.Format(LocaleHelper.GetText(couple.Item1), couple.Item2);
					}
					else if (!string.IsNullOrEmpty(couple.Item1))
					{
						argsStrings[i] = LocaleHelper.GetText(couple.Item1);
					}
					else
					{
						argsStrings[i] = string.Empty;
					}
				}
				// Through array covariance the string array itself becomes string.Format's params
				// object array, so element i fills {i}; an empty key fills its slot with an empty
				// string.
				ApplyText(string.Format(_formattedBase, argsStrings));
			}
		}

		protected virtual void ApplyText(string text)
		{
			GetComponent<Text>().text = text;
		}
	}
}
