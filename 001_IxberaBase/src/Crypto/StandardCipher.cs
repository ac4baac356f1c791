/*
 * Encrypts bytes or strings with a password. Each call draws a fresh 32-byte salt and a fresh
 * 32-byte IV, derives a 32-byte key from the password with Rfc2898DeriveBytes, and encrypts with
 * Rijndael using 256-bit blocks, CBC and PKCS7 padding. The output is the salt, then the IV, then
 * the ciphertext; Decrypt splits at the same offsets and derives the same key again. The string
 * overloads encode text as UTF-16 and carry the bytes as Base64.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Security.Cryptography;

namespace Ixbera.Base.Crypto
{
	public static class StandardCipher
	{
		private const int Keysize = 256;
		private const int DerivationIterations = 512;

		public static byte[] Encrypt(byte[] contentBytes, byte[] passwordBytes)
		{
			var saltBytes = GenerateRandomEntropy();
			var ivBytes = GenerateRandomEntropy();

			using (var password = new Rfc2898DeriveBytes(passwordBytes, saltBytes, DerivationIterations))
			{
				// Keysize is in bits, so 256 / 8 requests 32 key bytes.
				var keyBytes = password.GetBytes(Keysize / 8);

				// The block size is also 256 bits, so CreateEncryptor needs a 32-byte IV, which is
				// why the IV shares the salt's length.
				using (var symmetricKey = new RijndaelManaged() { BlockSize = Keysize, Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 })
				{
					using (var encryptor = symmetricKey.CreateEncryptor(keyBytes, ivBytes))
					{
						using (var memoryStream = new MemoryStream())
						{
							using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
							{
								cryptoStream.Write(contentBytes, 0, contentBytes.Length);
								cryptoStream.FlushFinalBlock();

								// Example: "abc" in UTF-16 is 6 bytes, padded to one 32-byte
								// block, which gives 32 + 32 + 32 = 96 bytes, or 128 Base64
								// characters.
								return saltBytes.Concat(ivBytes).ToArray().Concat(memoryStream.ToArray()).ToArray();
							}
						}
					}
				}
			}
		}

		public static string Encrypt(string contentText, string passwordText)
		{
			var contentBytes = Encoding.Unicode.GetBytes(contentText);
			var passwordBytes = Encoding.Unicode.GetBytes(passwordText);

			return Convert.ToBase64String(Encrypt(contentBytes, passwordBytes));
		}

		public static byte[] Decrypt(byte[] cipherBytes, byte[] passwordBytes)
		{
			var saltBytes = cipherBytes.Take(32).ToArray();
			var ivBytes = cipherBytes.Skip(32).Take(32).ToArray();
			// The ciphertext is everything after the first 64 bytes; the salt read here reproduces
			// the key only when the password is the same.
			var encryptedBytes = cipherBytes.Skip(64).Take(cipherBytes.Length - 64).ToArray();

			using (var password = new Rfc2898DeriveBytes(passwordBytes, saltBytes, DerivationIterations))
			{
				var keyBytes = password.GetBytes(Keysize / 8);

				using (var symmetricKey = new RijndaelManaged() { BlockSize = Keysize, Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 })
				{
					using (var decryptor = symmetricKey.CreateDecryptor(keyBytes, ivBytes))
					{
						using (var memoryStream = new MemoryStream(encryptedBytes))
						{
							using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
							{
								// Padding makes the ciphertext at least as long as the plaintext,
								// so this buffer is large enough, and Take trims it to the count
								// actually read.
								var contentBytes = new byte[encryptedBytes.Length];

								var contentCount = cryptoStream.Read(contentBytes, 0, contentBytes.Length);

								return contentBytes.Take(contentCount).ToArray();
							}
						}
					}
				}
			}
		}

		public static string Decrypt(string cipherText, string passwordText)
		{
			var cipherBytes = Convert.FromBase64String(cipherText);
			var passwordBytes = Encoding.Unicode.GetBytes(passwordText);
			var contentBytes = Decrypt(cipherBytes, passwordBytes);

			return Encoding.Unicode.GetString(contentBytes);
		}

		private static byte[] GenerateRandomEntropy()
		{
			var randomBytes = new byte[32];

			using (var randomProvider = new RNGCryptoServiceProvider())
				randomProvider.GetBytes(randomBytes);

			return randomBytes;
		}
	}
}
