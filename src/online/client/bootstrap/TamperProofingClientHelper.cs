/*
 * Signs a value by putting the base64 HMAC-SHA256 of its JSON, made with the key, before that
 * JSON, joined by '|'. TryRecover reads such text back only with the key it was signed with. It
 * recomputes the signature over the text after the separator, and it returns false with default
 * data on empty text, a missing separator, a wrong signature, unreadable JSON or a null result.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace online.client.bootstrap
{
	/// <summary>
	/// Stores a value as JSON followed by a signature made with a key, so that an edited copy is refused on reading.
	/// </summary>
	public static class TamperProofingClientHelper
	{
		private const char Separator = '|';

		public static string Sign<T>(T data, string key)
		{
			string json = JsonConvert.SerializeObject(data);
			return Signature(json, key) + Separator + json;
		}

		public static bool TryRecover<T>(string signedData, string key, out T data)
		{
			data = default(T);
			if (string.IsNullOrEmpty(signedData))
			{
				return false;
			}
			// Base64 never contains '|', so the first separator ends the signature even when the
			// JSON itself holds one.
			int split = signedData.IndexOf(Separator);
			if (split < 0)
			{
				return false;
			}
			string json = signedData.Substring(split + 1);
			if (signedData.Substring(0, split) != Signature(json, key))
			{
				return false;
			}
			try
			{
				data = JsonConvert.DeserializeObject<T>(json);
			}
			catch (JsonException)
			{
				return false;
			}
			// A signed JSON "null" passes the signature check but still counts as a failure.
			return data != null;
		}

		private static string Signature(string json, string key)
		{
			using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key ?? string.Empty)))
			{
				return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(json)));
			}
		}
	}
}
