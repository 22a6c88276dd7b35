// Stands in for AvoEx's AesEncryptor: real AES-256-CBC with a key and IV derived in a fixed way here.
using System.Security.Cryptography;
using System.Text;

namespace AvoEx
{
	public static class AesEncryptor
	{
		private static readonly byte[] Key, IV;

		static AesEncryptor()
		{
			var derive = new Rfc2898DeriveBytes("AvoEx.AesEncryptor stand-in", Encoding.UTF8.GetBytes("Monsum.Cache"), 1000);
			Key = derive.GetBytes(32);
			IV = derive.GetBytes(16);
		}

		public static byte[] Encrypt(byte[] plain)
		{
			using (var aes = new RijndaelManaged { Key = Key, IV = IV, Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 })
			using (ICryptoTransform encryptor = aes.CreateEncryptor()) return encryptor.TransformFinalBlock(plain, 0, plain.Length);
		}

		public static byte[] Decrypt(byte[] encrypted)
		{
			using (var aes = new RijndaelManaged { Key = Key, IV = IV, Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 })
			using (ICryptoTransform decryptor = aes.CreateDecryptor()) return decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length);
		}
	}
}
