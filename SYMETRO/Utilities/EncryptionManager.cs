using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SYMETRO.Utilities
{
	/// <summary>
	/// Encrypts the documents kept on the document servers and in the offline folder, and
	/// decrypts them again. Any client can read what another stored, so the key is the
	/// application's own (AES, 256 bits); each result starts with its own random IV.
	/// </summary>
	public class EncryptionManager
	{
		private static readonly byte[] key = new Rfc2898DeriveBytes("SYMETRO Document Management", Encoding.ASCII.GetBytes("SYMETRODocuments"), 1000).GetBytes(32);

		/// <summary>The data encrypted; null gives null.</summary>
		public byte[] Encrypt(byte[] data)
		{
			if (data == null)
			{
				return null;
			}
			using (Aes aes = Aes.Create())
			{
				aes.Key = key;
				aes.GenerateIV();
				using (MemoryStream encrypted = new MemoryStream())
				{
					encrypted.Write(aes.IV, 0, aes.IV.Length);
					using (CryptoStream crypto = new CryptoStream(encrypted, aes.CreateEncryptor(), CryptoStreamMode.Write))
					{
						crypto.Write(data, 0, data.Length);
					}
					return encrypted.ToArray();
				}
			}
		}

		/// <summary>What Encrypt was given; null gives null.</summary>
		public byte[] Decrypt(byte[] data)
		{
			if (data == null)
			{
				return null;
			}
			using (Aes aes = Aes.Create())
			{
				byte[] iv = new byte[aes.BlockSize / 8];
				Array.Copy(data, iv, iv.Length);
				aes.Key = key;
				aes.IV = iv;
				using (MemoryStream decrypted = new MemoryStream())
				{
					using (CryptoStream crypto = new CryptoStream(decrypted, aes.CreateDecryptor(), CryptoStreamMode.Write))
					{
						crypto.Write(data, iv.Length, data.Length - iv.Length);
					}
					return decrypted.ToArray();
				}
			}
		}
	}
}
