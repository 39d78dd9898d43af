using System;
using System.Text;

namespace HTTP
{
	public class URL {
		private static string safeChars = "-_.~abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

		static public string Encode(string value) {
			StringBuilder result = new StringBuilder();

			foreach (byte symbol in Encoding.UTF8.GetBytes(value)) {
				if (safeChars.IndexOf((char) symbol) != -1) result.Append((char) symbol);
				else {
					// Each UTF-8 byte is written in hex, so a space (32) becomes %20 and é
					// %C3%A9.
					result.Append('%' + string.Format("{0:X2}", symbol));
				}
			}

			return result.ToString();
		}
	}
}
