using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace dalvadex.Security
{
	/// <summary>
	/// AES-256-CBC then HMAC-SHA256, both keys derived from the password (PBKDF2, 10000 rounds)
	/// with their own random salts. The message is base64 of
	/// cryptSalt(8) | authSalt(8) | IV(16) | cipher text | tag(32), the tag covering all before it.
	/// </summary>
	public static class Rijndael
	{
		const int SaltBytes = 8, KeyBytes = 32, Iterations = 10000;

		public static string SimpleEncryptWithPassword(string secretMessage, string password)
		{
			var random = RandomNumberGenerator.Create();
			var cryptSalt = new byte[SaltBytes];
			var authSalt = new byte[SaltBytes];
			random.GetBytes(cryptSalt);
			random.GetBytes(authSalt);
			var cryptKey = new Rfc2898DeriveBytes(password, cryptSalt, Iterations).GetBytes(KeyBytes);
			var authKey = new Rfc2898DeriveBytes(password, authSalt, Iterations).GetBytes(KeyBytes);

			using (var aes = Aes.Create())
			using (var stream = new MemoryStream())
			{
				aes.Key = cryptKey;
				aes.GenerateIV();
				stream.Write(cryptSalt, 0, SaltBytes);
				stream.Write(authSalt, 0, SaltBytes);
				stream.Write(aes.IV, 0, aes.IV.Length);
				using (var encryptor = aes.CreateEncryptor())
				{
					var plain = Encoding.UTF8.GetBytes(secretMessage);
					var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
					stream.Write(cipher, 0, cipher.Length);
				}
				using (var hmac = new HMACSHA256(authKey))
				{
					var tag = hmac.ComputeHash(stream.ToArray());
					stream.Write(tag, 0, tag.Length);
				}
				return Convert.ToBase64String(stream.ToArray());
			}
		}
	}
}
