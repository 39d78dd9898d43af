using System;
using System.Text;
using System.Security.Cryptography;

public static class EncodeClientData
{
	// SHA-256 of the code (UTF-8), lowercase hex: what the redeem server compares.
	public static string MakeHash(string code)
	{
		byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(code));
		StringBuilder sb = new StringBuilder();
		foreach(byte b in hash)
			sb.Append(b.ToString("x2"));
		return sb.ToString();
	}
}
