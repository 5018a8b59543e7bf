using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Cylerio.CommonLibrary.Crypto
{
	[ComVisible(false)]
	public static class Crypto
	{
		private static readonly byte[] Salt = Encoding.ASCII.GetBytes("Cylerio.CommonLibrary.Crypto");

		/// <summary>
		/// Encrypts a text with AES; the key is derived from the secret, the random IV leads the
		/// Base64 result.
		/// </summary>
		public static string EncryptStringAes(string plainText, string sharedSecret)
		{
			using (Aes aes = CreateAes(sharedSecret))
			using (MemoryStream stream = new MemoryStream())
			{
				stream.Write(aes.IV, 0, aes.IV.Length);
				using (CryptoStream cryptoStream = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
				{
					byte[] plain = Encoding.UTF8.GetBytes(plainText ?? "");
					cryptoStream.Write(plain, 0, plain.Length);
				}
				return Convert.ToBase64String(stream.ToArray());
			}
		}

		/// <summary>
		/// Decrypts a text that EncryptStringAes made with the same secret.
		/// </summary>
		public static string DecryptStringAes(string cipherText, string sharedSecret)
		{
			byte[] cipher = Convert.FromBase64String(cipherText);
			using (Aes aes = CreateAes(sharedSecret))
			{
				byte[] iv = new byte[aes.BlockSize / 8];
				Array.Copy(cipher, iv, iv.Length);
				aes.IV = iv;
				using (ICryptoTransform decryptor = aes.CreateDecryptor())
				{
					byte[] plain = decryptor.TransformFinalBlock(cipher, iv.Length, cipher.Length - iv.Length);
					return Encoding.UTF8.GetString(plain);
				}
			}
		}

		/// <summary>
		/// Stand-in: the key algorithm is not part of this code base, so no key is generated and
		/// no licence key validates.
		/// </summary>
		public static string GenerateLicenseKey(string product, string client, DateTime expirationDate, string optionsAsBase2)
		{
			throw new NotSupportedException("The license key algorithm is not available.");
		}

		private static Aes CreateAes(string sharedSecret)
		{
			if (string.IsNullOrEmpty(sharedSecret))
				throw new ArgumentNullException("sharedSecret");
			Aes aes = Aes.Create();
			using (Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(sharedSecret, Salt))
				aes.Key = key.GetBytes(aes.KeySize / 8);
			return aes;
		}
	}
}
