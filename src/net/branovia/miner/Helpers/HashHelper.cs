/*
 * Returns the MD5 of a string's UTF-8 bytes as 32 lowercase hex characters, or an empty string for
 * null or empty input; the hasher is created once and reused.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace net.branovia.miner.Helpers
{
	public static class HashHelper
	{
		private static MD5CryptoServiceProvider _md5;

		public static string GetHash(string stringForHash)
		{
			if (_md5 == null)
			{
				_md5 = new MD5CryptoServiceProvider();
			}


			if (!string.IsNullOrEmpty(stringForHash))
			{

				var utf8 = new UTF8Encoding();

				var msgBytes = utf8.GetBytes(stringForHash);
				var hashBytes = _md5.ComputeHash(msgBytes);
				var s = hashBytes.Aggregate(string.Empty, (current, t) => current + Convert.ToString(t, 16).PadLeft(2, '0'));
				return s.PadLeft(32, '0');
			}

			return string.Empty;
		}

	}
}
