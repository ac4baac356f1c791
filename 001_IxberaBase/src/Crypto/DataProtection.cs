/*
 * Encrypts and decrypts data with the Windows data protection API (ProtectedData), scoped to the
 * current user or, when machineScope is true, to the local machine. Each Encrypt call draws 32
 * fresh random entropy bytes and passes them to DPAPI as its optional entropy. It then puts those
 * bytes in front of the protected output so that Decrypt can split them off again. The string
 * overloads turn UTF-16 text into bytes, base64-encode the result and hand the work to the byte
 * overloads. Decryption needs the same machineScope value that was used to encrypt.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Ixbera.Base.Crypto
{
	public static class DataProtection
	{
		/// <summary>
		/// Length of the entropy prefix. Encrypt writes exactly this many bytes and Decrypt reads
		/// exactly this many, so changing it makes earlier output unreadable.
		/// </summary>
		private const int EntropyLength = 32;

		public static byte[] Encrypt(byte[] dataBytes, bool machineScope = false)
		{
			if (dataBytes == null)
			{
				throw new ArgumentNullException(nameof(dataBytes));
			}

			if (dataBytes.Length == 0)
			{
				throw new ArgumentException(nameof(dataBytes));
			}

			var dataProtectionScope = machineScope ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser;

			var entropyBytes = GenerateRandomEntropy();

			var encryptedBytes = ProtectedData.Protect(dataBytes, entropyBytes, dataProtectionScope);

			// Output layout is the 32 entropy bytes followed by the DPAPI blob, which is the form
			// Decrypt expects to split.
			return entropyBytes.Concat(encryptedBytes).ToArray();
		}

		public static string Encrypt(string dataText, bool machineScope = false)
		{
			if (dataText == null)
			{
				throw new ArgumentNullException(nameof(dataText));
			}

			if (dataText.Length <= 0)
			{
				throw new ArgumentException(nameof(dataText));
			}

			// Encoding.Unicode is UTF-16LE, so a text like "ab" becomes 4 bytes before protection
			// and must be decoded the same way.
			return Convert.ToBase64String(Encrypt(Encoding.Unicode.GetBytes(dataText), machineScope));
		}

		public static byte[] Decrypt(byte[] cipherBytes, bool machineScope = false)
		{
			if (cipherBytes == null)
			{
				throw new ArgumentNullException(nameof(cipherBytes));
			}

			if (cipherBytes.Length == 0)
			{
				throw new ArgumentException(nameof(cipherBytes));
			}

			var entropyBytes = cipherBytes.Take(EntropyLength).ToArray();

			// The bytes after the 32-byte prefix are the blob that ProtectedData.Protect produced
			// in Encrypt.
			var encryptedBytes = cipherBytes.Skip(EntropyLength).Take(cipherBytes.Length - EntropyLength).ToArray();

			var dataProtectionScope = machineScope ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser;

			return ProtectedData.Unprotect(encryptedBytes, entropyBytes, dataProtectionScope);
		}

		public static string Decrypt(string cipherText, bool machineScope = false)
		{
			if (cipherText == null)
			{
				throw new ArgumentNullException(nameof(cipherText));
			}

			if (cipherText.Length <= 0)
			{
				throw new ArgumentException(nameof(cipherText));
			}

			var dataBytes = Decrypt(Convert.FromBase64String(cipherText), machineScope);

			return Encoding.Unicode.GetString(dataBytes);
		}

		private static byte[] GenerateRandomEntropy()
		{
			byte[] entropyBytes = new byte[EntropyLength];

			using (var rng = new RNGCryptoServiceProvider())
			{
				rng.GetBytes(entropyBytes);
			}

			return entropyBytes;
		}
	}
}
