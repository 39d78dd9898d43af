using System;
using System.Text;

namespace HTTP
{
	public class URL {
		private static string safeChars = "-_.~abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

		static public string Encode(string value) {
			StringBuilder result = new StringBuilder();

			foreach (char symbol in value) {
				if (safeChars.IndexOf(symbol) != -1) result.Append(symbol);
				else {
					// Each char is written as its UTF-16 code unit in hex, so a space (32) becomes
					// %20.
					result.Append('%' + string.Format("{0:X2}", (int) symbol));
				}
			}

			return result.ToString();
		}
	}
}
