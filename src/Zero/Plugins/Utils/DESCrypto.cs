/*
 * DES decryption in which the ASCII bytes of one key string serve as both key and IV. DES needs
 * exactly 8 bytes.
 */
using System.Security.Cryptography;
using System.Text;

namespace Zero.Plugins.Utils
{
	public static class DESCrypto
	{
		//dll 的 8 位密钥
		public static string GetResNumber()
		{
			return "20170415";
		}

		public static byte[] Decrypt(byte[] data, string key)
		{
			using (DES des = DES.Create())
			{
				des.Key = Encoding.ASCII.GetBytes(key);
				des.IV = Encoding.ASCII.GetBytes(key);
				// The default CBC mode and PKCS7 padding apply, so a wrong key usually throws
				// CryptographicException.
				return des.CreateDecryptor().TransformFinalBlock(data, 0, data.Length);
			}
		}
	}
}
